/*
 * Lazily created singleton that shows conversations one at a time. QueueNewText starts a
 * conversation at once when none is current; otherwise it queues it unless its ID matches the
 * current one or it is already queued. StartText either hands the conversation to VALNEBEXManager
 * or makes it current, sends a "Start Text" quest message and broadcasts "VALNEBEX Text Started".
 * A later "VALNEBEX Text Ended" message reaches TextComplete, which either schedules a five-minute
 * restart through TriggerSystem or records the conversation and sends "Complete Text". It then
 * clears the current conversation and forwards the next queued one to VALNEBEXManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using elveNex;

public class VALNEBEXText {
    /// <summary>
    /// Created on first access of instance; the private constructor leaves that as the only way to
    /// get an object.
    /// </summary>
    static VALNEBEXText _instance = null;
    public static VALNEBEXText instance {
        get {
            if(_instance == null) {
                _instance = new VALNEBEXText();
            }
            return _instance;
        }
    }

	#region Declarations
	private const int kPrevTextsMax = 10;
	private const int kTextDelayInSeconds = 1;
	private const string kTextTriggerName = "VALNEBEXTextTrigger";
	/// <summary>
	/// Minutes given to the TimedCondition that requeues a conversation which ended with Should
	/// Restart set.
	/// </summary>
	private const int kTextResetDelayInMinutes = 5;
	/// <summary>
	/// Appended to a conversation ID to form a per-conversation TriggerSystem key, so each restart
	/// timer can be removed on its own.
	/// </summary>
	private const string kTextResetTriggerID = "TextResetTimer";

	public bool isDisplayingIndicator { get; private set; }
	public bool isDisplayingText { get; private set; }
	public bool isLoaded { get; private set; }

	public Queue<ConversationList.Conversation> queuedTextConversations { get; private set; }
	public ConversationList.Conversation currentConversation { get; private set; }

	private System.Action onTextDisplayBegin;
	private System.Action onTextDisplayEnd;
	/// <summary>
	/// IDs of conversations that ended without a restart request.
	/// </summary>
	private HashSet<string> previousTextConversations = new HashSet<string>();
	/// <summary>
	/// Conversations waiting on a restart timer, keyed by ID; an entry means a timer is registered
	/// under ID + kTextResetTriggerID.
	/// </summary>
	private Dictionary<string, ConversationList.Conversation> resetConversations = new Dictionary<string,ConversationList.Conversation>();

	private VALNEBEXText() {
		isLoaded = false;
		currentConversation = null;
		queuedTextConversations = new Queue<ConversationList.Conversation>();
		Load ();
	}

	#endregion Declarations

	/// <summary>
	/// A conversation whose ID matches the current one, ignoring case, is dropped. Queue duplicates
	/// are found by Contains, which uses the Conversation's equality rather than its ID.
	/// </summary>
	public void QueueNewText(ConversationList.Conversation conversation, bool textRestartedViaTimer = false) {

		//Reset text timer if its in queue
		if(resetConversations.ContainsKey(conversation.conversationID)) {
			resetConversations.Remove(conversation.conversationID);
			TriggerSystem.instance.Remove(conversation.conversationID + kTextResetTriggerID);
		}

		if(currentConversation == null) {
			StartText(conversation, textRestartedViaTimer);
		}
		else if (!currentConversation.conversationID.Equals(conversation.conversationID, StringComparison.InvariantCultureIgnoreCase)) {
			if(!queuedTextConversations.Contains(conversation)) {
				queuedTextConversations.Enqueue(conversation);
			}
		}
	}

	//Display VALNEBEX Text 
	private void StartText (ConversationList.Conversation conversation, bool sendToVALNEBEXManager = false) {
		// On this path currentConversation stays null, so the next QueueNewText call also starts
		// its conversation at once instead of queuing it.
		if (sendToVALNEBEXManager) {
			VALNEBEXManager.instance.PushVALNEBEXText (conversation);
		}
		else {
			currentConversation = conversation;
			QuestMessage.SendBasicQuestMessage("Start Text", conversation.conversationID, false);
		
			DisplayCurrentText();	
		}
	}
	
	private void DisplayCurrentText() {
		isDisplayingText = true;

		if(onTextDisplayBegin != null) {
			onTextDisplayBegin();
		}
		// A listener is added on every display and removed only when an ended message matches the
		// current conversation.
		MessageCenter.AddListener("VALNEBEX Text Ended", TextComplete);
		MessageCenter.PushMessageParams("VALNEBEX Text Started", "Conversation", currentConversation);
	}
	private void TextComplete(Message m) {
		string conversationID = m.GetParameter<string>("Conversation ID");
		// Taken before the overload runs, because a match makes that overload set
		// currentConversation to null.
		bool isCurrent = currentConversation.conversationID.Equals(conversationID, StringComparison.InvariantCultureIgnoreCase);
		TextComplete (conversationID, m.GetParameter <bool>("Should Restart"));
		if(isCurrent) {
			MessageCenter.RemoveListener("VALNEBEX Text Ended", TextComplete);
		}
	}
	/// <summary>
	/// onTextDisplayEnd fires for every ended message, even one for another conversation; only a
	/// matching ID clears the current conversation and advances the queue.
	/// </summary>
	private void TextComplete(string conversationID, bool shouldRestart) {
		isDisplayingText = false;

		if(onTextDisplayEnd != null) {
			onTextDisplayEnd();
		}

		if(currentConversation.conversationID.Equals(conversationID, StringComparison.InvariantCultureIgnoreCase)) {
			isDisplayingText = false;

			if(shouldRestart) {
				if(!resetConversations.ContainsKey(conversationID)) {
					resetConversations.Add(conversationID, currentConversation);
				}

				// When the timer fires, the stored conversation is requeued only if its entry
				// still exists; QueueNewText removes the entry and the trigger if it is queued
				// first.
				TriggerSystem.instance.RegisterTrigger(conversationID + kTextResetTriggerID, 
				                                       () => {
					if(resetConversations.ContainsKey(conversationID)) {
						QueueNewText(	resetConversations[conversationID], true);
					}

				}, 
				                                        new TimedCondition(0, kTextResetDelayInMinutes, 0, 0));
			}
			else {
				previousTextConversations.Add(conversationID);
				QuestMessage.SendBasicQuestMessage("Complete Text", conversationID, false);
			}

			currentConversation = null;


			if(queuedTextConversations.Count > 0) {
				// Queued and timer-restarted conversations are routed through VALNEBEXManager rather
				// than displayed directly.
				StartText (queuedTextConversations.Dequeue(), true);
			}
		}
	}


	public void PresentText(object textItemObject)
	{
		if (textItemObject == null)
		{
			return;
		}

		// Passes for an object whose runtime type is exactly Conversation; an object of a derived
		// or unrelated type fails the check and is ignored.
		if (textItemObject.GetType().IsAssignableFrom(typeof(ConversationList.Conversation)) == true)
		{
			ConversationList.Conversation conversation = textItemObject as ConversationList.Conversation;
			QueueNewText(conversation);
		}
	}

	private void Save() {
		//Do Nothing currently.
	}

	private void Load() {

		//Do Nothing
	}
	
	private void OnConversationEnd(CharacterConversation conversation) {
		//do nothing currently
	}

	#region ICallback impl for on start/end listeners
	
	/// <summary>
	/// Handlers are combined into a multicast delegate: adding the same one twice makes it run
	/// twice per display, and each Deregister call removes one copy.
	/// </summary>
	public void RegisterForOnTextDisplayBegin(System.Action callback) {
		onTextDisplayBegin += callback;
	}
	
	public void DeregisterForOnTextDisplayBegin(System.Action callback) {
		onTextDisplayBegin -= callback;
	}
	
	public void RegisterForOnTextDisplayEnd(System.Action callback) {
		onTextDisplayEnd += callback;
	}
	
	public void DeregisterForOnTextDisplayEnd(System.Action callback) {
		onTextDisplayEnd -= callback;
	}
	
	#endregion
	
}
