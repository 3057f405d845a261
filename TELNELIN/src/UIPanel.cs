/*
 * Reports this panel's opening and closing as basic quest messages tagged with its panel name.
 */
using UnityEngine;

using elveNex;

public class UIPanel : MonoBehaviour
{
    public string m_panelName = string.Empty;

    protected void OnOpened()
    {
        QuestMessage.SendBasicQuestMessage("UI Open", m_panelName);
    }

    protected void OnClosed()
    {
        QuestMessage.SendBasicQuestMessage("UI Close", m_panelName);
    }
}
