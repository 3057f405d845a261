using System;

/// <summary>
/// A conversation a character carries from the start, named by its conversation id.
/// </summary>
[Serializable]
public class ConversationElement
{
    public string m_conversationAsset;

    public static implicit operator ConversationElement(string conversationID)
    {
        ConversationElement element = new ConversationElement();
        element.m_conversationAsset = conversationID;
        return element;
    }
}
