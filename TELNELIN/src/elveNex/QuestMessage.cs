namespace elveNex
{
    /// <summary>
    /// The game's events that quest tasks wait for: a key ("UI Close", "Complete Dialog", ...) and a
    /// value. Running tasks listen on kMessageName.
    /// </summary>
    public static class QuestMessage
    {
        public const string kMessageName = "Quest Message";

        // queue: delivered later from the message queue, for messages sent from inside quest handlers.
        public static void SendBasicQuestMessage(string key, string value, bool queue = false)
        {
            Message m = new Message(kMessageName);
            m.AddParameter("Key", key);
            m.AddParameter("Value", value);
            if (queue)
                MessageCenter.QueueMessage(m);
            else
                MessageCenter.PushMessage(m);
        }
    }
}
