using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used for scaling a ui text object's fontSize.
/// </summary>
[RequireComponent(typeof(Text))]
public class UIFontScaler : MonoBehaviour
{
    // ================================================================================================================
    // member variables -----------------------------------------------------------------------------------------------

    private Text m_TextHandle       = null; /// The text component on this object
    private int m_StartFontSize     = 0;    /// The font size this object started with.
    private int m_NewFontSize       = 0;    /// The new font size of this object after scaling.
    private int m_StartMinSize      = 0;    /// The best fit minimum size this object started with.
    private int m_StartMaxSize      = 0;    /// The best fit maximum size this object started with.

    // ----------------------------------------------------------------------------------------------- member variables



    // ================================================================================================================
    // mono methods ---------------------------------------------------------------------------------------------------

    /// <summary>
    /// Initializes data for this object.
    /// </summary>
    private void Start()
    {
        // Start runs before this object can hear any scale change, so the base size is captured
        // once here; a Text missing at this point leaves the scaler idle for good.
        m_TextHandle = GetComponent<Text>();
        if (m_TextHandle == null)
        {
            return;
        }

        // The unscaled size is kept so every rescale multiplies from the original, not from an
        // already scaled value.
        m_StartFontSize = m_TextHandle.fontSize;
        m_StartMinSize = m_TextHandle.resizeTextMinSize;
        m_StartMaxSize = m_TextHandle.resizeTextMaxSize;
        Scale(UIDisplayInfo.Instance.Scale);

        // Subscribed here for the first enable; OnEnable subscribes again after a re-enable.
        UIDisplayInfo.Instance.onScalerChanged += Scale;
    }

    private void OnEnable()
    {
        if (m_TextHandle == null)
        {
            return;
        }

        Scale(UIDisplayInfo.Instance.Scale);
        UIDisplayInfo.Instance.onScalerChanged += Scale;
    }

    private void OnDisable()
    {
        UIDisplayInfo.Instance.onScalerChanged -= Scale;
    }

    // ---------------------------------------------------------------------------------------------- mono methods



    // ================================================================================================================
    // class methods --------------------------------------------------------------------------------------------------

    /// <summary>
    /// Scales this object's font size based on the input.
    /// </summary>
    /// <param name="_scale"></param>
    private void Scale(float _scale)
    {
        if (m_TextHandle == null)
        {
            return;
        }

        // The cast truncates toward zero: a base size of 15 at scale 1.5 gives 22, not 23.
        m_NewFontSize = (int)(m_StartFontSize * _scale);
        m_TextHandle.fontSize = m_NewFontSize;

        if (m_TextHandle.resizeTextForBestFit)
        {
            // These limits are multiplied from their original values, so scale changes do not compound.
            m_TextHandle.resizeTextMinSize = (int)(m_StartMinSize * _scale);
            m_TextHandle.resizeTextMaxSize = (int)(m_StartMaxSize * _scale);
        }
    }

    // -------------------------------------------------------------------------------------------- class methods
}
