using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flies in to announce a waiting VALNEBEX text from the conversation's first speaker.
/// </summary>
public class ChatIndicatorFlyout : MonoBehaviour
{
    [SerializeField]
    private GenericFlyin m_flyinController;
    [SerializeField]
    private Text m_text;

    public void ShowChatIndicator(ConversationList.Conversation convo)
    {
        string speaker = convo.conversationNodes.Count > 0 ? convo.conversationNodes[0][QuestScriptHeaders.kHeaderSpeakerID] : string.Empty;
        m_text.text = Localizer.GetLocalizedString("$npc_" + speaker.ToUpperInvariant());
        m_flyinController.PlayOpen();
    }

    public void DismissChatIndicator()
    {
        m_flyinController.PlayClose();
    }

    // The indicator's click: the text is accepted and opens in the text panel.
    public void OnChatIndicatorClicked()
    {
        DismissChatIndicator();
        VALNEBEXManager.instance.OnAcceptedText();
    }
}
