/*
 * Runs a panel with three sub-panels (quest, contacts and newsfeed), a social-quest message button
 * and a contact avatar. Start registers conversation and text callbacks and MessageCenter
 * listeners, which OnDestroy removes, and then initializes each sub-panel. Every tab click goes
 * through SetRoot, which hides the other roots and then opens the requested one, refreshes
 * contacts, or hides the whole panel. A conversation, text display, room exit or "Close VALNEBEX
 * Panel" message closes it. A tutorial flag, set and cleared by arrow messages whose name matches
 * tutorialArrowMessage, decides whether switching tabs or closing posts a "Show Arrow FTUE"
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class VALNEBEX : MonoBehaviour
{
    #region Public Members
    /// <summary>
    /// SetRoot deactivates every one of these roots except the one requested.
    /// </summary>
    public GameObject questRoot;
    public GameObject contactRoot;
    public GameObject newsfeedRoot;
    public GameObject socialQuestMessageButton;
    public RawImage avatarImage;

    public TutorialArrowPopup tutorialArrowMessage = null;
    #endregion

    #region Private/Protected Members
    /// <summary>
    /// This is true while contacts were opened through the social button. It gates the message
    /// button and the avatar dimming; CloseClick and Initialize clear it.
    /// </summary>
    private bool socialQuestButtonPressed = false;
    /// <summary>
    /// Only the Show and Hide Arrow FTUE handlers change this after Awake, and only for messages
    /// naming tutorialArrowMessage.
    /// </summary>
    private bool isSocialQuestTutorial = false;
    #endregion

    #region Public Properties
    public bool SocialQuestButtonPressed
    {
        get
        {
            return socialQuestButtonPressed;
        }
    }

    public bool IsSocialQuestTutorial
    {
        get
        {
            return isSocialQuestTutorial;
        }
    }
    #endregion

    #region MonoBehaviour
    // Use this for initialization
    void Awake()
    {
        isSocialQuestTutorial = false;
    }

    void Start()
    {
        // These registrations and the MessageCenter listeners are removed in OnDestroy.
        World.instance.conversation.RegisterForConversationBegin(OnConversationBegin);
        VALNEBEXText.instance.RegisterForOnTextDisplayBegin(OnTextDisplayBegin);
        MessageCenter.AddListener("Room Exit", OnRoomExit);
        MessageCenter.AddListener("Close VALNEBEX Panel", OnOpenUIElement);
        MessageCenter.AddListener("Activate VALNEBEX Social Message Button", ActivateMessageButtonOnContactClicked);
        MessageCenter.AddListener("Hide Arrow FTUE", SetSocialQuestTutorialFalse);
        MessageCenter.AddListener("Show Arrow FTUE", SetSocialQuestTutorialTrue);
        Initialize();
    }

    void OnDestroy()
    {
        MessageCenter.RemoveListener("Room Exit", OnRoomExit);
        MessageCenter.RemoveListener("Close VALNEBEX Panel", OnOpenUIElement);
        MessageCenter.RemoveListener("Activate VALNEBEX Social Message Button", ActivateMessageButtonOnContactClicked);
        MessageCenter.RemoveListener("Hide Arrow FTUE", SetSocialQuestTutorialFalse);
        MessageCenter.RemoveListener("Show Arrow FTUE", SetSocialQuestTutorialTrue);
        World.instance.conversation.DeregisterForConversationBegin(OnConversationBegin);
        VALNEBEXText.instance.DeregisterForOnTextDisplayBegin(OnTextDisplayBegin);
    }

    /// <summary>
    /// Each sub-panel is initialized only if its component is present. The message button is hidden
    /// because the flag it follows was just cleared.
    /// </summary>
    private void Initialize()
    {
        QuestPanel mQRoot = questRoot.GetComponent<QuestPanel>();
        if (mQRoot != null)
        {
            mQRoot.Initialize();
        }

        ContactsPanel mCRoot = contactRoot.GetComponent<ContactsPanel>();
        if (mCRoot != null)
        {
            mCRoot.Initialize();
        }

        NewsfeedPanel mNRoot = newsfeedRoot.GetComponent<NewsfeedPanel>();
        if (mNRoot != null)
        {
            mNRoot.Initialize();
        }

        socialQuestButtonPressed = false;

        if (socialQuestMessageButton)
        {
            socialQuestMessageButton.SetActive(socialQuestButtonPressed);
        }
    }
    #endregion

    /// <summary>
    /// Posts only while the tutorial flag is set. For example, QuestClick with the flag on pushes
    /// "Show Arrow FTUE" with Arrow_Name "Tutorial_Arrow_Hangout"; with the flag off nothing is
    /// sent.
    /// </summary>
    void CheckForTutorialArrowReActivation(string arrowName = "Tutorial_Arrow_Hangout")
    {
        if (isSocialQuestTutorial == true)
        {
            Message arrowMessage = new Message("Show Arrow FTUE");
            arrowMessage.AddParameter("Arrow_Name", arrowName);
            MessageCenter.PushMessage(arrowMessage);
        }
    }

    public string GetCurrentContact()
    {
        return contactRoot.GetComponent<ContactsPanel>().GetCurrentContact();
    }

    public int GetCurrentContactTier()
    {
        return contactRoot.GetComponent<ContactsPanel>().GetCurrentContactTier();
    }

    #region UI Callbacks		
    public void QuestClick()
    {
        SetRoot(questRoot);
        CheckForTutorialArrowReActivation("Tutorial_Arrow_Hangout");
    }

    /// <summary>
    /// The flag is stored before SetRoot because SetRoot reads it to decide whether an already open
    /// contacts tab is refreshed or the panel is closed. In social mode, the message button is
    /// enabled only when the current contact is in the reward database. The tutorial arrow is
    /// re-posted only when both the social and tutorial flags are set; otherwise the hangout arrow
    /// is used.
    /// </summary>
    public void ContactClick(bool socialButtonClicked = false)
    {
        socialQuestButtonPressed = socialButtonClicked;
        SetRoot(contactRoot);
        if (socialQuestButtonPressed == true)
        {
            ActivateMessageButton(SocialQuestManager.RewardDatabase.IsCharacterInDatabase(this.GetCurrentContact()) == true);
        }

        if (socialQuestButtonPressed == true && isSocialQuestTutorial == true)
        {
            CheckForTutorialArrowReActivation(tutorialArrowMessage.name);
        }
        else
        {
            CheckForTutorialArrowReActivation("Tutorial_Arrow_Hangout");
        }


    }

    public void NewsfeedClick()
    {
        SetRoot(newsfeedRoot);
        CheckForTutorialArrowReActivation("Tutorial_Arrow_Hangout");
    }

    /// <summary>
    /// SetRoot(null) hides all three roots, and because null never equals contactRoot it also
    /// deactivates this panel. The social flag is cleared only after SetRoot has read it.
    /// </summary>
    public void CloseClick()
    {
        // Need to have this bit of code here b/c unity will call close when scene closes if the hangout bubble is open
        if (this != null)
        {
            SetRoot(null);
        }
        CheckForTutorialArrowReActivation("Tutorial_Arrow_Hangout");
        socialQuestButtonPressed = false;
    }

    /// <summary>
    /// Flips the Animator's "expanded" bool, so each call toggles between the expanded and
    /// collapsed states.
    /// </summary>
    public void HandleClick()
    {
        Animator anim = GetComponent<Animator>();

        bool expanded = anim.GetBool("expanded");

        anim.SetBool("expanded", !expanded);
    }
    #endregion

    /// <summary>
    /// A requested root that is not active in the hierarchy is opened together with this panel. A
    /// null root, or one already showing, closes the whole panel, except for the contacts root in
    /// social mode, which is repopulated instead. For example, a second ContactClick without the
    /// social button finds contacts showing and hides the panel.
    /// </summary>
    private void SetRoot(GameObject root)
    {
        // Unity's overloaded comparison also treats destroyed objects as null.
        if (this != null && gameObject != null)
        {
            if ((questRoot != null) && (questRoot != root))
            {
                questRoot.SetActive(false);
            }

            if ((contactRoot != null) && (contactRoot != root))
            {
                contactRoot.SetActive(false);
            }

            if ((newsfeedRoot != null) && (newsfeedRoot != root))
            {
                newsfeedRoot.SetActive(false);
            }

            if (root != null && !root.activeInHierarchy)
            {
                root.SetActive(true);
                // The panel itself is activated too because activeInHierarchy is false when the
                // root is active but its parent panel is hidden.
                gameObject.SetActive(true);
                SoundPlayer.instance.PlaySound("window_fly_up");
            }
            else
            {
                //if it's the contact window, check if I need to update it.
                if (socialQuestButtonPressed == true && root == contactRoot)
                {
                    ContactsPanel cp = root.GetComponent<ContactsPanel>();
                    cp.CheckForContactEntryRepopulation();
                }
                else
                {
                    gameObject.SetActive(false);
                    SoundPlayer.instance.PlaySound("window_fly_down");
                }
            }
        }
    }

    private void ActivateMessageButton(bool activationValue)
    {
        // The button shows only when the contact can be messaged and contacts were opened through
        // the social button.
        socialQuestMessageButton.SetActive(activationValue && socialQuestButtonPressed == true);

        //if the button is not activated, lets fade out the contact photo!

        if (socialQuestButtonPressed == true)
        {
            // In social mode, a contact that cannot be messaged has its avatar dimmed to half
            // grey; in every other case it is full white.
            avatarImage.color = (activationValue == true) ? new Color(1, 1, 1) : new Color(0.5f, 0.5f, 0.5f);                    //set color to 0.5
        }
        else
        {
            avatarImage.color = new Color(1, 1, 1);
        }
    }

    /// <summary>
    /// Lets other code set the button through a message carrying an "ActivationValue" bool.
    /// </summary>
    void ActivateMessageButtonOnContactClicked(Message m)
    {
        bool activationValue = m.GetParameter<bool>("ActivationValue");
        this.ActivateMessageButton(activationValue);
    }

    /// <summary>
    /// The name is compared case-insensitively, and arrows with other names leave the flag
    /// unchanged.
    /// </summary>
    void SetSocialQuestTutorialTrue(Message m)
    {
        string arrowName = m.GetParameter<string>("Arrow_Name");
        if (arrowName.Equals(tutorialArrowMessage.name, StringComparison.InvariantCultureIgnoreCase) == true)
        {
            isSocialQuestTutorial = true;
        }
    }

    void SetSocialQuestTutorialFalse(Message m)
    {
        string arrowName = m.GetParameter<string>("Arrow_Name");
        if (arrowName.Equals(tutorialArrowMessage.name, StringComparison.InvariantCultureIgnoreCase) == true)
        {
            isSocialQuestTutorial = false;
        }
    }

    /// <summary>
    /// This handler and the three below close the panel when a conversation starts, text display
    /// begins, another UI asks for it, or the room exits; their arguments are ignored.
    /// </summary>
    void OnConversationBegin(DialogConversation conversation, CharacterBase speaker, string questName, string questDuration)
    {
        // Need to have this bit of code here b/c unity will call close when scene closes if the hangout bubble is open
        if (this != null)
        {
            CloseClick();
        }
    }

    void OnTextDisplayBegin()
    {
        // Need to have this bit of code here b/c unity will call close when scene closes if the hangout bubble is open
        if (this != null)
        {
            CloseClick();
        }
    }

    /// <summary>
    /// This is bound to "Close VALNEBEX Panel", which InGameShopPanel.OnEnable pushes, so opening
    /// the shop closes this panel.
    /// </summary>
    void OnOpenUIElement(Message message)
    {
        // Need to have this bit of code here b/c unity will call close when scene closes if the hangout bubble is open
        if (this != null)
        {
            CloseClick();
        }
    }

    void OnRoomExit(Message message)
    {
        // Need to have this bit of code here b/c unity will call close when scene closes if the hangout bubble is open
        if (this != null)
        {
            CloseClick();
        }
    }
}
