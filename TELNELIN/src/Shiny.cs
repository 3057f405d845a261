/*
 * Drives a shine effect on a UI Image by giving it a private copy of an assigned material and
 * feeding that copy colors, a falloff and a line segment. Initialize, called from Awake, makes the
 * copy through SetupMaterial and then pushes the current values; Update recomputes the line and
 * pushes them again every frame, in the editor as well since the component runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class Shiny : MonoBehaviour
{
    private Image                   m_ImageReference = null;
    private Material                m_MatHandle = null;

    public Material m_ShinyMaterial = null;

    [SerializeField]
    public float    m_Offset = 0.0f;

    [SerializeField]
    public Color   m_Color = Color.white;

    [SerializeField]
    public Color m_IgnoreColor = Color.black;

    [SerializeField]
    public Vector2 m_Direction = Vector2.one;

    [SerializeField]
    public float m_Falloff = 0.5f;

    private Vector2 m_LineStart = Vector2.zero;
    private Vector2 m_LineEnd = Vector2.zero;

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Destroys the material copy and returns the shine settings to their defaults.
    /// </summary>
    private void Restart()
    {
        if (m_MatHandle != null)
            DestroyImmediate(m_MatHandle);

        m_Color = Color.white;
        m_IgnoreColor = Color.black;
        m_Direction = Vector2.one.normalized;
        m_Falloff = 0.5f;
        m_Offset = 0.0f;
    }

    private void RecalculateLine()
    {
        // The line crosses the direction at right angles, centered m_Offset along it: direction
        // (1, 1) normalizes to about (0.707, 0.707), so offset 2 gives a midpoint of about (1.414,
        // 1.414) and a perpendicular of (−0.707, 0.707).
        m_Direction = m_Direction.normalized;

        Vector2 t_Perpendicular = new Vector2(-m_Direction.y, m_Direction.x);
        Vector2 t_MidPoint = m_Direction * m_Offset;

        // Ends are 100 units either side of the midpoint along the perpendicular.
        m_LineStart = t_MidPoint + t_Perpendicular * 100.0f;
        m_LineEnd = t_MidPoint - t_Perpendicular * 100.0f;
    }

    private void Update()
    {
        RecalculateLine();

        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        // Without a material copy there is nothing to update.
        if (m_MatHandle == null)
            return;

        m_MatHandle.SetColor("_ShineColor", m_Color);
        m_MatHandle.SetColor("_IgnoreColor", m_IgnoreColor);

        m_MatHandle.SetVector("_ShineLineStart", m_LineStart);
        m_MatHandle.SetVector("_ShineLineEnd", m_LineEnd);

        m_MatHandle.SetFloat("_Falloff", m_Falloff);
    }

    public void Initialize()
    {
        if (m_MatHandle == null && !SetupMaterial())
        {
            Debug.LogError("[Shiny]::Please setup the material!");
            return;
        }

        RecalculateLine();
        UpdateMaterial();
    }

    public bool SetupMaterial()
    {
        if (m_ShinyMaterial == null)
        {
            Debug.LogError("[Shiny]::Please set the shiny material!");
            return false;
        }

        m_ImageReference = GetComponent<Image>();

        // Any earlier copy is destroyed so repeated setup does not leave orphaned material
        // instances.
        if (m_MatHandle != null)
            DestroyImmediate(m_MatHandle);

        // A copy keeps these per-frame changes off the shared material asset and other images
        // using it.
        m_MatHandle = Instantiate(m_ShinyMaterial) as Material;
        m_ImageReference.material = m_MatHandle;
        return true;
    }
}
