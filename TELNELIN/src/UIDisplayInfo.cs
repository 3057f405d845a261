using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Data class that parses and stores information about device's screen size.
/// Reads a text asset as .CSV and parses data to a list for use on runtime.
/// On Awake, queries device's platform mapping and deduces the proper scaler to use.
/// </summary>
public class UIDisplayInfo : MonoBehaviour
{
    // ================================================================================================================
    // structs --------------------------------------------------------------------------------------------------------

    public struct ScaleEntry
    {
        public string entryName;
        public float dpi;
        public float scale;

        public ScaleEntry(string _name, List<string> _csvData)
        {
            entryName = _name;
            dpi = float.Parse(_csvData[(int)CSVColumns.DPI], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            scale = float.Parse(_csvData[(int)CSVColumns.Scale], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }
    }

    private enum CSVColumns
    {
        DPI = 0,
        Scale = 1,
    }

    // -------------------------------------------------------------------------------------------------------- structs



    // ================================================================================================================
    // member variables -----------------------------------------------------------------------------------------------

    private const   int     SCALER_INVALID_INDEX = -1;      /// Used for determining if the proper scaler was not found.
    private const   float   DEFAULT_DPI = 160;              /// DPI If we can't access it from the device, use this instead.

    [SerializeField]
    private TextAsset       m_DataCSV = null;               /// Asset of .CSV of scale and dpi mapping.

    private List<ScaleEntry> m_DPIScaler = new List<ScaleEntry>(); /// The collection of scale and dpi mappings.
    private int             m_ScalerIndex = SCALER_INVALID_INDEX; /// The index of the mapping that is currently used.
    private float           m_CurrentDPI = 0f; /// The deduced dpi of this device.

    [HideInInspector]
    public float EditorDPI = 261f; /// The editor chosen DPI. This is serialized for inpector persistence across editor sessions.

    [HideInInspector]
    public bool UseEditorDPI = false;

    private System.Action<float> m_OnScalerChanged; /// Invoked when the drivers are notified that the active scaler has changes.

    // ----------------------------------------------------------------------------------------------- member variables



    // ================================================================================================================
    // accessors ------------------------------------------------------------------------------------------------------

    private static UIDisplayInfo instance   = null; /// Singleton instance of this helper class.
    public static UIDisplayInfo Instance    { get { return instance; } }

    public ScaleEntry Scaler
    {
        get { return m_DPIScaler[m_ScalerIndex]; }
        set { m_DPIScaler[m_ScalerIndex] = value; if (onScalerChanged != null) { onScalerChanged(m_DPIScaler[m_ScalerIndex].scale); } }
    }

    public float    Scale
    {
        get { return Scaler.scale; }
        set { ScaleEntry newScaler = Scaler; newScaler.scale = value; Scaler = newScaler; if (onScalerChanged != null) { onScalerChanged(Scale); } }
    }

    public System.Action<float> onScalerChanged
    {
        get { return m_OnScalerChanged; }
        set { m_OnScalerChanged = value; }
    }

    // ------------------------------------------------------------------------------------------------------ accessors



    // ================================================================================================================
    // mono methods ---------------------------------------------------------------------------------------------------

    private void Awake()
    {
        instance = this;

        LoadCSV();

        m_DPIScaler.Sort((ScaleEntry _lhs, ScaleEntry _rhs) => { return _lhs.dpi.CompareTo(_rhs.dpi); });

        m_CurrentDPI = DEFAULT_DPI;

#if UNITY_ANDROID && !UNITY_EDITOR
        using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject actObject = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                m_CurrentDPI = actObject.Call<int>("GetDeviceDPI");
            }
        }
#elif UNITY_EDITOR
        if (UseEditorDPI)
        {
            m_CurrentDPI = EditorDPI;
        }
#endif

        Debug.Log("[UIDisplayInfo::Awake] - m_CurrentDPI : " + m_CurrentDPI);
        m_ScalerIndex = FindScaler(m_CurrentDPI);

        if (m_ScalerIndex == SCALER_INVALID_INDEX)
        {
            Debug.LogError("[UIDisplayInfo::Awake] - Current Scaler is invalid!");
        }

        DontDestroyOnLoad(gameObject);
    }

    private void ReportDPI()
    {
        GenericMessagePopup.instance.QueueMessage("Device DPI: " + Screen.dpi);
    }
    // ---------------------------------------------------------------------------------------------------- mono methods



    // ================================================================================================================
    // class methods --------------------------------------------------------------------------------------------------

    /// <summary>
    /// Creates a list of ScaleEntries by querying csv data.
    /// </summary>
    private void LoadCSV()
    {
        Debug.Log("[UIDisplayInfo::LoadCSV] - Current Scaler is invalid!");
        CSV csv = new CSV(m_DataCSV.text);
        List<string> rowKeys = new List<string>(csv.GetRowKeys());
        Debug.Log("[UIDisplayInfo::LoadCSV] - " + rowKeys.Count + " to load!");

        string tempRow = string.Empty;
        ScaleEntry temp;
        for (int i = 0; i < rowKeys.Count; ++i)
        {
            tempRow = rowKeys[i];
            temp = new ScaleEntry(tempRow, csv.GetRowData(tempRow));
            m_DPIScaler.Add(temp);
            Debug.Log("[UIDisplayInfo::LoadCSV] - " + temp.entryName + ": dpi[" + temp.dpi + "], scale[" + temp.scale + "]");
        }
    }

    /// <summary>
    /// Queries the DPI list and tries to find the smallest delta to the current DPI.
    /// </summary>
    /// <param name="_dpi">The input DPI to map to the gamescale</param>
    private int FindScaler(float _dpi)
    {
        int bestMatch = SCALER_INVALID_INDEX;
        float dpiDiff = 1000000;
        for (int i = 0; i < m_DPIScaler.Count; ++i)
        {
            float tempDPIDiff = _dpi - m_DPIScaler[i].dpi;

            if (tempDPIDiff < 0)
            {
                tempDPIDiff = -tempDPIDiff;
            }

            if (tempDPIDiff < dpiDiff)
            {
                bestMatch = i;
                dpiDiff = tempDPIDiff;
            }
        }

        if (bestMatch >= 0)
        {
            Debug.Log("[UIDisplayInfo::FindScaler] - Base dpi: " + _dpi 
                + " Chose : " + m_DPIScaler[bestMatch].entryName + ": dpi[" 
                + m_DPIScaler[bestMatch].dpi + "], scale[" 
                + m_DPIScaler[bestMatch].scale + "]");
            return bestMatch;
        }
        else
        {
            return m_DPIScaler.Count == 0 ? -1 : 0;
        }
    }

    private int FindEditorScaler()
    {
        for (int i = 0; i < m_DPIScaler.Count; ++i)
        {
            if (m_DPIScaler[i].scale == 1.0f)
            {
                return i;
            }
        }
        return m_DPIScaler.Count == 0 ? -1 : 0;
    }

    // -------------------------------------------------------------------------------------------------- class methods
}
