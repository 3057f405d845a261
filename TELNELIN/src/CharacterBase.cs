/*
 * Drives a spawned character's conversation offer. It keeps a list of available conversations,
 * built from the inspector's prepackaged ones and from the best dialog-tree match for its ID,
 * spawn location and current quest room, and shows or hides a dialog bubble to match. Conversation
 * begin, end and cancel callbacks, room event completion and room entry all lead into CheckDialog,
 * which after a delay recomputes canInteract and bubble visibility and then, after a second delay,
 * tries to auto-fire dialog; the "Dialog Changed" message rebuilds the list and does the same when
 * a match is found. Listeners are added in OnEnable and removed in OnDisable, which also saves the
 * feeling value under the object's ID.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CharacterBase : InteractableBase, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IRoomStateListener, IInteractionEvent
{
    public const string kPlayerID = "PLAYER";
    private const float kFadeTime = 0.5f;

    public int feeling = 0;
    public GameObject dialogBubblePrefab;
    public GameObject dialogBubbleAnchor;
    public GameObject characterConversationPrefab;
    public GameObject dialogBubble { get; private set; }

    public Vector3 spawnOffset = new Vector3(0.0f, 0.0f, 0.0f);

    public string characterID;

    private string spawnID;

    public string    NPCID;

    public ConversationElement[] m_prePackagedCharacterConversations;

    public GameObject levelFanfareParticles;
    public GameObject levelCharacterParticles;

    private bool m_enteredRoom;

    List<CharacterConversation> availableConversations = new List<CharacterConversation>();

    /// <summary>
    /// Interaction is blocked while a drag is in progress, so dragging across the character does
    /// not count as a tap; the setter forwards to the base so RestoreBubble can drive it.
    /// </summary>
    public override bool canInteract
    {
        get
        {
            return !dragDetected && base.canInteract;
        }
        protected set
        {
            base.canInteract = value;
        }
    }

    /// <summary>
    /// Interacting while the bubble is showing schedules a fresh bubble check.
    /// </summary>
    public override void Interact()
    {
        base.Interact();

        if (dialogBubble.activeInHierarchy)
        {
            CheckDialog();
        }
    }

    /// <summary>
    /// Presses and releases on the character are passed to the main UI's scroll panel tap handlers,
    /// when that UI exists.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if(MainUI.instance)
            MainUI.instance.OnScrollPanelEndTap();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (MainUI.instance)
            MainUI.instance.OnScrollPanelStartTap();
    }

    private bool dragDetected = false;
    public void OnDrag(PointerEventData eventData)
    {
        dragDetected = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragDetected = false;
    }

	public void ForceDespawn()
	{
		// The player is never despawned; the attempt is only logged.
		if(characterID == kPlayerID)
		{
			Debug.LogError("Cannot despawn PLAYER!");
			return;
		}

		// Removal is refused only when both hold: no new conversation can start and this character
		// is the current conversation's speaker. Otherwise the fade runs and RemoveMe destroys the
		// object in its completion callback.
		if(!World.instance.conversation.canStartConversation && World.instance.conversation.m_currentConversation.speaker == this)
		{
			Debug.LogWarning("Cannot despawn " + characterID + " because they are currently in a conversation!");
			return;
		}

		Debug.Log("Force Despawn " + characterID + "!");
		ScreenFader.FadeScreen(Color.clear, kFadeTime, RemoveMe);
	}
	
	/// <summary>
	/// Runs as the fade callback: it starts the opposite fade and destroys this GameObject, which
	/// runs OnDisable and so saves feeling.
	/// </summary>
	private void RemoveMe()
	{
		ScreenFader.FadeScreen(Color.black, kFadeTime, null);
		Destroy(this.gameObject);
	}

    protected virtual void OnEnable() 
    {
        Load();
        MessageCenter.AddListener("Dialog Changed", DialogUpdated);

        // The bubble is created once, and the dialogBubble == null test keeps a re-enable from
        // making a second one. It is mirrored on x, placed at the anchor's origin, wired so
        // tapping it calls CheckDialog, and starts hidden until RestoreBubble decides.
        if (dialogBubblePrefab != null && dialogBubbleAnchor != null && dialogBubble == null)
        {
			dialogBubble = Instantiate(dialogBubblePrefab) as GameObject;
			dialogBubble.transform.SetParent(dialogBubbleAnchor.transform);
		    dialogBubble.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			dialogBubble.transform.position = Vector3.zero;
			dialogBubble.transform.localPosition = Vector3.zero;
			dialogBubble.GetComponent<DialogBubble>().onInteract += CheckDialog;
            dialogBubble.GetComponent<DialogBubble>().characterOwner = this;
			dialogBubble.SetActive(false);
        }

        // Prepackaged conversations with an asset name are added unless one with the same
        // conversation ID is already listed, so repeated enables do not stack copies.
        for(int i=0; i<m_prePackagedCharacterConversations.Length; i++) 
        {
            if(m_prePackagedCharacterConversations[i] != null && !string.IsNullOrEmpty(m_prePackagedCharacterConversations[i].m_conversationAsset)) {
                CharacterConversation createdConvo = new CharacterConversation(m_prePackagedCharacterConversations[i], this);
                if (createdConvo != null) 
                {
                    if(CheckForDuplicateConversationByID(createdConvo))
                    {
                        continue;
                    }

                    availableConversations.Add(createdConvo);
                }
            }
        }

        // Room event completion is only heard if a room with an event manager exists at enable
        // time.
        if (World.instance.currentRoom != null && World.instance.currentRoom.eventManager != null)
        {
            World.instance.currentRoom.eventManager.RegisterForEventComplete(EventComplete);
        }

        World.instance.conversation.RegisterForConversationBegin(StartConversation);
        World.instance.conversation.RegisterForConversationEnd(OnConversationEnd);
        World.instance.conversation.RegisterForConversationCancelled(CheckDialog);

        UpdateDialog();
    }

    /// <summary>
    /// Adds a conversation for the best dialog-tree match and, for an auto-fire tree, tries to
    /// start it at once. A match whose ID is already listed returns before CheckDialog, so no
    /// bubble check is scheduled on that path; a null match still schedules one.
    /// </summary>
    public void UpdateDialog()
    {
        DialogTree dialog = GetDialogTree();
        if (dialog != null)
        {
            CharacterConversation newDialog = new CharacterConversation(dialog.conversationID, this);
            if (CheckForDuplicateConversationByID(newDialog))
            {
                return;
            }

            availableConversations.Add(newDialog);

            if (dialog.autoFire)
            {
                AutoStartConversation(newDialog);
            }
        }

        CheckDialog();
    }

    protected virtual void OnDisable()
    {
        MessageCenter.RemoveListener("Dialog Changed", DialogUpdated);

        if (World.instance.currentRoom != null && World.instance.currentRoom.eventManager != null)
        {
            World.instance.currentRoom.eventManager.DeregisterForEventComplete(EventComplete);
        }

        World.instance.conversation.DeregisterForConversationBegin(StartConversation);
        World.instance.conversation.DeregisterForConversationEnd(OnConversationEnd);
        World.instance.conversation.DeregisterForConversationCancelled(CheckDialog);

        Save();
    }

	/// <summary>
	/// Hooked to every conversation start, with its arguments unused: any conversation beginning
	/// hides this character's bubble and its sprites.
	/// </summary>
	private void StartConversation(DialogConversation conversation, CharacterBase character, string questName, string questDuration)
	{
        if (dialogBubble)
        {
		    SpriteRenderer[] componentsInChildren = dialogBubble.GetComponentsInChildren<SpriteRenderer>(true);
		    for (int i = 0; i < componentsInChildren.Length; i++)
		    {
			    componentsInChildren[i].enabled = false;
		    }
		    dialogBubble.SetActive(false);
        }
	}

	private void EventComplete(string eventName)
	{
		CheckDialog();
	}

	/// <summary>
	/// A finished conversation is dropped from the list unless it was restarted, in which case it
	/// stays on offer.
	/// </summary>
	private void OnConversationEnd(CharacterConversation conversation, bool restarted)
	{
        if (availableConversations.Contains(conversation) && !restarted)
        {
            availableConversations.Remove(conversation);
        }

		CheckDialog();
	}

	/// <summary>
	/// Every bubble update goes through this delay of kFadeTime plus about one 60 Hz frame, 0.5 +
	/// 0.0167 ≈ 0.517 s, so it lands after a screen fade. Each call schedules its own
	/// RestoreBubble.
	/// </summary>
	private void CheckDialog()
	{
		Invoke("RestoreBubble", kFadeTime + 0.01666666f);
	}

	private void RestoreBubble()
	{
		// The bubble is offered only when at least one conversation is available and the
		// conversation system can start one.
		canInteract = CheckForValidConversation() && World.instance.conversation.canStartConversation;

		if (dialogBubble)
		{
			SpriteRenderer[] componentsInChildren = dialogBubble.GetComponentsInChildren<SpriteRenderer>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].enabled = canInteract;
			}

			dialogBubble.SetActive(canInteract);
		}

		// Delay the check for auto-start dialog. This way animations and bubbles can sync properly.
		Invoke("CheckAutoStart", kFadeTime + 0.01666666f);
	}

	/// <summary>
	/// Runs about 1.03 s after CheckDialog, after two 0.517 s delays. It builds a fresh
	/// conversation from the current match without adding it to the list, and starts it only for an
	/// auto-fire tree.
	/// </summary>
	private void CheckAutoStart()
	{
		DialogTree dialog = GetDialogTree();
		if (dialog != null)
		{
			CharacterConversation conversation = new CharacterConversation(dialog.conversationID, this);
			if (conversation != null && dialog.autoFire)
			{					
				AutoStartConversation(conversation);
			}
		}
	}

    /// <summary>
    /// The &amp;&amp; chain binds before ||, so once m_enteredRoom is true the room-state,
    /// readiness and VALNEBEX checks are skipped and only the world and room null tests still
    /// apply.
    /// </summary>
    private void AutoStartConversation(CharacterConversation conversation)
    {
        if (World.instance == null || World.instance.currentRoom == null)
        {
            return;
        }

        if ((World.instance.currentRoom.roomState == Room.RoomState.Idle || World.instance.currentRoom.roomState == Room.RoomState.Enter) 
            && World.instance.isReady && !VALNEBEXText.instance.isDisplayingText && !VALNEBEXManager.instance.hasCurrentMessage 
            || m_enteredRoom)
        {
            World.instance.conversation.StartConversation(conversation);
            World.instance.conversation.RegisterForConversationEnd(conversation.OnConversationEnd);
        }
    }

	/// <summary>
	/// Any characterID containing "RIVAL", such as "RIVAL_F", is looked up as plain "RIVAL".
	/// spawnID stays null until SetSpawnID is called.
	/// </summary>
	private DialogTree GetDialogTree()
	{
	    string dialogId = characterID;
	    if(dialogId.Contains("RIVAL"))
	    {
	        dialogId = "RIVAL";
	    }
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Location", spawnID);
        parameters.Add("Quest ID", RoomInstanceManager.CurrentQuestRoom);

		DialogTree dialog = CharacterDialog.GetBestDialogMatch(dialogId, parameters);
		return dialog;
	}

    /// <summary>
    /// Clears every available conversation, prepackaged ones included, and rebuilds from the
    /// current match; with no match the list stays empty and no bubble check is scheduled.
    /// </summary>
    void DialogUpdated(Message m)
    {
        availableConversations.Clear();

		DialogTree newDialog = GetDialogTree();
		if(newDialog==null)
			return;

		CharacterConversation conversation = availableConversations.Find(x => string.Equals(x.dialogConversationId, newDialog.conversationID, System.StringComparison.InvariantCultureIgnoreCase));
		if (conversation == null)
		{
			CharacterConversation newConversation = new CharacterConversation(newDialog.conversationID, this);
			if (CheckForDuplicateConversationByID(newConversation))
			{
				return;
			}

			availableConversations.Add(newConversation);

			if (newDialog.autoFire)
			{			
				AutoStartConversation(newConversation);
			}

			CheckDialog();
		}
    }

    /// <summary>
    /// Compares IDs with ordinal, case-sensitive ==, unlike the case-insensitive Find in
    /// DialogUpdated.
    /// </summary>
    private bool CheckForDuplicateConversationByID(CharacterConversation convToCheck)
    {
        foreach (CharacterConversation conv in availableConversations)
        {
            if (conv.dialogConversationId == convToCheck.dialogConversationId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Besides reporting whether anything is on offer, sets the bubble's type from the first
    /// available conversation's attention type.
    /// </summary>
    private bool CheckForValidConversation()
    {
        if (availableConversations.Count > 0)
        {
            dialogBubble.GetComponent<DialogBubble>().SetBubbleType(availableConversations[0].attentionType);
            return true;
        }

        return false;
    }

    #region Save System

    /// <summary>
    /// Feeling is stored under objectID + " feeling" in "savefile", e.g. "RIVAL_M feeling"; with no
    /// saved entry the current value is kept.
    /// </summary>
    private void Load()
    {
        if(SaveManager.HasData(objectID+" feeling", "savefile"))
        {            
            feeling = SaveManager.Load<int>(objectID+" feeling", "savefile");
        }
    }

    private void Save()
    {
        SaveManager.Save(objectID + " feeling", feeling, "savefile");
    }
    #endregion

    /// <summary>
    /// Called by CharacterSpawn after instantiation; the value becomes the Location parameter of
    /// the dialog lookup.
    /// </summary>
    public void SetSpawnID(string m_spawnID)
    {
        spawnID = m_spawnID;
    }
	#region IInteractionEvent implementation

	/// <summary>
	/// Starts each available conversation in list order and registers its end handler, but only
	/// when a conversation can start and no VALNEBEX text or message is showing.
	/// </summary>
	public void FireEvent (EntityBase e)
	{
		if(World.instance.conversation.canStartConversation && !VALNEBEXText.instance.isDisplayingText && !VALNEBEXManager.instance.hasCurrentMessage)
		{
            for(int i=0; i<availableConversations.Count; ++i)
            {
                World.instance.conversation.StartConversation(availableConversations[i]);
                World.instance.conversation.RegisterForConversationEnd(availableConversations[i].OnConversationEnd);
            }
		}
	}

    #endregion

    #region IRoomStateListener implementation

    public void OnPreLoad (Room room)
    {
    }

    /// <summary>
    /// Lets AutoStartConversation bypass its room-state and readiness checks from then on; nothing
    /// in this class resets the flag.
    /// </summary>
    public void OnEnter (Room room)
    {
        m_enteredRoom = true;

        CheckDialog();
    }

    public void OnExit (Room room)
    {
    }

    public void OnCleanup (Room room)
    {
    }

    #endregion
}
