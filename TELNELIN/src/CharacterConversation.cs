/// <summary>
/// A conversation a character can start: its id, the speaking character and the bubble type of its
/// first line ("Bubble Type"), which the character's dialog bubble shows.
/// </summary>
public class CharacterConversation
{
    public string dialogConversationId;
    public CharacterBase speaker;
    public string attentionType = string.Empty;

    public CharacterConversation(ConversationElement element, CharacterBase speaker)
    {
        dialogConversationId = element.m_conversationAsset;
        this.speaker = speaker;

        AssetManager.GetObjectAsync<ConversationList>("ConversationList", list =>
        {
            ConversationList.Conversation conv = list != null ? list.GetConversationByID(dialogConversationId) : null;
            string bubbleType;
            if (conv != null && conv.conversationNodes.Count > 0 && conv.conversationNodes[0].TryGetValue(QuestScriptHeaders.kHeaderBubbleType, out bubbleType))
                attentionType = bubbleType;
        });
    }

    /// <summary>
    /// Registered for the end of the conversation when it is started; removes itself once this
    /// conversation ends.
    /// </summary>
    public void OnConversationEnd(CharacterConversation conversation, bool restarted)
    {
        if (conversation == this)
            World.instance.conversation.DeregisterForConversationEnd(OnConversationEnd);
    }
}
