using System;
using UnityEngine;
using elveNex;

// Summary:
//     The is the main VALNEBEX manager for controlling the VALNEBEX buttons and the VALNEBEX
//     panel, also holds the VALNEBEX conversation and other message queues.
public class VALNEBEXManager : MonoBehaviour
{
    // This string identifies data in player data that saves whether this object
    // is currently active or not.
    public const string kVALNEBEXActiveSaveKey = "VALNEBEX active";

    // These strings are used to write to the savefile the items that are currently
    // being displayed by the VALNEBEX Manager.
    private const string kCurrentPriority1SaveKey = "current priority 1 message";
    private const string kCurrentPriority2SaveKey = "current priority 2 message";
    private const string kCurrentPriority3SaveKey = "current priority 3 message";
    private const string kCurrentPriority4SaveKey = "current priority 4 message";
    private const string kCurrentPriority5SaveKey = "current priority 5 message";

    // This string is used to write to the savefile all the items that are in the
    // queue when the game was last saved.
    private const string kDisplayMessagesSaveKey = "VALNEBEX Manager display messages";

    // This is the length of time that the VALNEBEX Manager pauses when transitioning
    // from one message to the next, so that there is noticeable difference between
    // when the two messages are switching.
    private const float kDisplayMessageDelay = 0.25f;

    // Summary:
    //     This is a generic container that holds everything that is waiting within
    //     the VALNEBEX.
    [Serializable]
    public class GenericMessage
    {
        // The id of the message object.
        public string m_messageID;

        // What type of message this is.
        public VALNEBEXManager.GenericMessageType m_messageType;

        // The actual message object.
        public System.Object m_messageObject;

        // An extra message object that can come along with this item.
        public System.Object m_complimentaryMessageObject;
    }

    // Summary:
    //   A simple, serializable object that is used for saving the minimal amount
    //   of information to the savefile about a message in the queue.
    [Serializable]
    public class GenericMessageSaveObject : System.Runtime.Serialization.ISerializable
    {
        public string m_messageID;
        public VALNEBEXManager.GenericMessageType m_messageType;

        public GenericMessageSaveObject()
        { }

        // Summary:
        //   Loads the members of this object from a info container.
        //
        // Parameters:
        //   info - the info container to load from
        public GenericMessageSaveObject(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The type is read back as an int and cast, so renumbering or reordering
            // GenericMessageType changes what older saves load as.
            this.m_messageID = info.GetString("messageID");
            this.m_messageType = (VALNEBEXManager.GenericMessageType)info.GetInt32("messageType");
        }

        // Summary:
        //   Streams the members of this object to the provided info container.
        //
        // Parameters:
        //   info - the info container to load from
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("messageID", this.m_messageID);
            // Written as int to match the constructor; the keys "messageID" and "messageType" must
            // match on both sides.
            info.AddValue("messageType", (int)this.m_messageType);
        }
    }

    // Summary:
    //   This enum defines the different types of messages that can be in the VALNEBEX Queue.
    [Serializable]
    public enum GenericMessageType
    {
        /// <summary>
        /// Saves keep these as ints, so new values must go at the end to keep older saves readable.
        /// </summary>
        VALNEBEXText,
        NewsFeed,
        NewFriend,
        AchievementProgress,
        RelationshipProgress,
        RelationshipComplete,
        QuestComplete,
        AchievementComplete
    }

    // Singleton member.
    public static VALNEBEXManager instance
    {
        get;
        private set;
    }

    // The layer that VALNEBEX messages will compete within, comparatively with other systems.
    public int PrioritizedActionPriority
    {
        get { return this.m_PrioritizedActionPriority; }
    }

    // Whether or not this object is activated and can contribute to VALNEBEX.  Use
    // ActivateVALNEBEX() to set this to true.
    public bool VALNEBEXActive
    {
        get;
        private set;
    }

    // Whether or not there are messages in the any of the message queues.
    public bool hasCurrentMessage
    {
        get
        {
            // True if any slot is filled or any queue has items, even when nothing is on screen.
            return (m_currentPriority1Message != null || m_incomingTexts.Count > 0 ||
                m_currentPriority2Message != null || m_incomingNewFriends.Count > 0 ||
                m_currentPriority3Message != null || m_incomingProgress.Count > 0 ||
                m_currentPriority4Message != null || m_incomingCompletions.Count > 0 ||
                m_currentPriority5Message != null || m_incomingNewsfeeds.Count > 0);
        }
    }

    // Whether the VALNEBEX Panel is currently visible.
    public bool IsFlyoutShowing
    {
        get
        {
            // Differs from hasCurrentMessage: true only while a flyout is actually up.
            return m_priority1Displaying || m_priority2Displaying ||
                   m_priority3Displaying || m_priority4Displaying ||
                   m_priority5Displaying;
        }
    }

    public bool IsVALNEBEXFlyoutActive(int otherPriority)
    {
        // True when a pending message would outrank another system's priority, or when a flyout is
        // already on screen.
        return (hasCurrentMessage && MainUI.instance.IsFirstActionPriorityLesserThan(otherPriority, m_PrioritizedActionPriority))
            || IsFlyoutShowing;
    }

    // The VALNEBEX Buttons game object.
    [SerializeField]
    private GameObject m_VALNEBEXButtons;

    // The animator of said game object.
    private Animator m_VALNEBEXButtonAnimator;

    // The object used for animating the Relationship Tier up display.
    [SerializeField]
    private CompletionFlyout m_completionFlyout;

    // The animator for the above.
    private Animator m_completionFlyoutAnimator;

    // The object used for animating the provocateur indicator FX.
    [SerializeField]
    private ChatIndicatorFlyout m_chatIndicatorFlyout;

    // The animator for the above.
    private Animator m_chatIndicatorFlyoutAnimator;

    // The object used for animating the progress indicator FX.
    [SerializeField]
    private ProgressFlyout m_progressFlyout;

    // The animator for the above.
    private Animator m_progressFlyoutAnimator;

    // The object used for animating the costar indicator FX.
    [SerializeField]
    private NewFriendFlyout m_newFriendFlyout;

    // The animator for the above.
    private Animator m_newFriendFlyoutAnimator;

    // The object used for animating the newsfeed indicator FX.
    [SerializeField]
    private NewsfeedFlyout m_newsfeedFlyout;

    // The animator for the above.
    private Animator m_newsfeedFlyoutAnimator;

    // Reference to the text display panel, facilitates pushed conversations.
    [SerializeField]
    private VALNEBEXTextUI m_VALNEBEXTextUI;

    // Reference to the dorm uilties, facilitates drawer open commands.
    [SerializeField]
    private DormMenu m_DormMenuUI;

    // The layer that VALNEBEX messages will compete within, comparatively with other systems.
    [SerializeField]
    private int m_PrioritizedActionPriority = 3;

    public bool showDebug;

    // The queue for all incoming relationship provocateur messages.
    private System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage> m_incomingTexts =
        new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();

    // The queue for all incoming relationship costar messages.
    private System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage> m_incomingNewFriends =
        new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();

    // The queue for all incoming progress messages (Achievements or relationship milestones).
    private System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage> m_incomingProgress =
        new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();

    // The queue for all incoming logistic messages (Achievements, Quests, and relationship tier ups).
    private System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage> m_incomingCompletions =
        new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();

    // The queue for all incoming newsfeeds.
    private System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage> m_incomingNewsfeeds =
        new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();

    // The current messages being displayed of the appropriate types.
    private VALNEBEXManager.GenericMessage m_currentPriority1Message = null;
    private bool m_priority1Displaying = false;
    private VALNEBEXManager.GenericMessage m_currentPriority2Message = null;
    private bool m_priority2Displaying = false;
    private VALNEBEXManager.GenericMessage m_currentPriority3Message = null;
    private bool m_priority3Displaying = false;
    private VALNEBEXManager.GenericMessage m_currentPriority4Message = null;
    private bool m_priority4Displaying = false;
    private VALNEBEXManager.GenericMessage m_currentPriority5Message = null;
    private bool m_priority5Displaying = false;

    // Whether or not this object is currently allowing pushed items to pop up in
    // the VALNEBEX Panel.
    private bool m_accepting = false;

    // This variable is to help avoid weirdness involving re-creating openings on
    // each room entry, and deciding between re-animating the FX or keeping the
    // player waiting.
    private VALNEBEXManager.GenericMessage m_CurrentVisibleMessage = null;

    // Whether or not the VALNEBEXButtons are currently visible.
    private bool m_VALNEBEXEnabled = false;

    // Whether Load() is currently restoring from the savefile; writes wait until it ends.
    private bool m_loading = false;

    // Whether a write was held back while loading.
    private bool m_saveHeld = false;

    // Unity's Awake function, sets the appropriate singleton, hooks into various
    // game events, and validates the VALNEBEX button and panel components reference.
    protected void Awake()
    {
        // The singleton is set in Awake so other objects can push messages before Start runs.
        VALNEBEXManager.instance = this;

        // These conversation and text display callbacks are not removed in OnDestroy.
        World.instance.conversation.RegisterForConversationBegin(
            this.OnConversationBegin);
        VALNEBEXText.instance.RegisterForOnTextDisplayBegin(
            this.OnTextDisplayBegin);
        MessageCenter.AddListener("Room Enter",
            this.OnRoomEnter);
        MessageCenter.AddListener("Room Exit",
            this.OnRoomExit);
        MessageCenter.AddListener("Options_Opened",
            this.OnFullScreenMenuOpened);
        MessageCenter.AddListener("Shop_Opened",
            this.OnFullScreenMenuOpened);
        MessageCenter.AddListener("MotD_Opened",
            this.OnFullScreenMenuOpened);
        MessageCenter.AddListener("Closet_Opened",
            this.OnFullScreenMenuOpened);

        // If we've assigned the VALNEBEX games objects properly in the editor, grab their animator components in the scene
        if (null != m_VALNEBEXButtons)
        {
            m_VALNEBEXButtonAnimator = m_VALNEBEXButtons.GetComponent<Animator>();
            if (m_VALNEBEXButtonAnimator == null)
            {
                Debug.LogError("VALNEBEXManager::Awake - VALNEBEX Buttons does not have an Animator Component!");
            }
        }
        else
        {
            Debug.LogError("VALNEBEXManager::Awake - VALNEBEX Buttons is null!  Please assign something to VALNEBEX Buttons!");
        }

        if (null != m_completionFlyout)
        {
            m_completionFlyoutAnimator = m_completionFlyout.gameObject.GetComponent<Animator>();
            if (m_completionFlyoutAnimator == null)
            {
                Debug.LogError("VALNEBEXManager::Awake - Quest Completion Flyout does not have an Animator Component!");
            }
        }
        else
        {
            Debug.LogError("VALNEBEXManager::Awake - Quest Completion Flyout is null!  Please assign something to Quest Completion Flyout!");
        }

        if (null != m_chatIndicatorFlyout)
        {
            m_chatIndicatorFlyoutAnimator = m_chatIndicatorFlyout.gameObject.GetComponent<Animator>();
            if (m_chatIndicatorFlyoutAnimator == null)
            {
                Debug.LogError("VALNEBEXManager::Awake - Chat Indicator Flyout does not have an Animator Component!");
            }
        }
        else
        {
            Debug.LogError("VALNEBEXManager::Awake - Chat Indicator Flyout is null!  Please assign something to Chat Indicator Flyout!");
        }

        if (null != m_progressFlyout)
        {
            m_progressFlyoutAnimator = m_progressFlyout.gameObject.GetComponent<Animator>();
            if (m_progressFlyoutAnimator == null)
            {
                Debug.LogError("VALNEBEXManager::Awake - Progress Flyout does not have an Animator Component!");
            }
        }
        else
        {
            Debug.LogError("VALNEBEXManager::Awake - Progress Flyout is null!  Please assign something to Chat Indicator Flyout!");
        }

        if (null != m_newFriendFlyout)
        {
            m_newFriendFlyoutAnimator = m_newFriendFlyout.gameObject.GetComponent<Animator>();
            if (m_newFriendFlyoutAnimator == null)
            {
                Debug.LogError("VALNEBEXManager::Awake - New Friend Flyout does not have an Animator Component!");
            }
        }
        else
        {
            Debug.LogError("VALNEBEXManager::Awake - New Friend Flyout is null!  Please assign something to Chat Indicator Flyout!");
        }

        if (null != m_newsfeedFlyout)
        {
            m_newsfeedFlyoutAnimator = m_newsfeedFlyout.gameObject.GetComponent<Animator>();
            if (m_newsfeedFlyoutAnimator == null)
            {
                Debug.LogError("VALNEBEXManager::Awake - New Friend Flyout does not have an Animator Component!");
            }
        }
        else
        {
            Debug.LogError("VALNEBEXManager::Awake - New Friend Flyout is null!  Please assign something to Chat Indicator Flyout!");
        }

        // And that the VALNEBEX Text Panel has a UI Reference
        if (null == m_VALNEBEXTextUI)
        {
            Debug.LogError("VALNEBEXManager::Awake - VALNEBEX Text UI is null!  Please assign something to VALNEBEX Text UI!");
        }
    }

    // Unity's OnDestroy() function, de-registers the message center listeners
    // that we registered for in Awake().
    private void OnDestroy()
    {
        MessageCenter.RemoveListener("Room Enter",
            this.OnRoomEnter);
        MessageCenter.RemoveListener("Room Exit",
            this.OnRoomExit);
        MessageCenter.RemoveListener("Options_Opened",
            this.OnFullScreenMenuOpened);
        MessageCenter.RemoveListener("Shop_Opened",
            this.OnFullScreenMenuOpened);
        MessageCenter.RemoveListener("MotD_Opened",
            this.OnFullScreenMenuOpened);
        MessageCenter.RemoveListener("Closet_Opened",
            this.OnFullScreenMenuOpened);
    }

    // Unity's Start() function, loads in the VALNEBEX queues and contents from the
    // savefile, and registers the VALNEBEX with the Main UI prioritized close action.
    private void Start()
    {
        // Load runs before the close action is registered; its pushes call DisplayMessage, which
        // depends on the other singletons already being set up.
        Load();
        // Main UI calls DisplayMessage at this priority when its UI closes, which is how blocked
        // messages are retried.
        MainUI.instance.RegisterOnUIClosePrioritizedAction(
            new MainUI.PrioritizedAction(
                m_PrioritizedActionPriority,
                this.DisplayMessage));
    }

    // Summary:
    //   Pushes a conversation to the display queue, with the intent that it is
    //   a provocateur text message from a character.
    //
    // Parameters:
    //   conversationItem - the conversation item to be displayed
    //
    // Returns:
    //   void
    public void PushVALNEBEXText(ConversationList.Conversation conversationItem)
    {
        if (conversationItem == null)
        {
            return;
        }

        // A text is dropped if the same conversation id, ignoring case, is already shown by the
        // text panel, queued there, held in the priority 1 slot or waiting in the text queue, so
        // each conversation appears at most once.
        if (VALNEBEXText.instance.currentConversation != null)
        {
            if (VALNEBEXText.instance.currentConversation.conversationID.Equals(conversationItem.conversationID,
                StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
        }

        // This check matches by reference, unlike the id checks around it.
        if (VALNEBEXText.instance.queuedTextConversations.Contains(conversationItem))
        {
            return;
        }

        if (m_currentPriority1Message != null)
        {
            ConversationList.Conversation convo = m_currentPriority1Message.m_messageObject
                as ConversationList.Conversation;
            if (convo != null)
            {
                if (convo.conversationID.Equals(conversationItem.conversationID,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
            }
        }

        // Searching a copy of the queue leaves its order unchanged.
        GenericMessage[] msgArr = m_incomingTexts.ToArray();
        if (msgArr != null)
        {
            for (int i = 0; i < msgArr.Length; ++i)
            {
                ConversationList.Conversation convo = msgArr[i].m_messageObject
                    as ConversationList.Conversation;
                if (convo != null)
                {
                    if (convo.conversationID.Equals(conversationItem.conversationID,
                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                }
            }
        }

        GenericMessage msg = new GenericMessage();
        msg.m_messageID = conversationItem.conversationID;
        msg.m_messageType = GenericMessageType.VALNEBEXText;
        msg.m_messageObject = conversationItem;
        // Every push saves before trying to display, so the new item survives a quit even if it
        // cannot be shown yet.
        m_incomingTexts.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Pushes a newsfeed item to the display queue, messages will generally be
    //   from characters or other in-universe sources.
    //
    // Parameters:
    //   newsfeedItem - the newsfeed object to be displayed
    //
    // Returns:
    //   void
    public void PushNewsFeed(NewsfeedData newsfeedItem)
    {
        GenericMessage msg = new GenericMessage();
        // Newsfeeds are keyed by source id and are never checked for duplicates, so pushing the
        // same item twice shows it twice.
        msg.m_messageID = newsfeedItem.m_SourceID;
        msg.m_messageType = GenericMessageType.NewsFeed;
        msg.m_messageObject = newsfeedItem;
        m_incomingNewsfeeds.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Pushes a costar relationship type message (new friend) to the display
    //   queue.  The message is derived from the relationship object, which
    //   contains various pieces about the relationship's current state.
    //
    // Parameters:
    //   relationship - the New Relationship object to be displayed
    //
    // Returns:
    //   void
    public void PushNewFriend(NPCRelationship relationship)
    {
        // No duplicate check is made for new friends, progress or completions; each push adds
        // another entry.
        GenericMessage msg = new GenericMessage();
        msg.m_messageID = relationship.relationshipAsset.m_NPCID;
        msg.m_messageType = GenericMessageType.NewFriend;
        msg.m_messageObject = relationship;
        m_incomingNewFriends.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Pushes an Achievement type progress message to the display queue.  The
    //   message is derived from the Achievement object, which contains various
    //   elements about the Achievement and its current state.
    //
    // Parameters:
    //   achievement - the Achievement object to be displayed
    //
    // Returns:
    //   void
    public void PushAchievementProgress(Achievement achievement)
    {
        GenericMessage msg = new GenericMessage();
        msg.m_messageID = achievement.achievementID;
        msg.m_messageType = GenericMessageType.AchievementProgress;
        msg.m_messageObject = achievement;
        m_incomingProgress.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Pushes a Relationship type progress message to the display queue.  The
    //   message is derived from the Relationship object, and its current state.
    //
    // Parameters:
    //   relationship - the Relationship object to be displayed
    //
    // Returns:
    //   void
    public void PushRelationshipProgress(NPCRelationship relationship)
    {
        GenericMessage msg = new GenericMessage();
        msg.m_messageID = relationship.relationshipAsset.m_NPCID;
        msg.m_messageType = GenericMessageType.RelationshipProgress;
        msg.m_messageObject = relationship;
        // The tier is captured at push time, so the flyout shows the tier as it was when progress
        // was made, not the tier when it is shown.
        msg.m_complimentaryMessageObject = relationship.currentTier;
        m_incomingProgress.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Pushes a relationship completion message to the display queue.  The message
    //   is derived from the relationship object and its tier up.
    //
    // Parameters:
    //   relationship - the New Relationship object to be displayed
    //
    // Returns:
    //   void
    public void PushRelationshipCompletion(NPCRelationship relationship)
    {
        GenericMessage msg = new GenericMessage();
        msg.m_messageID = relationship.relationshipAsset.m_NPCID;
        msg.m_messageType = GenericMessageType.RelationshipComplete;
        msg.m_messageObject = relationship;
        // Stored as the tier at completion time; the completion flyout unboxes it as an int.
        msg.m_complimentaryMessageObject = relationship.currentTier;
        m_incomingCompletions.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Pushes a Quest Completion message to the display queue.  The message is
    //   derived from the quest object that has just been completed.
    //
    // Parameters:
    //   quest - the Quest object to be displayed
    //
    // Returns:
    //   void
    public void PushQuestCompletion(elveNex.Quest quest)
    {
        GenericMessage msg = new GenericMessage();
        msg.m_messageID = quest.questKey;
        msg.m_messageType = GenericMessageType.QuestComplete;
        msg.m_messageObject = quest;
        m_incomingCompletions.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Pushes an Achievement Completion message to the display queue.  The message
    //   is derived from the Achievement object that has just been completed.
    //
    // Parameters:
    //   achievement - the Achievement object to be displayed
    //
    // Returns:
    //   void
    public void PushAchievementCompletion(Achievement achievement)
    {
        GenericMessage msg = new GenericMessage();
        msg.m_messageID = achievement.achievementID;
        msg.m_messageType = GenericMessageType.AchievementComplete;
        msg.m_messageObject = achievement;
        m_incomingCompletions.Enqueue(msg);
        Save();
        DisplayMessage();
    }

    // Summary:
    //   Utility function, checks to see if the currently loaded scene is the Dorm Room.
    //
    // Returns:
    //   whether the player's dorm is loaded
    private bool IsCurrentRoomDormRoom()
    {
        if (!World.instance.currentRoom)
        {
            return false;
        }

        return World.instance.currentRoom.name.Equals("Player_Dorm",
            StringComparison.InvariantCultureIgnoreCase);
    }

    // Summary:
    //   The Display Message function gets the next item in the player facing queue
    //   and tries to display it.  Based on several conditions such as whether
    //   the player is in a room and what other UI might be active, the function
    //   may fail to display the message.
    //
    // Returns:
    //   void
    private void DisplayMessage()
    {
        // Any conversation, text display, dialog, newsfeed window, full-screen panel or popup
        // blocks display entirely; the message stays queued and is retried on the next call, such
        // as the Main UI close action registered in Start.
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation
            || MainUI.instance.IsDialogShowingXUP || MainUI.instance.IsDialogQueuedXUP
            || NewsfeedWindow.instance.IsVisible || MainUI.instance.IsAFullScreenPanelActive
            || GenericMessagePopup.instance.isDisplayingMessage)
        {
            return;
        }

        // In the dorm, a pending message first asks the dorm menu to close and returns; nothing is
        // dequeued or shown until a later call finds the menu closed and hidden.
        if (IsCurrentRoomDormRoom() && !m_DormMenuUI.IsMenuClosedAndHidden
            && this.hasCurrentMessage)
        {
            MessageCenter.PushMessage("Close Dorm Menu UI");
            return;
        }

        if (m_currentPriority1Message == null && m_incomingTexts.Count > 0)
        {
            // Slots are filled in strict priority order and only one slot is filled per call, so a
            // waiting text always wins over new friends, progress, completions and newsfeeds that
            // arrived earlier.
            m_currentPriority1Message = m_incomingTexts.Dequeue();
        }
        else if (m_currentPriority2Message == null && m_incomingNewFriends.Count > 0)
        {
            m_currentPriority2Message = m_incomingNewFriends.Dequeue();
        }
        else if (m_currentPriority3Message == null && m_incomingProgress.Count > 0)
        {
            m_currentPriority3Message = m_incomingProgress.Dequeue();
        }
        else if (m_currentPriority4Message == null && m_incomingCompletions.Count > 0)
        {
            m_currentPriority4Message = m_incomingCompletions.Dequeue();
        }
        else if (m_currentPriority5Message == null && m_incomingNewsfeeds.Count > 0)
        {
            m_currentPriority5Message = m_incomingNewsfeeds.Dequeue();
        }
        // Runs even when nothing was dequeued, so a message that was hidden by a room change or
        // menu is shown again on the next call.
        DisplayCurrentMessage();

        if (VALNEBEXActive)
        {
            // The buttons and the message flyout never show together, and the buttons always stay
            // hidden in the dorm.
            if (this.hasCurrentMessage || this.IsCurrentRoomDormRoom())
            {
                this.HideVALNEBEXButtons();
            }
            else
            {
                this.DisplayVALNEBEXButtons();
            }
        }
    }

    // Summary:
    //   Called by the indicator FX scripts when the provocateur text message
    //   indicator has ended, so that we can reset state control.
    //
    // Returns:
    //   void
    public void OnAcceptedText()
    {
        if (m_currentPriority1Message != null)
        {
            if (m_currentPriority1Message.m_messageType == GenericMessageType.VALNEBEXText ||
                m_currentPriority1Message.m_messageType == GenericMessageType.NewsFeed)
            {
                ConversationList.Conversation convo = m_currentPriority1Message.m_messageObject
                    as ConversationList.Conversation;
                if (convo != null)
                {
                    // The conversation is handed to the text panel only when it is accepted; a
                    // NewsFeed type in this slot passes the type check but is dropped if it holds
                    // no conversation.
                    VALNEBEXText.instance.QueueNewText(convo, false);
                }
            }
        }

        // Clearing the visible message lets the next display call pick a new message instead of
        // redrawing this one.
        m_CurrentVisibleMessage = null;
        m_currentPriority1Message = null;
        m_priority1Displaying = false;

        // Saving after the slot is cleared keeps the accepted message out of the savefile so it is
        // not shown again after a reload.
        MessageCenter.PushMessage("Hiding VALNEBEX Panel Flyout");
        Save();
        MessageCenter.PushMessage("Update Window Layering");
    }

    // Summary:
    //   Called by the indicator FX scripts when the costar relationship message
    //   indicator has ended, so that we can reset state control.
    //
    // Returns:
    //   void
    public void OnAcceptedNewFriend()
    {
        if (m_currentPriority2Message != null)
        {
            if (m_currentPriority2Message.m_messageType != GenericMessageType.NewFriend)
            {
                Debug.LogError("VALNEBEXManager::OnAcceptedNewFriend - Current Priority 2 Message is not a New Friend!");
            }
        }

        m_CurrentVisibleMessage = null;
        m_currentPriority2Message = null;
        m_priority2Displaying = false;

        MessageCenter.PushMessage("Hiding VALNEBEX Panel Flyout");
        Save();
        MessageCenter.PushMessage("Update Window Layering");
    }

    // Summary:
    //   Called by the indicator FX scripts when the progress message indicator
    //   has ended, so that we can reset state control.
    //
    // Returns:
    //   void
    public void OnAcceptedProgress()
    {
        if (m_currentPriority3Message != null)
        {
            if (m_currentPriority3Message.m_messageType != GenericMessageType.AchievementProgress &&
                m_currentPriority3Message.m_messageType != GenericMessageType.RelationshipProgress)
            {
                Debug.LogError("VALNEBEXManager::OnAcceptedProgress - Current Priority 3 Message is not an Achievement or a Relationship!");
            }
        }

        m_CurrentVisibleMessage = null;
        m_currentPriority3Message = null;
        m_priority3Displaying = false;

        MessageCenter.PushMessage("Hiding VALNEBEX Panel Flyout");
        Save();
        MessageCenter.PushMessage("Update Window Layering");
    }

    // Summary:
    //   Called by the indicator FX scripts when the logistic message indicator
    //   has ended, so that we can reset state control.
    //
    // Returns:
    //   void
    public void OnAcceptedCompletion()
    {
        if (m_currentPriority4Message != null)
        {
            if (m_currentPriority4Message.m_messageType == GenericMessageType.QuestComplete)
            {
                elveNex.Quest quest = m_currentPriority4Message.m_messageObject
                    as elveNex.Quest;
                if (quest != null)
                {
                    // The quest is completed only when the player accepts its completion flyout,
                    // not when the message is pushed.
                    quest.Complete();
                }
                // Sent even when the message object is not a quest, as long as the type is
                // QuestComplete.
                MessageCenter.PushMessage("Quest Reward Collected");
            }
            else if (m_currentPriority4Message.m_messageType != GenericMessageType.AchievementComplete &&
                m_currentPriority4Message.m_messageType != GenericMessageType.RelationshipComplete)
            {
                Debug.LogError("VALNEBEXManager::OnAcceptedCompletion - Current Priority 4 Message is not a Quest or an Achievement!");
            }
        }

        m_CurrentVisibleMessage = null;
        m_currentPriority4Message = null;
        m_priority4Displaying = false;

        MessageCenter.PushMessage("Hiding VALNEBEX Panel Flyout");
        Save();
        MessageCenter.PushMessage("Update Window Layering");
    }

    // Summary:
    //   Called by the indicator FX scripts when the progress message newsfeed has
    //   has ended, so that we can display the restult.
    //
    // Returns:
    //   void
    public void OnAcceptedNewsfeed()
    {
        NewsfeedData newsfeed = null;
        if (m_currentPriority5Message != null)
        {
            if (m_currentPriority5Message.m_messageType == GenericMessageType.NewsFeed)
            {
                newsfeed = m_currentPriority5Message.m_messageObject
                    as NewsfeedData;
                if (newsfeed != null)
                {
                    // Opening the newsfeed window takes the place of the layering update; the
                    // update is sent only when no window was opened.
                    NewsfeedWindow.instance.Initialize(newsfeed);
                }
            }
        }

        m_CurrentVisibleMessage = null;
        m_currentPriority5Message = null;
        m_priority5Displaying = false;

        MessageCenter.PushMessage("Hiding VALNEBEX Panel Flyout");
        Save();
        if (newsfeed == null)
        {
            MessageCenter.PushMessage("Update Window Layering");
        }
    }

    // Summary:
    //   Loads various VALNEBEX variables, containers, and the current queue from
    //   the savefile.
    //
    // Returns:
    //   void
    private void Load()
    {
        // Load in if this manager is currently active or not.
        m_loading = true;
        VALNEBEXActive = SaveManager.Load<bool>(kVALNEBEXActiveSaveKey, "savefile");
        // A saved active flag is applied only outside the dorm; in the dorm VALNEBEXActive is still
        // true but ActivateVALNEBEX returns early, so the buttons are not shown here.
        if (VALNEBEXActive && !World.instance.IsLastSavedRoomThePlayerDorm)
        {
            ActivateVALNEBEX();
        }

        // Empty out the priority member variables, in case this is not the first time
        // this function has been invoked (meaning that we are loading in over a
        // previous session).
        m_currentPriority1Message = null;
        m_currentPriority2Message = null;
        m_currentPriority3Message = null;
        m_currentPriority4Message = null;
        m_currentPriority5Message = null;

        // Clear out the message container objects, or create them if they are null.
        if (m_incomingTexts != null)
        {
            m_incomingTexts.Clear();
        }
        else
        {
            m_incomingTexts = new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();
        }

        if (m_incomingNewFriends != null)
        {
            m_incomingNewFriends.Clear();
        }
        else
        {
            m_incomingNewFriends = new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();
        }

        if (m_incomingProgress != null)
        {
            m_incomingProgress.Clear();
        }
        else
        {
            m_incomingProgress = new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();
        }

        if (m_incomingCompletions != null)
        {
            m_incomingCompletions.Clear();
        }
        else
        {
            m_incomingCompletions = new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();
        }

        if (m_incomingNewsfeeds != null)
        {
            m_incomingNewsfeeds.Clear();
        }
        else
        {
            m_incomingNewsfeeds = new System.Collections.Generic.Queue<VALNEBEXManager.GenericMessage>();
        }

        // Load in and devolve the messages back to native objects being displayed by the VALNEBEX.
        if (SaveManager.HasData(kCurrentPriority1SaveKey, "savefile"))
        {
            // Text conversations are not restored from the savefile.
            GenericMessageSaveObject msgObj =
                SaveManager.Load<GenericMessageSaveObject>(kCurrentPriority1SaveKey,
                "savefile");
        }

        if (SaveManager.HasData(kCurrentPriority2SaveKey, "savefile"))
        {
            GenericMessageSaveObject msgObj =
                SaveManager.Load<GenericMessageSaveObject>(kCurrentPriority2SaveKey,
                "savefile");

            // Saved messages store only an id and a type, so each is looked up again; one whose
            // relationship, achievement or newsfeed no longer exists is dropped.
            NPCRelationship relationship = RelationshipManager.instance[msgObj.m_messageID];
            if (relationship != null)
            {
                // Restored slot items are pushed back into the queues rather than the slots, and
                // each push tries to display; the savefile is written once loading ends.
                this.PushNewFriend(relationship);
            }
        }

        // A saved relationship completion in slot 4 falls through both branches below, so it is
        // not restored.
        if (SaveManager.HasData(kCurrentPriority3SaveKey, "savefile"))
        {
            GenericMessageSaveObject msgObj =
                SaveManager.Load<GenericMessageSaveObject>(kCurrentPriority3SaveKey,
                "savefile");
            if (msgObj.m_messageType == GenericMessageType.AchievementProgress)
            {
                Achievement achievement = AchievementManager.instance[msgObj.m_messageID];
                if (achievement != null)
                {
                    this.PushAchievementProgress(achievement);
                }
            }
            else if (msgObj.m_messageType == GenericMessageType.RelationshipProgress)
            {
                NPCRelationship relationship = RelationshipManager.instance[msgObj.m_messageID];
                if (relationship != null)
                {
                    this.PushRelationshipProgress(relationship);
                }
            }
        }

        if (SaveManager.HasData(kCurrentPriority4SaveKey, "savefile"))
        {
            GenericMessageSaveObject msgObj =
                SaveManager.Load<GenericMessageSaveObject>(kCurrentPriority4SaveKey,
                "savefile");
            if (msgObj.m_messageType == GenericMessageType.QuestComplete)
            {
                // Quest completion messages are not restored from the savefile
            }
            else if (msgObj.m_messageType == GenericMessageType.AchievementComplete)
            {
                Achievement achievement = AchievementManager.instance[msgObj.m_messageID];
                if (achievement != null)
                {
                    this.PushAchievementCompletion(achievement);
                }
            }
        }

        if (SaveManager.HasData(kCurrentPriority5SaveKey, "savefile"))
        {
            GenericMessageSaveObject msgObj =
                SaveManager.Load<GenericMessageSaveObject>(kCurrentPriority5SaveKey,
                "savefile");
            if (msgObj.m_messageType == GenericMessageType.NewsFeed)
            {
                NewsfeedData newsfeed = NewsfeedManager.instance.GetData(msgObj.m_messageID);
                if (newsfeed != null)
                {
                    this.PushNewsFeed(newsfeed);
                }
            }
        }

        // Saving is held back while loading, so this key is still intact when read here.
        if (SaveManager.HasData(kDisplayMessagesSaveKey, "savefile"))
        {
            GenericMessageSaveObject[] msgArr = SaveManager.Load<GenericMessageSaveObject[]>(
                kDisplayMessagesSaveKey, "savefile");
            // Restored items come back grouped by queue in saved order: texts, new friends,
            // progress, completions, then newsfeeds.
            for (int i = 0; i < msgArr.Length; i++)
            {
                switch (msgArr[i].m_messageType)
                {
                case GenericMessageType.VALNEBEXText:
                    // Text conversations are not restored from the savefile
                    break;
                case GenericMessageType.NewsFeed:
                    NewsfeedData newsfeed = NewsfeedManager.instance.GetData(msgArr[i].m_messageID);
                    if (newsfeed != null)
                    {
                        this.PushNewsFeed(newsfeed);
                    }
                    break;
                case GenericMessageType.NewFriend:
                    NPCRelationship newFriend = RelationshipManager.instance[msgArr[i].m_messageID];
                    if (newFriend != null)
                    {
                        this.PushNewFriend(newFriend);
                    }
                    break;
                case GenericMessageType.AchievementProgress:
                    Achievement progAchievement = AchievementManager.instance[msgArr[i].m_messageID];
                    if (progAchievement != null)
                    {
                        this.PushAchievementProgress(progAchievement);
                    }
                    break;
                case GenericMessageType.RelationshipProgress:
                    NPCRelationship progRelationship = RelationshipManager.instance[msgArr[i].m_messageID];
                    if (progRelationship != null)
                    {
                        this.PushRelationshipProgress(progRelationship);
                    }
                    break;
                // Neither quest completions nor relationship completions are restored from the
                // queue; RelationshipComplete has no case here.
                case GenericMessageType.QuestComplete:
                    // Quest completion messages are not restored from the savefile
                    break;
                case GenericMessageType.AchievementComplete:
                    Achievement compAchievement = AchievementManager.instance[msgArr[i].m_messageID];
                    if (compAchievement != null)
                    {
                        this.PushAchievementCompletion(compAchievement);
                    }
                    break;
                }
            }
        }

        m_loading = false;
        if (m_saveHeld)
        {
            m_saveHeld = false;
            Save();
        }
    }

    // Summary:
    //   Saves various VALNEBEX variables, member object, and the current queue to
    //   the savefile.
    //
    // Returns:
    //   void
    private void Save()
    {
        if (m_loading)
        {
            m_saveHeld = true;
            return;
        }

        // Save out whether or not this manager is active
        SaveManager.Save(kVALNEBEXActiveSaveKey, VALNEBEXActive, "savefile");

        // Save off the first item in each category
        if (m_currentPriority1Message != null)
        {
            GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
            msgObj.m_messageID = m_currentPriority1Message.m_messageID;
            msgObj.m_messageType = m_currentPriority1Message.m_messageType;
            // Stored through ISerializable, so only the id and the type as an int reach the
            // savefile; the message objects are looked up again on load.
            SaveManager.Save(kCurrentPriority1SaveKey, (System.Runtime.Serialization.ISerializable)msgObj,
                "savefile");
        }
        else
        {
            // The key is deleted for an empty slot so a stale item is not restored on the next
            // load.
            SaveManager.Delete(kCurrentPriority1SaveKey, "savefile");
        }

        if (m_currentPriority2Message != null)
        {
            GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
            msgObj.m_messageID = m_currentPriority2Message.m_messageID;
            msgObj.m_messageType = m_currentPriority2Message.m_messageType;
            SaveManager.Save(kCurrentPriority2SaveKey, (System.Runtime.Serialization.ISerializable)msgObj,
                "savefile");
        }
        else
        {
            SaveManager.Delete(kCurrentPriority2SaveKey, "savefile");
        }

        if (m_currentPriority3Message != null)
        {
            GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
            msgObj.m_messageID = m_currentPriority3Message.m_messageID;
            msgObj.m_messageType = m_currentPriority3Message.m_messageType;
            SaveManager.Save(kCurrentPriority3SaveKey, (System.Runtime.Serialization.ISerializable)msgObj,
                "savefile");
        }
        else
        {
            SaveManager.Delete(kCurrentPriority3SaveKey, "savefile");
        }

        if (m_currentPriority4Message != null)
        {
            GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
            msgObj.m_messageID = m_currentPriority4Message.m_messageID;
            msgObj.m_messageType = m_currentPriority4Message.m_messageType;
            SaveManager.Save(kCurrentPriority4SaveKey, (System.Runtime.Serialization.ISerializable)msgObj,
                "savefile");
        }
        else
        {
            SaveManager.Delete(kCurrentPriority4SaveKey, "savefile");
        }

        if (m_currentPriority5Message != null)
        {
            GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
            msgObj.m_messageID = m_currentPriority5Message.m_messageID;
            msgObj.m_messageType = m_currentPriority5Message.m_messageType;
            SaveManager.Save(kCurrentPriority5SaveKey, (System.Runtime.Serialization.ISerializable)msgObj,
                "savefile");
        }
        else
        {
            SaveManager.Delete(kCurrentPriority5SaveKey, "savefile");
        }

        // Save off the queues to the savefile
        System.Collections.Generic.List<GenericMessageSaveObject> saveArr = new System.Collections.Generic.List<GenericMessageSaveObject>();
        // Saves the queue contents in queue order without removing anything.
        GenericMessage[] texts = m_incomingTexts.ToArray();
        GenericMessage[] newFriends = m_incomingNewFriends.ToArray();
        GenericMessage[] progress = m_incomingProgress.ToArray();
        GenericMessage[] completions = m_incomingCompletions.ToArray();
        GenericMessage[] newsfeeds = m_incomingNewsfeeds.ToArray();

        if (texts != null && texts.Length > 0)
        {
            for (int i = 0; i < texts.Length; ++i)
            {
                GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
                msgObj.m_messageID = texts[i].m_messageID;
                msgObj.m_messageType = texts[i].m_messageType;
                saveArr.Add(msgObj);
            }
        }

        if (newFriends != null && newFriends.Length > 0)
        {
            for (int i = 0; i < newFriends.Length; ++i)
            {
                GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
                msgObj.m_messageID = newFriends[i].m_messageID;
                msgObj.m_messageType = newFriends[i].m_messageType;
                saveArr.Add(msgObj);
            }
        }

        if (progress != null && progress.Length > 0)
        {
            for (int i = 0; i < progress.Length; ++i)
            {
                GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
                msgObj.m_messageID = progress[i].m_messageID;
                msgObj.m_messageType = progress[i].m_messageType;
                saveArr.Add(msgObj);
            }
        }

        if (completions != null && completions.Length > 0)
        {
            for (int i = 0; i < completions.Length; ++i)
            {
                GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
                msgObj.m_messageID = completions[i].m_messageID;
                msgObj.m_messageType = completions[i].m_messageType;
                saveArr.Add(msgObj);
            }
        }

        if (newsfeeds != null && newsfeeds.Length > 0)
        {
            for (int i = 0; i < newsfeeds.Length; ++i)
            {
                GenericMessageSaveObject msgObj = new GenericMessageSaveObject();
                msgObj.m_messageID = newsfeeds[i].m_messageID;
                msgObj.m_messageType = newsfeeds[i].m_messageType;
                saveArr.Add(msgObj);
            }
        }

        // An empty list deletes the key instead of saving an empty array, so HasData is false on
        // the next load.
        if (saveArr.Count > 0)
        {
            SaveManager.Save(kDisplayMessagesSaveKey, saveArr.ToArray(), "savefile");
        }
        else
        {
            SaveManager.Delete(kDisplayMessagesSaveKey, "savefile");
        }
    }

    // Summary:
    //   This sets the VALNEBEX Active flag to true, allowing messages to show in the
    //   board, and inbetween room transitions.
    //
    // Returns:
    //   void
    public void ActivateVALNEBEX()
    {
        // Activating twice does not save or show the buttons again.
        if (this.VALNEBEXActive)
        {
            return;
        }

        this.VALNEBEXActive = true;

        // The buttons only show when no message is pending, since they and the flyout never show
        // together.
        if (!this.hasCurrentMessage)
        {
            this.DisplayVALNEBEXButtons();
        }
        Save();
    }

    // Summary:
    //   This function triggers the indicator FX for the relevant current message,
    //   and stores a reference of which message we are currentl displaying.
    //
    // Returns:
    //   void
    private void DisplayCurrentMessage()
    {
        // Handle a message requesting to be re-created
        if (m_CurrentVisibleMessage != null)
        {
            // A message that was already on screen is redrawn without changing
            // m_CurrentVisibleMessage, so a room re-entry or menu close shows the same message
            // again rather than a newer or higher priority one.
            if (m_currentPriority1Message == m_CurrentVisibleMessage)
            {
                DisplayMessagePriority1(false);
            }
            else if (m_currentPriority2Message == m_CurrentVisibleMessage)
            {
                DisplayMessagePriority2(false);
            }
            else if (m_currentPriority3Message == m_CurrentVisibleMessage)
            {
                DisplayMessagePriority3(false);
            }
            else if (m_currentPriority4Message == m_CurrentVisibleMessage)
            {
                DisplayMessagePriority4(false);
            }
            else if (m_currentPriority5Message == m_CurrentVisibleMessage)
            {
                DisplayMessagePriority5(false);
            }
            else
            {
                // Reached when the visible message no longer matches any slot; nothing is redrawn
                // in that case.
                Debug.LogError("VALNEBEXManager::DisplayCurrentMessage() : ERROR, m_CurrentVisible msg NOT SET!");
            }
        }
        else if (m_currentPriority1Message != null)
        {
            DisplayMessagePriority1(true);
        }
        else if (m_currentPriority2Message != null)
        {
            DisplayMessagePriority2(true);
        }
        else if (m_currentPriority3Message != null)
        {
            DisplayMessagePriority3(true);
        }
        else if (m_currentPriority4Message != null)
        {
            DisplayMessagePriority4(true);
        }
        else if (m_currentPriority5Message != null)
        {
            DisplayMessagePriority5(true);
        }
        else if (this.hasCurrentMessage)
        {
            // Reached only when items are still queued but no slot is filled, so the window
            // layering is refreshed without showing a flyout.
            MessageCenter.PushMessage("Update Window Layering");
        }
    }

    // Summary:
    //   Utility function, disables all indicator FX, and attempts to display
    //   the first priority item (text message).
    //
    // Parameters:
    //   storeCurrentMsg - whether to store a reference of this item being displayed
    //
    // Returns:
    //   void
    private void DisplayMessagePriority1(bool storeCurrentMsg)
    {
        DisplayChatIndicator();
        HideNewFriendIndicator();
        HideProgressIndicator();
        HideCompletionIndicator();
        HideNewsfeedIndicator();

        if (storeCurrentMsg)
        {
            m_CurrentVisibleMessage = m_currentPriority1Message;
        }
    }

    // Summary:
    //   Utility function, disables all indicator FX, and attempts to display
    //   the second priority item (new friend relationship message).
    //
    // Parameters:
    //   storeCurrentMsg - whether to store a reference of this item being displayed
    //
    // Returns:
    //   void
    private void DisplayMessagePriority2(bool storeCurrentMsg)
    {
        HideChatIndicator();
        DisplayNewFriendIndicator();
        HideProgressIndicator();
        HideCompletionIndicator();
        HideNewsfeedIndicator();

        if (storeCurrentMsg)
        {
            m_CurrentVisibleMessage = m_currentPriority2Message;
        }
    }

    // Summary:
    //   Utility function, disables all indicator FX, and attempts to display
    //   the third priority item (achievement or relationship progress message).
    //
    // Parameters:
    //   storeCurrentMsg - whether to store a reference of this item being displayed
    //
    // Returns:
    //   void
    private void DisplayMessagePriority3(bool storeCurrentMsg)
    {
        HideChatIndicator();
        HideNewFriendIndicator();
        DisplayProgressIndicator();
        HideCompletionIndicator();
        HideNewsfeedIndicator();

        if (storeCurrentMsg)
        {
            m_CurrentVisibleMessage = m_currentPriority3Message;
        }
    }

    // Summary:
    //   Utility function, disables all indicator FX, and attempts to display
    //   the fourthitem (logistic message).
    //
    // Parameters:
    //   storeCurrentMsg - whether to store a reference of this item being displayed
    //
    // Returns:
    //   void
    private void DisplayMessagePriority4(bool storeCurrentMsg)
    {
        HideChatIndicator();
        HideNewFriendIndicator();
        HideProgressIndicator();
        DisplayCompletionIndicator();
        HideNewsfeedIndicator();

        if (storeCurrentMsg)
        {
            m_CurrentVisibleMessage = m_currentPriority4Message;
        }
    }

    // Summary:
    //   Utility function, disables all indicator FX, and attempts to display
    //   the fifth item (newsfeed message).
    //
    // Parameters:
    //   storeCurrentMsg - whether to store a reference of this item being displayed
    //
    // Returns:
    //   void
    private void DisplayMessagePriority5(bool storeCurrentMsg)
    {
        HideChatIndicator();
        HideNewFriendIndicator();
        HideProgressIndicator();
        HideCompletionIndicator();
        DisplayNewsfeedIndicator();

        if (storeCurrentMsg)
        {
            m_CurrentVisibleMessage = m_currentPriority5Message;
        }
    }

    // Summary:
    //   Utility function, disables all indicator FX.
    //
    // Returns:
    //   void
    private void HideCurrentMessage()
    {
        HideChatIndicator();
        HideNewFriendIndicator();
        HideProgressIndicator();
        HideCompletionIndicator();
        HideNewsfeedIndicator();
    }

    // Summary:
    //   Utility function, indicate if any FX are running.
    //
    // Returns:
    //   whether any indicator FX is displaying
    private bool IsAnyFlyoutDisplaying()
    {
        return m_priority1Displaying || m_priority2Displaying || m_priority3Displaying
            || m_priority4Displaying || m_priority5Displaying;
    }

    // Summary:
    //   This function sets the VALNEBEX Buttons to opened and ready to display, if
    //   the VALNEBEX is currently active.
    //
    // Returns:
    //   void
    private void DisplayVALNEBEXButtons()
    {
        // The buttons show only when VALNEBEX is active, no text or conversation is running, no
        // message is pending and the newsfeed window is closed.
        if (this.VALNEBEXActive && !VALNEBEXText.instance.isDisplayingText && World.instance.conversation.canStartConversation
            && !this.hasCurrentMessage && !NewsfeedWindow.instance.IsVisible)
        {
            // The animator is set only on a change, so the open animation does not restart on each
            // call.
            if (!m_VALNEBEXEnabled)
            {
                m_VALNEBEXButtonAnimator.SetBool("expanded", true);
            }
            m_VALNEBEXEnabled = true;
        }
    }

    // Summary:
    //   This function sets the VALNEBEX Buttons to closed, and hides them, if the VALNEBEX
    //   is currently active.
    //
    // Returns:
    //   void
    private void HideVALNEBEXButtons()
    {
        // When VALNEBEX is not active the state is left alone.
        if (this.VALNEBEXActive)
        {
            if (m_VALNEBEXEnabled)
            {
                m_VALNEBEXButtonAnimator.SetBool("expanded", false);
            }
            m_VALNEBEXEnabled = false;
        }
    }

    // Summary:
    //   This displays the chat message indicator FX, first it makes sure that
    //   we have something to display.  Then it makes sure it shouldn't display
    //   (in favor of other things higher priority or something else is playing
    //   at the moment).  Then it tries to display the message, and if it fails
    //   the message is dropped.
    //
    // Returns:
    //   void
    private void DisplayChatIndicator()
    {
        // Return immediately if we shouldn't display
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation
            || m_priority2Displaying || m_priority3Displaying || m_priority4Displaying
            || m_priority5Displaying)
        {
            // Only one flyout may be up at a time; if another priority is showing, this one is
            // hidden and its message stays in its slot until that flyout is accepted.
            HideChatIndicator();
            return;
        }

        // Try to display the high priority item first, and then move on reactively (not over time)
        if (m_currentPriority1Message != null && !m_priority1Displaying)
        {
            ConversationList.Conversation convo = m_currentPriority1Message.m_messageObject as ConversationList.Conversation;
            if (convo != null)
            {
                m_chatIndicatorFlyout.ShowChatIndicator(convo);
                m_priority1Displaying = true;
            }
            else
            {
                // A slot holding no conversation cannot be shown, so it is accepted and cleared at
                // once; otherwise it would block the slot for good.
                OnAcceptedText();
            }
        }
    }

    // Summary:
    //   This hides the chat message indicator FX.  The function makes sure there
    //   is a message to hide and then dismisses the associated indicator.
    //
    // Returns:
    //   void
    private void HideChatIndicator()
    {
        // The flag is cleared even when nothing was showing, so the next display call can show the
        // indicator again.
        if (m_currentPriority1Message != null && m_priority1Displaying)
        {
            m_chatIndicatorFlyout.DismissChatIndicator();
        }

        m_priority1Displaying = false;
    }

    // Summary:
    //   This displays the costar relationship message indicator FX, first it
    //   makes sure that we have something to display.  Then it makes sure it
    //   shouldn't display (in favor of other things higher priority or something
    //   else is playing at the moment).  Then it tries to display the message,
    //   and if it fails the message is dropped.
    //
    // Returns:
    //   void
    private void DisplayNewFriendIndicator()
    {
        // Return immediately if we shouldn't display
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation
            || m_priority1Displaying || m_priority3Displaying || m_priority4Displaying
            || m_priority5Displaying)
        {
            HideNewFriendIndicator();
            return;
        }

        // Try to display the high priority item first, and then move on reactively (not over time)
        if (m_currentPriority2Message != null && !m_priority2Displaying)
        {
            NPCRelationship relationship = m_currentPriority2Message.m_messageObject as NPCRelationship;
            if (relationship != null)
            {
                m_newFriendFlyout.ShowNewFriendIndicator(relationship);
                m_priority2Displaying = true;
            }
            else
            {
                // Accepting a slot with no relationship clears it, so it cannot block later new
                // friend messages.
                OnAcceptedNewFriend();
            }
        }
    }

    // Summary:
    //   This hides the costar relationship message indicator FX.  The function
    //   makes sure there is a message to hide and then dismisses the associated
    //   indicator.
    //
    // Returns:
    //   void
    private void HideNewFriendIndicator()
    {
        if (m_currentPriority2Message != null && m_priority2Displaying)
        {
            m_newFriendFlyout.DismissNewFriendIndicator();
        }

        m_priority2Displaying = false;
    }

    // Summary:
    //   This displays the achievement or relationship progress message indicator
    //   FX, first it makes sure that we have something to display.  Then it
    //   makes sure it shouldn't display (in favor of other things higher priority
    //   or something else is playing at the moment).  Then it tries to display
    //   the message, and if it fails the message is dropped.
    //
    // Returns:
    //   void
    private void DisplayProgressIndicator()
    {
        // Return immediately if we shouldn't display
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation
            || m_priority1Displaying || m_priority2Displaying || m_priority4Displaying
            || m_priority5Displaying)
        {
            HideProgressIndicator();
            return;
        }

        // Try to display the high priority item first, and then move on reactively (not over time)
        if (m_currentPriority3Message != null && !m_priority3Displaying)
        {
            if (m_currentPriority3Message.m_messageType == GenericMessageType.AchievementProgress)
            {
                Achievement achievement = m_currentPriority3Message.m_messageObject as Achievement;
                if (achievement != null)
                {
                    m_progressFlyout.ShowProgressIndicator(achievement);
                    m_priority3Displaying = true;
                }
                else
                {
                    OnAcceptedProgress();
                }
            }
            else if (m_currentPriority3Message.m_messageType == GenericMessageType.RelationshipProgress)
            {
                NPCRelationship relationship = m_currentPriority3Message.m_messageObject as NPCRelationship;
                if (relationship != null)
                {
                    // Relationship progress always carries the tier as an int in the complimentary
                    // object, set by PushRelationshipProgress; a boxed value of any other type
                    // would throw here.
                    int compliment = (int)m_currentPriority3Message.m_complimentaryMessageObject;
                    m_progressFlyout.ShowProgressIndicator(relationship, compliment);
                    m_priority3Displaying = true;
                }
                else
                {
                    OnAcceptedProgress();
                }
            }
            else
            {
                // Any other type in the progress slot is cleared at once so it cannot block the
                // slot.
                OnAcceptedProgress();
            }
        }
    }

    // Summary:
    //   This hides the achievement or progress message indicator FX.  The function
    //   makes sure there is a message to hide and then hides the associated flyout.
    //
    // Returns:
    //   void
    private void HideProgressIndicator()
    {
        if (m_currentPriority3Message != null && m_priority3Displaying)
        {
            m_progressFlyout.HideFlyout();
        }
        m_priority3Displaying = false;
    }

    // Summary:
    //   This displays the achievement, quest, or relationship tierup message
    //   indicator FX, first it makes sure that we have something to display.
    //   Then it makes sure it shouldn't display (in favor of other things higher
    //   priority or something else is playing at the moment).  Then it tries to
    //   display the message, and if it fails the message is dropped.
    //
    // Returns:
    //   void
    private void DisplayCompletionIndicator()
    {
        // Return immediately if we shouldn't display
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation
            || m_priority1Displaying || m_priority2Displaying || m_priority3Displaying
            || m_priority5Displaying)
        {
            HideCompletionIndicator();
            return;
        }

        // Try to display the high priority item first, and then move on reactively (not over time)
        if (m_currentPriority4Message != null && !m_priority4Displaying)
        {
            if (m_currentPriority4Message.m_messageType == GenericMessageType.QuestComplete)
            {
                elveNex.Quest quest = m_currentPriority4Message.m_messageObject as elveNex.Quest;
                if (quest != null)
                {
                    // The displaying flag is set before the flyout is shown, unlike the other
                    // indicators.
                    m_priority4Displaying = true;
                    m_completionFlyout.ShowQuestCompletionFlyout(quest);
                }
                else
                {
                    OnAcceptedCompletion();
                }
            }
            else if (m_currentPriority4Message.m_messageType == GenericMessageType.AchievementComplete)
            {
                Achievement achievement = m_currentPriority4Message.m_messageObject as Achievement;
                if (achievement != null)
                {
                    m_priority4Displaying = true;
                    m_completionFlyout.ShowAchievement(achievement);
                }
                else
                {
                    OnAcceptedCompletion();
                }
            }
            else if (m_currentPriority4Message.m_messageType == GenericMessageType.RelationshipComplete)
            {
                NPCRelationship relationship = m_currentPriority4Message.m_messageObject as NPCRelationship;
                // The tier is unboxed before the relationship is checked, so this cast runs even
                // when the relationship is null.
                int compliment = (int)m_currentPriority4Message.m_complimentaryMessageObject;
                if (relationship != null)
                {
                    m_priority4Displaying = true;
                    m_completionFlyout.ShowSocialTierUp(relationship, compliment);
                }
                else
                {
                    OnAcceptedCompletion();
                }
            }
            else
            {
                // Any other type in the completion slot is cleared at once so it cannot block the
                // slot.
                OnAcceptedCompletion();
            }
        }
    }

    // Summary:
    //   This hides the achievement or quest message indicator FX.  The function
    //   makes sure there is a message to hide and then hides the associated flyout.
    //
    // Returns:
    //   void
    private void HideCompletionIndicator()
    {
        if (m_currentPriority4Message != null && m_priority4Displaying)
        {
            // Only quest and achievement completions hide the completion flyout here; a
            // relationship tier up only has its displaying flag cleared.
            if (m_currentPriority4Message.m_messageType == GenericMessageType.QuestComplete ||
                m_currentPriority4Message.m_messageType == GenericMessageType.AchievementComplete)
            {
                m_completionFlyout.HideFlyout();
            }
        }

        m_priority4Displaying = false;
    }

    // Summary:
    //   This displays the newsfeed message indicator FX, first it makes sure that
    //   we have something to display.  Then it makes sure it shouldn't display
    //   (in favor of other things higher priority or something else is playing
    //   at the moment).  Then it tries to display the message, and if it fails
    //   the message is dropped.
    //
    // Returns:
    //   void
    private void DisplayNewsfeedIndicator()
    {
        // Return immediately if we shouldn't display
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation
            || m_priority1Displaying || m_priority2Displaying || m_priority3Displaying
            || m_priority4Displaying)
        {
            HideNewsfeedIndicator();
            return;
        }

        // Try to display the high priority item first, and then move on reactively (not over time)
        if (m_currentPriority5Message != null && !m_priority5Displaying)
        {
            NewsfeedData newsfeed = m_currentPriority5Message.m_messageObject as NewsfeedData;
            if (newsfeed != null)
            {
                m_newsfeedFlyout.ShowNewsfeedIndicator(newsfeed);
                m_priority5Displaying = true;
            }
            else
            {
                // Accepting a slot with no newsfeed clears it, so it cannot block later newsfeeds.
                OnAcceptedNewsfeed();
            }
        }
    }

    // Summary:
    //   This hides the newsfeed message indicatoro FX.  The function makes sure
    //   there is a message to hide and then dismisses the associated indicator.
    //
    // Returns:
    //   void
    private void HideNewsfeedIndicator()
    {
        if (m_currentPriority5Message != null && m_priority5Displaying)
        {
            m_newsfeedFlyout.DismissNewsfeedIndicator();
        }

        m_priority5Displaying = false;
    }

    // Summary:
    //   Handler for any new conversation starting, actually invokes when any conversation
    //   begins.  Hides the VALNEBEX buttons and the current message indicators.
    //
    // Parameters:
    //   conversation - the conversation starting up
    //
    // Returns:
    //   void
    private void OnConversationBegin(DialogConversation conversation, CharacterBase speaker,
        string questName, string questDuration)
    {
        HideVALNEBEXButtons();
        // The indicators are hidden but their slots stay filled, so they return on the next
        // display call.
        HideCurrentMessage();
    }

    // Summary:
    //   Called when the VALNEBEX text panel is invoked, as there may be conversations
    //   coming in that is player unresponsive.
    //
    // Returns:
    //   void
    private void OnTextDisplayBegin()
    {
        HideVALNEBEXButtons();
        HideCurrentMessage();
    }

    // Summary:
    //   Message center registered function, when the player enters a room the VALNEBEX
    //   buttons should display, so long as the room isn't the players dorm.
    //
    // Parameters:
    //   message - a message containing the player facing room name or the room GameObject
    //
    // Returns:
    //   void
    private void OnRoomEnter(Message message)
    {
        // This uses currentRoom without the null check in IsCurrentRoomDormRoom, so currentRoom is
        // expected to be set on room enter.
        if (!World.instance.currentRoom.name.Equals("Player_Dorm", StringComparison.InvariantCultureIgnoreCase)
            && !MainUI.instance.IsDialogQueuedXUP && !MainUI.instance.IsDialogShowingXUP)
        {
            DisplayVALNEBEXButtons();
            // The message is redrawn only when the newsfeed window is closed; the buttons are
            // shown either way.
            if (!NewsfeedWindow.instance.IsVisible)
            {
                DisplayCurrentMessage();
            }
        }
    }

    // Summary:
    //   Message center registered function, when the player exits a room the VALNEBEX
    //   buttons should hide.
    //
    // Parameters:
    //   message - a message containing the player facing room name or the room GameObject
    //
    // Returns:
    //   void
    private void OnRoomExit(Message message)
    {
        HideVALNEBEXButtons();
        // The messages stay in their slots and queues; only the flyouts and buttons are hidden.
        HideCurrentMessage();
    }

    // Summary:
    //   Message center registered function, when the player opens a full screen
    //   menu (shop, wardrobe, motd, options) the VALNEBEX should hide, so
    //   that it doesn't conflict with scrolling, or the hit boxs.
    //
    // Parameters:
    //   message - the menu opened message
    //
    // Returns:
    //   void
    private void OnFullScreenMenuOpened(Message message)
    {
        // The same handler serves options, shop, message of the day and closet; the VALNEBEX returns
        // when DisplayMessage is next called.
        HideVALNEBEXButtons();
        HideCurrentMessage();
    }
}
