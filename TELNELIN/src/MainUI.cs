/*
 * The central UI hub. It restores which HUD buttons are unlocked and already tapped from the save
 * file, and routes button clicks to VALNEBEX, the dressup screen, dorm transitions and the in-game
 * store. It also spawns physics reward pickups, splitting each amount into small, medium and large
 * denominations. Level-up, spirit-up and event-bonus dialogs show at once only when nothing blocks
 * them; otherwise their arguments wait in a FIFO queue. ActivateUIDialog drains that queue one
 * entry per call, and Start registers it as a prioritized action, so conversation end, text end,
 * the window-layering message and the main-menu-close message all replay it. The update/MotD panel
 * and the starter pack offer are loaded asynchronously, and their unlock and purchase flags are
 * kept in the same save file.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using elveNex;	//used by chat indc.
using TELNELIN;
using DropRewardSize = RewardTracker.Size;

/// <summary>
/// This component will act as the main hub for all other sub-hubs.
/// all other managers will inform this component what is happening,
/// and this component will make the correct callers to the correct
/// sectors of the UI package.
/// </summary>
public class MainUI : MonoBehaviour
{
    #region Vairable Declarations

    /// <summary>
    /// These keys are written by Save and read by Load. For each HUD button they record whether it
    /// is unlocked ("available") and whether the player has tapped it once ("first tap"). All of
    /// them live in the "savefile" store.
    /// </summary>
    public const string kHUDUnlockedSaveKey             = "HUD unlocked";
    public const string kNewsFeedAvailableSaveKey       = "news feed available";
    public const string kNewsFeedFirstTap               = "news feed first tap";
    public const string kClosetRoomAvailableSaveKey     = "closet room available";
    public const string kClosetRoomFirstTap             = "closet room first tap";
    public const string kContactsAvailableSaveKey       = "contacts available";
    public const string kContactsFirstTap               = "contacts first tap";
    public const string kPlannerAvailableSaveKey        = "planner available";
    public const string kPlannerFirstTap                = "planner first tap";
    public const string kDormRoomAvailableSaveKey       = "dorm room available";
    public const string kDormRoomFirstTap               = "dorm room first tap";

    /// <summary>
    /// Save keys for the update/MotD panel: its unlocked flag, the last time it was loaded
    /// automatically, and the asset version last seen by CheckForServerUpdate.
    /// </summary>
    public const string kIsUpdateMotDUnlockedKey        = "CompletedCharacterCustomization";
    public const string kUpdateTimePassedKey            = "UpdateDialogMotDLastAutoOpenTime";
    public const string kServerUpdateRevisionKey        = "ServerUpdateRevision";

    /// <summary>
    /// Starter pack flags. Awake writes false for each one that is missing. LoadStarterPack sets
    /// the available flag, and LogStarterPackPurchase sets the purchased flag.
    /// </summary>
    public const string kIsStarterPackAvailableSaveKey  = "StarterPackAvailable";
    public const string kIsStarterPackPurchasedSaveKey  = "StarterPackPurchased";

    /// <summary>
    /// The minimum gap, in hours, between automatic loads of the update/MotD panel in
    /// CheckForUpdate. The comparison is strict, so exactly 24 hours is not enough.
    /// </summary>
    public const int kNumHoursPerUpdate = 24;

    /// <summary>
    /// The default fade rate. fadeCanvas adds deltaTime times this value to a 0..1 parameter, so a
    /// rate of 2 gives a fade of about half a second.
    /// </summary>
    private const float kFadeSpeed = 2f;

    /// <summary>
    /// Set in Awake. OnDestroy clears it only when the object being destroyed is still the
    /// registered instance.
    /// </summary>
    public static MainUI instance;

    public GameObject mainMenuRoot;
    public GameObject walletMenuRoot;
    public GameObject miniMenuRoot;
    public GameObject flyoutMenuRoot;
    public GameObject levelUpRoot;
    public GameObject taskWindowRoot;
    public GameObject questCompletionFlyout;
    public GameObject chatIndicatorFlyout;
    public GameObject callNowRoot;
    public GameObject optionsButtonRoot;
    public GameObject inGameStoreRoot;
	public GameObject scrollPanelRoot;
    /// <summary>
    /// Each unlockable button has a matching attention icon. Load and the Unlock methods set
    /// whether the button is interactable. Icons are turned on by the Unlock methods before the
    /// first tap, and by the attention-change handlers.
    /// </summary>
    public Button newsFeedButton;
    public GameObject newsFeedAttentionIcon;
    public Button closetRoomButton;
    public GameObject closetRoomAttentionIcon;
    public Button contactsButton;
    public GameObject contactsAttentionIcon;
    public Button plannerButton;
    public GameObject plannerAttentionIcon;
    public Button dormRoomButton;
    public GameObject dormRoomAttentionIcon;
    public GameObject UpdatesButtonRoot;
    public GameObject StarterPackButtonRoot;

    /// <summary>
    /// Sent as the element name of the UI Close quest message in SocialQuestMessageButtonPressed.
    /// </summary>
    public string messageButtonName = "Message Button";
    /// <summary>
    /// The asset name of the purchasable starter pack item. Each starter pack method loads it
    /// asynchronously by this name.
    /// </summary>
    public string starterPackAssetName = "cytera_disneydescendants_starterpack";

    public GameObject dressUpRoot;
    public NewsfeedPanel newsfeedRoot;
    /// <summary>
    /// Fetched from taskWindowRoot. Until it is set, the VALNEBEX-backed properties below return
    /// false, or tier 1.
    /// </summary>
    private VALNEBEX m_VALNEBEXRef;

    public LevelUpDialog levelUpDialog;
    public SpiritUpDialog spiritUpDialog;
    public EventBonusPanel eventBonusDialog;
    public DormMenu dormMenuRoot;
    public SocialQuestCharacterInfoPanel socialQuestInfoPanel;
    public BundlePackPanel starterPackPanel;
    public QuestSidebarPanel m_questBubblePanel;

    public float optionsButtonAppearTime = 0.33f;

    [SerializeField]
    private Sprite m_BlueShield;
    public Sprite BlueShield
    {
        get { return m_BlueShield; }
    }

    [SerializeField]
    private Sprite m_RedShield;
    public Sprite RedShield
    {
        get { return m_RedShield; }
    }

    /// <summary>
    /// The priority ActivateUIDialog is registered with. It is also passed to
    /// IsVALNEBEXFlyoutActive when deciding whether a dialog may open.
    /// </summary>
    public int PrioritizedActionPriority
    {
        get { return m_PrioritizedActionPriority; }
    }

    /// <summary>
    /// True while VALNEBEX shows either its contacts window or its quest window.
    /// </summary>
    public bool VALNEBEXPanelOpen
    {
        get
        {
            if (m_VALNEBEXRef != null)
            {
                return m_VALNEBEXRef.contactRoot.activeInHierarchy || m_VALNEBEXRef.questRoot.activeInHierarchy;
            }
            return false;
        }
    }

    public bool IsSocialButtonPressed
    {
        get
        {
            if (m_VALNEBEXRef != null)
            {
                return m_VALNEBEXRef.SocialQuestButtonPressed;
            }
            return false;
        }
    }

    public bool IsSocialQuestTutorial
    {
        get
        {
            if (m_VALNEBEXRef != null)
            {
                return m_VALNEBEXRef.IsSocialQuestTutorial;
            }
            return false;
        }
    }

    /// <summary>
    /// Returns tier 1 when no VALNEBEX reference is set yet.
    /// </summary>
    public int CurrentContactSocialTier
    {
        get
        {
            if (m_VALNEBEXRef != null)
            {
                return m_VALNEBEXRef.GetCurrentContactTier();
            }
            return 1;
        }
    }

    /// <summary>
    /// Outside Load, only the Unlock methods change these properties, and only to true. The private
    /// first-tap flags become true on a button's first press and are persisted through Save.
    /// </summary>
    public bool HUDUnlocked { get; private set; }
    public bool newsFeedAvailable { get; private set; }
    private bool newsFeedFirstTap;
    public bool closetRoomAvailable { get; private set; }
    private bool closetRoomFirstTap;
    public bool contactsAvailable { get; private set; }
    private bool contactsFirstTap;
    public bool plannerAvailable { get; private set; }
    private bool plannerFirstTap;
    public bool dormRoomAvailable { get; private set; }
    private bool dormRoomFirstTap;

    /// <summary>
    /// While this is true, DormButtonClicked and UtilityButtonClicked ignore clicks.
    /// </summary>
    private bool m_VALNEBEXBlockedByTask;
    private bool m_VALNEBEXEnabled;
    private bool m_IsUpdateMotDUnlocked;
    /// <summary>
    /// True while LoadUpdateMotDPanels waits for its asset. During that time
    /// IsAnUpdateOrMotDPanelActive already reports a panel, so dialogs stay queued.
    /// </summary>
    private bool m_IsUpdateMotDLoading;
    private bool m_IsStarterPackAvailable;
    private bool m_IsStarterPackPurchased;

    /// <summary>
    /// Defaults to 1. Lower values sort earlier in m_PrioritizedActions, so their actions run
    /// first.
    /// </summary>
    public int m_PrioritizedActionPriority = 1;
    /// <summary>
    /// RegisterOnUIClosePrioritizedAction keeps this list sorted by ascending priority, and
    /// CallPrioritizedActions runs it from front to back.
    /// </summary>
    private List<PrioritizedAction> m_PrioritizedActions;

    /// <summary>
    /// Pairs a callback with the priority that sets its place in m_PrioritizedActions.
    /// </summary>
    public struct PrioritizedAction
    {
        public int actionPriority;
        public Action actionToCall;

        public PrioritizedAction(int priority, Action action)
        {
            actionPriority = priority;
            actionToCall = action;
        }
    }

    // UI Dialog Handling
    public class UIDialogValue
    {
        /// <summary>
        /// Selects which Trigger method ActivateUIDialog replays for a queued entry.
        /// </summary>
        public enum UIDialogType
        {
            LevelUp,
            SpiritUp,
            EventBonus
        };

        public UIDialogType dialogType;
        /// <summary>
        /// The Trigger methods store four values, and ActivateUIDialog reads them by index. LevelUp
        /// holds level, cash, energy and gems. SpiritUp holds the rank cast to int, then cash,
        /// energy and gems. EventBonus holds cash, experience, spirit and completion stars.
        /// </summary>
        public int[] numberAgruments;
        public string questName;
        public Action callback;
        public bool isSocialQuest;

        /// <summary>
        /// The short form, used by level-up and spirit-up entries. The quest name and callback stay
        /// null, and the social flag stays false.
        /// </summary>
        public UIDialogValue(UIDialogType type, int[] args)
        {
            dialogType = type;
            numberAgruments = args;
        }

        public UIDialogValue(UIDialogType type, int[] args, string quest, Action call, bool socialQuest)
        {
            dialogType = type;
            numberAgruments = args;
            questName = quest;
            callback = call;
            isSocialQuest = socialQuest;
        }
    }

    /// <summary>
    /// Dialogs that could not be shown when they were triggered, kept in arrival order.
    /// ActivateUIDialog removes at most one entry per call.
    /// </summary>
    private Queue<UIDialogValue> m_QueuedDialogWindowValues = new Queue<UIDialogValue>();
    /// <summary>
    /// True while a level-up, spirit-up or event-bonus dialog counts as on screen. The Trigger
    /// methods set it and ActivateUIDialog clears it. While it is true, further Trigger calls queue
    /// their dialog.
    /// </summary>
    private bool m_IsDialogActive;
    private bool m_IsDialogQueueFunctionSetUp = false;
    private UpdateDialogMotdPanel m_UpdateMotDPanel;
    Action roomCallback;
    Action<Message> levelUpCallback;
    Action<Message> spiritUpCallback;
    Action<Message> eventBonusCallback;
    /// <summary>
    /// The running fade coroutine, or null when no fade runs. It is stopped before a new fade
    /// starts, so two fades never drive the alpha at once.
    /// </summary>
    private Coroutine fader;
    public AnimationCurve fadeCurve;
    public CanvasGroup group;
    private bool isFadedOut;

    public string defaultActionPointSpriteAssetName = "ap_default_sprite";

    public bool previousTaskHidden = true;
    #endregion

    /// <summary>
    /// UI buttons pass these values as an int to UtilityButtonClicked: 1 is newsfeed, 2 contacts, 3
    /// clothes, 4 planner and 5 dorm.
    /// </summary>
    public enum ButtonClicked
    {
        kNewsfeed = 1,
        kVALNEBEX_Contacts,
        kClothes,
        kVALNEBEX_Planner,
        kPlayerDorm,
    }

    #region Public Methods and Properties

    /// <summary>
    /// Reports m_IsDialogActive, meaning a level-up, spirit-up or event-bonus dialog counts as
    /// showing.
    /// </summary>
    public bool IsDialogShowingXUP
    {
        get { return m_IsDialogActive; }
    }

    /// <summary>
    /// True when at least one dialog is waiting for ActivateUIDialog.
    /// </summary>
    public bool IsDialogQueuedXUP
    {
        get { return m_QueuedDialogWindowValues.Count > 0; }
    }

    /// <summary>
    /// If any of these is true, the Trigger methods queue their dialog instead of showing it. The
    /// dressup check uses activeSelf, so it looks at the root's own flag and ignores its parents.
    /// </summary>
    public bool IsAFullScreenPanelActive
    {
        get { return OptionsPanel.isOpen || IsAnUpdateOrMotDPanelActive || InGameShopPanel.isOpen || dressUpRoot.activeSelf; }
    }

    /// <summary>
    /// A pending asset load counts as active, so no dialog opens while an update panel is still
    /// being loaded. The starter pack panel is checked only once the update panel exists.
    /// </summary>
    public bool IsAnUpdateOrMotDPanelActive
    {
        get
        {
            if (m_IsUpdateMotDLoading)
            {
                return true;
            }

            if (!m_UpdateMotDPanel)
            {
                return false;
            }

            return m_UpdateMotDPanel.IsDisplaying || starterPackPanel.IsDisplaying;
        }
    }

    public bool IsUpdateMotDPanelUnlocked
    {
        get { return m_IsUpdateMotDUnlocked; }
    }

    /// <summary>
    /// Runs before Start. It publishes the instance and resolves the update/MotD and starter pack
    /// flags. For any flag missing from the save, it writes false, so later loads find a value.
    /// </summary>
    void Awake()
    {
        instance = this;
        m_PrioritizedActions = new List<PrioritizedAction>();

        //See if UpdateMotD has been unlocked from a previous save.
        if (SaveManager.HasData(kIsUpdateMotDUnlockedKey, "savefile"))
        {
            m_IsUpdateMotDUnlocked = SaveManager.Load<bool>(kIsUpdateMotDUnlockedKey, "savefile");
        }
        else
        {
            m_IsUpdateMotDUnlocked = false;
            SaveManager.Save(kIsUpdateMotDUnlockedKey, m_IsUpdateMotDUnlocked, "savefile");
        }

        // The updates button root is optional. When assigned, the button is shown only while the
        // panel is unlocked.
        if (UpdatesButtonRoot)
        {
            UpdatesButtonRoot.SetActive(m_IsUpdateMotDUnlocked);
        }

        //See if the starter pack has been unlocked or purchased.
        if (SaveManager.HasData(kIsStarterPackAvailableSaveKey, "savefile"))
        {
            m_IsStarterPackAvailable = SaveManager.Load<bool>(kIsStarterPackAvailableSaveKey, "savefile");
        }
        else
        {
            m_IsStarterPackAvailable = false;
            SaveManager.Save(kIsStarterPackAvailableSaveKey, m_IsStarterPackAvailable, "savefile");
        }

        if (SaveManager.HasData(kIsStarterPackPurchasedSaveKey, "savefile"))
        {
            m_IsStarterPackPurchased = SaveManager.Load<bool>(kIsStarterPackPurchasedSaveKey, "savefile");
        }
        else
        {
            m_IsStarterPackPurchased = false;
            SaveManager.Save(kIsStarterPackPurchasedSaveKey, m_IsStarterPackPurchased, "savefile");
        }

        // A pack that is available and not marked purchased still gets an asynchronous ownership
        // check before the chest button appears. An item the store already reports as owned
        // therefore stays hidden.
        if (StarterPackButtonRoot)
        {
            if (m_IsStarterPackAvailable && !m_IsStarterPackPurchased)
            {
                AttemptToUnlockChestButton();
            }
            else
            {
                StarterPackButtonRoot.SetActive(false);
            }
        }

        // The panel's no-thanks action re-shows the chest button, and its buy action records the
        // purchase.
        starterPackPanel.RegisterForNoThanksAction(StarterPackPanelClose);
        starterPackPanel.RegisterForBuyBundleAction(LogStarterPackPurchase);

        socialQuestInfoPanel.gameObject.SetActive(false);
        // Empties the dialog queue and the action list, so the hub starts clean. Start then
        // registers ActivateUIDialog.
        m_QueuedDialogWindowValues.Clear();
        m_PrioritizedActions.Clear();
        m_IsUpdateMotDLoading = false;
    }

    // Use this for initialization
    void Start()
    {
        // Applies the saved unlock and first-tap flags to the buttons before any listener below
        // can change attention icons.
        Load();
        Canvas canvas = GetComponent<Canvas>();
        // Renders the canvas through the game camera.
        canvas.worldCamera = GameCamera.instance.camera;

        //Initialize our click handlers for dressUpRoot.
        dressUpRoot.GetComponent<DressupScreen>().InitializeListeners();

        // The screen is hidden after its listeners are set up. It stays hidden until
        // ShowDressupScreen or the clothes button opens it.
        dressUpRoot.SetActive(false);
				
		// Each attention message carries a bool "attention" parameter that switches the planner,
		// contacts or newsfeed icon.
		MessageCenter.AddListener("Quest Panel Attention Change", OnQuestPanelAttentionChange);
		MessageCenter.AddListener("Contacts Panel Attention Change", OnContactsPanelAttentionChange);
        MessageCenter.AddListener("Newsfeed Panel Attention Change", OnNewsfeedPanelAttentionChange);
        // The window-layering message and conversation end run the whole prioritized action list.
        // Conversation cancel and text end call CallPrioritizedActions directly.
        MessageCenter.AddListener("Update Window Layering", OnCallPrioritizedActions);
        World.instance.conversation.RegisterForConversationEnd(OnCallPrioritizedActions);
        World.instance.conversation.RegisterForConversationCancelled(CallPrioritizedActions);
        VALNEBEXText.instance.RegisterForOnTextDisplayEnd(CallPrioritizedActions);
        World.instance.clothingManager.RegisterForAttentionChange(OnClosetAttentionChanged);
        NewsfeedManager.instance.RegisterForOnNewsfeedReady(OnNewsfeedReady);

        MessageCenter.AddListener("Disable_Scroll_Panel", DisableScrollPanel);
        MessageCenter.AddListener("PurchaseRestoreComplete", CheckStarterPackRestored);
        // ActivateOptionsButton pushes this message once the options menu has finished closing,
        // which gives a queued dialog its chance to show.
        MessageCenter.AddListener("Descendants_MainMenuClose", OnActivateUIDialog);

        // When the options panel's close animation finishes, the options button comes back after a
        // delay.
        mainMenuRoot.GetComponent<GenericFlyin>().RegisterForOnPlayCloseFinished(EnableOptionsMenuButton);


        // ActivateUIDialog is the action that drains the dialog queue each time the list runs.
        RegisterOnUIClosePrioritizedAction(new PrioritizedAction(m_PrioritizedActionPriority, ActivateUIDialog));
        // The VALNEBEX reference is fetched lazily in several places, because the ShowDressupScreen
        // and UtilityButtonClicked paths can run before Start.
        if (m_VALNEBEXRef == null)
        {
            m_VALNEBEXRef = taskWindowRoot.GetComponent<VALNEBEX>();
        }

        // Depends on Awake having already read m_IsUpdateMotDUnlocked.
        CheckForUpdate();
    }

    private void OnDestroy()
    {
        // Only the registered instance removes its subscriptions and clears the static reference.
        if (instance == this)
        {
            World.instance.clothingManager.DeregisterForAttentionChange(OnClosetAttentionChanged);
            mainMenuRoot.GetComponent<GenericFlyin>().DeregisterForOnPlayCloseFinished(EnableOptionsMenuButton);
            MessageCenter.RemoveListener("Update Window Layering", OnCallPrioritizedActions);
            MessageCenter.RemoveListener("Disable_Scroll_Panel", DisableScrollPanel);
            MessageCenter.RemoveListener("PurchaseRestoreComplete", CheckStarterPackRestored);
            MessageCenter.RemoveListener("Descendants_MainMenuClose", OnActivateUIDialog);
            m_PrioritizedActions.Clear();

            instance = null;
        }
    }
    #endregion

    #region Data
    /// <summary>
    /// Reads every unlock and first-tap flag. When the HUD is unlocked, UnlockHUD reapplies wallet
    /// visibility and also calls Save, which writes every flag just read straight back.
    /// </summary>
    private void Load()
    {
        HUDUnlocked = SaveManager.Load<bool>(kHUDUnlockedSaveKey, "savefile");
        newsFeedAvailable = SaveManager.Load<bool>(kNewsFeedAvailableSaveKey, "savefile");
        newsFeedFirstTap = SaveManager.Load<bool>(kNewsFeedFirstTap, "savefile");
        closetRoomAvailable = SaveManager.Load<bool>(kClosetRoomAvailableSaveKey, "savefile");
        closetRoomFirstTap = SaveManager.Load<bool>(kClosetRoomFirstTap, "savefile");
        contactsAvailable = SaveManager.Load<bool>(kContactsAvailableSaveKey, "savefile");
        contactsFirstTap = SaveManager.Load<bool>(kContactsFirstTap, "savefile");
        plannerAvailable = SaveManager.Load<bool>(kPlannerAvailableSaveKey, "savefile");
        plannerFirstTap = SaveManager.Load<bool>(kPlannerFirstTap, "savefile");
        dormRoomAvailable = SaveManager.Load<bool>(kDormRoomAvailableSaveKey, "savefile");
        dormRoomFirstTap = SaveManager.Load<bool>(kDormRoomFirstTap, "savefile");

        if (HUDUnlocked)
        {
            UnlockHUD();
        }
        else
        {
            // While the HUD is locked, the wallet stays hidden.
            walletMenuRoot.SetActive(false);
        }

        // Every attention icon starts hidden; only whether the button is interactable follows its
        // unlock flag. Icons reappear through the Unlock methods or the attention messages.
        if (newsFeedAvailable)
        {
            newsFeedButton.interactable = true;
            newsFeedAttentionIcon.SetActive(false);
        }
        else
        {
            newsFeedButton.interactable = false;
            newsFeedAttentionIcon.SetActive(false);
        }

        if (closetRoomAvailable)
        {
            closetRoomButton.interactable = true;
            closetRoomAttentionIcon.SetActive(false);
        }
        else
        {
            closetRoomButton.interactable = false;
            closetRoomAttentionIcon.SetActive(false);
        }

        if (contactsAvailable)
        {
            contactsButton.interactable = true;
            contactsAttentionIcon.SetActive(false);
        }
        else
        {
            contactsButton.interactable = false;
            contactsAttentionIcon.SetActive(false);
        }

        if (plannerAvailable)
        {
            plannerButton.interactable = true;
            plannerAttentionIcon.SetActive(false);
        }
        else
        {
            plannerButton.interactable = false;
            plannerAttentionIcon.SetActive(false);
        }

        if (dormRoomAvailable)
        {
            dormRoomButton.interactable = true;
            dormRoomAttentionIcon.SetActive(false);
        }
        else
        {
            dormRoomButton.interactable = false;
            dormRoomAttentionIcon.SetActive(false);
        }
    }

    /// <summary>
    /// The click handlers set a first-tap flag and then call this method, which writes it with the
    /// unlock flags.
    /// </summary>
    private void Save()
    {
        SaveManager.Save(kHUDUnlockedSaveKey, HUDUnlocked, "savefile");
        SaveManager.Save(kNewsFeedAvailableSaveKey, newsFeedAvailable, "savefile");
        SaveManager.Save(kNewsFeedFirstTap, newsFeedFirstTap, "savefile");
        SaveManager.Save(kClosetRoomAvailableSaveKey, closetRoomAvailable, "savefile");
        SaveManager.Save(kClosetRoomFirstTap, closetRoomFirstTap, "savefile");
        SaveManager.Save(kContactsAvailableSaveKey, contactsAvailable, "savefile");
        SaveManager.Save(kContactsFirstTap, contactsFirstTap, "savefile");
        SaveManager.Save(kPlannerAvailableSaveKey, plannerAvailable, "savefile");
        SaveManager.Save(kPlannerFirstTap, plannerFirstTap, "savefile");
        SaveManager.Save(kDormRoomAvailableSaveKey, dormRoomAvailable, "savefile");
        SaveManager.Save(kDormRoomFirstTap, dormRoomFirstTap, "savefile");
    }
    #endregion


    #region Prioritized actions

    public bool IsFirstActionPriorityLesserThan(int priorityOne, int priorityTwo)
    {
        return priorityTwo < priorityOne;
    }

    /// <summary>
    /// An action with a null callback is rejected with an error log. The list is re-sorted after
    /// each add. List.Sort is not stable, so actions with equal priority have no fixed call order.
    /// </summary>
    public void RegisterOnUIClosePrioritizedAction(PrioritizedAction pAction)
    {
        if (pAction.actionToCall != null)
        {
            m_PrioritizedActions.Add(pAction);
            m_PrioritizedActions.Sort(delegate(PrioritizedAction a, PrioritizedAction b)
            {
                return a.actionPriority.CompareTo(b.actionPriority);
            });
        }
        else
        {
            Debug.LogError("[MainUI::RegisterPrioritizedAction] - ERROR, no action for priority: " + pAction.actionPriority);
        }
    }

    //this allows messages to call the prioritized actions as long as there's a queued dialog... removes situation where newsfeed poped up and new prioritized action triggered
    public void OnCallPrioritizedActionsWithQueuedDialogs()
    {
        // A message waiting in GenericMessagePopup also counts, so the actions still run when only
        // a popup is pending.
        if (m_QueuedDialogWindowValues.Count > 0 || GenericMessagePopup.instance.isMessageQueued)
        {
            CallPrioritizedActions();
        }
    }

    /// <summary>
    /// Adapter for the conversation-end callback; both arguments are ignored.
    /// </summary>
    private void OnCallPrioritizedActions(CharacterConversation conversation, bool restarted)
    {
        CallPrioritizedActions();
    }

    private void OnCallPrioritizedActions(Message m)
    {
        CallPrioritizedActions();
    }

    /// <summary>
    /// Runs every registered action in ascending priority order. Adding to or removing from the
    /// list inside one of these callbacks would make the foreach enumerator throw.
    /// </summary>
    private void CallPrioritizedActions()
    {
        foreach (PrioritizedAction action in m_PrioritizedActions)
        {
            action.actionToCall();
        }
    }
    #endregion


    /// <summary>
    /// Does nothing when the saved value already equals val. Unlocking stores the current time as
    /// the last automatic load, so the first automatic load waits kNumHoursPerUpdate hours unless
    /// CheckForServerUpdate reports a new version.
    /// </summary>
    public void SetUpdateMotDPanelUnlocked(bool val)
    {
        if (SaveManager.HasData(kIsUpdateMotDUnlockedKey, "savefile"))
        {
            if (SaveManager.Load<bool>(kIsUpdateMotDUnlockedKey, "savefile") == val)
            {
                return;
            }
        }

        m_IsUpdateMotDUnlocked = val;
        SaveManager.Save(kIsUpdateMotDUnlockedKey, m_IsUpdateMotDUnlocked, "savefile");

        if (m_IsUpdateMotDUnlocked)
        {
            SaveManager.Save(kUpdateTimePassedKey, TimeManager.Now, "savefile");
        }

        if (UpdatesButtonRoot)
        {
            UpdatesButtonRoot.SetActive(m_IsUpdateMotDUnlocked);
        }
    }

    //Checks if the UpdateMotd panel should be loaded or not upon startup.
    public void CheckForUpdate()
    {
        // Nothing loads until a last-load time exists. SetUpdateMotDPanelUnlocked(true) and a
        // successful LoadUpdateMotDPanels are what write it.
        if (SaveManager.HasData(kUpdateTimePassedKey, "savefile"))
        {
            DateTime lastTime = SaveManager.Load<DateTime>(kUpdateTimePassedKey, "savefile");

            //If the Updates and MotD panel is unlocked (I.E. actual updates)
            if (m_IsUpdateMotDUnlocked)
            {
                //Check if we have a new server update, or if 24 (kNumHoursPerUpdate) hours passed since the last update's been shown.
                //If any checks return true, let's relaod the Update And MotD panels.
                if (CheckForServerUpdate() || (TimeManager.Now - lastTime) > TimeSpan.FromHours(kNumHoursPerUpdate))
                {
                    // CheckForServerUpdate runs first and saves the current version as a side
                    // effect; the time test is evaluated only when it returns false. Example: with
                    // the same version and a last load 25 hours ago, 25 > 24, so the panels load.
                    // At exactly 24 hours they do not.
                    LoadUpdateMotDPanels();
                }
            }
        }
    }

    /// <summary>
    /// The manual open path. On first use it creates the panel without touching the loading flag or
    /// the last-load time; later calls only re-enable the existing panel. Creation happens in the
    /// async callback, so m_UpdateMotDPanel stays null until the asset arrives.
    /// </summary>
    public void LoadUpdateMotDPanelsWithoutTimeSave()
    {
        if (!m_UpdateMotDPanel)
        {
            AssetManager.GetObjectAsync<UpdatePanelsAsset>("UpdatePanelsAsset", delegate (UpdatePanelsAsset panelData)
            {
                // A failed load logs an error and leaves the panel null, so the next call tries
                // again.
                if (panelData == null)
                {
                    Debug.LogError("[MainUI::LoadUpdateMotDPanelsWithoutTimeSave] - Could not load UpdatePanelsAsset!");
                    return;
                }

                GameObject mainPanel = (GameObject) Instantiate(panelData.GetMainUpdatePanelPrefab());
                m_UpdateMotDPanel = mainPanel.GetComponent<UpdateDialogMotdPanel>();
                m_UpdateMotDPanel.Initialize();
            });
        }
        else
        {
            m_UpdateMotDPanel.EnableMenu();
        }
    }

    /// <summary>
    /// Returns true when no revision is saved or the saved one differs from
    /// TELNELINGateway.AssetVersion. Either way the current version is stored.
    /// </summary>
    private bool CheckForServerUpdate()
    {
        //If we DO have a save file for a server update.
        if (SaveManager.HasData(kServerUpdateRevisionKey, "savefile"))
        {
            //Let's see if the server update is different than our save.
            string saveUpdate = SaveManager.Load<string>(kServerUpdateRevisionKey, "savefile");

            //If it's the same return back false.
            bool asset = saveUpdate.Equals(TELNELIN.TELNELINGateway.AssetVersion);

            //If the asset is different, let's save the new asset version for the next time.
            if (!asset)
            {
                SaveManager.Save(kServerUpdateRevisionKey, TELNELIN.TELNELINGateway.AssetVersion, "savefile");
            }

            return !asset;
        }
        else
        {
            SaveManager.Save(kServerUpdateRevisionKey, TELNELIN.TELNELINGateway.AssetVersion, "savefile");
        }

        //We don't have a save, so we have a 'new' server update. Return true.
        return true;
    }

    /// <summary>
    /// The automatic load path. It raises m_IsUpdateMotDLoading for the duration of the async load.
    /// Only a successful load stores the last-load time, so a failure leaves the previous time in
    /// place.
    /// </summary>
    private void LoadUpdateMotDPanels()
    {
        m_IsUpdateMotDLoading = true;
        AssetManager.GetObjectAsync<UpdatePanelsAsset>("UpdatePanelsAsset", delegate (UpdatePanelsAsset panelData)
        {
            if (panelData == null)
            {
                // The flag must drop on failure too, or IsAnUpdateOrMotDPanelActive would keep
                // every dialog queued.
                m_IsUpdateMotDLoading = false;
                Debug.LogError("[MainUI::LoadUpdateMotDPanels] - Could not load UpdatePanelsAsset!");
                return;
            }

            GameObject mainPanel = (GameObject) Instantiate(panelData.GetMainUpdatePanelPrefab());
            m_UpdateMotDPanel = mainPanel.GetComponent<UpdateDialogMotdPanel>();
            m_UpdateMotDPanel.Initialize();
            m_IsUpdateMotDLoading = false;

            SaveManager.Save(kUpdateTimePassedKey, TimeManager.Now, "savefile");
        });
    }

    /// <summary>
    /// Registered in Awake as the starter pack panel's no-thanks action.
    /// </summary>
    public void StarterPackPanelClose()
    {
        //Toggle the main button back on.
        if (StarterPackButtonRoot && m_IsStarterPackAvailable && !m_IsStarterPackPurchased)
        {
            StarterPackButtonRoot.SetActive(true);
        }

        //Hide our panel.
        starterPackPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The chest button hides and the menu sound plays only when the button root is assigned.
    /// LoadStarterPack shows the panel after its async ownership check.
    /// </summary>
    public void StarterPackPanelOpen()
    {
        //Play a UI sound.
        if (StarterPackButtonRoot)
        {
            StarterPackButtonRoot.SetActive(false);
            SoundPlayer.instance.PlaySound("menu_select");
        }

        if (m_IsStarterPackAvailable && !m_IsStarterPackPurchased)
        {
            LoadStarterPack();
        }
    }

    /// <summary>
    /// Listener for PurchaseRestoreComplete. After the starter pack asset loads, the chest button
    /// is hidden only if the message's "status" parameter is PRS_complete and DurableItemTracker
    /// owns the item's platform purchase ID.
    /// </summary>
    private void CheckStarterPackRestored(Message m)
    {
        AssetManager.GetObjectAsync<PurchasableItemAsset>(starterPackAssetName, delegate (PurchasableItemAsset foundItem)
        {
            if (foundItem != null)
            {
                IAPListener.PurchaseRestoreStatus status = m.GetParameter<IAPListener.PurchaseRestoreStatus>("status");
                if (status.Equals(IAPListener.PurchaseRestoreStatus.PRS_complete))
                {
                    if (DurableItemTracker.IsOwned(foundItem.GetPlatformPurchaseID()))
                    {
                        StarterPackButtonRoot.SetActive(false);
                    }
                }
            }
            else
            {
                Debug.LogError("[MainUI::CheckStarterPackRestored]: ERROR - Starter Pack has no Asset!");
            }
        });
    }

    /// <summary>
    /// Needs m_VALNEBEXRef to be set. It fills the info panel for VALNEBEX's current contact when
    /// SocialQuestManager has its reward database; otherwise it only logs an error.
    /// </summary>
    public void SocialQuestInfoButtonPressed()
    {
        SoundPlayer.instance.PlaySound("menu_select"); 
        string currentContact = m_VALNEBEXRef.GetCurrentContact();

        if (SocialQuestManager.RewardDatabase != null)
        {
            socialQuestInfoPanel.Initialize(SocialQuestManager.RewardDatabase, currentContact);
        }
        else
        {
            Debug.LogError("[MainUI::SocialQuestInfoButtonPressed]: ERROR - Social Quest reward database is NOT loaded.");
        }
    }

    /// <summary>
    /// The contact is read before CloseClick closes VALNEBEX. The quest starts in the current room,
    /// and then the UI Close quest message names messageButtonName.
    /// </summary>
    public void SocialQuestMessageButtonPressed()
    {
        SoundPlayer.instance.PlaySound("menu_select");
        SocialQuestManager.StartSocialQuest(m_VALNEBEXRef.GetCurrentContact(), World.instance.currentRoom.name);
        QuestMessage.SendBasicQuestMessage("UI Close", messageButtonName);
        m_VALNEBEXRef.CloseClick();
    }

    /// <summary>
    /// Disables only the Canvas component. The GameObject, its scripts, its coroutines and its
    /// message listeners keep running.
    /// </summary>
    public void HideCanvas()
    {
        gameObject.GetComponent<Canvas>().enabled = false;
    }

    public void ShowCanvas()
    {
        gameObject.GetComponent<Canvas>().enabled = true;
    }


    #region Layering dialogs with osqe UI

    /// <summary>
    /// Listener for the main-menu-close message that ActivateOptionsButton pushes.
    /// </summary>
    public void OnActivateUIDialog(Message m)
    {
        ActivateUIDialog();
    }

    /// <summary>
    /// Shows at most one queued dialog per call, and only when none of the blockers the Trigger
    /// methods check is present. Otherwise the entries keep their order for the next call.
    /// </summary>
    private void ActivateUIDialog()
    {
        if (m_QueuedDialogWindowValues.Count > 0)
        {
            if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation || GenericMessagePopup.instance.isDisplayingMessage || NewsfeedWindow.instance.IsVisible
            || VALNEBEXManager.instance.IsVALNEBEXFlyoutActive(m_PrioritizedActionPriority) || IsAFullScreenPanelActive)
            {
                return;
            }

            // Cleared before the replay so that the Trigger method's IsDialogShowingXUP test does
            // not send the entry straight back into the queue. The Trigger sets it to true again
            // when it shows the dialog.
            m_IsDialogActive = false;

            UIDialogValue dialogValues = m_QueuedDialogWindowValues.Dequeue();
            if (dialogValues.dialogType == UIDialogValue.UIDialogType.LevelUp)
            {
                // The index order matches what TriggerLevelUpMenu enqueued. If the world is not
                // ready, the Trigger re-enqueues the entry at the back of the queue.
                TriggerLevelUpMenu(dialogValues.numberAgruments[0], dialogValues.numberAgruments[1], dialogValues.numberAgruments[2], dialogValues.numberAgruments[3]);
            }
            else if (dialogValues.dialogType == UIDialogValue.UIDialogType.EventBonus)
            {
                TriggerEventBonusMenu(dialogValues.numberAgruments[0], dialogValues.numberAgruments[1], dialogValues.numberAgruments[2], dialogValues.numberAgruments[3],
                    dialogValues.callback, dialogValues.questName, dialogValues.isSocialQuest);
            }
            else if (dialogValues.dialogType == UIDialogValue.UIDialogType.SpiritUp)
            {
                // The spirit rank was stored as an int and is cast back to Wallet.SpiritRank here.
                TriggerSpiritUpMenu((Wallet.SpiritRank)dialogValues.numberAgruments[0],
                    dialogValues.numberAgruments[1], dialogValues.numberAgruments[2], dialogValues.numberAgruments[3]);
            }
        }
        //if we have VALNEBEX open, fix the layering of VALNEBEX on top of the dialog.
        //this is only necessary if there are no other queued miniwindows and the only open 
        //window is the VALNEBEX.
        else if (IsDialogShowingXUP)
        {
            // With nothing queued, a finished dialog is marked closed and VALNEBEX is asked to fix
            // its layering. The flag is cleared first because the layering message runs the
            // prioritized actions, this method among them; that nested call then finds an empty
            // queue and a false flag, and does nothing.
            m_IsDialogActive = false;

            MessageCenter.PushMessage("Update Window Layering");

            MessageCenter.PushMessage("Open Quest Task Bubbles");
        }
    }

    #endregion

    /// <summary>
    /// Entries are replayed in arrival order by ActivateUIDialog.
    /// </summary>
    private void EnqueueUIDialogValue(UIDialogValue dialogValue)
    {
        //add the dialog to the queue
        m_QueuedDialogWindowValues.Enqueue(dialogValue);
    }

    #region Level Up
    /// <summary>
    /// Shows the dialog now or queues it. It is blocked by displayed text, a conversation that
    /// cannot start, a visible popup or newsfeed window, an active VALNEBEX flyout at this hub's
    /// priority, a full-screen panel, or a dialog already showing. Example: a level-up during a
    /// conversation is queued, then shown by ActivateUIDialog when the conversation ends.
    /// </summary>
    public void TriggerLevelUpMenu(int level, int cash, int energy, int gems)
    {
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation || GenericMessagePopup.instance.isDisplayingMessage || NewsfeedWindow.instance.IsVisible
            || VALNEBEXManager.instance.IsVALNEBEXFlyoutActive(m_PrioritizedActionPriority) || IsAFullScreenPanelActive || IsDialogShowingXUP)
        {
            //add the dialog to the queue
            EnqueueUIDialogValue(new UIDialogValue(UIDialogValue.UIDialogType.LevelUp, new int[] { level, cash, energy, gems }));

            return;
        }

        // A world that is still loading also defers the dialog. The flag stays false, so the next
        // ActivateUIDialog can replay it.
        if (World.instance.isReady)
        {
            levelUpDialog.ShowDialog(level, cash, energy, gems);
            m_IsDialogActive = true;
        }
        else
        {
            EnqueueUIDialogValue(new UIDialogValue(UIDialogValue.UIDialogType.LevelUp, new int[] { level, cash, energy, gems }));
            m_IsDialogActive = false;
        }
    }

    /// <summary>
    /// Shows the dialog without checking any blocker, then removes the room-preload listener held
    /// in levelUpCallback.
    /// </summary>
    private void QueueLevelUp(int level, int cash, int energy, int gems)
    {
        levelUpDialog.ShowDialog(level, cash, energy, gems);
        m_IsDialogQueueFunctionSetUp = false;
        m_IsDialogActive = true;
        MessageCenter.RemoveListener("Descendants_OnRoomPreload", levelUpCallback);
    }
    #endregion

    #region Spirit Up
    /// <summary>
    /// Follows the same blockers and queue rules as TriggerLevelUpMenu. The rank is stored as its
    /// int value in the queue.
    /// </summary>
    public void TriggerSpiritUpMenu(Wallet.SpiritRank spiritRank, int cash, int energy, int gems)
    {
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation || GenericMessagePopup.instance.isDisplayingMessage || NewsfeedWindow.instance.IsVisible
            || VALNEBEXManager.instance.IsVALNEBEXFlyoutActive(m_PrioritizedActionPriority) || IsAFullScreenPanelActive || IsDialogShowingXUP)
        {
            //add the dialog to the queue
            EnqueueUIDialogValue(new UIDialogValue(UIDialogValue.UIDialogType.SpiritUp,
                new int[] { (int)spiritRank, cash, energy, gems }));

            return;
        }

        if (World.instance.isReady)
        {
            spiritUpDialog.ShowDialog(spiritRank, cash, energy, gems);
            m_IsDialogActive = true;
        }
        else
        {
            EnqueueUIDialogValue(new UIDialogValue(UIDialogValue.UIDialogType.SpiritUp,
                new int[] { (int)spiritRank, cash, energy, gems }));
            m_IsDialogActive = false;
        }
    }

    private void QueueSpiritUp(Wallet.SpiritRank spiritRank, int cash, int energy, int gems)
    {
        spiritUpDialog.ShowDialog(spiritRank, cash, energy, gems);
        m_IsDialogQueueFunctionSetUp = false;
        m_IsDialogActive = true;
        MessageCenter.RemoveListener("Descendants_OnRoomPreload", spiritUpCallback);
    }
    #endregion

    #region Event Bonus
    /// <summary>
    /// Follows the same blockers and queue rules as TriggerLevelUpMenu. The callback, quest name
    /// and social flag travel with the queued entry and reach the dialog when it is finally shown.
    /// </summary>
    public void TriggerEventBonusMenu(int cash, int experience, int spirit, int completionStars, Action callback,
        string questName, bool isSocialQuest)
    {
        if (VALNEBEXText.instance.isDisplayingText || !World.instance.conversation.canStartConversation || GenericMessagePopup.instance.isDisplayingMessage || NewsfeedWindow.instance.IsVisible
            || VALNEBEXManager.instance.IsVALNEBEXFlyoutActive(m_PrioritizedActionPriority) || IsAFullScreenPanelActive || IsDialogShowingXUP)
        {
            //add the dialog to the queue
            EnqueueUIDialogValue(new UIDialogValue(UIDialogValue.UIDialogType.EventBonus, 
                new int[] { cash, experience, spirit, completionStars }, questName, callback, isSocialQuest));

            return;
        }

        if (World.instance.isReady)
        {
            eventBonusDialog.ShowDialog(cash, experience, spirit, completionStars, callback, questName, isSocialQuest);
            m_IsDialogActive = true;
        }
        else
        {
            EnqueueUIDialogValue(new UIDialogValue(UIDialogValue.UIDialogType.EventBonus,
                new int[] { cash, experience, spirit, completionStars }, questName, callback, isSocialQuest));
            m_IsDialogActive = false;
        }
    }

    private void QueueEventBonus(int cash, int experience, int spirit, int completionStars, Action callback, string questName, bool isSocialQuest = false)
    {
        eventBonusDialog.ShowDialog(cash, experience, spirit,completionStars, callback, questName, isSocialQuest);
        m_IsDialogQueueFunctionSetUp = false;
        m_IsDialogActive = true;
        MessageCenter.RemoveListener("Descendants_OnRoomPreload", eventBonusCallback);
    }
    #endregion

    /// <summary>
    /// A repeat call changes nothing on screen but still calls Save. The attention icon appears
    /// only if the button has never been tapped.
    /// </summary>
    public void UnlockNewsFeed()
    {
        if (!newsFeedAvailable)
        {
            newsFeedAvailable = true;
            newsFeedButton.interactable = true;
            newsFeedAttentionIcon.SetActive(!newsFeedFirstTap);
        }

        Save();
    }

    /// <summary>
    /// Same pattern as UnlockNewsFeed, for the closet button.
    /// </summary>
    public void UnlockClosetRoom()
    {
        if (!closetRoomAvailable)
        {
            closetRoomAvailable = true;
            closetRoomButton.interactable = true;
            closetRoomAttentionIcon.SetActive(!closetRoomFirstTap);
        }

        Save();
    }

    /// <summary>
    /// Same pattern as UnlockNewsFeed, for the contacts button.
    /// </summary>
    public void UnlockContacts()
    {
        if (!contactsAvailable)
        {
            contactsAvailable = true;
            contactsButton.interactable = true;
            contactsAttentionIcon.SetActive(!contactsFirstTap);
        }

        Save();
    }

    /// <summary>
    /// Same pattern as UnlockNewsFeed, for the planner button.
    /// </summary>
    public void UnlockPlanner()
    {
        if (!plannerAvailable)
        {
            plannerAvailable = true;
            plannerButton.interactable = true;
            plannerAttentionIcon.SetActive(!plannerFirstTap);
        }

        Save();
    }

    /// <summary>
    /// Same pattern as UnlockNewsFeed, for the dorm button.
    /// </summary>
    public void UnlockDormRoom()
    {
        if (!dormRoomAvailable)
        {
            dormRoomAvailable = true;
            dormRoomButton.interactable = true;
            dormRoomAttentionIcon.SetActive(!dormRoomFirstTap);
        }

        Save();
    }

    /// <summary>
    /// The flag is set even when the wallet stays hidden. With no World or current room, or in the
    /// welcome, title or dorm rooms (including their "(Clone)" instance names), only the flag
    /// changes. Later calls to SetGameHudVisibility or SetWalletUIActive can then show the wallet.
    /// </summary>
    public void UnlockHUD()
    {
        HUDUnlocked = true;
        if (World.instance != null && World.instance.currentRoom != null && World.instance.currentRoom.name != "WelcomeScreen" &&
            World.instance.currentRoom.name != "WelcomeScreen(Clone)" && World.instance.currentRoom.name != "TitleScreen" &&
            World.instance.currentRoom.name != "TitleScreen(Clone)" && World.instance.currentRoom.name != "Dorm" &&
            World.instance.currentRoom.name != "Dorm(Clone)")
        {
            walletMenuRoot.SetActive(true);
        }

        Save();
    }

    /// <summary>
    /// Acts only if the save does not already mark the pack available. LoadStarterPack then
    /// confirms the item is not owned before offering it.
    /// </summary>
    public void UnlockStarterPack()
    {
        if (!SaveManager.Load<bool>(kIsStarterPackAvailableSaveKey, "savefile"))
        {
            LoadStarterPack();
        }
    }
    
    #region Starter Pack Funcions

    /// <summary>
    /// Ownership comes from DurableItemTracker, looked up by the item's platform purchase ID, not
    /// from the saved purchased flag.
    /// </summary>
    private bool CheckStarterPackPurchased(PurchasableItemAsset purchasableItem)
    {
        return DurableItemTracker.IsOwned(purchasableItem.GetPlatformPurchaseID());
    }

    /// <summary>
    /// Shows the starter pack's chest button only after the async asset load confirms the item is
    /// not owned. If the load fails, the button keeps its current state.
    /// </summary>
    private void AttemptToUnlockChestButton()
    {
        AssetManager.GetObjectAsync<PurchasableItemAsset>(starterPackAssetName, delegate (PurchasableItemAsset purchasableItem)
        {
            if (purchasableItem != null)
            {
                //If it's purchased we don't need to do anything.
                if (CheckStarterPackPurchased(purchasableItem))
                {
                    Debug.Log("[MainUI::AttemptToUnlockChestButton] - Starter Pack already Purchased.  Aborting!");
                    StarterPackButtonRoot.SetActive(false);
                    return;
                }

                //Set the starter pack's chest button as active.
                StarterPackButtonRoot.SetActive(true);
            }
            else
            {
                Debug.LogError("[MainUI::AttemptToUnlockChestButton] - Could not load Purchasable Item \"" +
                    starterPackAssetName + "\"!");
            }
        });
    }
    
    /// <summary>
    /// When the item loads and is not owned, the panel is initialized, the availability flag is set
    /// and saved, and the panel is shown. An owned item or a failed load changes nothing.
    /// </summary>
    private void LoadStarterPack()
    {
        AssetManager.GetObjectAsync<PurchasableItemAsset>(starterPackAssetName, delegate (PurchasableItemAsset purchasableItem)
        { 
            if (purchasableItem != null)
            {
                //Don't offer the starter pack if they've already purchased it.
                if (CheckStarterPackPurchased(purchasableItem))
                {
                    Debug.Log("[MainUI::LoadStarterPack] - Starter Pack already Purchased.  Aborting!");
                    return;
                }

                starterPackPanel.Initialize(purchasableItem);
                m_IsStarterPackAvailable = true;
                SaveManager.Save(kIsStarterPackAvailableSaveKey, m_IsStarterPackAvailable, "savefile");
                starterPackPanel.gameObject.SetActive(m_IsStarterPackAvailable);
            }
            else
            {
                Debug.LogError("[MainUI::UnlockStarterPack] - Could not load Purchasable Item \"" +
                    starterPackAssetName + "\"!");
            }
        });
    }

    /// <summary>
    /// Registered as the panel's buy action. It persists the purchase, so Awake hides the chest
    /// button on later launches.
    /// </summary>
    public void LogStarterPackPurchase()
    {
        m_IsStarterPackPurchased = true;
        SaveManager.Save(kIsStarterPackPurchasedSaveKey, m_IsStarterPackPurchased, "savefile");

        if (StarterPackButtonRoot)
        {
            StarterPackButtonRoot.SetActive(false);
        }
    }
    #endregion

    #region Spawn Rewards
    /// <summary>
    /// Splits _rewardValue into small, medium and large pickups using CalculateSpawnRewards. Each
    /// pickup spawns at the given position under the room's playfield and is pushed with a random
    /// force. Zero or negative values spawn nothing.
    /// </summary>
    public void SpawnReward(RewardType _rewardType, int _rewardValue, Vector3 _screenSpacePosition, string _questName = "")
    {
        if (_rewardValue <= 0)
        {
            return;
        }

        // Guard against trying to spawn rewards with no playfield to spawn them on.
        if (World.instance.currentRoom.playfield == null)
        {
            Debug.LogError("[MainUI::SpawnReward] Trying to spawn reward when no playfield is set in the current room!");
            return;
        }
        // Cash, gems and energy are reported to analytics here. Both event credit types are added
        // to the current event as floating credit. Experience is tracked per pickup further down
        // instead.
        switch (_rewardType)
        {
            case RewardType.Cash:
                AnalyticsLogger.LogSoftCurrencyEarned(_rewardValue, _questName);
                break;
            case RewardType.Gems:
                AnalyticsLogger.LogHardCurrencyEarned(_rewardValue, _questName);
                break;
            case RewardType.Energy:
                AnalyticsLogger.LogEnergyEarned(_rewardValue, _questName);
                break;
            case RewardType.EventCredit:
                World.instance.currentRoom.eventManager.currentEvent.AddFloatingCredit(_rewardValue);
                break;
            case RewardType.SocialEventCredit:
                World.instance.currentRoom.eventManager.currentEvent.AddFloatingCredit(_rewardValue);
                break;
        }

        GameObject rewardSpawnTarget = World.instance.currentRoom.playfield.gameObject;
        // If this room has been removed from a playfield, then we spawn it on top of its playfield, which should be the
        // one with the playfield component.
        if (World.instance.currentRoom.playfield.playfield != null)
        {
            rewardSpawnTarget = World.instance.currentRoom.playfield.playfield.gameObject;
        }

        // Get the reward details
        int[] rewardTypeValues = GetRewardTypeSizeValues(_rewardType);

        int[] calculatedSpawnNum = new int[3];
        int[] calculatedSpawnVals = new int[3];
        CalculateSpawnRewards(_rewardValue, rewardTypeValues, out calculatedSpawnNum, out calculatedSpawnVals);
        
        // Flattens the counts into one entry per pickup, smallest size first. Example: counts {0,
        // 1, 2} give [Medium, Large, Large].
        var arrangement = new List<RewardTracker.Size>();
        for (int size = 0; size < 3; size++)
        {
            for (int i = 0; i < calculatedSpawnNum[size]; i++)
            {
                arrangement.Add((RewardTracker.Size)size);
            }
        }

        for(int i = 0; i < arrangement.Count; i++)
        {
            GameObject sparkle = SpawnRewardObject(_rewardType, arrangement[i], _screenSpacePosition, rewardSpawnTarget.transform);
            Vector2 force = CalculateRewardForce(_screenSpacePosition);
            // Each pickup gets its own random launch force.
            sparkle.GetComponent<Rigidbody2D>().AddForce(force);
            Reward reward = sparkle.GetComponent<Reward>();
            // The quantity is the final, possibly merged value of its size, not the base
            // denomination. With a small size of 1, as every type listed in
            // GetRewardTypeSizeValues has, the pickups sum exactly to _rewardValue.
            reward.quantity = calculatedSpawnVals[(int)arrangement[i]];
            if (_rewardType == RewardType.Experience)
            {
                // Dropped experience is added to the wallet one pickup at a time.
                Wallet.instance.experienceDropped += reward.quantity;
            }
        }
    }
    
    /// <summary>
    /// Base denominations indexed by size. EventCredit and SocialEventCredit use 1 for every size,
    /// so each credit becomes its own pickup.
    /// </summary>
    private int[] GetRewardTypeSizeValues(RewardType _rewardType)
    {
        int[] spawnSizes = new int[3];
        switch (_rewardType)
        {
            case RewardType.Cash:
                spawnSizes[(int)DropRewardSize.Small] = 1;
                spawnSizes[(int)DropRewardSize.Medium] = 10;
                spawnSizes[(int)DropRewardSize.Large] = 25;
                break;

            case RewardType.Energy:
                spawnSizes[(int)DropRewardSize.Small] = 1;
                spawnSizes[(int)DropRewardSize.Medium] = 10;
                spawnSizes[(int)DropRewardSize.Large] = 25;
                break;

            case RewardType.Gems:
                spawnSizes[(int)DropRewardSize.Small] = 1;
                spawnSizes[(int)DropRewardSize.Medium] = 10;
                spawnSizes[(int)DropRewardSize.Large] = 25;
                break;

            case RewardType.Experience:
                spawnSizes[(int)DropRewardSize.Small] = 1;
                spawnSizes[(int)DropRewardSize.Medium] = 10;
                spawnSizes[(int)DropRewardSize.Large] = 25;
                break;

            case RewardType.EventCredit:
                spawnSizes[(int)DropRewardSize.Small] = 1;
                spawnSizes[(int)DropRewardSize.Medium] = 1;
                spawnSizes[(int)DropRewardSize.Large] = 1;
                break;

            case RewardType.SocialEventCredit:
                spawnSizes[(int)DropRewardSize.Small] = 1;
                spawnSizes[(int)DropRewardSize.Medium] = 1;
                spawnSizes[(int)DropRewardSize.Large] = 1;
                break;
        }
        return spawnSizes;
    }

    /// <summary>
    /// First splits _totalValue greedily into large, medium and small pickups. Then a small total
    /// close to the medium value becomes the new medium value, or a medium total close to the large
    /// value becomes the new large value, and the split is redone. Every size value must be
    /// nonzero, since each one is used as a divisor.
    /// </summary>
    private void CalculateSpawnRewards(int _totalValue, int[] _sizeValues, out int[] _spawnNum, out int[] _spawnValues)
    {
        int calcSmallSpawned = 0;
        int calcMediumSpawned = 0;
        int calcLargeSpawned = 0;

        // Take a hold of teh size values
        int S = _sizeValues[(int)DropRewardSize.Small];
        int M = _sizeValues[(int)DropRewardSize.Medium];
        int L = _sizeValues[(int)DropRewardSize.Large];
        // To avoid nickle-and-dime'ing their credits away, try to arrange larger spawns if neighboring spawns are close.
        int mThreshold = 3;
        int lThreshold = 8;

        // Each merge lowers M or L below its previous value, and the loop stops when neither merge
        // applies. Example with 47 and sizes 1/10/25: 1 large, 2 medium, 2 small. Since 20+8 >=
        // 25, L becomes 20. Next pass gives 2 large and 7 small; 7+3 >= 10, so M becomes 7. Next
        // pass gives 2 large and 1 medium; 7+8 < 20, so the loop stops.
        for (; ; )
        {
            int currVal = _totalValue;
            // Get the number of large sparkles we need to satisfy the current value
            calcLargeSpawned = currVal / L;
            currVal = currVal % L;
            // Get the number of medium sparkles we need to satisfy the current value
            calcMediumSpawned = currVal / M;
            currVal = currVal % M;
            // Get the number of small sparkles we need to satisfy the current value
            calcSmallSpawned = currVal / S;
            currVal = currVal % S;
            // If the nearest spawn value is close to a larger one, merge them into that size.
            if (calcSmallSpawned > 0 && calcSmallSpawned * S + mThreshold >= M)
            {
                M = calcSmallSpawned * S;
                continue;
            }
            else if (calcMediumSpawned > 0 && calcMediumSpawned * M + lThreshold >= L)
            {
                L = calcMediumSpawned * M;
                continue;
            }
            break;
        }

        // Returns the count of each size and the final, possibly merged, value of each size.
        // SpawnReward uses these values as pickup quantities.
        _spawnNum = new int[3];
        _spawnNum[(int)DropRewardSize.Small] = calcSmallSpawned;
        _spawnNum[(int)DropRewardSize.Medium] = calcMediumSpawned;
        _spawnNum[(int)DropRewardSize.Large] = calcLargeSpawned;

        _spawnValues = new int[3];
        _spawnValues[(int)DropRewardSize.Small] = S;
        _spawnValues[(int)DropRewardSize.Medium] = M;
        _spawnValues[(int)DropRewardSize.Large] = L;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its maximum. The upward force is 150 to 249 and
    /// the sideways force is -250 to 249.
    /// </summary>
    private Vector2 CalculateRewardForce(Vector3 _position)
    {
        int forceUpMin = 150;
        int forceUpMax = 250;
        int forceRightMin = -250;
        int forceRightMax = 250;

        return (Vector2.up * UnityEngine.Random.Range(forceUpMin, forceUpMax)) + (Vector2.right * UnityEngine.Random.Range(forceRightMin, forceRightMax));
    }

    /// <summary>
    /// Event credits use the size-less spawn overload, so every credit pickup spawns the same way.
    /// The pickup is positioned, adjusted with setZ, then parented to the spawn target; assigning
    /// Transform.parent keeps its world position.
    /// </summary>
    private GameObject SpawnRewardObject(RewardType _errRewardType, RewardTracker.Size _size, Vector3 _screenSpacePosition, Transform _spawnTarget)
    {
        GameObject sparkle = null;

        if (_errRewardType == RewardType.EventCredit || _errRewardType == RewardType.SocialEventCredit)
        {
            sparkle = World.instance.currentRoom.rewards.SpawnReward(_errRewardType);
        }
        else
        {
            sparkle = World.instance.currentRoom.rewards.SpawnReward(_errRewardType, _size);
        }

        // Set our positions
        sparkle.transform.position = _screenSpacePosition;
        sparkle.transform.setZ(-4.0f);
        sparkle.transform.parent = _spawnTarget;

        return sparkle;
    }

    #endregion

    #region Buy More Currency
    /// <summary>
    /// With goDirectlyToShop, the store opens straight to energy. Otherwise a low-funds trigger is
    /// logged and a popup offers the store. Its OK button logs the offer and opens the store, and
    /// the popup also gets a video-offer option set up by AdvertismentUserInterfaceManager.
    /// </summary>
    public void ShowBuyEnergyPage(bool goDirectlyToShop = false)
    {
        if (goDirectlyToShop)
        {
            OnShowInGameStore(PurchasableItemCategory.Energy);
        }
        else
        {
            AnalyticsLogger.LogAdAction_TriggerAchieved("Store", "low_funds");
            GenericMessagePopup.instance.DisplayMessageImmediate(false, Localizer.GetLocalizedString("$popup_buy_more_energy"), Localizer.GetLocalizedString("$generic_popup_ok"),
                delegate
                {
                    AnalyticsLogger.LogAdAction_OfferExtended("Store");
                    OnShowInGameStore(PurchasableItemCategory.Energy);
                },
                string.Empty, Localizer.GetLocalizedString("$portablesave_confirmation_no"),
                null, Localizer.GetLocalizedString("$purchase_video_offer"), AdvertismentUserInterfaceManager.instance.SetUpEnergyVideoPopupOfferMessage);
        }
    }
    /// <summary>
    /// Same flow as ShowBuyEnergyPage, for hard currency, without the video offer.
    /// </summary>
    public void ShowBuyGemsPage(bool goDirectlyToShop = false)
    {
        if (goDirectlyToShop)
        {
            OnShowInGameStore(PurchasableItemCategory.HardCurrency);
        }
        else
        {
            AnalyticsLogger.LogAdAction_TriggerAchieved("Store", "low_funds");
            GenericMessagePopup.instance.DisplayMessageImmediate(false, Localizer.GetLocalizedString("$popup_buy_more_gems"), Localizer.GetLocalizedString("$generic_popup_ok"),
                delegate
                {
                    AnalyticsLogger.LogAdAction_OfferExtended("Store");
                    OnShowInGameStore(PurchasableItemCategory.HardCurrency);
                },
                string.Empty, Localizer.GetLocalizedString("$portablesave_confirmation_no"),
                null);
        }
    }
    /// <summary>
    /// Same flow as ShowBuyGemsPage, for soft currency.
    /// </summary>
    public void ShowBuyCashPage(bool goDirectlyToShop = false)
    {
        if (goDirectlyToShop)
        {
            OnShowInGameStore(PurchasableItemCategory.SoftCurrency);
        }
        else
        {
            AnalyticsLogger.LogAdAction_TriggerAchieved("Store", "low_funds");
            GenericMessagePopup.instance.DisplayMessageImmediate(false, Localizer.GetLocalizedString("$popup_buy_more_coins"), Localizer.GetLocalizedString("$generic_popup_ok"),
                delegate
                {
                    AnalyticsLogger.LogAdAction_OfferExtended("Store");
                    OnShowInGameStore(PurchasableItemCategory.SoftCurrency);
                },
                string.Empty, Localizer.GetLocalizedString("$portablesave_confirmation_no"),
                null);
        }
    }
    #endregion

    #region RoomButtons

    /// <summary>
    /// Starts the room transition, then subscribes a preload listener. When the room preloads, that
    /// listener sets the current room's BasicScreen next scene to $prev.
    /// </summary>
    public void CharacterSelectButtonClicked()
    {
        //CHaracter Select Button
        World.instance.TransitionRooms("Character Selection");
        MessageCenter.AddListener("Descendants_OnRoomPreload", this.OnPreloadCharacterSelect);
    }

    public void OnPreloadCharacterSelect(Message m)
    {
        // Removed first, so it runs for only one room preload.
        MessageCenter.RemoveListener("Descendants_OnRoomPreload", this.OnPreloadCharacterSelect);
        World.instance.currentRoom.GetComponent<BasicScreen>().nextScene = "$prev";
    }

    /// <summary>
    /// If the store is already open, only the selected tab changes, and only for the three currency
    /// categories. Otherwise the category is set before the store is activated, and the menu sound
    /// plays.
    /// </summary>
    public void OnShowInGameStore(PurchasableItemCategory category)
    {
        if (inGameStoreRoot.activeInHierarchy)
        {
            switch (category)
            {
                case PurchasableItemCategory.HardCurrency:
                    inGameStoreRoot.GetComponent<InGameShopPanel>().OnDiamondsSelected();
                    break;

                case PurchasableItemCategory.SoftCurrency:
                    inGameStoreRoot.GetComponent<InGameShopPanel>().OnCoinsSelected();
                    break;

                case PurchasableItemCategory.Energy:
                    inGameStoreRoot.GetComponent<InGameShopPanel>().OnEnergySelected();
                    break;
            }
        }
        else
        {
            inGameStoreRoot.GetComponent<InGameShopPanel>().SetForceOpenCategory(category);
            inGameStoreRoot.SetActive(true);
            SoundPlayer.instance.PlaySound("menu_select");
        }
    }

    public void OnHideInGameStore()
    {
        inGameStoreRoot.SetActive(false);
    }
    #endregion

    #region Attention Changed

    /// <summary>
    /// Ignored while the closet button is not interactable, so a locked closet never shows
    /// attention.
    /// </summary>
    public void OnClosetAttentionChanged(bool _hasAttention)
    {
        if (closetRoomButton.interactable)
        {
            closetRoomAttentionIcon.SetActive(_hasAttention);
        }
    }

    /// <summary>
    /// The null checks let these handlers run with unassigned icons.
    /// </summary>
    public void OnQuestPanelAttentionChange(Message _message)
    {
        bool hasAttention = _message.GetParameter<bool>("attention");
        if (plannerAttentionIcon != null)
        {
            plannerAttentionIcon.SetActive(hasAttention);
        }
    }

    public void OnContactsPanelAttentionChange(Message _message)
    {
        bool hasAttention = _message.GetParameter<bool>("attention");
        if (contactsAttentionIcon != null)
        {
            contactsAttentionIcon.SetActive(hasAttention);
        }
    }

    public void OnNewsfeedPanelAttentionChange(Message _message)
    {
        bool hasAttention = _message.GetParameter<bool>("attention");
        if (newsFeedAttentionIcon != null)
        {
            newsFeedAttentionIcon.SetActive(hasAttention);
        }
    }

    /// <summary>
    /// The first delivered newsfeed also unlocks the newsfeed button. Only entries marked new are
    /// pushed to VALNEBEX.
    /// </summary>
    public void OnNewsfeedReady(Newsfeed _newsfeed)
    {
        //If the first newsfeed was delivered.
        //Technically, this shouldn't be called as long as our Newsfeeds are saved and loaded like they should.
        if (!newsFeedAvailable)
        {
            // The announcements feed is queued first. UnlockNewsFeed then shows the icon unless
            // the button was tapped before.
            NewsfeedManager.instance.QueueUpNewsfeed(NewsfeedData.Type.Announcements, false);
            UnlockNewsFeed();
        }

        if (VALNEBEXManager.instance != null)
        {
            NewsfeedData newsfeedData = NewsfeedManager.instance.GetData(_newsfeed.m_ID);
            if (newsfeedData != null)
            {
                if (_newsfeed.IsNew)
                {
                    VALNEBEXManager.instance.PushNewsFeed(newsfeedData);
                }
            }
            else
            {
                Debug.LogError("[MainUI::OnNewsfeedReady] - Problem loading newsfeed data from id \"" + _newsfeed.m_ID + "\"!");
            }
        }
        else
        {
            Debug.LogError("[MainUI::OnNewsfeedReady] - No instance set for VALNEBEXManager!");
        }
    }
    #endregion

    #region UI Events

    /// <summary>
    /// Ignored during conversations, when the world isn't ready, while the camera zoom is changing,
    /// when VALNEBEX is blocked by a task, or while text is shown.
    /// </summary>
    public void DormButtonClicked()
    {
        if (!World.instance.conversation.canStartConversation || !World.instance.isReady || GameCamera.instance.state == GameCamera.State.ZoomedIn ||
        GameCamera.instance.state == GameCamera.State.ZoomingIn || GameCamera.instance.state == GameCamera.State.ZoomingOut || m_VALNEBEXBlockedByTask || VALNEBEXText.instance.isDisplayingText)
        {
            return;
        }

        // This button marks the closet's first tap, not the dorm's, and hides the closet icon.
        if (!closetRoomFirstTap)
        {
            closetRoomFirstTap = true;
            Save();
            closetRoomAttentionIcon.SetActive(!closetRoomFirstTap);
        }

        // Works as a toggle: from the dorm it returns to the previous room, and from anywhere else
        // it enters the dorm.
        if (World.instance.currentRoom.name == "Player_Dorm")
        {
            World.instance.TransitionRooms("$prev");
        }
        else
        {
            World.instance.TransitionRooms("Player_Dorm");
        }
    }

    // options menu opened
    public void MainMenuButtonClick()
    {
        // Opening hides the HUD and the options button and shows the options panel. The button
        // returns only after the panel's close animation ends.
        MessageCenter.PushMessage("Options_Opened");
        SoundPlayer.instance.PlaySound("window_fly_up");

        MainMenuIntroFadeTrigger();
    }

    public void CloseMainMenuButtonClick()
    {
        // Closing restores the HUD at once. The options button waits for EnableOptionsMenuButton.
        MessageCenter.PushMessage("Options_Closed");
        SoundPlayer.instance.PlaySound("window_fly_down");
        SoundPlayer.instance.PlaySound("menu_button_back");

        MainMenuOutroFadeTrigger();
    }

    /// <summary>
    /// Shows a confirmation popup. Only OK runs OnResetClick; cancel has a null action.
    /// </summary>
    public void ResetButtonClicked()
    {
        GenericMessagePopup.instance.DisplayMessageImmediate(	false,
                                                            	Localizer.GetLocalizedString( "$Reset_Confirm" ), 
                                                                Localizer.GetLocalizedString( "$generic_popup_ok" ), 
                                                                OnResetClick, 
                                                                Localizer.GetLocalizedString( "$Reset_Header" ),
                                                                Localizer.GetLocalizedString( "$generic_popup_cancel" ), null);
    }

    /// <summary>
    /// Listeners are found with includeInactive, so hidden panels reset too. The world reset comes
    /// after them, then the hub's own flags are read back from the wiped save.
    /// </summary>
    private void OnResetClick()
    {   
        MainMenuOutroFadeTrigger();
        Component[] resetListeners = gameObject.GetComponentsInChildren(typeof(IUIResetListener), true);
        foreach (Component listener in resetListeners)
        {
            ((IUIResetListener)listener).OnResetToStart();
        }
        World.instance.Reset();
        // Load does not read these three flags, so they are reset here by hand.
        m_IsUpdateMotDUnlocked = m_IsStarterPackAvailable = m_IsStarterPackPurchased = false;
        Load();
    }
    #endregion

    /// <summary>
    /// Unlike HideOthers, this leaves VALNEBEX as it is.
    /// </summary>
    public void HideClothingStore()
    {
        World.instance.isReady = true;
        dressUpRoot.SetActive(false);
    }

    /// <summary>
    /// Clears the dressup state and closes VALNEBEX before another screen opens.
    /// </summary>
    private void HideOthers()
    {
        // Show the world
        World.instance.isReady = true;

        // Hide the Dressup
        dressUpRoot.SetActive(false);

        //Hide VALNEBEX
        // Fire the close click method from here to translate all the misc settings back to what they should be.
        m_VALNEBEXRef.CloseClick();
    }

    /// <summary>
    /// Works as a toggle: if dressup was already open, HideOthers closes it and nothing reopens. On
    /// open, the world is marked not ready, _onScreenClosed is added to the screen's
    /// OnDressupClosed event and an ad is requested.
    /// </summary>
    public void ShowDressupScreen( System.Action _onScreenClosed )
    {
        if (m_VALNEBEXRef == null)
        {
            m_VALNEBEXRef = taskWindowRoot.GetComponent<VALNEBEX>();
        }
        bool wasActive = dressUpRoot.activeInHierarchy;

        // Hide other screens
        HideOthers();

        if( !wasActive )
        {
        // Update the game state
        World.instance.isReady = false;
                            
        // Show the dress up screen
        dressUpRoot.SetActive(true);
            dressUpRoot.GetComponent<DressupScreen>().OnDressupClosed += _onScreenClosed;

            AdvertisementLauncher.instance.DisplayAdNow();
        }
    }

    /// <summary>
    /// Ignored under the same conditions as DormButtonClicked. bc is cast to ButtonClicked; values
    /// outside 1 to 5 match no case and do nothing. Example: 4 opens the VALNEBEX planner.
    /// </summary>
    public void UtilityButtonClicked(int bc)
    {
        if (!World.instance.conversation.canStartConversation || !World.instance.isReady || GameCamera.instance.state == GameCamera.State.ZoomedIn ||
        GameCamera.instance.state == GameCamera.State.ZoomingIn || GameCamera.instance.state == GameCamera.State.ZoomingOut || m_VALNEBEXBlockedByTask || VALNEBEXText.instance.isDisplayingText)
        {
            return;
        }

        if (m_VALNEBEXRef == null)
        {
            m_VALNEBEXRef = taskWindowRoot.GetComponent<VALNEBEX>();
        }

        bool wasActive = false;
        switch ((ButtonClicked)bc)
        {
            case ButtonClicked.kClothes:
                // The same open/close toggle as ShowDressupScreen, but with no close callback and
                // no ad.
                wasActive = dressUpRoot.activeInHierarchy;

                // Hide the rest
                HideOthers();

                if (!wasActive)
                {
                    // Update the game state
                    World.instance.isReady = false;
                
                    // Show the dress up screen
                    dressUpRoot.SetActive(true);
                }

                break;

            case ButtonClicked.kVALNEBEX_Contacts:
                // The first tap is saved once. The icon is hidden on every click.
                if (!contactsFirstTap)
                {
                    contactsFirstTap = true;
                    Save();
                }
                if (contactsAttentionIcon != null)
                {
                    contactsAttentionIcon.SetActive(false);
                }
                //either way bring up the contacts window
                m_VALNEBEXRef.ContactClick(false);
                break;

            case ButtonClicked.kVALNEBEX_Planner:
                if (!plannerFirstTap)
                {
                    plannerFirstTap = true;
                    Save();
                    plannerAttentionIcon.SetActive(!plannerFirstTap);
                }

                if (plannerAttentionIcon != null)
                {
                    plannerAttentionIcon.SetActive(false);
                }


                m_VALNEBEXRef.QuestClick();
                break;

            case ButtonClicked.kNewsfeed:
                if (!newsFeedFirstTap)
                {
                    newsFeedFirstTap = true;
                    Save();
                    newsFeedAttentionIcon.SetActive(!newsFeedFirstTap);
                }

                if (newsFeedAttentionIcon != null)
                {
                    newsFeedAttentionIcon.SetActive(false);
                }

                m_VALNEBEXRef.NewsfeedClick();

                break;
            case ButtonClicked.kPlayerDorm:
                if (!dormRoomFirstTap)
                {
                    dormRoomFirstTap = true;
                    Save();
                    dormRoomAttentionIcon.SetActive(!dormRoomFirstTap);
                }
                
                if (dormRoomAttentionIcon != null)
                {
                    dormRoomAttentionIcon.SetActive(false);
                }
                
                // Always enters the dorm, unlike DormButtonClicked, which toggles.
                World.instance.TransitionRooms("Player_Dorm");
                break;
        }
    }

    // gets the localized name of an npc from a script id given.
    public static string GetLocalizedNPCName(string npcName)
    {
        // The RIVAL id resolves according to the player's gender. Any other id maps to the key
        // $npc_ followed by the id; for example, X gives $npc_X.
        if (npcName == "RIVAL")
        {
            return GetRivalName();
        }
        else
        {
            return Localizer.GetLocalizedString("$npc_" + npcName);
        }
    }

    public static string FindReplaceSpecialTags(string toParse)
    {
        // Null or empty input is returned unchanged.
        if (String.IsNullOrEmpty(toParse))
            return toParse;
        
        // Tags we want to replace with the Rival Name
        string[] rivalNameTags = { "[RIVAL]", "RIVAL", "Rival" };

        // Tags we want to replace with the Player Name
        string[] playerNameTags = { "[PLAYER]", "[PLAYERNAME]" };

        string _processed = toParse;
        // Order matters: "[RIVAL]" is replaced before the bare "RIVAL", so its brackets are
        // removed with it. Matching is case-sensitive substring replacement, so a tag inside a
        // longer word is replaced too.
        foreach (string tag in rivalNameTags)
        {
            if (_processed.Contains(tag))
            {
                _processed = _processed.Replace(tag, GetRivalName());
            }
        }
        foreach (string tag in playerNameTags)
        {
            if (_processed.Contains(tag))
            {
                // Player tags are replaced with TELNELINGateway.instance.PlayerName.
                _processed = _processed.Replace(tag, TELNELINGateway.instance.PlayerName);
            }
        }

        // Finally, each pair of double-quote characters becomes a single one.
        if (_processed.Contains(@""""""))
        {
            _processed = _processed.Replace(@"""""", @"""");
        }

        return _processed;
    }

    /// <summary>
    /// Chooses the male or female rival key from the player's gender, then localizes it.
    /// </summary>
    public static string GetRivalName()
    {
        bool isPlayerMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
        string rivalNameKey = isPlayerMale ? "$npc_RIVAL_M" : "$npc_RIVAL_F";
        string retVal = Localizer.GetLocalizedString(rivalNameKey); 
        return retVal;
    }

    /// <summary>
    /// A coroutine, so it must be started with StartCoroutine. It waits until the end of the
    /// current frame, then pushes a message with the given name.
    /// </summary>
    public IEnumerator MessageLateUpdate( string message, Hashtable parameters )
    {
        // wait for late update to send a message.
        yield return new WaitForEndOfFrame();
        Message m = new Message( message );
        MessageCenter.PushMessage( m );
    }

    #region Fading
    /// <summary>
    /// The options button stays hidden until EnableOptionsMenuButton restores it after the panel
    /// closes.
    /// </summary>
    private void MainMenuIntroFadeTrigger()
    {
        optionsButtonRoot.SetActive(false);
        SetGameHudVisibility(false);

        // make the option panel appear and fade. activate the screen blocker.
        mainMenuRoot.GetComponent<OptionsPanel>().ShowOptions();

        // tell main menu to open.
        MessageCenter.PushMessage("Descendants_MainMenuOpen");
    }

    /// <summary>
    /// The HUD comes back at once while the options panel hides.
    /// </summary>
    private void MainMenuOutroFadeTrigger()
    {
        SetGameHudVisibility(true);
        mainMenuRoot.GetComponent<OptionsPanel>().HideOptions();
    }

    /// <summary>
    /// Runs when the main menu's close animation finishes. The coroutine is started by name, so
    /// StopCoroutine with the same name could stop it.
    /// </summary>
    private void EnableOptionsMenuButton()
    {
        StartCoroutine("ActivateOptionsButton");
    }

    IEnumerator ActivateOptionsButton()
    {
        // After optionsButtonAppearTime (0.33 s by default) the button returns, then the
        // main-menu-close message lets ActivateUIDialog show a queued dialog.
        yield return new WaitForSeconds(optionsButtonAppearTime);
        optionsButtonRoot.SetActive(true);

        MessageCenter.PushMessage("Descendants_MainMenuClose");
    }

    /// <summary>
    /// The wallet follows mode only when the HUD is unlocked; the flyout menu always follows it.
    /// The mini menu animator's expanded flag is set only while m_VALNEBEXEnabled is true.
    /// </summary>
    public void SetGameHudVisibility(bool mode)
    {
        if (HUDUnlocked)
        {
            walletMenuRoot.SetActive(mode);
        }
        flyoutMenuRoot.SetActive(mode);

        if (m_VALNEBEXEnabled)
        {
            miniMenuRoot.GetComponent<Animator>().SetBool("expanded", m_VALNEBEXEnabled);
        }
    }

    /// <summary>
    /// While the HUD is locked, the wallet stays hidden whatever isActive is.
    /// </summary>
    public void SetWalletUIActive(bool isActive)
    {
        if (HUDUnlocked)
        {
            walletMenuRoot.SetActive(isActive);
        }
        else
        {
            walletMenuRoot.SetActive(false);
        }
    }

    //Spirit Challenge Fade methods
    public void FadeCanvasOut(float fadeSpeed = kFadeSpeed)
    {
        // Repeated fade-outs are ignored. isFadedOut changes when a fade starts, so a fade-in
        // still running can be cut off by a later fade-out.
        if (isFadedOut) return;

        if (fader != null)
        {
            StopCoroutine(fader);
        }

        isFadedOut = true;
        fader = StartCoroutine(fadeCanvas(true, fadeSpeed));
    }
    public void FadeCanvasIn(float fadeSpeed = kFadeSpeed)
    {
        // Mirror of FadeCanvasOut: ignored when the canvas is not faded out, and any running fade
        // is stopped first.
        if (!isFadedOut) return;

        if (fader != null)
        {
            StopCoroutine(fader);
        }

        isFadedOut = false;
        fader = StartCoroutine(fadeCanvas(false, fadeSpeed));
    }
    
    
    /// <summary>
    /// Each frame, t grows by deltaTime times speed and is mapped through fadeCurve; a fade-out
    /// uses 1 minus the curve. Example: speed 2 at 60 frames per second adds about 0.033 per frame,
    /// so the fade takes about 30 frames. Input is disabled when a fade-out starts and enabled
    /// again only when a fade-in completes.
    /// </summary>
    private IEnumerator fadeCanvas(bool fadingOut,float speed)
    {
        float t = 0;

        if (fadingOut)
        {
            group.interactable = false;
        }

        // The last step can overshoot 1, and fadeCurve's wrap mode decides the value there.
        while (t < 1)
        {
            t += Time.deltaTime * speed;
            group.alpha = fadingOut ? 1-(fadeCurve.Evaluate(t)) : fadeCurve.Evaluate(t);
            yield return null;
        }

        if (!fadingOut)
        {
            group.interactable = true;
        }

        isFadedOut = fadingOut;


        // Marks that no fade is running.
        fader = null;
    }
    #endregion

    public bool IsClosetActive()
    {
        if (dressUpRoot != null)
        {
            return dressUpRoot.activeInHierarchy;
        }
        return false;
    }

    /// <summary>
    /// The store gets the first chance to handle the press. Otherwise dressup, the starter pack
    /// panel and the update/MotD panel are tried in that order, and only the first match is
    /// handled. Returns whether the press was consumed.
    /// </summary>
    public bool HandleAndroidBackButtonPress()
    {
        bool handled = false;
        if (inGameStoreRoot != null)
        {
            InGameShopPanel iap = inGameStoreRoot.GetComponent<InGameShopPanel>();
            if (iap != null)
            {
                handled = iap.HandleAndroidBackButtonPress();
            }
        }
        if (!handled)
        {
            if (dressUpRoot != null && dressUpRoot.activeInHierarchy)
            {
                //Check to see if we're on the TitleScreen and confirm the exit.
                if (World.instance.currentRoom.name == "TitleScreen" || World.instance.currentRoom.name == "TitleScreen(Clone)")
                {
                    // Any popup already shown is rejected before the exit prompt takes its place.
                    if (GenericMessagePopup.instance.isDisplayingMessage)
                    {
                        GenericMessagePopup.instance.OnRejectSelected();
                    }
                    GenericMessagePopup.instance.DisplayMessageImmediate(false,
                                                    Localizer.GetLocalizedString("$android_exit_prompt"),
                                                    Localizer.GetLocalizedString("$generic_popup_ok"),
                                                    () => { SendGameToBackground(); },
                                                    string.Empty,
                                                    Localizer.GetLocalizedString("$portablesave_confirmation_no"), null);
                }
                else
                {
                    //trigger the new mini photo shoot as close is clicked
                    dressUpRoot.GetComponent<DressupScreen>().OnClose();
                }
                handled = true;
            }
            else if (starterPackPanel.IsDisplaying)
            {
                starterPackPanel.OnNoThanksPressed();
                handled = true;
            }
            else if (m_UpdateMotDPanel != null && m_UpdateMotDPanel.IsDisplaying)
            {
                m_UpdateMotDPanel.OnCloseButtonPress();
                handled = true;
            }
        }
        return handled;
    }

    /// <summary>
    /// The exit prompt's OK lands here. It waits one second, then sends the app to the background.
    /// </summary>
    public void SendGameToBackground()
    {
        StartCoroutine(WaitAndSendToBackground(1f));
    }

    /// <summary>
    /// Calls SendToBackground on the current Android activity, obtained from UnityPlayer's static
    /// currentActivity. The using blocks release the Java references.
    /// </summary>
    private IEnumerator WaitAndSendToBackground(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("SendToBackground");
            }
        }
    }

    /// <summary>
    /// The camera is unlocked while the scroll panel is touched and locked again when the touch
    /// ends.
    /// </summary>
    public void OnScrollPanelStartTap() {
		GameCamera.instance.CameraLocked = false;
	}

	public void OnScrollPanelEndTap() {
		GameCamera.instance.CameraLocked = true;
	}

	/// <summary>
	/// The message's Disable parameter is inverted: true hides the panel and false shows it.
	/// Nothing happens when no panel root is assigned.
	/// </summary>
	public void DisableScrollPanel(Message message)
	{
		bool enable = !message.GetParameter<bool>("Disable");

		if (scrollPanelRoot)
		{
			scrollPanelRoot.SetActive(enable);
		}
	}
}
