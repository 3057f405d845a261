// Stand-in for the game engine's immediate-mode GUI, debug drawing and low-level graphics calls. There is no renderer:
// drawing calls do nothing, GUI buttons are never pressed.
namespace UnityEngine
{
    public class GUIStyle { }
    public sealed class GUILayoutOption { internal float value; internal GUILayoutOption(float v) { value = v; } }

    public class GUIContent
    {
        public string text { get; set; }
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        private static GUISkin s_skin;
        public static GUISkin skin { get => s_skin ?? (s_skin = ScriptableObject.CreateInstance<GUISkin>()); set => s_skin = value; }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => false;
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(height);
    }

    public class TextEditor
    {
        // What the last Copy put on the clipboard (there is no system clipboard here).
        public static string clipboard = "";
        public GUIContent content { get; set; } = new GUIContent();
        private bool m_allSelected;
        public void SelectAll() { m_allSelected = true; }
        /// <summary>
        /// This copies the whole text, and only after SelectAll. Unity copies the selected range to
        /// the system clipboard.
        /// </summary>
        public void Copy() { if (m_allSelected) clipboard = content.text; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null) { }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}
