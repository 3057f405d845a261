// Stand-in for the game engine's built-in components: plain data holders (no rendering, audio, physics or animation runs here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? m_aspect;
        // The first enabled camera on an active object, preferring one tagged "MainCamera".
        public static Camera main
        {
            get
            {
                var cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // Unity's Camera.main answers only a camera tagged MainCamera, and null when there
                // is none; this one falls back to any enabled camera.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }
        public float aspect { get { return m_aspect ?? (float)Screen.width / Screen.height; } set { m_aspect = value; } }
        public float orthographicSize { get; set; } = 5f;
        public int pixelHeight { get { return Screen.height; } }
        // Screen and world coincide here.
        public virtual Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public virtual Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Collider2D : Behaviour { }

    public class Rigidbody2D : Component
    {
        public void AddForce(Vector2 force) { } // no physics here
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// A zero-size box at the object's position; Unity's bounds enclose the rendered mesh or
        /// sprite.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    // Keeps the parameters it is given; the state is the one last passed to Play.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = "";
        /// <summary>
        /// A trigger stays set until ResetTrigger, as no transition consumes it here, unlike Unity.
        /// </summary>
        public void SetTrigger(string name) { m_params[name] = true; }
        public void ResetTrigger(string name) { m_params.Remove(name); }
        public bool GetTrigger(string name) { return Get<bool>(name); }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { m_params[name] = value; }
        T Get<T>(string name) { return m_params.TryGetValue(name, out object v) && v is T t ? t : default(T); }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_state); }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_name;
        internal AnimatorStateInfo(string name) { m_name = name; }
        public bool IsName(string name) { return m_name == name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float pan { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public virtual void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
