using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

/// <summary>
/// Tints the UI Image or Text to a linear gradient
/// </summary>
[AddComponentMenu("UI/PelleVex/Gradient Tint Effect")]
public class UIGradientTintEffect : BaseVertexEffect
{
    // ================================================================================================================
    // memeber variables ----------------------------------------------------------------------------------------------

    public Color    BottomLeft      = Color.white;   /// The Bottom Left color of the gradient.
    public Color    TopLeft         = Color.white;   /// The Top Left color of the gradient.
    public Color    TopRight        = Color.white;   /// The Top Right color of the gradient.
    public Color    BottomRight     = Color.white;   /// The Bottom Right color of the gradient.

    /// <summary>
    /// Holds the corners in the order bottom-left, top-left, top-right, bottom-right, the order a
    /// simple image emits its quad's vertices.
    /// </summary>
    private Color[] m_colorList     = new Color[4]; /// A computational helper when performing gradients for Images.

    // ---------------------------------------------------------------------------------------------- memeber variables



    // ================================================================================================================
    // BaseVertexEffect methods ---------------------------------------------------------------------------------------

    /// <summary>
    /// Called by the UI system to provide the ability to modify the vertices on a per call basis.
    /// </summary>
    /// <param name="verts"></param>
    public override void ModifyVertices(List<UIVertex> verts)
    {
        if (graphic == null || verts.Count == 0)
        {
            return;
        }

        m_colorList[0] = BottomLeft;
        m_colorList[1] = TopLeft;
        m_colorList[2] = TopRight;
        m_colorList[3] = BottomRight;

        // Only a Simple image gets per-corner tints; sliced, tiled or filled images, Text and any
        // other graphic fall through to the position-based gradient.
        if (graphic is Image && (graphic as Image).type == Image.Type.Simple)
        {
            CreateLocalGradient(verts);
        }
        else if (graphic is Text)
        {
            CreateGlobalGradient(verts);
        }
        else
        {
            CreateGlobalGradient(verts);
        }
    }

    private void CreateLocalGradient(List<UIVertex> _verts)
    {
        for (int i = 0; i < _verts.Count; ++i)
        {
            UIVertex vert = _verts[i];
            // The color is picked by vertex index modulo 4, so this relies on each quad's four
            // vertices arriving in the corner order above.
            vert.color *= m_colorList[i % 4];
            _verts[i] = vert;
        }
    }

    private void CreateGlobalGradient(List<UIVertex> _verts)
    {
        int vertCount = _verts.Count;
        Rect rectangle = graphic.rectTransform.rect;
        Vector2 displacement = Vector2.zero;
        Color bottom = Color.white;
        Color top = Color.white;
        Color horizontal = Color.white;
        Color left = Color.white;
        Color right = Color.white;
        Color vertical = Color.white;
        for (int i = 0; i < vertCount; ++i)
        {
            // For every vertex, figure out how it interpolates between gradients based on its current positions and size of the object.
            // -- Create the interpolated colors for each axis
            UIVertex vert = _verts[i];

            // The vertex position is mapped to 0..1 across the rect, so the centre of the rect
            // gives (0.5, 0.5).
            displacement = Rect.PointToNormalized(rectangle, vert.position);
            bottom  = Color.Lerp(BottomLeft, BottomRight, displacement.x);
            top     = Color.Lerp(TopLeft, TopRight, displacement.x);
            horizontal = Color.Lerp(bottom, top, displacement.y);

            // Both interpolation orders are computed and then averaged with equal weight.
            left    = Color.Lerp(BottomLeft, TopLeft, displacement.y);
            right   = Color.Lerp(BottomRight, TopRight, displacement.y);
            vertical = Color.Lerp(left, right, displacement.x);

            // The tint is multiplied into the existing vertex color, so white corners leave the
            // graphic unchanged.
            vert.color *= Color.Lerp(horizontal, vertical, 0.5f);
            _verts[i] = vert;
        }
    }

    // --------------------------------------------------------------------------------------------- BaseVertexEffect methods
}
