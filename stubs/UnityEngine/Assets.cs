// Stand-in for the game engine's asset types: plain objects that hold what the game reads from them.
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(System.Type type)
        {
            var so = (ScriptableObject)Resources.Create(type);
            so.name = "";
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes { get { return m_bytes; } }
        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(m_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
        /// <summary>
        /// Create allocates nothing and answers true; Unity creates the texture on the graphics
        /// device.
        /// </summary>
        public bool Create() { return true; }
        public void DiscardContents() { }
    }

    public class Sprite : Object { }

    public class Font : Object { }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Only _MainTex is kept and the other setters drop their values; Unity stores any named
        /// shader property.
        /// </summary>
        public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
        public void SetColor(string propertyName, Color color) { }
        public void SetVector(string propertyName, Vector4 vector) { }
        public void SetFloat(string propertyName, float value) { }
    }
}
