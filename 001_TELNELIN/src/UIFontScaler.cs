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
        Scale(UIDisplayInfo.Instance.Scale);

        // Subscribed only in Start but removed in OnDisable, so a disabled and re-enabled object
        // stops following scale changes.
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
            // These limits are multiplied from their current values, not the original ones, so
            // each scale change compounds: two changes of 2 turn a minimum of 10 into 40.
            m_TextHandle.resizeTextMinSize = (int)(m_TextHandle.resizeTextMinSize * _scale);
            m_TextHandle.resizeTextMaxSize = (int)(m_TextHandle.resizeTextMaxSize * _scale);
        }
    }

    // -------------------------------------------------------------------------------------------- class methods
}
