/*
 * Runs the dressing screen. When it is enabled, it waits for the paperdoll's CharacterComposite
 * and the clothing manager to be ready, then sorts the catalogue, snapshots the worn outfit,
 * unlocks worn items, and fills the item grid and color selectors for the current tab. The
 * DressupGrid spawns the cells and calls back OnShopGridItemSpawned, which wires each cell's
 * button to SelectSlot; SelectSlot then uses Equip and UpdateEquipDisplay to change the character
 * and the highlights. Choosing a locked item or color still previews it and opens the
 * BuyItemPanel, whose callbacks either keep the change (BuyItem, BuyColor) or roll it back from
 * the m_OldOutfit and m_OldColor snapshots (Unequip, UnequipMultiple, UnequipColor). A
 * quest-driven first-time flow limits the items to free ones, blocks closing and moves tutorial
 * arrows between tabs. OnDisable saves any changes, restores the wallet UI and pushes the closing
 * messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using elveNex;

// Primary controller for the dressup experience
// User input events directed here. Provide accessors for all relevant characters, grids, etc. 
public class DressupScreen : UIPanel
{
    /// <summary>
    /// Sentinel for "nothing selected". m_CurrentTab, m_CurrentArrowIndex, m_Gender-style checks
    /// and the slot lookup in UpdateEquipDisplay compare against it, so it must stay outside every
    /// valid array index.
    /// </summary>
    private const int NO_INDEX = -1;
    /// <summary>
    /// Shows or hides the debug label that SelectSlot fills with the clicked item's name. Reading
    /// it reports activeInHierarchy, so it reads false while any parent is inactive, even after
    /// being set to true.
    /// </summary>
    public bool isCheatItemNameVisible 
    {
        get 
        {
            return m_CheatItemName.gameObject.activeInHierarchy;
        }

        set 
        {
            m_CheatItemName.gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Index into m_Tabs of the tab whose items fill the grid. It is cast to DressupTab.TabType, so
    /// the order of m_Tabs must follow the enum values.
    /// </summary>
    private int m_CurrentTab = NO_INDEX;
    private ClothingManager m_ClothingManager;
    /// <summary>
    /// Holds one entry per CustomizationSlot value: the grid cell currently highlighted as equipped
    /// for that slot. UpdateEquipDisplay keeps the Skirt and Pants entries pointing at the same
    /// cell, because only one of the two is worn at a time.
    /// </summary>
    private GameObject[] m_EquipedItems = new GameObject[Enum.GetNames(typeof(ItemData.CustomizationSlot)).Length];
    /// <summary>
    /// Clothing IDs indexed by slot. SetOldOutfit fills it once loading finishes, and it is updated
    /// only when an unlocked or bought item is chosen. Unequip, UnequipMultiple and KeepClothed
    /// restore from it when the player declines a purchase.
    /// </summary>
    private string[] m_OldOutfit;
    /// <summary>
    /// Color held by a tint slot before a locked color was previewed. While it is non-null, a
    /// preview is pending: UnequipColor or OnDisable rolls it back unless BuyColor clears it first.
    /// </summary>
    private ItemColor m_OldColor;
    CustomizationTexture.TintType m_OldColorType;
    /// <summary>
    /// Swatch toggle that was on before the latest color choice; UnequipColor turns it back on.
    /// </summary>
    private Toggle m_OldColorToggle;

    public string audioOnChange = string.Empty;
    public string audioDressUpMusic = string.Empty;

    /// <summary>
    /// Swatch toggle matching the color currently applied; ColorSelected ignores a repeat selection
    /// of this toggle.
    /// </summary>
    private Toggle m_CurrentColorToggle;
    /// <summary>
    /// Set by every equip or color change. OnDisable saves the character and the clothing manager,
    /// and pushes the clothing-updated message, only while this is true.
    /// </summary>
    private bool m_AnyChanges = false;
    /// <summary>
    /// Static, so it applies to every instance: while true, OnReady unlocks the whole catalogue
    /// each time loading completes.
    /// </summary>
    public static bool s_IsAllUnlocked = false;
 
    private CharacterComposite m_Character;
    private ItemData m_CurrItem;
    /// <summary>
    /// True from SetupWelcomeScreen until the next OnDisable. It limits the grid to free items,
    /// hides locked colors, keeps the wallet panel hidden and makes OnClose start the game instead
    /// of checking purchases.
    /// </summary>
    private bool m_IsWelcomeScreen = false;
    /// <summary>
    /// Grid cell clicked last; Unequip un-highlights it when it reverts to the snapshot item.
    /// </summary>
    private GameObject m_CurrentSelected;

    private bool m_IsReady = false;

    /// <summary>
    /// Replaced in Awake and OnSetGender by the spawner found under the paperdoll, which is used to
    /// respawn the character in the chosen gender.
    /// </summary>
    [SerializeField] private CharacterSpawn m_CharacterSpawner;
    /// <summary>
    /// Welcome-screen composites indexed by TitleScreen.Gender cast to int. SetupWelcomeScreen
    /// sizes it to 2, so the two genders must map to 0 and 1.
    /// </summary>
    private CharacterComposite[] m_Characters;

    /// <summary>
    /// Items that passed FillItemGrid's filters for the current tab, in catalogue order. The list
    /// is handed to the grid, and SelectTab clears their attention flags before leaving the tab.
    /// </summary>
    private List<ItemData> m_CurrentItems = new List<ItemData>();
    /// <summary>
    /// Cells reported back by the grid for the latest fill, collected in OnShopGridItemSpawned.
    /// </summary>
    private List<ShopGridItem> m_ShopGridItems = new List<ShopGridItem>();

    public GameObject	gridItemPrefab;
    public GameObject	gridItemRoot;
    public GameObject	colorItemPrefab;
    public GameObject   colorSelectorPrefab;
    public GameObject	colorItemRoot;
    public GameObject   statusBanner; 
    public GameObject   SpiritBanner;
    public GameObject   SocialBanner;

    public TickingCurrencyBox CoinsCurrencyBox; 
    public TickingCurrencyBox GemsCurrencyBox;

    public GameObject   CloseButton;
    public GameObject   buyItemPrefab;
    public GameObject   paperdoll;
    
    // Male / Female
    public CharacterSpawn FemaleSpawner;
    public CharacterSpawn MaleSpawner;

    /// <summary>
    /// Button tint for the equipped cell; SetButtonColor applies it to both the normal and
    /// highlighted states.
    /// </summary>
    public Color EquipedColor = new Color(0f, 0f, 1f, 1f);
    public Color NotEquipedColor = new Color(1f, 1f, 1f, 1f);

    public Texture2D[] ColorSwatchIcons;

    public GameObject BackgroundHandle;
    
    // Cheat stuff, as well as welcome screen.
    public bool SkipLockCheck;
    /// <summary>
    /// Debug switches used by FillItemGrid and SelectSlot: SkipLockCheck treats every item as
    /// owned, and ShowAllItems lifts the free-only filter of the welcome and first-time flows.
    /// </summary>
    public bool ShowAllItems;
    
    /// <summary>
    /// One-shot callback: OnDisable invokes it and then clears it, so it fires for a single close
    /// only.
    /// </summary>
    public Action OnDressupClosed;
    public DressupTab[] m_Tabs;

    public Text m_CheatItemName;
    
    /// <summary>
    /// Task values of first-time dressing tasks that have begun. While non-empty, the start popup
    /// appears, only free items are listed and cells whose names match get attention. OnDisable
    /// clears it.
    /// </summary>
    private List<string> m_TaskFTUI = new List<string>();
    /// <summary>
    /// False from the moment a matching task begins until one of the recorded tasks completes.
    /// While false, OnClose refuses to close the screen.
    /// </summary>
    private bool m_FTUIComplete = true;
    [StringTableKey] public string startInfoMsgKey;
    [StringTableKey] public string cantLeaveMsgKey;
    [StringTableKey] public string genericAcceptMsgKey;
    
    /// <summary>
    /// -1 means no gender has been chosen yet, so OnSetGender has no previous composite to hide.
    /// </summary>
    private TitleScreen.Gender m_Gender = (TitleScreen.Gender)(-1);

    // Grid panel
    public RectTransform m_GridPanelRect;
    /// <summary>
    /// Its Resize call spawns cells and raises onGridItemSpawned, which Awake subscribes to.
    /// </summary>
    public DressupGrid m_Grid;

    public Color selectedColor = Color.white;
    public Color notSelectedColor = Color.white;

    public Image maleButton;
    public Image femaleButton;

    public TutorialArrowPopup shirtTabArrow;

    /// <summary>
    /// Arrows are found by GameObject name, compared without regard to case, in
    /// IsTutorialArrowInDressup.
    /// </summary>
    public TutorialArrowPopup[] tutorialArrows;
    /// <summary>
    /// Names of the items the current tutorial arrow points at. Cells with these names get the
    /// arrow attached when they spawn, and equipping one of them hides the arrow.
    /// </summary>
    private List<string> m_ClothingItemStrings = new List<string>();
    private int m_CurrentArrowIndex = NO_INDEX;

    /// <summary>
    /// Set while a buy panel opened from SelectSlot is showing, so further grid clicks are ignored
    /// until the panel's OnDeactivate calls UnlockPurchaseInput.
    /// </summary>
    private bool m_lockPurchaseInput = false;

	/// <summary>
	/// Subscribes to wallet changes and the grid's spawn event; OnDestroy undoes both
	/// subscriptions. The gender buttons start hidden, and OnEnable shows them only for the welcome
	/// screen.
	/// </summary>
	void Awake ()
	{
        Wallet.instance.OnGemsUpdate += OnGemsUpdate;
        Wallet.instance.OnCashUpdate += OnCashUpdate;

        m_Grid.onGridItemSpawned += OnShopGridItemSpawned; 
        femaleButton.color = selectedColor;
        maleButton.gameObject.SetActive(false);
        femaleButton.gameObject.SetActive(false);

        // Replaces the serialized spawner with the one found under the paperdoll.
        m_CharacterSpawner = paperdoll.GetComponentInChildren<CharacterSpawn>();
	}

    void OnDestroy()
    {
        // Uses Unity's overloaded bool check, because the wallet may already be destroyed during
        // teardown.
        if(Wallet.instance)
        {
            Wallet.instance.OnGemsUpdate -= OnGemsUpdate;
            Wallet.instance.OnCashUpdate -= OnCashUpdate;
        }

        m_Grid.onGridItemSpawned -= OnShopGridItemSpawned; 
    }

    //
    // Call-backs
    //
    void OnGemsUpdate(int _amt) { GemsCurrencyBox.SetToValue(_amt); }
    void OnCashUpdate(int _amt) { CoinsCurrencyBox.SetToValue(_amt); }
    
    /// <summary>
    /// Must run before a first-time dressing task begins; otherwise CheckForFTUITask never sees
    /// that task.
    /// </summary>
    public void InitializeListeners()
    {
        MessageCenter.AddListener("Task Began", CheckForFTUITask);
    }

    /// <summary>
    /// Linear search by arrow GameObject name, ignoring case. Returns the first matching index, or
    /// NO_INDEX when no arrow matches.
    /// </summary>
    private int IsTutorialArrowInDressup(string testName)
    {
        int length = tutorialArrows.Count();
        for (int i = 0; i < length; i++)
        {
            if(tutorialArrows[i].name.Equals(testName, StringComparison.InvariantCultureIgnoreCase))
            {
                return i;
            }
        }

        return NO_INDEX;
    }

    private void Log(string _message)
    {
        bool verboseLog = true;
        if(verboseLog)
        {
            Debug.Log(_message);
        }
    }

    /// <summary>
    /// Only the "Dress Up" task of that one quest ID starts the first-time flow. Each match records
    /// its value and registers another completion listener; FTUITaskComplete removes one listener
    /// when it ends the flow.
    /// </summary>
    private void CheckForFTUITask(Message _message)
    {
        Task quest = _message.GetParameter<Task>("Task");
        if(quest.taskKey == "Dress Up" && quest.questID == "Quest00150")
        {
            m_TaskFTUI.Add(quest.taskValue);
            m_FTUIComplete = false;
            MessageCenter.AddListener("Task Complete", FTUITaskComplete);
        }
    }

    /// <summary>
    /// Records which item names the named arrow points at, replacing any earlier list. If the arrow
    /// name is unknown, nothing changes. The arrow is not activated here; the names take effect
    /// when cells spawn, when tabs change and when an item is equipped.
    /// </summary>
    public void ShowArrowsFTUE(string[] clothingNames, string arrowName)
    {
        int arrowIndex = IsTutorialArrowInDressup(arrowName);
        if(arrowIndex > NO_INDEX)
        {
            m_ClothingItemStrings.Clear();
            int countClothingNames = clothingNames.Count();
            for (int i = 0; i < countClothingNames; i++)
            {
                m_ClothingItemStrings.Add(clothingNames[i]);
            }
                
            m_CurrentArrowIndex = arrowIndex;
        }
    }

    /// <summary>
    /// With findIndex false, it acts only when arrowName matches the arrow already in use, so a
    /// stale name leaves the arrow state untouched.
    /// </summary>
    public void HideArrowsFTUE(string arrowName, bool findIndex = false)
    {
        if(findIndex)
        {
            m_CurrentArrowIndex = IsTutorialArrowInDressup(arrowName);
        }

        if(m_CurrentArrowIndex == NO_INDEX)
        {
            return;
        }

        if(tutorialArrows[m_CurrentArrowIndex].name.Equals(arrowName, StringComparison.InvariantCultureIgnoreCase))
        {
            m_ClothingItemStrings.Clear();
            DisableAllTutorialArrows();
            m_CurrentArrowIndex = NO_INDEX;
        }
    }

    /// <summary>
    /// The first completed task whose value was recorded ends the flow, even when other recorded
    /// tasks are still open.
    /// </summary>
    private void FTUITaskComplete(Message _message)
    {
        Task quest = _message.GetParameter<Task>("Task");
        if(m_TaskFTUI.Contains(quest.taskValue))
        {
            m_FTUIComplete = true;
            MessageCenter.RemoveListener("Task Complete", FTUITaskComplete);
        }
    }

    
    /// <summary>
    /// The clothing manager is fetched first because OnReady and the grid filters read it.
    /// WaitOnPaperdoll runs only when no character is cached yet, and OnReady spins each frame
    /// until WaitOnPaperdoll has set m_Character, so the two coroutines cooperate.
    /// </summary>
    void OnEnable ()
	{
        m_ClothingManager = World.instance.clothingManager;

        // Shows the start popup when the first-time flow is active.
        if (m_TaskFTUI.Count > 0)
        {
            // Not allowed to close on first start.
            GenericMessagePopup.instance.DisplayMessageImmediate(false, Localizer.GetLocalizedString(startInfoMsgKey), Localizer.GetLocalizedString(genericAcceptMsgKey), null, String.Empty, String.Empty, null, String.Empty);
        }

        Log("[DressupScreen::OnEnable] - Enabled!");

        if (paperdoll != null)
        {
            paperdoll.SetActive(true);
        }

        // On a later opening the cached character is kept, so only OnReady runs.
        if (m_Character == null)
        {
            StartCoroutine(WaitOnPaperdoll());
        }

        StartCoroutine(OnReady());

        UpdateWalletBanner();

        // Hide currency panel for the welcome screen
        if (MainUI.instance != null && MainUI.instance.walletMenuRoot != null)
        {
            MainUI.instance.walletMenuRoot.SetActive(false);
        }

        // Tabs are rebuilt for the gender the gateway reports.
        foreach (var t in m_Tabs)
        {
            t.Initialize(TELNELIN.TELNELINGateway.instance.IsPlayerMale()); // Special consideration for preview version
        }

        if (BackgroundHandle != null)
        {
            BackgroundHandle.SetActive(true);
        }

        // initialize currency
        GemsCurrencyBox.SetToValue(Wallet.instance.Gems, true);
        // Sets both currency boxes straight to the wallet's current amounts; later changes arrive
        // through OnGemsUpdate and OnCashUpdate.
        CoinsCurrencyBox.SetToValue(Wallet.instance.Cash, true);

        maleButton.gameObject.SetActive(m_IsWelcomeScreen);
        femaleButton.gameObject.SetActive(m_IsWelcomeScreen);

        // Enable this if it is the welcome screen, regardless of value.
        // Does nothing if false
        CharacterComposite.IsWelcomeCompositeMode = m_IsWelcomeScreen;

        // Announces the opening and closes overlapping panels; OnDisable pushes the matching
        // closing and reopening messages.
        MessageCenter.PushMessage(new Message("Closet_Opened"));

        //close valnebex panel
        MessageCenter.PushMessage("Close VALNEBEX Panel");
        MessageCenter.PushMessage ("Close Quest Task Bubbles");

        OnOpened();

    }

    /// <summary>
    /// Builds a new array and copies each slot's ID, so later outfit edits do not change the
    /// snapshot. Does nothing if the character or paperdoll is missing, leaving any earlier
    /// snapshot in place.
    /// </summary>
    void SetOldOutfit()
    {
        if (m_Character != null && paperdoll != null)
        {
            m_OldOutfit = new string[m_Character.outfitData.clothingIDs.Length];

            for (int i = 0; i < m_Character.outfitData.clothingIDs.Length; i++)
            {
                m_OldOutfit[i] = m_Character.outfitData.clothingIDs[i];
            }
        }
    }

	/// <summary>
	/// Refreshes the two clothing stat labels from the wallet, if a wallet exists.
	/// </summary>
	void UpdateWalletBanner()
	{
		if( Wallet.instance != null )
		{
            SpiritBanner.GetComponent<Text> 	().text   = Wallet.instance.ClothingSpirit.ToString();
            SocialBanner.GetComponent<Text>    ().text   = Wallet.instance.ClothingSocial.ToString();
		}
	}


	/// <summary>
	/// Returns early outside play mode. The order matters: a pending color preview is reverted
	/// before the character is saved, the wallet and arrows are restored, welcome state is reset,
	/// the grid is destroyed, attention is cleared, and the closing messages are pushed last.
	/// </summary>
	void OnDisable()
	{
        if (!Application.isPlaying) return;
		
        Log("[DressupScreen::OnDisable] - Disabled!");
        Debug.Log("NCT_COMP : disabling welcome composite mode.");
        CharacterComposite.IsWelcomeCompositeMode = false;

        if (m_Character)
        {
            m_Character.IsVisible = false;
        }

		if (m_AnyChanges)
		{
            Log("[DressupScreen::OnDisable] - Changes were made");

            // A locked color that is still being previewed, because the buy panel was not
            // accepted, is reverted here so it is not saved.
            if (m_OldColor != null)
            {
                m_Character.outfitData.SetColorInSlot(m_OldColorType, m_OldColor);
                m_Character.UpdateTexture();
                m_AnyChanges = true;
                m_OldColor = null;
            }

            if (m_Character)
            {
                m_Character.Save();
            }
                
            // The paperdoll is deactivated here only when changes were made.
            if (paperdoll)
            {
                paperdoll.SetActive(false);
            }

            if (World.instance && World.instance.clothingManager)
            {
                World.instance.clothingManager.Save();
            }

            // The clothing-updated message is sent late through MainUI, and only outside the
            // welcome screen while MainUI is active.
            if( !m_IsWelcomeScreen && Application.isPlaying && MainUI.instance != null && MainUI.instance.gameObject.activeSelf)
            {
                MainUI.instance.StartCoroutine(MainUI.instance.MessageLateUpdate("Descendants_ClothingUpdated", new Hashtable()) );
            }

            m_AnyChanges = false;

            NewsfeedManager.instance.QueueUpNewsfeed(NewsfeedData.Type.ClothesChange);
		}

        // Display currency panel again
        if (MainUI.instance != null && MainUI.instance.walletMenuRoot != null && !m_IsWelcomeScreen)
        {
            MainUI.instance.walletMenuRoot.SetActive(true);
        }

        // Any tutorial arrow still showing is hidden along with its item list.
        if (m_CurrentArrowIndex > NO_INDEX)
        {
            HideArrowsFTUE(tutorialArrows[m_CurrentArrowIndex].name);
        }

		// Dropping the welcome character makes the next OnEnable wait for a fresh paperdoll
		// composite.
		if (m_IsWelcomeScreen)
		{
            Log("[DressupScreen::OnDisable] - Reset welcome screen info");
            m_Character = null;
			m_IsWelcomeScreen = false;

            if (WelcomeScreen.instance != null)
            {
                WelcomeScreen.instance.CloseCloset();
            }
        }

        ClearItemGrid();
        
        // Eyeball all items for "attention" to figure out which ones should be highlighted.
        foreach (var item in m_ClothingManager.Items)
        {
            if(item == null)
            {
                continue;   
            }

            if (item.CanBuy())
            {                
                World.instance.clothingManager.SetAttention(item.uniqueID, false);
            }
        }

        if (OnDressupClosed != null)
        {
            OnDressupClosed();
            OnDressupClosed = null;
        }

        m_TaskFTUI.Clear();
        m_CurrentItems.Clear();

        MessageCenter.PushMessage( new Message("Closet_Closed"));

        MessageCenter.PushMessage("Update Window Layering");
        MessageCenter.PushMessage("Open Quest Task Bubbles");

	} // OnDisable

     /// <summary>
     /// Selecting the tab already shown is ignored; OnReady forces a refill by setting m_CurrentTab
     /// to NO_INDEX first. The arrow swap runs before m_CurrentTab changes, because it needs to
     /// know the previous tab. m_CurrentTab must be set before FillItemGrid, which filters by it.
     /// </summary>
     void SelectTab(int _tab)
     {
        if(m_CurrentTab == _tab)
        {
            return;
        }

        if(m_CurrentArrowIndex > NO_INDEX)
        {
            // Logic to handle shirt tab arrows as well as other clothing tab arrows.
            if(tutorialArrows[m_CurrentArrowIndex].IsActive || shirtTabArrow.IsActive || m_ClothingItemStrings.Count > 0)
            {
                SendTutorialArrowSwapMessages(_tab);
            }
        }

        m_CurrentTab = _tab;
		Log($"[DressupScreen::SelectTab] - Tab {m_CurrentTab} selected");

        // Items seen in the tab being left lose their attention.
        foreach (var item in m_CurrentItems)
        {
            item.HasAttention = false;
        }

		m_CurrentItems.Clear();
        m_Tabs[m_CurrentTab].HasAttention = false;
        m_Grid.Clear();

		FillItemGrid( m_ClothingManager.Items );

        ClearColorSelector();
        SetupColorSelectors((DressupTab.TabType)m_CurrentTab);
    }

    /// <summary>
    /// Called while m_CurrentTab still holds the previous tab. Leaving Outfit shows shirtTabArrow
    /// and hides the item arrow; entering Outfit from another tab does the reverse. A switch
    /// between two non-Outfit tabs changes nothing. For example, going from Outfit to Hair
    /// activates the shirt tab arrow and deactivates the item arrow.
    /// </summary>
    private void SendTutorialArrowSwapMessages(int _tab)
    {
        Message hide = new Message();
        hide.AddParameter("Arrow_Name", tutorialArrows[m_CurrentArrowIndex].name);
        Message show = new Message();
        show.AddParameter("Arrow_Name", shirtTabArrow.name);

        if(m_CurrentTab == (int)DressupTab.TabType.Outfit)
        {
            shirtTabArrow.ActivateArrow(show);
            tutorialArrows[m_CurrentArrowIndex].DeactivateArrow(hide);
        }
        else if(m_CurrentTab != (int)DressupTab.TabType.Outfit && _tab == (int)DressupTab.TabType.Outfit)
        {
            tutorialArrows[m_CurrentArrowIndex].ActivateArrow(hide);
            shirtTabArrow.DeactivateArrow(show);
        }
    }

    /// <summary>
    /// Deactivates the item arrow, if one is in use, and the shirt tab arrow, each only when it is
    /// active.
    /// </summary>
    private void DisableAllTutorialArrows()
    {
        if(m_CurrentArrowIndex > NO_INDEX)
        {
            if(tutorialArrows[m_CurrentArrowIndex].IsActive)
            {
                Message hide = new Message();
                hide.AddParameter("Arrow_Name", tutorialArrows[m_CurrentArrowIndex].name);
                tutorialArrows[m_CurrentArrowIndex].DeactivateArrow(hide);
            }
        }

        if(shirtTabArrow.IsActive)
        {
            Message hide = new Message();
            hide.AddParameter("Arrow_Name", shirtTabArrow.name);
            shirtTabArrow.DeactivateArrow(hide);
        }     
    }

    /// <summary>
    /// "NONE" marks an empty slot. Pants and skirt exclude each other. When a bottom is chosen and
    /// the current shirt-slot item also covers Skirt or Pants (a one-piece outfit), the shirt is
    /// replaced by the slot's default. When a shirt is chosen, every slot the old one covered is
    /// cleared first. The chosen slot is written last, the texture is rebuilt, and the change is
    /// flagged.
    /// </summary>
    void Equip(ItemData.CustomizationSlot _slot, string _name)
    {
        bool isSkirt = _slot == ItemData.CustomizationSlot.Skirt;
        bool isPants = _slot == ItemData.CustomizationSlot.Pants;
        bool typeCheck = isSkirt || isPants;

        // Unequip all conflicting slots
        if (isSkirt) m_Character.outfitData.SetItemInSlot(ItemData.CustomizationSlot.Pants, "NONE");
        if (isPants) m_Character.outfitData.SetItemInSlot(ItemData.CustomizationSlot.Skirt, "NONE");

        // Determine if our shirt uses these slots
        if(typeCheck)
        {
            // Get our main item
            string itemAtShirtSlot = m_Character.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Shirt);
            // The result is dereferenced directly, so the shirt slot must hold a name the clothing
            // manager knows.
            ItemData currentItem = m_ClothingManager.GetItem(itemAtShirtSlot);

            // Draw item at this slot
            foreach (var item in currentItem.itemSlots)
            {
                // Make sure it uses a pants or skirt slot
                if (item == ItemData.CustomizationSlot.Skirt || item == ItemData.CustomizationSlot.Pants)
                {
                    // Unequip current item
                    ItemData newItem = FirstUnlocked(ItemData.CustomizationSlot.Shirt);
                    m_Character.outfitData.SetItemInSlot(ItemData.CustomizationSlot.Shirt, newItem.name);
                }
            }
        }
        else if(_slot == ItemData.CustomizationSlot.Shirt)
        {
            // Unequip everything the current item uses
            ItemData currentItem = m_ClothingManager.Items.Find(o => o != null && o.name == m_Character.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Shirt));
            // Clears every slot the old item covered; for example, an item with Shirt and Skirt
            // slots clears both.
            for (int i = 0; i < currentItem.itemSlots.Count; i++)
            {
                m_Character.outfitData.SetItemInSlot(currentItem.itemSlots[i], "NONE");
            }

            // Equip everything the new item uses
            ItemData newItem = m_ClothingManager.Items.Find(o => o != null && o.name == _name);
            // For a multi-slot new item, the bottom it does not use is cleared: Skirt if the item
            // lacks Skirt, otherwise Pants. Only _slot itself is written below.
            if (newItem.itemSlots.Count > 1)
            {
                if (!newItem.itemSlots.Contains(ItemData.CustomizationSlot.Skirt))
                    m_Character.outfitData.SetItemInSlot(ItemData.CustomizationSlot.Skirt, "NONE");
                else
                    m_Character.outfitData.SetItemInSlot(ItemData.CustomizationSlot.Pants, "NONE");
            }
            else if (m_Character.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Pants) == "NONE" && m_Character.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Skirt) == "NONE")
            {
                ItemData newBottom = FirstUnlocked(ItemData.CustomizationSlot.Pants);
                m_Character.outfitData.SetItemInSlot(ItemData.CustomizationSlot.Pants, newBottom.name);
            }
        }

        // Unequip current item in slot
        m_Character.outfitData.SetItemInSlot(_slot, _name);

        m_Character.UpdateTexture();
        m_AnyChanges = true;

        // Equipping a name the tutorial arrow points at completes that arrow step.
        if(m_ClothingItemStrings.Contains(_name) && m_CurrentArrowIndex > NO_INDEX)
        {
            HideArrowsFTUE(tutorialArrows[m_CurrentArrowIndex].name);
        }
    }

    /// <summary>
    /// Filters, in order: the item must belong to the current tab; an unavailable locked item is
    /// dropped unless SkipLockCheck is set; during the welcome or first-time flow only free,
    /// buyable items remain unless ShowAllItems is set; finally the item must match the character's
    /// gender. For example, a locked item with isAvailable true is kept, and its purchase happens
    /// on click. Resize then makes the grid spawn cells, which come back through
    /// OnShopGridItemSpawned.
    /// </summary>
    void FillItemGrid(List<ItemData> _itemList)
    {
        m_ShopGridItems.Clear();
        m_CurrentItems.Clear();

        // Filter based on tabs, welcome screen, etc.
        foreach (var item in _itemList)
        {
            if ( item == null)
            {
                continue;
            }

            if (IsItemInTab((DressupTab.TabType)m_CurrentTab, item))
            {
                if (!item.isAvailable && item.IsLocked() && !SkipLockCheck)
                {
                    continue;
                }

                if ((m_TaskFTUI.Count > 0 || m_IsWelcomeScreen) && (!ValidForFTUI(item) && !ShowAllItems))
                {
                    continue;
                } 
                
                if (IsSameGender(item)) 
                {
                    m_CurrentItems.Add(item); 
                }
            }
        }

        // Resize the grid based on our item count.
        // This triggers the grid to spawn the number required for victory, which will in turn raise events expected below.
        m_Grid.Resize(m_CurrentItems.ToArray());
    }

    /// <summary>
    /// True only for items that CanBuy and that cost zero in both currencies.
    /// </summary>
    bool ValidForFTUI(ItemData _item)
    {
        return _item.CanBuy() && _item.softCurrencyCost == 0 && _item.hardCurrencyCost == 0;
    }

    /// <summary>
    /// Builds a cell directly under gridItemRoot from gridItemPrefab, doing the same setup
    /// OnShopGridItemSpawned does for grid-spawned cells, apart from attaching the arrow.
    /// </summary>
    private ShopGridItem AddItemToGrid(ItemData _item)
    {
        GameObject newObject = (GameObject)Instantiate(gridItemPrefab);
        newObject.transform.SetParent(gridItemRoot.transform);
        newObject.transform.localScale = Vector3.one;
        newObject.SetActive(true);

        ShopGridItem shopGridItem = newObject.GetComponent<ShopGridItem>();
        shopGridItem.Initialize(_item);

        if (m_TaskFTUI.Count > 0)
        {
            shopGridItem.Attention = CheckFTUIAttention(_item.name);
        }


        Button button = newObject.GetComponent<Button>();
        // The lambda captures this item and its cell, so each button routes its own item to
        // SelectSlot.
        button.onClick.AddListener(() => { SelectSlot(_item, newObject); });

        // Setup the display info
        if (m_Character.outfitData.IsItemInSlot(_item.itemSlot, _item.name) && m_Character.outfitData.IsClothingVisible(_item.itemSlot))
        {
            UpdateEquipDisplay(null, newObject);
        }

        return shopGridItem;
    }

    // Delegate
    void OnShopGridItemSpawned(GameObject _spawnedObject)
    {
        ShopGridItem shopGridItem = _spawnedObject.GetComponent<ShopGridItem>();
        ItemData item = shopGridItem.itemData;

        if (m_TaskFTUI.Count > 0)
        {
            shopGridItem.Attention = CheckFTUIAttention(item.name);
        }

        // This relies on m_CurrentArrowIndex being valid whenever m_ClothingItemStrings is
        // non-empty; ShowArrowsFTUE sets both together and HideArrowsFTUE clears both together.
        if (m_ClothingItemStrings.Contains(item.name) )
        {
            Debug.Log("[DressupScreen::OnShopGridItemSpawned] - GRID ITEM <-> ARROW PAIR PROCESS for: " + item.name + " & " + tutorialArrows[m_CurrentArrowIndex]);

            shopGridItem.SetArrowChild(tutorialArrows[m_CurrentArrowIndex]);
        }
        
        Button button = _spawnedObject.GetComponent<Button>();
        button.onClick.AddListener(() => { SelectSlot(item, _spawnedObject); });

        // Setup the display info
        if (m_Character.outfitData.IsItemInSlot(item.itemSlot, item.name) && m_Character.outfitData.IsClothingVisible(item.itemSlot))
        {
            UpdateEquipDisplay(null, _spawnedObject);
        }
        
        m_ShopGridItems.Add(shopGridItem);
    }

    /// <summary>
    /// Exact, case-sensitive comparison against the recorded task values.
    /// </summary>
    bool CheckFTUIAttention(string _itemName)
    {
        foreach (var item in m_TaskFTUI)
        {
            if(item == _itemName)
            {
                return true;
            }
        }

        return false;
    }

    // Removes all cached instances of the items
    void ClearItemGrid()
    {
        if (gridItemRoot == null)
        {
            // No root to search.
            return;
        }

        var list = gridItemRoot.GetComponentsInChildren<Transform>();
        foreach (var item in list)
        {
            if(!gridItemRoot.transform.IsChildOf(item.transform))
            {
                Destroy(item.gameObject);
            }
        }
    }

    /// <summary>
    /// Either argument may be null. The old cell is recolored and un-flagged, and the new one is
    /// recolored and flagged. The slot is taken from the old cell if there is one, otherwise from
    /// the new cell, and the new cell is recorded for that slot. For example, with old as the pants
    /// cell and new as the skirt cell, the slot is Pants, and both the Pants and Skirt entries
    /// become the skirt cell. When new is null, the slot entry becomes null.
    /// </summary>
    void UpdateEquipDisplay(GameObject _old, GameObject _new)
    {
        ShopGridItem oldData = null;
        ShopGridItem newData = null;

        if (_old)
        {
            oldData = _old.GetComponent<ShopGridItem>();
        }

        if (_new)
        {
            newData = _new.GetComponent<ShopGridItem>();
        }

        // Update the buttons
        if (_old)
		{
			SetButtonColor(_old, NotEquipedColor);
		}

		if (_new)
		{
			SetButtonColor(_new, EquipedColor);
		}

        // Update the grid data
        if (oldData != null)
        {
            oldData.Equipped = false;
        }

        if (newData != null)
        {
            newData.Equipped = true;
        }

        // Update the visual list
        int slot = NO_INDEX;
        if (oldData != null)
        {
            slot = (int) oldData.itemData.itemSlot;
        } 
        else if (newData != null)
        {
            slot = (int) newData.itemData.itemSlot;
        }

        if (slot != NO_INDEX)
        {
            m_EquipedItems[slot] = _new;

            if (slot == (int)ItemData.CustomizationSlot.Skirt)
            {
                m_EquipedItems[(int)ItemData.CustomizationSlot.Pants] = _new;
            }

            if (slot == (int)ItemData.CustomizationSlot.Pants)
            {
                m_EquipedItems[(int)ItemData.CustomizationSlot.Skirt] = _new;
            }
        }
	}

	/// <summary>
	/// ColorBlock is a struct, so it must be copied, changed and assigned back for the button to
	/// see the change.
	/// </summary>
	void SetButtonColor(GameObject _obj, Color _color)
	{
		if (_obj == null) return;
		ColorBlock newColor = _obj.GetComponent<Button> ().colors;
		newColor.normalColor = _color;
		newColor.highlightedColor = _color;
		_obj.GetComponent<Button> ().colors = newColor;
	}

    /// <summary>
    /// Creates one selector per color set matching the tab's tints, and one swatch per color inside
    /// it. Swatches share the selector's toggle group, and selectors share the root's toggle group,
    /// so one selector and one swatch per selector are on at a time. The first selector starts on.
    /// </summary>
    void SetupColorSelectors(DressupTab.TabType _tab)
    {
        List<ItemColorSet> colorSets = GetColorSets(_tab);

        Debug.Log("[DressupScreen::SetupColorSelectors] - Are there colors = " + (colorSets.Count > 0));
        colorItemRoot.SetActive(colorSets.Count > 0);

        var colorItemRootToggleGroup = colorItemRoot.GetComponent<ToggleGroup>();

        int itemCount = 0;

        // Foreach Color Set ( Shirt, Pant, Skirt, Hair ) - So one item.
		foreach (var set in colorSets)
		{
            GameObject swatchButtonClone = (GameObject)Instantiate(colorSelectorPrefab);
            swatchButtonClone.transform.SetParent(colorItemRoot.transform);
            swatchButtonClone.transform.localScale = Vector3.one;

            ColorSelector colorSelectorScript = swatchButtonClone.GetComponent<ColorSelector>();

            GameObject swatch = colorSelectorScript.Swatches;
            var colorCatToggleGroup = swatch.GetComponent<ToggleGroup>();	

            int currentInternalSwatchIndex = 0;

            // Foreach swatch in the swatch selector panel.
            foreach (var color in set.Colors)
            {  
                // Special scenarip, skip locked colors for welcome screen.
                if(IsColorLocked(color) && m_IsWelcomeScreen)
                {
                    continue;
                }

                GameObject swatchClone = (GameObject)Instantiate(colorItemPrefab);
                swatchClone.transform.SetParent(swatch.transform);
                swatchClone.transform.localScale = Vector3.one;

                ColorSelectorSwatch swatchScript = swatchClone.GetComponent<ColorSelectorSwatch>();

				// PurchaseInfo is a Sku, where we derive data like track, uniqueID, and cost amounts.
				swatchScript.Initialize(color.PurchaseInfo);

                Image icon = swatchClone.GetComponentInChildren<Image>();

                // This is the colour on the colour catelogues - The icon for the individual colour.
                icon.color = color.Icon;

                //local references.
                ItemColor localColor = color;
                CustomizationTexture.TintType localTintType = set.tintType;

                Toggle colorToggle = swatchClone.GetComponent<Toggle>();
                colorToggle.group = colorCatToggleGroup;

                // The swatch matching the tint now in the slot starts on and becomes
                // m_CurrentColorToggle. isOn is set before the listener is added below, so this
                // initial state does not trigger ColorSelected.
                if (color.Tint == m_Character.outfitData.GetColorInSlot(set.tintType).Tint)
                {
                    colorToggle.isOn = true;
                    m_CurrentColorToggle = colorToggle;
                }
                else
                {
                    colorToggle.isOn = false;
                }
                

                // Cleanup existing callbacks because we purely create from a pool.
                colorToggle.onValueChanged.RemoveAllListeners();
                // The lambda captures this swatch's toggle, color and tint type, so each swatch
                // applies its own values.
                colorToggle.onValueChanged.AddListener((bool a) => { ColorSelected(colorToggle, localColor, localTintType); }) ;

                currentInternalSwatchIndex++;
            }

            GameObject selectorButton = colorSelectorScript.SelectorButton;
            var localSwatch = swatch;

            // There are a handful of these in a tab, it appears we are simply capturing them for use as "Tabs".
            Toggle toggle = selectorButton.GetComponent<Toggle>();
			toggle.group = colorItemRootToggleGroup;

            // Dimiss (switch toggle) on-off colourswatch selection menu.
            toggle.onValueChanged.AddListener( (bool a) => 
            { 
                ToggleColorSelector(localSwatch); 
            });

            if (itemCount == 0) toggle.isOn = true;
            else toggle.isOn = false;

            colorSelectorScript.SetTintType(set.tintType);
            itemCount++;
        }


    }

    /// <summary>
    /// Flips the panel rather than setting it, so its state follows the number of toggle changes.
    /// </summary>
    void ToggleColorSelector(GameObject _swatch)
    {
        SoundPlayer.instance.PlayModalSound(this.audioOnChange); 
        _swatch.SetActive(!_swatch.activeSelf);
    }

    /// <summary>
    /// Destroys every descendant of the color root while keeping the root itself, using the same
    /// IsChildOf test as ClearItemGrid.
    /// </summary>
    void ClearColorSelector()
    {
        Transform[] clones = colorItemRoot.GetComponentsInChildren<Transform>();
		foreach(var item in clones)
		{  
            if(!colorItemRoot.transform.IsChildOf(item.transform))
			{
				Destroy (item.gameObject);
			}
        }
    }

    // Called during SetupColorSelectors
    private void ColorSelected(Toggle _toggle, ItemColor _color, CustomizationTexture.TintType _type)
    {
        Log("[DressupScreen::ColorSelected] - Color selected for type <" + _type.ToString() + ">: " + _color.Tint.ToString());

        SoundPlayer.instance.PlayModalSound(this.audioOnChange);
        if (!_toggle.isOn || m_CurrentColorToggle == _toggle) return;
        m_OldColorToggle = m_CurrentColorToggle;
        m_CurrentColorToggle = _toggle;
        
        // See if we're locked
        if (IsColorLocked(_color))
        {
            m_OldColor = m_Character.outfitData.GetColorInSlot(_type);
            m_OldColorType = _type;
            DisplayPurchaseMessage(_color);
        }
        
        m_Character.outfitData.SetColorInSlot(_type, _color);
        m_Character.UpdateTexture();
        m_AnyChanges = true;
    }

    /// <summary>
    /// A color that costs nothing in both currencies counts as unlocked, whatever its stored lock
    /// state.
    /// </summary>
    bool IsColorLocked(ItemColor _color)
    {
        var locked = World.instance.clothingManager.IsColorLocked(_color.PurchaseInfo.uniqueID);
        var free = _color.PurchaseInfo.costGems == 0 && _color.PurchaseInfo.costCoins == 0;
        return locked && !free;
    }

    /// <summary>
    /// Plain assignment replaces any callbacks a previous purchase left on the shared panel.
    /// </summary>
    void DisplayPurchaseMessage(ItemColor _itemColor)
    {     
        buyItemPrefab.GetComponent<BuyItemPanel>().ShowBuyPanel(_itemColor);
        buyItemPrefab.GetComponent<BuyItemPanel>().OnSuccessColor = BuyColor; // provide a generic callback for when the user decides they want the thing.
        buyItemPrefab.GetComponent<BuyItemPanel>().OnUnequipColor = UnequipColor;
        buyItemPrefab.GetComponent<BuyItemPanel>().OnDeactivate = UnlockPurchaseInput;
    }
    
    /// <summary>
    /// Clears the stored lock, refreshes the swatch's purchase display and drops the rollback
    /// color, so closing keeps the bought color.
    /// </summary>
    void BuyColor(ItemColor _itemColor)
    {
        World.instance.clothingManager.SetColorLocked(_itemColor.PurchaseInfo.uniqueID, false);     
        m_CurrentColorToggle.GetComponent<ColorSelectorSwatch>().Initialize(_itemColor.PurchaseInfo);
        m_OldColor = null; // remove the previous item in this slot since it was locked and we went ahead and bought it.
        UpdateWalletBanner();
    }

    /// <summary>
    /// Does nothing unless a preview is pending. Turning the old toggle on runs ColorSelected
    /// again, which reapplies the old color and makes that toggle current once more.
    /// </summary>
    void UnequipColor(ItemColor _itemColor)
    {
        if (m_OldColor != null)
        {
            m_Character.outfitData.SetColorInSlot(m_OldColorType, m_OldColor);
            m_Character.UpdateTexture();
            m_AnyChanges = true;

            m_CurrentColorToggle.isOn = false;
            m_OldColorToggle.isOn = true;
            m_OldColor = null;
        } 
    }


    /// <summary>
    /// Results follow the order of the tab's tints, then catalogue order; a tint with several sets
    /// adds each of them.
    /// </summary>
    List<ItemColorSet> GetColorSets(DressupTab.TabType _tab)
    {
        List<ItemColorSet> colorSets = new List<ItemColorSet>();
        List<CustomizationTexture.TintType> tints = DressupTab.GetTabTints(_tab, m_Character.outfitData.isMale);
        foreach (var tint in tints)
        {
            foreach (var set in m_ClothingManager.ColorSets)
            {
                if (set.tintType == tint)
                {
                    colorSets.Add(set); // Shirt, Pant, Skirt, Hair
                }
            }
        }
        return colorSets;
    }

    /// <summary>
    /// Sorts the clothing manager's shared list in place, so every later scan sees the sorted
    /// order.
    /// </summary>
    void SortItemList()
    {
        m_ClothingManager.Items.Sort(SortItems);
    }

    /// <summary>
    /// Null entries sort first, then items by ascending sortWeight.
    /// </summary>
    int SortItems(ItemData _a, ItemData _b)
    {
        if (_a == null && _b == null)
        {
            return 0;
        }
        else if (_a == null)
        {
            return -1;
        }
        else if(_b == null)
        {
            return 1;
        }
        else return _a.sortWeight < _b.sortWeight ? -1 : +1;
    }

    // For tabs, we are guaranteed a gender while the filter for this is in the Gateway on app spawn.
    // Removed the apprenance to worry about boy/girl check that was not valid for 100% of the items seen when spawning.
    bool IsSameGender(ItemData _item)
    {
        // Keeps only items whose male flag matches the displayed character.
        return _item.maleItem == m_Character.outfitData.isMale;
    }

    bool IsItemInTab(DressupTab.TabType _tab, ItemData _item)
    {
        // Only the item's primary itemSlot decides its tab.
        return DressupTab.GetItemTab(_item.itemSlot) == _tab;
    }


    /// <summary>
    /// The panel's success, decline and close callbacks go to BuyItem, Unequip and
    /// UnlockPurchaseInput, replacing whatever the previous purchase set.
    /// </summary>
    void DisplayPurchaseMessage(ItemData _item, GameObject _itemOwner)
    {     
        buyItemPrefab.GetComponent<BuyItemPanel>().ShowBuyPanel(_item);
        buyItemPrefab.GetComponent<BuyItemPanel>().OnSuccessItem = BuyItem; // provide a generic callback for when the user decides they want the thing.
        buyItemPrefab.GetComponent<BuyItemPanel>().OnUnequipItem = Unequip;
        buyItemPrefab.GetComponent<BuyItemPanel>().OnDeactivate = UnlockPurchaseInput;
    }

    // Observer for paperdoll and loading
    IEnumerator WaitOnPaperdoll()
    {
        while (m_Character == null)
        {
            yield return null;
            m_Character = paperdoll.GetComponentInChildren<CharacterComposite>();
        }

        while(m_Character.outfitData == null)
        {
            yield return null; // waits 1 frame, and checks if condition is satisfied
        }

        Log("Paperdoll initialized!");
    }

    // Observer for BOTH paperdoll and clothingmanager loading / initialization of the two objects we need to make this overall screen shebang to work.
    IEnumerator OnReady()
    {
        while (m_Character == null || !m_Character.IsReady || !m_ClothingManager.IsReady)
        {
            yield return null;
        }

        Debug.Log("[DressupScreen::OnReady] - We're all ready!");
        m_Character.IsVisible = true;
        m_IsReady = true;
        SortItemList();
        SetOldOutfit();

        if (s_IsAllUnlocked)
        {
            m_ClothingManager.SetLockStateAll(false);
        }

        // Right, so loop through each slot, look for the string of item they're wearing
        // and unlock it if it's saved from an older version.
        for (int i = 0; i < Enum.GetNames(typeof(ItemData.CustomizationSlot)).Length; ++i)
        {
            string currItemName = m_Character.outfitData.GetItemInSlot((ItemData.CustomizationSlot)i);

            // Every catalogue entry whose name matches the worn item is unlocked, duplicates
            // included.
            if (currItemName != "NONE")
            {
                foreach (var item in m_ClothingManager.Items)
                {
                    if (item != null && item.name == currItemName)
                    {
                        item.Unlock();
                    }
                }
            }
        }
        
        // Determine which tabs have items that deserve attention.
        CheckAllForAttention();

        // The first-time flow and active tutorial arrows always open on Outfit. The previous tab's
        // toggle is switched off so only one tab appears selected.
        if (m_TaskFTUI.Count > 0 || m_ClothingItemStrings.Count > 0)
        {
            if (m_CurrentTab != NO_INDEX)
            {
                m_Tabs[m_CurrentTab].IsToggleOn = false;
            }

            m_CurrentTab = NO_INDEX;
            m_Tabs[(int)DressupTab.TabType.Outfit].IsToggleOn = true;
            SelectTab((int)DressupTab.TabType.Outfit);
        }
        else if (m_CurrentTab == NO_INDEX)
        {
            // Initial, first tab on application startup via our dressup panel type.
            SelectTab(0);
        }
        else
        {
            // Resetting to NO_INDEX stops SelectTab from ignoring the current tab, so its grid is
            // rebuilt.
            int startTab = m_CurrentTab;
            m_CurrentTab = NO_INDEX;
            SelectTab(startTab);
        }

        m_Character.Rebuild(); // This fires off the "Actual Composite" -- Effectively our rebuild altar for real-time compositing.

        if (CharacterComposite.IsWelcomeCompositeMode)
        {
            while (CharacterComposite.ActualCompositeInProgress)
            {
                yield return null;
            }

            m_Character.IsVisible = true;
        }
    }

    /// <summary>
    /// Checks each TabType value; values without a matching entry in m_Tabs are skipped inside
    /// CheckForAttention.
    /// </summary>
    void CheckAllForAttention()
    {
        for (int i = 0; i < Enum.GetNames(typeof(DressupTab.TabType)).Length; i++)
        {
            CheckForAttention((DressupTab.TabType)i);
        }
    }

    /// <summary>
    /// Clears the tab's flag, then sets it if any item in the tab has stored attention and matches
    /// the character's gender, or is named by a first-time task. The early return covers an active
    /// flow, so the task-name match counts only after the flow has completed while its names are
    /// still recorded.
    /// </summary>
    void CheckForAttention(DressupTab.TabType _type)
    {        
		if ( (int)_type >= m_Tabs.Length || (int)_type < 0) return;

		m_Tabs[(int)_type].HasAttention = false;
        if (!m_FTUIComplete && m_TaskFTUI.Count > 0)
        {
            // No attention during FTUI.
            return;
        }

        ClothingManager clothingManager = World.instance.clothingManager;

        // Find all items that have attention in this tab, if any of them are meant to attract the user's gaze to it, tell the tab to have attention.
        foreach (var item in m_ClothingManager.Items)
        {
            if(item == null)
            {
                continue;
            }

            if (DressupTab.GetItemTab(item.itemSlot) != _type)
            {
                continue;
            }

            if ((clothingManager.HasAttention(item.uniqueID) && item.maleItem == m_Character.outfitData.isMale) || m_TaskFTUI.Contains(item.name))
            {
                m_Tabs[(int)_type].HasAttention = true;
                return;
            }
        }
    }
    
    /// <summary>
    /// Returns the manager's default item for the slot; no lock state is checked here. Callers read
    /// .name, so every slot they pass needs a default.
    /// </summary>
    ItemData FirstUnlocked(ItemData.CustomizationSlot _slot)
    {
        string item = m_ClothingManager.GetDefaultItem(_slot);
        return m_ClothingManager.GetItem(item);
    }

    /// <summary>
    /// Case-sensitive substring match on item names, skipping null entries.
    /// </summary>
    List<ItemData> SearchViaName(string _name)
    {
        List<ItemData> temp = new List<ItemData>();
        foreach (var item in m_ClothingManager.Items)
        {
            if(item == null)
            {
                continue;
            }
            if(item.name.Contains(_name))
            {
                temp.Add(item);
            }
        }

        return temp;
    }
    /// <summary>
    /// Inclusive range from _greaterThan up to _lessThan on softCurrencyCost. For example, (100,
    /// 50) returns items costing 50 through 100; if _greaterThan exceeds _lessThan, the list is
    /// empty.
    /// </summary>
    List<ItemData> SearchViaCost(int _lessThan, int _greaterThan)
    {
        List<ItemData> temp = new List<ItemData>();
        foreach (var item in m_ClothingManager.Items)
        {
            if (item == null)
            {
                continue;
            }

            if (item.softCurrencyCost >= _greaterThan && item.softCurrencyCost <= _lessThan)
            {
                temp.Add(item);
            }
        }

        return temp;
    }

    /// <summary>
    /// Same inclusive range test as SearchViaCost, applied to levelRequirement.
    /// </summary>
    List<ItemData> SearchViaLevel(int _lessThan, int _greaterThan)
    {
        List<ItemData> temp = new List<ItemData>();
        foreach (var item in m_ClothingManager.Items)
        {
            if (item == null)
            {
                continue;
            }

            if (item.levelRequirement >= _greaterThan && item.levelRequirement <= _lessThan)
            {
                temp.Add(item);
            }
        }

        return temp;
    }

    /// <summary>
    /// Same inclusive range test, applied to uniqueID.
    /// </summary>
    List<ItemData> SearchViaUniqueID(int _lessThan, int _greaterThan)
    {
        List<ItemData> temp = new List<ItemData>();
        foreach (var item in m_ClothingManager.Items)
        {
            if (item == null)
            {
                continue;
            }

            if (item.uniqueID >= _greaterThan && item.uniqueID <= _lessThan)
            {
                temp.Add(item);
            }
        }

        return temp;
    }

	/// <summary>
	/// Draws the grid panel's bounds in the editor. The rect is scaled by lossyScale, and the
	/// transform position is treated as the top-left corner. For example, position (0,0) with size
	/// 200x100 at scale 1 gives a center of (100,-50).
	/// </summary>
	void OnDrawGizmos()
	{
        // Need rect
        Rect rect = m_GridPanelRect.rect;
        rect.width *= m_GridPanelRect.lossyScale.x;
        rect.height *= m_GridPanelRect.lossyScale.y;

        rect.center = (Vector2)m_GridPanelRect.position + new Vector2(rect.width * 0.5f, -rect.height * 0.5f);

        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(rect.center, new Vector3(rect.width, rect.height, 1));
	}

    public void ShowStatusBanner()
    {
        statusBanner.SetActive(true);
    }

    public void HideStatusBanner()
    {
        statusBanner.SetActive(false);
    }

    /// <summary>
    /// Entry point for UI tab buttons; plays the change sound, then selects the tab.
    /// </summary>
    public void SelectTabExternal(int _tab)
    {
        SoundPlayer.instance.PlayModalSound(this.audioOnChange);
        SelectTab(_tab);
    }

    // Mouse over the clothes
    public void SelectSlot(ItemData _item, GameObject _obj)
    {   
        // Clicks are swallowed without sound while a buy panel is open.
        if (m_lockPurchaseInput) return;

        SoundPlayer.instance.PlayModalSound(this.audioOnChange);
        
        if (!m_Character.IsReady || _item == null || _obj == null) { // Denied slot selection
            return;
        }

        m_CurrItem = _item;
        ItemData.CustomizationSlot slot = m_CurrItem.itemSlot;
        ShopGridItem shopGridItem = _obj.GetComponent<ShopGridItem>();
        string itemName = m_CurrItem.name;

        bool sameItemInSlot = m_Character.outfitData.IsItemInSlot(slot, itemName);
        Debug.Log($"[DressupScreen::SelectSlot] - Slot Selected -- {(int)slot} -- {itemName}");


        m_CurrentSelected = _obj;

        if (isCheatItemNameVisible)
        {
            m_CheatItemName.text = itemName;
        }

        // Check for attention, and destroy it if there is any
        m_CurrItem.HasAttention = false;
        shopGridItem.Attention = false;

        if (!m_CurrItem.CanBuy() && !SkipLockCheck) // item is locked, and we care
        {
            DisplayPurchaseMessage(m_CurrItem, _obj);
            m_lockPurchaseInput = true;
        }
        else if( SkipLockCheck || !sameItemInSlot || (sameItemInSlot && !m_Character.outfitData.IsClothingVisible(slot))) 
        {
            // Unequip old item in slot
            UpdateEquipDisplay(m_EquipedItems[(int)slot], _obj);

            // Update instances
            Equip(slot, itemName);

            // Only owned items replace the snapshot, so a previewed locked item can later be
            // reverted to what was worn before. Choosing a skirt empties the pants entry, and
            // choosing pants empties the skirt entry.
            if (!m_CurrItem.IsLocked()) 
            {
                m_OldOutfit[(int)_item.itemSlot] = _item.name;

                if (_item.itemSlot == ItemData.CustomizationSlot.Skirt)
                {
                    m_OldOutfit[(int) ItemData.CustomizationSlot.Pants] = "NONE";
                }
                if (_item.itemSlot == ItemData.CustomizationSlot.Pants)
                {
                    m_OldOutfit[(int) ItemData.CustomizationSlot.Skirt] = "NONE";
                }
            }
        }
        else if( sameItemInSlot && m_CurrItem.IsLocked() ) // Item is locked and clicked.
        {
            DisplayPurchaseMessage(m_CurrItem, _obj);
            m_lockPurchaseInput = true;
        }
        else if(sameItemInSlot && !m_CurrItem.IsLocked() && m_CurrItem.IsTogglable())
        {
            // Need to unequip
            Equip(slot, "NONE");
            UpdateEquipDisplay(m_EquipedItems[(int)slot], null);
        }

        // Reports every slot ID of the static player outfit, "NONE" included, as a "Dress Up"
        // quest message.
        OutfitData od = CharacterComposite.PlayerOutfit;
		for(int i = 0; i != od.clothingIDs.Length; ++i)
			QuestMessage.SendBasicQuestMessage("Dress Up", od.clothingIDs[i]);

        if( Wallet.instance != null)
		{
            SpiritBanner.GetComponent<Text> ().text = Wallet.instance.ClothingSpirit.ToString();
            SocialBanner.GetComponent<Text> ().text = Wallet.instance.ClothingSocial.ToString();
		}
    }

    // Used as a call-back for messages from other panels
    public void Unequip (ItemData _item) 
    {
        // Save the item which is displaying in the item's slot
        string oldItem = m_OldOutfit[(int)_item.itemSlot];

        // Find this item in the grid
        GameObject newObject = null;
        // GetComponentsInChildren skips inactive objects here, so only active cells are searched.
        ShopGridItem[] gridItems = gridItemRoot.GetComponentsInChildren<ShopGridItem>();
        foreach (var item in gridItems)
        {
            if(item.itemData.name == oldItem)
            {
                newObject = item.gameObject;
                break;
            }
        }

        // Update the panels
        UpdateEquipDisplay(m_CurrentSelected, newObject);

        // Update the actual item
        foreach (var slot in _item.itemSlots)
        {
            if (m_Character.outfitData.GetItemInSlot(slot) == _item.name)
            {
                string oldSlotItem = m_OldOutfit[(int)slot];
                Equip(slot, oldSlotItem);
            }
        }

        KeepClothed();
    }

    /// <summary>
    /// Decline callback for the close-time multi-item panel. For each slot still holding a declined
    /// item, the snapshot value is restored. For a bottom slot, a snapshot name that is unknown or
    /// belongs to a multi-slot item is replaced by the slot default; for example, a dress name in
    /// the Skirt entry becomes the default skirt. KeepClothed then runs and the store closes.
    /// </summary>
    public void UnequipMultiple(ItemData[] _items)
    {
        foreach (var item in _items)
        {
            foreach (var slot in item.itemSlots)
            {
                if (m_Character.outfitData.GetItemInSlot(slot) == item.name)
                {
                    string oldSlotItem = m_OldOutfit[(int)slot];

                    // Clear the slots if we're replacing it with the shirt's removed item
                    if(slot == ItemData.CustomizationSlot.Skirt || slot == ItemData.CustomizationSlot.Pants)
                    {
                        ItemData shirtItem = m_ClothingManager.GetItem(oldSlotItem);
                        // The null check comes first, so an unknown name never reaches the second
                        // lookup.
                        if (shirtItem == null || m_ClothingManager.GetItem(oldSlotItem).itemSlots.Count > 1)
                        {
                            oldSlotItem = FirstUnlocked(slot).name;
                        }
                    }

                    // Update the actual item
                    Equip(slot, oldSlotItem);

                    // A shirt put back on the legs a dress left bare comes with the default bottom; clear it so
                    // KeepClothed puts back the bottom worn before.
                    if (slot == ItemData.CustomizationSlot.Shirt && item.itemSlots.Count > 1)
                    {
                        m_Character.outfitData.SetItemInSlot(ItemData.CustomizationSlot.Pants, "NONE");
                    }
                }
            }
        }

        // Put something on your legs
        KeepClothed();
        MainUI.instance.HideClothingStore();
    }

    // Put some clothes on the user before they leave
    public void KeepClothed()
    {
        string currentPants = m_Character.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Pants);
        string currentSkirt = m_Character.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Skirt);
        if (currentPants.CompareTo("NONE") == 0 && currentSkirt.CompareTo("NONE") == 0)
        {
            // Recover from our backup and check if the item changed type (therefore we couldn't have it in that slot)
            string oldSkirt = m_OldOutfit[(int)ItemData.CustomizationSlot.Skirt];
            string oldPants = m_OldOutfit[(int)ItemData.CustomizationSlot.Pants];
            if (oldPants.CompareTo("NONE") != 0)
            {
                // GetItem's result is dereferenced, so the snapshot name must exist in the
                // catalogue.
                if (m_ClothingManager.GetItem(oldPants).itemSlots.Count > 1)
                {
                    oldPants = FirstUnlocked(ItemData.CustomizationSlot.Pants).name;
                }

                Equip(ItemData.CustomizationSlot.Pants, oldPants);
            }
            else if (oldSkirt.CompareTo("NONE") != 0)
            {
                if (m_ClothingManager.GetItem(oldSkirt).itemSlots.Count > 1)
                {
                    oldSkirt = FirstUnlocked(ItemData.CustomizationSlot.Skirt).name;
                }

                Equip(ItemData.CustomizationSlot.Skirt, oldSkirt);
            }
            else
            {
                // If we CAN'T for some reason, cycle through what's available on their account and equip the first thing that isn't in the default set
                ItemData firstPant = FirstUnlocked(ItemData.CustomizationSlot.Pants);
                Equip(firstPant.itemSlot, firstPant.name);
            }
        }
    }

    /// <summary>
    /// Unlocks the item and logs each non-zero cost as a negative amount; for example, 300 soft and
    /// 0 hard logs only -300 soft. It then bumps an achievement, hides the cost panel on the slot's
    /// equipped cell if the item's tab is showing, and records the item in the snapshot so later
    /// reverts keep it.
    /// </summary>
    public void BuyItem(ItemData _item)
    {
        if (_item == null)
        {
            Debug.LogWarning("[DressupScreen::BuyItem] - _item was null!");
            return;
        }

        _item.Unlock();

        // Analytics
        if (_item.softCurrencyCost > 0)
        {
            AnalyticsLogger.LogSoftCurrencyUse(-_item.softCurrencyCost, _item.name, 1, Enum.GetName(typeof(ItemData.CustomizationSlot), _item.itemSlot));
        }

        if (_item.hardCurrencyCost > 0)
        {
            AnalyticsLogger.LogHardCurrencyUse(-_item.hardCurrencyCost, _item.name, 1, Enum.GetName(typeof(ItemData.CustomizationSlot), _item.itemSlot));
        }
        
        AchievementManager.instance.IncrementAchievementAction("cytera.disneydescendants.dressingthepart");

        // Remove the purchase panel button switch if currently displaying in this tab
        if ((int)DressupTab.GetItemTab(_item.itemSlot) == m_CurrentTab)
        {
            // Switch our equipped objects purchase panel back to being a don / doff panel
            m_EquipedItems[(int)_item.itemSlot].GetComponent<ShopGridItem>().costPanel.SetActive(false);
        }

        // Replace the now equipped item in the slot
        m_OldOutfit[(int)_item.itemSlot] = _item.name;
        UpdateWalletBanner();

        NewsfeedManager.instance.QueueUpNewsfeed(NewsfeedData.Type.ClothesPurchase);
    }

    // For multiple items
    public void BuyItems(ItemData[] _items)
    {
        if(_items == null)
        {
            Debug.LogWarning("[DressupScreen::BuyItems] - _items was null!");
            return;
        }

        foreach (var item in _items)
        {
            BuyItem(item);
        }

        MainUI.instance.HideClothingStore();
    }

    /// <summary>
    /// Refuses to close during the first-time flow. On the welcome screen, it starts the game and
    /// logs the chosen gender. Otherwise it collects the worn items that are still locked and
    /// offers them in the multi-item panel, whose callbacks buy them all or revert them before
    /// closing; with none locked, the store closes at once.
    /// </summary>
    public void OnClose()
    {
        if (!m_FTUIComplete)
        {
            // FTUI not complete, not allowed to close.
            GenericMessagePopup.instance.DisplayMessageImmediate(false, Localizer.GetLocalizedString(cantLeaveMsgKey), Localizer.GetLocalizedString(genericAcceptMsgKey), null, String.Empty, String.Empty, null, String.Empty);
            return;
        }

        SoundPlayer.instance.PlaySound( "menu_button_forward");

        if (m_IsWelcomeScreen)
        {
            // Normally used for welcome screen
            Message msg = new Message("Descendants_Start_Game");
            MessageCenter.PushMessage(msg);

            string gender = TELNELIN.TELNELINGateway.instance.IsPlayerMale() ? "male" : "female";
            AnalyticsLogger.LogFTUEAction("Player Gender Step: " + gender);
            AnalyticsLogger.LogInitialPlayerInfo();
        }
        else
        {
            var c = m_Character.outfitData.AnyClothingLocked();

            Debug.Log("[DressupScreen::OnClose] - Any items locked: " + c.Count);

            if (m_Character && c.Count > 0)
            {
                buyItemPrefab.GetComponent<BuyItemPanel>().ShowBuyPanel(c.ToArray());
                buyItemPrefab.GetComponent<BuyItemPanel>().OnSuccessMultipleItems = BuyItems;
                buyItemPrefab.GetComponent<BuyItemPanel>().OnUnequipMultipleItems = UnequipMultiple;
                
            }
            else 
            { 
                Debug.Log("[DressupScreen::OnClose] - Hiding clothing screen!");
                MainUI.instance.HideClothingStore();
            }
        }
    }

    /// <summary>
    /// Stores each gender's composite as it spawns. Once both slots are filled, it shows gender 0,
    /// so neither character's settings are applied early.
    /// </summary>
    void LateSpawn(CharacterComposite composite, TitleScreen.Gender gender)
    {
        m_Characters[(int)gender] = composite;
        InitSpawn (composite.gameObject, gender);

        // Wait for both before setting up, or it'll have the first's settings
        if (m_Characters[0] != null && m_Characters[1] != null)
        {
            OnSetGender(0);
        }
    }

    /// <summary>
    /// Newly spawned welcome composites start inactive and invisible until OnSetGender shows one.
    /// </summary>
    void InitSpawn(GameObject gob, TitleScreen.Gender gender)
    {
        gob.SetActive(false);
        gob.GetComponent<CharacterComposite>().IsVisible = false;
    }

    /// <summary>
    /// Switches to welcome mode, allocates the two-gender array and respawns both characters; their
    /// onSpawn lambdas feed LateSpawn. Each call adds another pair of handlers.
    /// </summary>
    public void SetupWelcomeScreen(GameObject _welcomePaperDoll) 
    {
        m_IsWelcomeScreen = true;
        m_Characters = new CharacterComposite[2];

        FemaleSpawner.onSpawn += (GameObject gob) => LateSpawn(gob.GetComponent<CharacterObject>().characterComposite, TitleScreen.Gender.Female);
        MaleSpawner.onSpawn += (GameObject gob) => LateSpawn(gob.GetComponent<CharacterObject>().characterComposite, TitleScreen.Gender.Male);

        FemaleSpawner.RespawnFemale();
        MaleSpawner.RespawnMale();
    }

	/// <summary>
	/// Ignored until a character is loaded, and when the gender is unchanged. Compositing is
	/// suppressed while the previous gender's composite is hidden, the new one is shown and saved,
	/// and the paperdoll is respawned in that gender. Buttons, the gateway gender and the tabs are
	/// then updated.
	/// </summary>
	public void OnSetGender(int newGender)
	{
        if (m_Character == null)
        {
            return;
        }

		TitleScreen.Gender genderToSet = (TitleScreen.Gender)newGender;
		
		if (genderToSet == m_Gender) return;
        // Paired with the reset below, so no compositing runs while the composites are swapped.
        CharacterComposite.SuppressActualComposite = true;
		if (m_Gender != (TitleScreen.Gender)(-1))
		{
			m_Characters[(int)m_Gender].gameObject.SetActive(false);
		}
		
		m_Gender = genderToSet;
		m_Characters[(int)m_Gender].gameObject.SetActive(true);

		// This is done so that the current state of the paperdoll / player info 
		// is saved for when we need to return to it after the welcome screen.
		if(m_Characters[(int)m_Gender] )
		{
			m_Characters[(int)m_Gender].Save();
		}
        
        m_CharacterSpawner = paperdoll.GetComponentInChildren<CharacterSpawn>();
		// Clearing the character makes WaitOnPaperdoll look up the respawned composite.
		m_Character = null;// Waiting on composite to be populated again.

        if ( m_Gender == TitleScreen.Gender.Male )
        {
            m_CharacterSpawner.RespawnMale();
        }
        else
        {
            m_CharacterSpawner.RespawnFemale();    
        }

        MessageCenter.PushMessage("Descendants_ClothingUpdated");
		CharacterComposite.SuppressActualComposite = false;

        maleButton.color = (m_Gender == TitleScreen.Gender.Male) ? selectedColor : notSelectedColor;
        femaleButton.color = (m_Gender != TitleScreen.Gender.Male) ? selectedColor : notSelectedColor;
        
        TELNELIN.TELNELINGateway.instance.SetPlayerIsMale(m_Gender == TitleScreen.Gender.Male);
        foreach (var t in m_Tabs)
        {
            t.Initialize(TELNELIN.TELNELINGateway.instance.IsPlayerMale()); // Special consideration for preview version
        }

        SoundPlayer.instance.PlayModalSound(this.audioOnChange);

        // Coroutines cannot start on an inactive object; in that case the next OnEnable starts the
        // wait, because m_Character is now null.
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(WaitOnPaperdoll());
            StartCoroutine(OnReady());
        }
    }

    public TitleScreen.Gender GetGender()
    {
        return m_Gender;
    }

    // Cheat
    public void LockAllItems()
    {
        if (m_ClothingManager != null)
        {
            m_ClothingManager.SetLockStateAll(true);
        }

        MainUI.instance.StartCoroutine(MainUI.instance.MessageLateUpdate("Descendants_ClothingUpdated", new Hashtable()));
        World.instance.clothingManager.Save();
        if (m_Character != null)
        {
            m_Character.UpdateTexture();
        }
    }

    /// <summary>
    /// Buy-panel close callback; re-enables the grid clicks that SelectSlot blocked while the panel
    /// was open.
    /// </summary>
    private void UnlockPurchaseInput()
    {
        m_lockPurchaseInput = false;
    }
}
