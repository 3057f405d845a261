/*
 * Fills one quest panel entry from the quest's key, reading its localized name and description and
 * turning the attention mark on, which callers can later read or clear through HasAttention.
 */
using UnityEngine;
using UnityEngine.UI;
using elveNex;

/// <summary>
/// One quest entry of the quest panel: its name and description, with an attention mark.
/// </summary>
public class QuestFlyout : MonoBehaviour
{
    [SerializeField]
    private Text m_name;
    [SerializeField]
    private Text m_description;
    [SerializeField]
    private GameObject m_attention;

    public string questAssetID { get; private set; }

    public bool HasAttention
    {
        // With no attention object assigned, the mark reads as off and setting it does nothing.
        get { return m_attention != null && m_attention.activeSelf; }
        set { if (m_attention != null) m_attention.SetActive(value); }
    }

    public void Initialize(Quest quest)
    {
        questAssetID = quest.questKey;
        m_name.text = Localizer.GetLocalizedString("$" + quest.questKey + "_name").Replace("\"\"", "\"");
        m_description.text = Localizer.GetLocalizedString("$" + quest.questKey + "_description").Replace("\"\"", "\"");
        HasAttention = true;
    }
}
