// Stand-in for the game engine's UI graphics (Graphic, Text, Image, RawImage), the graphic raycaster and vertex effects.
// Plain data holders: nothing is drawn or laid out.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetAllDirty() { } // nothing to rebuild without a renderer
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        // Without font metrics: one line of fontSize per text line.
        public float preferredHeight => string.IsNullOrEmpty(text) ? 0f : (text.Split('\n').Length) * fontSize * lineSpacing;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        private float m_fillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; } = Type.Simple;
        public bool preserveAspect { get; set; }
        public float fillAmount { get => m_fillAmount; set => m_fillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    // Hits the raycast-target graphics under this object whose rect (in world units = screen pixels) holds the
    // pointer, topmost first; graphics under a CanvasGroup that doesn't block raycasts are skipped.
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            int depth = 0;
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget || !Blocks(g.transform) || g.rectTransform == null) continue;
                Rect r = g.rectTransform.rect;
                Vector3 p = g.transform.position, s = g.transform.lossyScale;
                Rect world = new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
                if (world.Contains(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = depth++, index = resultAppendList.Count });
            }
        }

        private static bool Blocks(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group && !group.blocksRaycasts) return false;
            }
            return true;
        }
    }

    public abstract class BaseVertexEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyVertices(List<UIVertex> verts);
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { } // no layout in this stand-in
    }
}
