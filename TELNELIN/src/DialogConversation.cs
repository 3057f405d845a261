/*
 * Load rebuilds the entry table from one conversation's script rows. Each statement or answerable
 * row becomes an entry stored under its dialog id and its line key, while answer rows attach to
 * the latest answerable entry. StartConversation claims the single slot at once, then waits for
 * the conversation list asset. BeginConversation then either cancels for an unknown id, or loads
 * the rows, subscribes to text-end messages and announces the start. OnTextEnded frees the slot
 * and unsubscribes before calling the end listeners.
 */
using System;
using System.Collections.Generic;
using elveNex;

/// <summary>
/// The lines of one conversation, read from its script rows. The world's instance
/// (World.conversation) also starts the conversation a character starts: one at a time, announcing
/// its begin to its listeners and "Start Dialog" to the quests, and ends it when its text ends
/// ("VALNEBEX Text Ended"), announcing "Complete Dialog" and the end to its listeners.
/// </summary>
public class DialogConversation
{
    public string m_conversationId;
    public string speakerID;
    public DialogDataEntry m_startingDialogEntry;

    /// <summary>
    /// Non-null from StartConversation until the text ends or the start is cancelled; it is the
    /// lock that allows one conversation at a time.
    /// </summary>
    public CharacterConversation m_currentConversation { get; private set; }

    public bool canStartConversation
    {
        get { return m_currentConversation == null; }
    }

    /// <summary>
    /// Lookups ignore case; the table is emptied on every Load.
    /// </summary>
    private Dictionary<string, DialogDataEntry> m_entries = new Dictionary<string, DialogDataEntry>(StringComparer.InvariantCultureIgnoreCase);

    private Action<DialogConversation, CharacterBase, string, string> onConversationBegin;
    private Action<CharacterConversation, bool> onConversationEnd;
    private Action onConversationCancelled;

    public DialogConversation()
    {
    }

    /// <summary>
    /// Loads the rows right away without starting anything or listening for messages.
    /// </summary>
    public DialogConversation(ConversationList.Conversation conv)
    {
        Load(conv);
    }

    public bool GetDialog(string dialogId, out DialogDataEntry entry)
    {
        entry = null;
        // A null id returns false with entry null, instead of throwing in TryGetValue.
        return dialogId != null && m_entries.TryGetValue(dialogId, out entry);
    }

    /// <summary>
    /// Starts a character's conversation unless one is running.
    /// </summary>
    public void StartConversation(CharacterConversation conversation)
    {
        if (!canStartConversation || conversation == null)
            return;

        // Set before the asynchronous load, so a second start during the wait is refused.
        m_currentConversation = conversation;
        AssetManager.GetObjectAsync<ConversationList>("ConversationList", list => BeginConversation(conversation, list));
    }

    private void BeginConversation(CharacterConversation conversation, ConversationList list)
    {
        // A missing asset or an unknown id leads to cancellation.
        ConversationList.Conversation conv = list != null ? list.GetConversationByID(conversation.dialogConversationId) : null;
        if (conv == null)
        {
            UnityEngine.Debug.LogError("[DialogConversation] Unknown conversation " + conversation.dialogConversationId);
            // Frees the slot so another start can proceed; no quest message is sent for a
            // cancelled start.
            m_currentConversation = null;
            if (onConversationCancelled != null)
                onConversationCancelled();
            return;
        }

        // Replaces the entries of whatever conversation was loaded before.
        Load(conv);

        // The key is the conversation id followed by the quest-duration suffix; with nothing
        // saved, questDuration is "".
        string durationKey = m_conversationId + GameQuestManager.kQuestDurationSave;
        string questDuration = SaveManager.LoadOrGetDefault(durationKey, string.Empty, "savefile");

        // Added once per begun conversation and removed only when a matching text-end message
        // arrives.
        MessageCenter.AddListener("VALNEBEX Text Ended", OnTextEnded);
        QuestMessage.SendBasicQuestMessage("Start Dialog", m_conversationId);
        if (onConversationBegin != null)
            onConversationBegin(this, conversation.speaker, GetQuestName(m_conversationId), questDuration);
    }

    // The running conversation's text has ended: a restarted one is offered again rather than completed.
    private void OnTextEnded(Message m)
    {
        // Text-end messages for other conversations are ignored; ids are compared ignoring case.
        if (!string.Equals(m.GetParameter<string>("Conversation ID"), m_conversationId, StringComparison.InvariantCultureIgnoreCase))
            return;

        MessageCenter.RemoveListener("VALNEBEX Text Ended", OnTextEnded);
        // Captured before the slot is cleared so the end listeners still receive it.
        CharacterConversation conversation = m_currentConversation;
        bool restart = m.GetParameter<bool>("Should Restart");
        // Cleared before the callbacks, so an end listener can start the next conversation right
        // away.
        m_currentConversation = null;

        // A restarted conversation sends no "Complete Dialog", leaving its quest task open.
        if (!restart)
            QuestMessage.SendBasicQuestMessage("Complete Dialog", m_conversationId);
        if (onConversationEnd != null)
            onConversationEnd(conversation, restart);
    }

    /// <summary>
    /// Delegates combine: a callback registered twice runs twice, and each deregistration removes
    /// one copy.
    /// </summary>
    public void RegisterForConversationBegin(Action<DialogConversation, CharacterBase, string, string> callback) { onConversationBegin += callback; }
    public void DeregisterForConversationBegin(Action<DialogConversation, CharacterBase, string, string> callback) { onConversationBegin -= callback; }
    public void RegisterForConversationEnd(Action<CharacterConversation, bool> callback) { onConversationEnd += callback; }
    public void DeregisterForConversationEnd(Action<CharacterConversation, bool> callback) { onConversationEnd -= callback; }
    public void RegisterForConversationCancelled(Action callback) { onConversationCancelled += callback; }
    public void DeregisterForConversationCancelled(Action callback) { onConversationCancelled -= callback; }

    // The name of the active quest that has a task on this conversation, if any.
    private static string GetQuestName(string conversationId)
    {
        // The first active quest with a matching task value wins; with none, the name is "".
        foreach (Quest q in GameQuestManager.activeQuests)
        {
            if (q != null && q.taskList.Exists(t => string.Equals(t.taskValue, conversationId, StringComparison.InvariantCultureIgnoreCase)))
                return q["Name"];
        }
        return string.Empty;
    }

    private void Load(ConversationList.Conversation conv)
    {
        m_entries.Clear();
        m_conversationId = conv.conversationID;
        m_startingDialogEntry = null;
        // The speaker comes from the first row only and is upper-cased, e.g. "bob" gives "BOB"; a
        // conversation with no rows gives "".
        speakerID = conv.conversationNodes.Count > 0 ? Cell(conv.conversationNodes[0], QuestScriptHeaders.kHeaderSpeakerID).ToUpperInvariant() : string.Empty;

        DialogDataEntry answerable = null;
        foreach (Dictionary<string, string> node in conv.conversationNodes)
        {
            // An empty or unknown type cell falls back to Statement, and gender falls back to N.
            DialogType type = ParseEnum(Cell(node, QuestScriptHeaders.kHeaderDialogType), DialogType.Statement);
            GenderAssociation gender = ParseEnum(Cell(node, QuestScriptHeaders.kHeaderGenderId), GenderAssociation.N);
            int option = ParseInt(node, QuestScriptHeaders.kHeaderOptionID);
            // Example: conversation "C1", line "3", option 2 and gender N give "C132"; option 0
            // adds nothing.
            string lineKey = Cell(node, QuestScriptHeaders.kHeaderConversationID) + Cell(node, QuestScriptHeaders.kHeaderLineID)
                + (option > 0 ? option.ToString() : string.Empty) + (gender != GenderAssociation.N ? gender.ToString() : string.Empty);
            string textId = Cell(node, QuestScriptHeaders.kHeaderTextID);
            // A non-empty text id takes precedence over the built line key.
            string dialogId = textId.Length > 0 ? textId : lineKey;

            // Answers attach to the last answerable row even if statements come between, and
            // answers before any answerable row are dropped. Answers never become entries or the
            // starting entry.
            if (type == DialogType.Answer)
            {
                if (answerable != null)
                    answerable.AddAnswer(ReadAnswer(node, dialogId));
                continue;
            }

            // Answerable rows get the answer-holding type; every other type, including unparsed
            // ones, gets a plain entry.
            DialogDataEntry entry = type == DialogType.Answerable ? new DialogDataAnswerable() : new DialogDataEntry();
            entry.m_dialogId = dialogId;
            entry.m_conversationId = Cell(node, QuestScriptHeaders.kHeaderConversationID);
            entry.m_lineId = Cell(node, QuestScriptHeaders.kHeaderLineID);
            entry.m_optionNumber = option;
            entry.m_genderAssociation = gender;
            entry.m_nextDialogId = Cell(node, QuestScriptHeaders.kHeaderDialogNext);
            entry.m_animation = Cell(node, QuestScriptHeaders.kHeaderAnimation);
            // An empty or unknown duration cell plays once.
            entry.m_animationDuration = ParseEnum(Cell(node, QuestScriptHeaders.kHeaderAnimationDuration), CharacterAnimator.PlayFlag.Play_Once);

            if (type == DialogType.Answerable)
                answerable = entry;
            // The first non-answer row becomes the starting entry.
            if (m_startingDialogEntry == null)
                m_startingDialogEntry = entry;
            // Stored under both keys, which coincide when there is no text id; a later row with
            // the same key overwrites an earlier one.
            m_entries[dialogId] = entry;
            m_entries[lineKey] = entry;
        }
    }

    private static DialogDataAnswer ReadAnswer(Dictionary<string, string> node, string dialogId)
    {
        DialogDataAnswer answer = new DialogDataAnswer();
        answer.m_dialogId = dialogId;
        answer.m_nextDialogId = Cell(node, QuestScriptHeaders.kHeaderDialogNext);
        answer.m_energyCost = ParseInt(node, QuestScriptHeaders.kHeaderDialogEnergyCost);
        answer.m_coinsCost = ParseInt(node, QuestScriptHeaders.kHeaderDialogCoinsCost);
        answer.m_gemsCost = ParseInt(node, QuestScriptHeaders.kHeaderDialogGemsCost);
        answer.m_energyReward = ParseInt(node, QuestScriptHeaders.kHeaderDialogEnergyReward);
        answer.m_coinsReward = ParseInt(node, QuestScriptHeaders.kHeaderDialogCoinsReward);
        answer.m_gemsReward = ParseInt(node, QuestScriptHeaders.kHeaderDialogGemsReward);
        answer.m_xpReward = ParseInt(node, QuestScriptHeaders.kHeaderDialogXPReward);
        answer.m_playerImpactValue = ParseInt(node, QuestScriptHeaders.kHeaderPlayerImpact);

        List<string> ids = new List<string>();
        // The cell reads like "bob: 5; ann:-2", which gives ids BOB and ANN with values 5 and -2.
        foreach (string impact in Cell(node, QuestScriptHeaders.kHeaderCharacterImpact).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = impact.Split(':');
            int value;
            // Malformed pairs are skipped together, so ids and values stay aligned by index.
            if (pair.Length == 2 && int.TryParse(pair[1].Trim(), out value))
            {
                ids.Add(pair[0].Trim().ToUpperInvariant());
                answer.m_characterImpactValues.Add(value);
            }
        }
        answer.m_characterImpactIds = ids.ToArray();
        return answer;
    }

    private static string Cell(Dictionary<string, string> node, string header)
    {
        string value;
        // Missing or null cells become "", so callers never receive null.
        return node.TryGetValue(header, out value) && value != null ? value : string.Empty;
    }

    private static int ParseInt(Dictionary<string, string> node, string header)
    {
        int value;
        // A failed parse leaves 0, so "", "abc" and "1.5" all give 0.
        int.TryParse(Cell(node, header), out value);
        return value;
    }

    private static T ParseEnum<T>(string text, T fallback) where T : struct
    {
        T value;
        // Matching ignores case; a numeric string such as "7" also parses, even when no member has
        // that value.
        return Enum.TryParse<T>(text, true, out value) ? value : fallback;
    }
}
