/*
 * Drives a HUD button that starts the social-quest flow. Its visibility is recomputed by
 * AttemptToEnableButton whenever room events begin or complete, conversations begin, cancel or
 * end, VALNEBEXText display begins or ends, or one of four messages arrives. These handlers are
 * registered in Start and removed in OnDestroy. A press, ignored while text or a message is
 * showing, plays a sound. With no social quest target it opens VALNEBEX contacts; otherwise it
 * shows a popup naming the character and location. Start caches the Animator and VALNEBEX, so the
 * button methods rely on it having run.
 */
using UnityEngine;
using System;
using elveNex;

public class SocialQuestStartButton : MonoBehaviour
{
    /// <summary>
    /// Shown by Start during the social quest tutorial and hidden on a press with no target; both
    /// messages identify it by its GameObject name.
    /// </summary>
    [SerializeField]
    private TutorialArrowPopup m_TutorialArrowHangout = null;

    /// <summary>
    /// Localized header and body keys; the body text's [CHARACTER] and [LOCATION] placeholders are
    /// replaced by the popup methods.
    /// </summary>
    public const string kSocialQuestPopupHeaderKey = "$VALNEBEX_social_quest_header";
    public const string kSocialQuestPopupMessageKey = "$VALNEBEX_social_quest_popup_message";

    private Animator m_Animator;
    /// <summary>
    /// Looked up in Start on the task window root; used only to open contacts when there is no
    /// social quest target.
    /// </summary>
    private VALNEBEX m_VALNEBEX = null;

    /// <summary>
    /// The "Pressed" animator bool is left unchanged while text is being displayed or the manager
    /// has a current message.
    /// </summary>
    public void SetButtonState(bool state)
    {
        if (!VALNEBEXText.instance.isDisplayingText && !VALNEBEXManager.instance.hasCurrentMessage)
        {
            m_Animator.SetBool("Pressed", state);
        }
    }

    public void OnButtonPress()
    {
        if (!VALNEBEXText.instance.isDisplayingText && !VALNEBEXManager.instance.hasCurrentMessage)
        {
            SoundPlayer.instance.PlaySound("menu_select", 1.0f, 1.0f, false);

            String character = string.Empty;
            String location = string.Empty;
            elveNex.GameQuestManager.GetSocialQuestCharacterAndLocation(out character, out location);
            // Only when both character and location come back empty is there no target; if just
            // one is empty, the popup branch runs.
            if (character.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                location.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase))
            {
                if (m_TutorialArrowHangout)
                {
                    Message closeArrowMessage = new Message("Hide Arrow FTUE");
                    closeArrowMessage.AddParameter("Arrow_Name", m_TutorialArrowHangout.name);
                    MessageCenter.PushMessage(closeArrowMessage);
                }

                m_VALNEBEX.ContactClick(true);
            }
            else
            {
                // The location is used as a room asset key. When it is known, the room's localized
                // name is loaded asynchronously. Otherwise an error is logged and the raw key,
                // prefixed "(LOC BROKE)", is shown at once.
                var database = AssetManager.GetDatabase<RoomAsset>();
                // Hardcoded catch for Coms Arch to help with build break.
                if (database.Contains(location))
                {
                    ShowSocialHangoutPopupAsync(character, location);
                }
                else
                {
                    Debug.LogError("[SocialQuestStartButton::OnButtonPress] - ERROR: CANNOT LOCALIZE LOCATION NAME!!!");
                    ShowSocialHangoutPopup(character, "(LOC BROKE)" + location);
                }
            }
        }
    }

    /// <summary>
    /// Character "guide" is localized via the key "$npc_GUIDE"; the location string is inserted as
    /// given, unlocalized.
    /// </summary>
    private static void ShowSocialHangoutPopup(string character, string location)
    {
        String popupText = Localizer.GetLocalizedString(kSocialQuestPopupMessageKey);
        popupText = popupText.Replace("[CHARACTER]", Localizer.GetLocalizedString("$npc_" + character.ToUpper()));
        popupText = popupText.Replace("[LOCATION]", location);

        GenericMessagePopup.instance.DisplayMessage(popupText, null, null, Localizer.GetLocalizedString(kSocialQuestPopupHeaderKey), string.Empty, null, string.Empty, null, true);
    }

    // This is used to handle the async loading of the Room prefab.
    private static void ShowSocialHangoutPopupAsync(string character, string location)
    {
        // The popup appears only once the room asset has loaded. The location then comes from the
        // RoomNameKey of the Room component on the asset's prefab.
        AssetManager.GetObjectAsync<RoomAsset>(location, (room) =>
            {
                String popupText = Localizer.GetLocalizedString(kSocialQuestPopupMessageKey);
                popupText = popupText.Replace("[CHARACTER]", Localizer.GetLocalizedString("$npc_" + character.ToUpper()));
                popupText = popupText.Replace("[LOCATION]", Localizer.GetLocalizedString(room.prefab.GetComponent<Room>().RoomNameKey));

                GenericMessagePopup.instance.DisplayMessage(popupText, null, null, Localizer.GetLocalizedString(kSocialQuestPopupHeaderKey), string.Empty, null, string.Empty, null, true);
            });
    }

    /// <summary>
    /// A set quest room other than "social" hides the button, while a null or empty one passes this
    /// first check. It is also hidden when a conversation cannot start, text is displaying, or
    /// social quests are disabled. Otherwise it is shown.
    /// </summary>
    private void AttemptToEnableButton()
    {
        if (!string.IsNullOrEmpty(RoomInstanceManager.CurrentQuestRoom) && RoomInstanceManager.CurrentQuestRoom != "social")
        {
            gameObject.SetActive(false);
            return;
        }

        if (!World.instance.conversation.canStartConversation ||
            VALNEBEXText.instance.isDisplayingText ||
            !World.instance.SocialQuestsEnabled)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// This handler and the five below ignore their arguments and only re-evaluate visibility.
    /// </summary>
    private void OnActionPointsComplete(string eventName)
    {
        AttemptToEnableButton();
    }
    
    private void OnActionPointsBegan(string eventName, bool isCreditEvent, TimedCondition eventTimer, Trigger eventTimerTrigger)
    {
        AttemptToEnableButton();
    }

    private void OnConversationBegin(DialogConversation conversationData, CharacterBase speaker, string questName, string questDuration)
    {
        AttemptToEnableButton();
    }

    private void OnConversationCancelled()
    {
        AttemptToEnableButton();
    }

    private void OnConversationEnd(CharacterConversation conversation, bool restarted)
    {
        AttemptToEnableButton();
    }

    private void OnAttemptEnableButton(Message m)
    {
        AttemptToEnableButton();
    }

    private void Start()
    {
        // VALNEBEX is looked up on the task window root and used when there is no social quest target.
        m_Animator = GetComponent<Animator>();
        m_VALNEBEX = MainUI.instance.taskWindowRoot.GetComponent<VALNEBEX>();

        // Event callbacks are registered only with the room that is current at Start, and only
        // when it has an event manager.
        if (World.instance.currentRoom != null && World.instance.currentRoom.eventManager != null)
        {
            World.instance.currentRoom.eventManager.RegisterForEventBegin(OnActionPointsBegan);
            World.instance.currentRoom.eventManager.RegisterForEventComplete(OnActionPointsComplete);
        }

        World.instance.conversation.RegisterForConversationBegin(OnConversationBegin);
        World.instance.conversation.RegisterForConversationCancelled(OnConversationCancelled);
        World.instance.conversation.RegisterForConversationEnd(OnConversationEnd);

        // Text display begin and end reuse the cancel handler, which just re-evaluates visibility.
        VALNEBEXText.instance.RegisterForOnTextDisplayBegin(OnConversationCancelled);
        VALNEBEXText.instance.RegisterForOnTextDisplayEnd(OnConversationCancelled);

        MessageCenter.AddListener("Showing VALNEBEX Panel Flyout", OnAttemptEnableButton);
        MessageCenter.AddListener("Hiding VALNEBEX Panel Flyout", OnAttemptEnableButton);
        MessageCenter.AddListener("Quest Began", OnAttemptEnableButton);
        MessageCenter.AddListener("Descendants_UpdateQuest", OnAttemptEnableButton); // Possibly finish ability quest.

        // Must run before the check below, which shows the tutorial arrow only if this left the
        // button active.
        AttemptToEnableButton();

        if (m_TutorialArrowHangout && MainUI.instance.IsSocialQuestTutorial)
        {
            if (gameObject.activeSelf)
            {
                Message showArrowMessage = new Message("Show Arrow FTUE");
                showArrowMessage.AddParameter("Arrow_Name", m_TutorialArrowHangout.name);
                MessageCenter.PushMessage(showArrowMessage);
            }
        }
    }

    private void OnDestroy()
    {
        // Mirrors Start's registrations; the room is checked again because it may be gone by now.
        if (World.instance.currentRoom != null && World.instance.currentRoom.eventManager != null)
        {
            World.instance.currentRoom.eventManager.DeregisterForEventBegin(OnActionPointsBegan);
            World.instance.currentRoom.eventManager.DeregisterForEventComplete(OnActionPointsComplete);
        }

        World.instance.conversation.DeregisterForConversationBegin(OnConversationBegin);
        World.instance.conversation.DeregisterForConversationCancelled(OnConversationCancelled);
        World.instance.conversation.DeregisterForConversationEnd(OnConversationEnd);

        VALNEBEXText.instance.DeregisterForOnTextDisplayBegin(OnConversationCancelled);
        VALNEBEXText.instance.DeregisterForOnTextDisplayEnd(OnConversationCancelled);

        MessageCenter.RemoveListener("Showing VALNEBEX Panel Flyout", OnAttemptEnableButton);
        MessageCenter.RemoveListener("Hiding VALNEBEX Panel Flyout", OnAttemptEnableButton);
        MessageCenter.RemoveListener("Quest Began", OnAttemptEnableButton);
        MessageCenter.RemoveListener("Descendants_UpdateQuest", OnAttemptEnableButton); // Possibly finish ability quest.
    }
}
