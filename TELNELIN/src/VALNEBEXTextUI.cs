/*
 * Drives a dialog panel that shows one scripted conversation at a time, with the speaker's name,
 * an avatar, the current line and one button per answer slot. A conversation enters through a
 * message or DialogBegin, and PushDialog shows each entry. A chosen answer goes through
 * HandleDialogAnswer, which spends its cost, credits its rewards and moves to the next entry until
 * DialogEnd closes the panel. Room exits and other conversations interrupt the panel, and it
 * reopens the same conversation after a short delay. While the panel is open, the net currency and
 * energy that answers move are tallied, so a reset message can take them back out of the wallet.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class VALNEBEXTextUI : MonoBehaviour {

    [SerializeField] Text dialog;
	[SerializeField] Text nameField;
    [SerializeField] RawImage avatarImage;
	[SerializeField] Texture2D defaultAvatarImage;
    
	/// <summary>
	/// Parallel per-slot arrays: slot i of every response, cost and clock array belongs to answer
	/// i. Each array must have at least as many entries as responseTexts.
	/// </summary>
	[SerializeField] Text[] responseTexts;
	[SerializeField] GameObject[] responseObjs;
    
    [SerializeField] Image[] responseEnergyCostImages;
    [SerializeField] Image[] responseCoinsCostImages;
    [SerializeField] Image[] responseGemsCostImages;

    [SerializeField] Text[] responseEnergyCostTexts;
    [SerializeField] Text[] responseCoinsCostTexts;
    [SerializeField] Text[] responseGemsCostTexts;

    [SerializeField] Image[] questWaitClockImages;
    [SerializeField] Text[] questWaitTextTimes;

    [SerializeField] Sprite m_gemSprite;
    [SerializeField] Sprite m_cashSprite;
    [SerializeField] Sprite m_energySprite;

    [SerializeField] Color m_answerDefaultColor;
    [SerializeField] Color m_answerCostColor;

    [SerializeField] AudioSource openSound;
	[SerializeField] Animator myAnimator;

    [SerializeField] GameObject m_arrow;
    [SerializeField] Button m_MainBubbleButton;

	/// <summary>
	/// Answer slot picked by HandleDialogAnswer for the running coroutine; -1 means no pick is
	/// pending.
	/// </summary>
	int m_answerIndex = -1;

    private DialogConversation m_currentConversation;
    private DialogDataEntry currentDialog;

    /// <summary>
    /// Speaker passed to DialogBegin, kept so a restart can show the same name.
    /// </summary>
    private string m_speakerName = String.Empty;
    /// <summary>
    /// Saved quest duration text for the current conversation; each DialogEnd clears it.
    /// </summary>
    private string m_questDuration = String.Empty;

    /// <summary>
    /// Set by the first PushDialog and cleared by DialogEnd. Currency tracking and cancellation
    /// only act while it is true.
    /// </summary>
    public bool open { get; private set; }

    /// <summary>
    /// Set when an open panel is cancelled; RestartText reopens the conversation only while this is
    /// true.
    /// </summary>
    private bool m_interupted = false;
    /// <summary>
    /// Keeps a second answer from starting while one is still being processed.
    /// </summary>
    private bool m_handlingAnswer = false;

    /// <summary>
    /// Multicast callbacks that run when a paid or rewarding answer is accepted.
    /// </summary>
    private Action<DialogDataAnswer> onSpawnAnswerRewards;

    const string kRivalMaleKey = "RIVAL_M";
    const string kRivalFemaleKey = "RIVAL_F";

    /// <summary>
    /// Net amounts gained during the open conversation: the rewards minus the costs of accepted
    /// answers. They go negative when an answer only costs.
    /// </summary>
    int m_EarnedEnergy;
    int m_EarnedCoins;
    int m_EarnedGems;
    int m_EarnedXP;

    /// <summary>
    /// Energy added by ticks and by the shop while the panel is open, and the wallet energy when
    /// the conversation started. ResetCurrencies uses them as floors for the restored energy.
    /// </summary>
    int m_EnergyViaTicks;
    int m_StartingEnergy;
    int m_ShopEnergy;

	void Start()
	{
		// When another conversation starts, this panel closes. When a conversation ends or is
		// cancelled, a restart of an interrupted one is scheduled.
		World.instance.conversation.RegisterForConversationBegin(OnConversationBegin);
		World.instance.conversation.RegisterForConversationEnd(OnConversationEnd);
		World.instance.conversation.RegisterForConversationCancelled(OnTextRestart);
		// Room preload schedules a restart and room exit cancels. The quest duration message is
		// the one DialogBegin pushes to itself.
		MessageCenter.AddListener("Descendants_OnRoomPreload", OnRoomPreload);
		MessageCenter.AddListener("Descendants_OnRoomExit", CancelText);
		MessageCenter.AddListener("VALNEBEX Text Started", DisplayText);
		MessageCenter.AddListener("Send_Time_To_VALNEBEX_Text", SetQuestDuration);

		MessageCenter.AddListener("Reset_Dialog_Currency", ResetCurrencies);

		MessageCenter.AddListener("Energy_Tick_Plus_One", OnEnergyCurrencyUpdate);
		MessageCenter.AddListener("Energy_Shop_Plus_Dialog", OnEnergyShopUpdate);

		// Records the rewards and costs of each accepted answer into the earned tallies.
		RegisterForOnSpawnAnswerRewards(SpawnRewardForDialogChoice);

		myAnimator = GetComponent<Animator>();

		StopCoroutine(RestartText());

		// Starts closed, with the arrow hidden and no entry, which matches the state DialogEnd
		// leaves.
		open = false;
		myAnimator.SetBool("ShowBubble", false);
		myAnimator.SetTrigger("Close");
		myAnimator.ResetTrigger("Expand");

		m_arrow.SetActive(false);

		currentDialog = null;
	}

	void OnEnergyCurrencyUpdate(Message m)
    {
		// Counted only while open, so that ResetCurrencies can keep energy gained from ticks.
		if (open)
        {
            m_EnergyViaTicks++;
        }
	}

	void OnEnergyShopUpdate(Message m)
    {
		if (open)
        {
            // Shop energy bought during the conversation is added to the floors, so the reset
            // never takes it away.
            m_ShopEnergy += m.GetParameter<int>("Energy");
        }
	}

    /// <summary>
    /// Undoes what the open conversation moved in the wallet. Cash, gems and experience lose the
    /// net earned amounts. Because costs count as negative earnings, subtracting them refunds them:
    /// an answer costing 5 coins with no reward leaves m_EarnedCoins at -5, so Cash rises by 5.
    /// </summary>
    void ResetCurrencies(Message m)
    {
        if (open)
        {
            open = false;
			
            Wallet.instance.Cash -= m_EarnedCoins;
            Wallet.instance.Gems -= m_EarnedGems;
            Wallet.instance.Experience -= m_EarnedXP;

            // Case where energy started above the cap. Energy spent in the dialog is given back as
            // purchased energy, then the total is capped at the starting amount plus shop energy.
            // For example, start 120, cap 100 and an answer costing 10 give m_EarnedEnergy -10, so
            // 10 is added back and the result cannot exceed 120 plus shop energy.
            if (m_StartingEnergy > Wallet.instance.MaxEnergy)
            {
                if (m_EarnedEnergy < 0)
                {
                    Wallet.instance.AddPurchasedEnergy(-m_EarnedEnergy);
                }
			
                Wallet.instance.Energy = Mathf.Clamp(Wallet.instance.Energy, 0, 
                    m_StartingEnergy + m_ShopEnergy);
            }
            else
            {
                // Case where energy started at or below the cap but is now above it. Only net
                // gains are taken back, never going below the starting amount plus shop energy.
                // For example, start 90, gain 20, now 110: 110 - 20 = 90, held at no less than 90
                // plus shop energy.
                if (m_StartingEnergy <= Wallet.instance.MaxEnergy
                    && Wallet.instance.Energy > Wallet.instance.MaxEnergy)
                {
                    if (m_EarnedEnergy > 0)
                    {
                        int dialogEnergy = Wallet.instance.Energy;
                        Wallet.instance.Energy = 
                            Mathf.Clamp(dialogEnergy - m_EarnedEnergy, 
                                m_StartingEnergy + m_ShopEnergy, int.MaxValue);
                    }	
                }
                else
                {
                    // Any other case reverses the net directly, so a net cost adds energy back. A
                    // net gain is then kept between start plus shop plus tick energy and the cap.
                    // For example, start 50, gain 10 and 2 ticks, now 62: 62 - 10 = 52, which lies
                    // inside [52, cap].
                    Wallet.instance.Energy -= m_EarnedEnergy;
				
                    if (m_EarnedEnergy > 0)
                    {
                        Wallet.instance.Energy = Mathf.Clamp(Wallet.instance.Energy, 
                            m_StartingEnergy + m_ShopEnergy + m_EnergyViaTicks, 
                            Wallet.instance.MaxEnergy);
                    }
                }
            }
        }

        // Removes the three currency listeners registered in Start, whether or not the panel was
        // open.
        MessageCenter.RemoveListener("Reset_Dialog_Currency", ResetCurrencies);
        MessageCenter.RemoveListener ("Energy_Tick_Plus_One", OnEnergyCurrencyUpdate);
        MessageCenter.RemoveListener ("Energy_Shop_Plus_Dialog", OnEnergyShopUpdate);
    }

	private void OnDestroy()
	{
		MessageCenter.RemoveListener("Descendants_OnRoomPreload", OnRoomPreload);
		MessageCenter.RemoveListener("Descendants_OnRoomExit", CancelText);
		MessageCenter.RemoveListener("VALNEBEX Text Started", DisplayText);
		MessageCenter.RemoveListener("Send_Time_To_VALNEBEX_Text", SetQuestDuration);

		DeregisterForOnSpawnAnswerRewards(SpawnRewardForDialogChoice);
	}

	/// <summary>
	/// Loads the quest duration saved under the current conversation's id. Without a conversation
	/// or a save, the previous value stays.
	/// </summary>
	void SetQuestDuration(Message m)
	{
		if (m_currentConversation != null &&
			SaveManager.HasData (m_currentConversation.m_conversationId + "_QuestDurationSave", "savefile")) 
		{
			m_questDuration = SaveManager.Load<string> (m_currentConversation.m_conversationId + "_QuestDurationSave", "savefile");
		}
	}

    void DisplayText(Message m)
    {
        ConversationList.Conversation conv = m.GetParameter<ConversationList.Conversation>("Conversation");
        if (conv != null)
        {
            DialogConversation dc = new DialogConversation(conv);
            // This wallet energy is the baseline ResetCurrencies restores toward. A restart
            // through RestartText keeps the old baseline.
            m_StartingEnergy = Wallet.instance.Energy;
            DialogBegin(dc, dc.speakerID);
        }
        else
        {
            // Without a conversation, this acts as an interruption that closes an open panel.
            CancelText(null);
        }
    }

	void OnConversationBegin(DialogConversation conversationData, CharacterBase speaker, string questName, string questDuration)
	{
		// Another conversation starting interrupts this one; that conversation's end or
		// cancellation later schedules the restart.
		CancelText (null);
	}

    void CancelText(Message m)
    {
        // Because the interrupted flag is set, DialogEnd only closes the panel. The counters, the
        // conversation and the speaker survive for RestartText.
        if (open)
        {
            m_interupted = true;
            DialogEnd(false);
        }
    }
        
    void OnRoomPreload(Message m)
    {
        StartCoroutine (RestartText ());
    }

    void OnConversationEnd(CharacterConversation conversation, bool restart)
    {
		OnTextRestart();
    }

	void OnTextRestart()
	{
		StartCoroutine (RestartText ());
	}

    IEnumerator RestartText()
    {
        // Waits a fixed delay, then reopens only if the panel is still closed and was interrupted.
        // A restart scheduled without an interruption does nothing.
        yield return new WaitForSeconds (0.51666665f);
        if (!open && m_interupted)
        {
            m_interupted = false;
            DialogBegin(m_currentConversation, m_speakerName);
        }
    }

	/// <summary>
	/// Shows the speaker name, stores the conversation and asks for its saved quest duration. It
	/// then picks the gender variant of the starting entry, loads the avatar and pushes that entry.
	/// </summary>
	public void DialogBegin (DialogConversation conversation, string speakerName = "")
	{
		m_speakerName = speakerName;
		// Three spellings of the rival speaker all map to the rival key that matches the player's
		// gender.
		if (m_speakerName == "Rival" || m_speakerName == "RIVAL" || m_speakerName == "[RIVAL]")
		{
			bool isPlayerMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
			string rivalKey = isPlayerMale ? kRivalMaleKey : kRivalFemaleKey;
			nameField.text = Localizer.GetLocalizedString("$npc_" + rivalKey.ToUpper ());
		}
		else
		{
			nameField.text = Localizer.GetLocalizedString ("$npc_" + m_speakerName.ToUpper ());
		}

		m_currentConversation = conversation;

		// Pushed after the conversation is stored, because SetQuestDuration, which this component
		// listens for, reads its save key from that conversation.
		Message redirectQuestDurationMessage = new Message ("Send_Time_To_VALNEBEX_Text");
		MessageCenter.PushMessage (redirectQuestDurationMessage);

        if (m_currentConversation != null)
        {
			DialogDataEntry currentDialogEntry = m_currentConversation.m_startingDialogEntry;
            // A gendered starting entry whose gender differs from the player's is swapped for a
            // sibling entry. The sibling's id is the conversation id, the line id, the option
            // number when above zero, then the player's letter. For example, conversation "C",
            // line "7", option 2 and a female player give "C72F". If that sibling does not exist,
            // the original entry is kept.
            if (m_currentConversation.m_startingDialogEntry.m_genderAssociation != GenderAssociation.N)
            {
				bool isPlayerMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();

                if (currentDialogEntry.m_genderAssociation == GenderAssociation.M && isPlayerMale != true)
                {
					string dialogIdFemalePlayer = currentDialogEntry.m_conversationId +
						currentDialogEntry.m_lineId + 
						(currentDialogEntry.m_optionNumber > 0 ? currentDialogEntry.m_optionNumber.ToString() : String.Empty) +
						"F";
					DialogDataEntry optionalDialogEntry = null;
					if (m_currentConversation.GetDialog(dialogIdFemalePlayer, out optionalDialogEntry))
                    {
						currentDialogEntry = optionalDialogEntry;
                    }
                }
                if (currentDialogEntry.m_genderAssociation == GenderAssociation.F && isPlayerMale == true)
                {
					string dialogIdMalePlayer = currentDialogEntry.m_conversationId +
						currentDialogEntry.m_lineId + 
						(currentDialogEntry.m_optionNumber > 0 ? currentDialogEntry.m_optionNumber.ToString() : String.Empty) +
						"M";
					DialogDataEntry optionalDialogEntry = null;
					if (m_currentConversation.GetDialog(dialogIdMalePlayer, out optionalDialogEntry))
                    {
						currentDialogEntry = optionalDialogEntry;
                    }
                }
            }


			// Relationship ids for the rival carry the player's gender suffix, for example
			// "RIVAL_M" for a male player.
			string speakerID = m_currentConversation.speakerID;
			if (speakerID == "RIVAL")
			{
				bool isPlayerMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
				speakerID += isPlayerMale ? "_M" : "_F";
			}
			NPCRelationship relationship = RelationshipManager.instance[speakerID];
            if (relationship != null)
            {
				// The entry is pushed from the load callback, so the avatar is in place when the
				// text appears. A missing icon falls back to the default texture.
				AssetManager.GetObjectAsync<IconTexture>(relationship.relationshipAsset.m_VALNEBEXTextAvatar, iconTexture =>
				{
					if (iconTexture != null)
                    {
						avatarImage.texture = iconTexture.icon;
                    }
                    else
                    {
                        avatarImage.texture = defaultAvatarImage;
                    }

					PushDialog (currentDialogEntry);
				});

            }
            else
            {
                // With no relationship, the default avatar is used and the entry is shown at once.
                avatarImage.texture = defaultAvatarImage;

				PushDialog(currentDialogEntry);
			}
		}
	    else
        {
			Debug.LogWarning("VALNEBEXTextUI::DialogBegin - Member m_currentConversation is null!");
        }
	}

    /// <summary>
    /// Closes the panel and clears the per-conversation currency tracking. An interrupted end only
    /// closes the panel and returns, keeping the flag and the conversation for the restart.
    /// </summary>
    public void DialogEnd(bool shouldRestart = false)
	{
		// Cleared on every end, including an interrupted one; a restart gets it again through
		// DialogBegin's message.
		m_questDuration = string.Empty;
        if (m_interupted)
        {
			Debug.LogWarning ("VALNEBEXTextUI::DialogEnd - WARNING: VALNEBEXText Cancelled!  Aborting.");
            open = false;
            myAnimator.SetTrigger("Close");
            return;
        }

		// The saved quest duration is deleted only when the conversation is not set to restart.
		if (m_currentConversation != null && shouldRestart == false &&
			SaveManager.HasData (m_currentConversation.m_conversationId + "_QuestDurationSave", "savefile"))
		{
			SaveManager.Delete (m_currentConversation.m_conversationId + "_QuestDurationSave", "savefile");
		}

        m_EarnedEnergy = 0;
        m_EarnedCoins = 0;
        m_EarnedGems = 0;
        m_EarnedXP = 0;

        m_EnergyViaTicks = 0;
        m_StartingEnergy = 0;
        m_ShopEnergy = 0;

        // Listeners get the conversation id and the restart flag. Without a conversation, a bare
        // message is still sent so listeners are notified.
        if (m_currentConversation != null)
        {
            MessageCenter.PushMessageParams ("VALNEBEX Text Ended", 
                "Conversation ID", m_currentConversation.m_conversationId,
                "Should Restart", shouldRestart);
        }
        else
        {
			Debug.LogError ("VALNEBEXTextUI::DialogEnd - Current Conversation is null!");

			MessageCenter.PushMessage ("VALNEBEX Text Ended");
        }

        StopCoroutine(RestartText());


        open = false;
        myAnimator.SetBool("ShowBubble", false);
        myAnimator.SetTrigger("Close");
        myAnimator.ResetTrigger("Expand");

        m_arrow.SetActive(false);

        currentDialog = null;
	}

	/// <summary>
	/// Shows one entry: its localized, placeholder-filled text and the speaker name, then either
	/// the answer buttons or the continue arrow. It opens the panel if it was closed. The entry
	/// becomes currentDialog, which HandleDialogAnswerInternal reads.
	/// </summary>
	private void PushDialog(DialogDataEntry dialogData)
	{
        currentDialog = dialogData;
        string dialogText = Localizer.GetLocalizedString ("$script_" + dialogData.m_dialogId);
        dialogText = ReplaceSpecialText (dialogText);
		dialog.text = dialogText;

		if (m_speakerName == "Rival" || m_speakerName == "RIVAL" || m_speakerName == "[RIVAL]")
		{
			bool isPlayerMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
			string rivalKey = isPlayerMale ? kRivalMaleKey : kRivalFemaleKey;
			nameField.text = Localizer.GetLocalizedString ("$npc_" + rivalKey.ToUpper ());
		}
		else
		{
			nameField.text = Localizer.GetLocalizedString ("$npc_" + m_speakerName.ToUpper ());
		}

		if (responseTexts.Length != responseObjs.Length) Debug.LogError("Differing number of response texts and response buttons!");

		Debug.Log ("VALNEBEXTextUI::PushDialog - Displaying Dialog " + dialogData.m_dialogId + " !");

        if (dialogData.m_dialogType == DialogType.Answerable)
        {
			List<DialogDataAnswer> answers = dialogData.GetAnswers ();

			if (answers.Count == 0)
            {
				Debug.LogWarning("VALNEBEXTextUI::PushDialog - Answerable Dialog " + dialogData.m_dialogId + " has no answers!");
            }

			// Slots past the answer count keep their old text; the next loop hides them.
			for(int i = 0; i < responseTexts.Length; i++)
			{
                if (i < answers.Count)
                {
                    // Each cost icon and number appears only when that cost is above zero.
                    responseEnergyCostImages[i].gameObject.SetActive(answers[i].m_energyCost > 0);
                    responseEnergyCostTexts[i].gameObject.SetActive(answers[i].m_energyCost > 0);
                    responseEnergyCostTexts[i].text = answers[i].m_energyCost.ToString();

                    responseCoinsCostImages[i].gameObject.SetActive(answers[i].m_coinsCost > 0);
                    responseCoinsCostTexts[i].gameObject.SetActive(answers[i].m_coinsCost > 0);
                    responseCoinsCostTexts[i].text = answers[i].m_coinsCost.ToString();

                    responseGemsCostImages[i].gameObject.SetActive(answers[i].m_gemsCost > 0);
                    responseGemsCostTexts[i].gameObject.SetActive(answers[i].m_gemsCost > 0);
                    responseGemsCostTexts[i].text = answers[i].m_gemsCost.ToString();

                    // Any cost tints the button with the cost color; free answers get the default
                    // color.
                    if (answers[i].m_energyCost > 0 || answers[i].m_coinsCost > 0 ||
                        answers[i].m_gemsCost > 0)
                    {
                        Image answerImg = responseObjs[i].GetComponent<Image>();
                        answerImg.color = m_answerCostColor;
                    }
                    else
                    {
                        Image answerImg = responseObjs[i].GetComponent<Image>();
                        answerImg.color = m_answerDefaultColor;
                    }

					dialogText = Localizer.GetLocalizedString ("$script_" + answers [i].m_dialogId);

					// An answer marked with the duration placeholder, or already holding the
					// non-empty duration text, shows the duration beside its clock and loses the
					// placeholder. Any other answer clears the time and hides the clock.
					if (dialogText.Contains("[QUEST DURATION]") || (dialogText.Contains(m_questDuration) && !String.IsNullOrEmpty(m_questDuration)))
					{
						questWaitTextTimes [i].text = m_questDuration;
						dialogText = dialogText.Replace ("[QUEST DURATION]", String.Empty);
					} 
					else
					{
						questWaitTextTimes [i].text = string.Empty;
						questWaitClockImages [i].gameObject.SetActive (false);
					}

                    // The remaining placeholders are filled after the duration step, so on a
                    // marked answer the duration placeholder is already gone.
                    dialogText = ReplaceSpecialText(dialogText);
                    responseTexts[i].SetTextAndMakeDirty(dialogText);
                }
			}

			for(int i = 0; i < responseObjs.Length; i++)
			{
				responseObjs[i].SetActive(i < answers.Count);
			}

            // Answers must be picked through the buttons, so the arrow is hidden and the main
            // bubble cannot be tapped.
            m_arrow.SetActive(false);
            m_MainBubbleButton.interactable = false;
        }
        else
        {
			// A one-way entry hides every answer and cost element and resets button scale. The
			// arrow and the main bubble button move the player on.
			for(int i = 0; i < responseTexts.Length; i++)
			{
				responseObjs[i].SetActive(false);
                responseObjs[i].transform.localScale = Vector3.one;

                responseEnergyCostImages[i].gameObject.SetActive(false);
                responseEnergyCostTexts[i].gameObject.SetActive(false);

                responseCoinsCostImages[i].gameObject.SetActive(false);
                responseCoinsCostTexts[i].gameObject.SetActive(false);

                responseGemsCostImages[i].gameObject.SetActive(false);
                responseGemsCostTexts[i].gameObject.SetActive(false);
            }

            m_arrow.SetActive(true);
            m_MainBubbleButton.interactable = true;
        }
		//if this is the one way dialogue type we need to show the speech bubble not the response bubble
		myAnimator.SetBool("ShowBubble", dialogData.m_dialogType == DialogType.Answerable);

		// Expand fires only on the first entry; later entries update the open panel in place.
		if(!open)
		{
			open = true;
			myAnimator.SetTrigger("Expand");
			myAnimator.ResetTrigger("Close");
		}
		CharacterAnimator.SendAnimationMessage("PLAYER", currentDialog.m_animation, currentDialog.m_animationDuration);
	}

    /// <summary>
    /// Spawns the four reward pickups at the panel's position, converted from screen to world
    /// space. It then adds rewards minus costs to the earned tallies; for example, a 10-coin reward
    /// with a 3-coin cost adds 7 to m_EarnedCoins.
    /// </summary>
    void SpawnRewardForDialogChoice(DialogDataAnswer answer)
    {
        Vector2 spawnPos = Camera.main.ScreenToWorldPoint (transform.position);

        MainUI.instance.SpawnReward (RewardType.Cash, answer.m_coinsReward, spawnPos);
        MainUI.instance.SpawnReward (RewardType.Gems, answer.m_gemsReward, spawnPos);
        MainUI.instance.SpawnReward (RewardType.Experience, answer.m_xpReward, spawnPos);
        MainUI.instance.SpawnReward (RewardType.Energy, answer.m_energyReward, spawnPos);

        m_EarnedEnergy += answer.m_energyReward;
        m_EarnedCoins += answer.m_coinsReward;
        m_EarnedGems += answer.m_gemsReward;
        m_EarnedXP += answer.m_xpReward;

        m_EarnedEnergy -= answer.m_energyCost;
        m_EarnedCoins -= answer.m_coinsCost;
        m_EarnedGems -= answer.m_gemsCost;
    }

	/// <summary>
	/// Entry point for the answer buttons; it is ignored while the panel is closed or while another
	/// answer is being processed. The index goes through m_answerIndex because the coroutine is
	/// started by name, which passes no argument.
	/// </summary>
	public void HandleDialogAnswer(int index)
	{
		if (!m_handlingAnswer && open)
		{
			m_answerIndex = index;
			StartCoroutine("HandleDialogAnswerInternal");
		}
	}

    /// <summary>
    /// Plays the answer sound, waits, then checks the index against the entry's answers and spends
    /// through CanChooseAnswer. When the answer is allowed, it hides the bubble and moves on with
    /// ContinueConversation. Every exit clears m_handlingAnswer so the next click is accepted.
    /// </summary>
    private IEnumerator HandleDialogAnswerInternal()
    {
        if(m_handlingAnswer)
            yield break;
		
		SoundPlayer.instance.PlaySound("answer_dialog");

        m_handlingAnswer = true;

        // A negative index has nothing to handle, so even a one-way entry needs an index of zero
        // or more to advance.
        if (m_answerIndex < 0)
        {
            m_handlingAnswer = false;
            yield break;
        }

        yield return new WaitForSeconds (0.5f);

        bool canChooseAnswer = false;

        if (currentDialog != null && currentDialog.m_dialogType == DialogType.Answerable)
        {
            List<DialogDataAnswer> answers = null;

            try
            {
			    answers = currentDialog.GetAnswers ();
            }
            catch (Exception ex)
            {
                Debug.LogError ("ERROR: Exception thrown for currentDialog.GetAnswers() (Instance 1): " + ex.TargetSite);
				m_answerIndex = -1;
            }

            // An index at or past the answer count, or a failed answer lookup, ends handling
            // without spending anything.
            if (answers == null || answers.Count == 0 || answers.Count <= m_answerIndex || m_answerIndex < 0)
            {
				Debug.LogError ("VALNEBEXTextUI::HandleDialogAnswerInternal - Clicked a dialog button you don't have an index for!");
				Debug.LogError ("VALNEBEXTextUI::HandleDialogAnswerInternal - Current dialog is \"" + currentDialog.m_dialogId + "\"!");
                m_handlingAnswer = false;
                yield break;
            }

            try
            {
			    // This call spends the answer's cost and credits its rewards, so it runs once per
			    // pick. A false result leaves the entry showing.
			    canChooseAnswer = CanChooseAnswer (answers[m_answerIndex]);
            }
            catch (Exception ex)
            {
                Debug.LogError ("ERROR: Exception thrown for CanChooseAnswer(...): " + ex.TargetSite);
				canChooseAnswer = false;
            }

			if(canChooseAnswer && currentDialog != null && currentDialog.m_dialogType == DialogType.Answerable)
			{
				// Hides the answer bubble and waits for it to close before the next entry is
				// pushed.
				myAnimator.SetBool("ShowBubble", false);
				yield return new WaitForSeconds(0.33333334f);
			}
        }

        // Scale is reset on every button, whichever one was pressed.
        for (int i = 0; i < responseObjs.Length; ++i)
        {
			responseObjs [i].transform.localScale = Vector3.one;
        }

        if (currentDialog != null)
        {
			if(currentDialog.m_dialogType == DialogType.Answerable)
			{
				// The answers are fetched and checked again because DialogEnd or PushDialog can
				// replace currentDialog during the waits above.
				List<DialogDataAnswer> answers = null;

                try
                {
				    answers = currentDialog.GetAnswers ();
                }
                catch (Exception ex)
                {
                    Debug.LogError ("ERROR: Exception thrown for currentDialog.GetAnswers() (Instance 2): " + ex.TargetSite);
					m_answerIndex = -1;
                }

				if (answers == null || answers.Count == 0 || answers.Count <= m_answerIndex || m_answerIndex < 0)
				{
					Debug.LogError ("VALNEBEXTextUI::HandleDialogAnswerInternal - Clicked a dialog button you don't have an index for!");
					Debug.LogError ("VALNEBEXTextUI::HandleDialogAnswerInternal - Current dialog is \"" + currentDialog.m_dialogId + "\"!");
                    m_handlingAnswer = false;
                    yield break;
				}
			
				// An unaffordable answer does not advance, and the buttons stay up for another
				// pick.
				if (canChooseAnswer)
				{
                    try
                    {
					    ContinueConversation (currentDialog, answers[m_answerIndex]);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError ("ERROR: Exception thrown for ContinueConversation(...) (Instance 1): " + ex.TargetSite);
						m_handlingAnswer = false;
						m_answerIndex = -1;
                        yield break;
                    }
                }
            }
            else
            {
                // One-way entries advance without an answer.
                try
                {
                    ContinueConversation (currentDialog);
                }
                catch (Exception ex)
                {
                    Debug.LogError ("ERROR: Exception thrown for ContinueConversation(...) (Instance 2): " + ex.TargetSite);
					m_handlingAnswer = false;
					m_answerIndex = -1;
                    yield break;
                }
            }
		}

        m_handlingAnswer = false;
        m_answerIndex = -1;
	}

	/// <summary>
	/// Moves from an entry to the next one. A one-way entry follows its own next id; an answerable
	/// entry applies the answer's social impacts and follows the answer's next id. When the next id
	/// is not in the conversation, the conversation ends, restarting if the id contains RESTART.
	/// The parameter hides the field of the same name, so after PushDialog replaces the field, this
	/// method still uses the entry being left.
	/// </summary>
	private void ContinueConversation(DialogDataEntry currentDialog, DialogDataAnswer answer = null)
	{
		DialogDataEntry nextDialog;
        if (currentDialog.m_dialogType != DialogType.Answerable)
        {
			if(m_currentConversation.GetDialog(currentDialog.m_nextDialogId, out nextDialog))
				PushDialog(nextDialog);
			else
            {
                bool shouldRestart = false;
                if(currentDialog.m_nextDialogId.Contains("RESTART"))
                    shouldRestart = true;

                DialogEnd(shouldRestart);
            }
        }
		else if (answer != null)
		{
			//add character impact for conversation
			for(int i = 0; i < answer.m_characterImpactIds.Length; i++)
				RelationshipManager.instance.AddToSocial(answer.m_characterImpactIds[i], answer.m_characterImpactValues[i]);
			//player impact for conversation
			if(answer.m_playerImpactValue != 0)
				RelationshipManager.instance.AddToSocial("PLAYER", answer.m_playerImpactValue);
			
			// After the social impacts are applied, the answer's next id picks the following
			// entry.
			if(m_currentConversation.GetDialog(answer.m_nextDialogId, out nextDialog))
				PushDialog(nextDialog);
			else
            {
                bool shouldRestart = false;
                // Either the answer's next id or the entry's own next id containing RESTART marks
                // the end as a restart.
                if(answer.m_nextDialogId.Contains("RESTART") || currentDialog.m_nextDialogId.Contains("RESTART"))
                    shouldRestart = true;

                DialogEnd(shouldRestart);
            }
		}
        else
        {
            // An answerable entry with no answer only logs, and the conversation stays where it
            // is.
            Debug.LogError("No answer passed for Dialog Entry:  " + currentDialog.m_dialogId);
        }
		CharacterAnimator.SendAnimationMessage("PLAYER", currentDialog.m_animation, currentDialog.m_animationDuration);
	}
    
	/// <summary>
	/// Decides whether a picked answer goes ahead. An answer with any cost goes ahead only if the
	/// wallet pays all of it; it then logs each spent currency and runs the reward callbacks. An
	/// answer with only rewards runs the callbacks and goes ahead, and one with neither goes ahead
	/// with no callbacks.
	/// </summary>
	private bool CanChooseAnswer(DialogDataAnswer answer)
	{
		if (answer.m_energyCost > 0 || answer.m_coinsCost > 0 || answer.m_gemsCost > 0)
		{
			bool success = false;
			if (Wallet.instance.TrySpendCurrency(answer.m_coinsCost, answer.m_gemsCost, answer.m_energyCost))
			{
				if (answer.m_energyCost > 0)
				{
					AnalyticsLogger.LogEnergyUse(answer.m_energyCost, "dialog_option", 0);
				}

				if (answer.m_coinsCost > 0)
				{
					AnalyticsLogger.LogSoftCurrencyUse (answer.m_coinsCost, "dialog_option", 0, "item_used_on");
				}
				if (answer.m_gemsCost > 0)
				{
					AnalyticsLogger.LogHardCurrencyUse (answer.m_gemsCost, "dialog_option", 0, "item_used_on");
				}

				success = true;

				// The callbacks run after spending, so the earned tallies include both the cost
				// and any reward.
				if (onSpawnAnswerRewards != null)
				{
					onSpawnAnswerRewards(answer);
				}
			}

			return success;
		}
		else if (answer.m_energyReward > 0 || answer.m_coinsReward > 0 || answer.m_gemsReward > 0 || answer.m_xpReward > 0)
		{
			if (onSpawnAnswerRewards != null)
			{
				onSpawnAnswerRewards(answer);
			}
			return true;
		}

		return true;
	}

	/// <summary>
	/// Fills placeholders: both player tags get the player name, the rival tag gets the localized
	/// rival name for the player's gender, and doubled quotes collapse to one. The quest duration
	/// tag becomes hours in parentheses, for example "5" becomes "(5h)"; an empty or "0" duration
	/// removes the tag.
	/// </summary>
	private string ReplaceSpecialText(string text)
	{
        string processedText = text;
        if (processedText.Contains("[PLAYERNAME]"))
        {
            processedText = processedText.Replace("[PLAYERNAME]", TELNELIN.TELNELINGateway.instance.PlayerName);
        }
        if (processedText.Contains("[PLAYER]"))
        {
            processedText = processedText.Replace("[PLAYER]", TELNELIN.TELNELINGateway.instance.PlayerName);
        }
        if (processedText.Contains("[RIVAL]"))
        {
            bool isPlayerMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
            string rivalKey = isPlayerMale ? kRivalMaleKey : kRivalFemaleKey;
            string rivalName = Localizer.GetLocalizedString (rivalKey);
            processedText = processedText.Replace("[RIVAL]", rivalName);
        }
        if (processedText.Contains("\"\""))
        {
            processedText = processedText.Replace("\"\"", "\"");
        }
		if (processedText.Contains ("[QUEST DURATION]"))
		{
			if (String.IsNullOrEmpty (m_questDuration) || m_questDuration == "0")
			{
				processedText = processedText.Replace ("[QUEST DURATION]", String.Empty);
			} 
			else
			{
				processedText = processedText.Replace ("[QUEST DURATION]", "(" + m_questDuration + "h)");
			}
		}
		return processedText;
	}

    /// <summary>
    /// Adds a callback to the multicast delegate; adding the same callback twice makes it run twice
    /// per answer.
    /// </summary>
    public void RegisterForOnSpawnAnswerRewards(Action<DialogDataAnswer> callback)
    {
        onSpawnAnswerRewards += callback;
    }

    /// <summary>
    /// Removes one registration; Start and OnDestroy pair these calls for
    /// SpawnRewardForDialogChoice.
    /// </summary>
    public void DeregisterForOnSpawnAnswerRewards(Action<DialogDataAnswer> callback)
    {
        onSpawnAnswerRewards -= callback;
    }
}
