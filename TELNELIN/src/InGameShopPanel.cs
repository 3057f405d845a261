/*
 * Runs the in-game store panel. When enabled, it checks that billing is available, tells other UI
 * through MessageCenter messages to step back, and then either builds the shop at once or waits
 * for a "Products Received" message. SwapToCategory is the entry point for showing a tab: it
 * clears the rows, locks the chosen tab button, records m_currentCategory and loads the item
 * database asynchronously. PurchasableItemsLoaded then creates a row for each matching asset, plus
 * an optional rewarded-video row. Rows report back through OnItemInitialized, and once none is
 * still uninitialized they are sorted and the loading overlay is hidden. OnDisable reverses the
 * enable steps, and purchase failures and restore results arrive as messages that raise popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InGameShopPanel : MonoBehaviour
{
    /// <summary>
    /// These are localization keys for the restore popup. The header key becomes the popup title,
    /// and OnReceiveRestorePurchaseInfo picks one of the other three as the body.
    /// </summary>
    public const string kRestorePurchasesHeaderKey = "$options_restore_purchases";
    public const string kRestorePurchasesCompleteKey = "$restore_success_text";
    public const string kRestorePurchasesFailKey = "$restore_failed_text";
    public const string kRestorePurchasesNoneKey = "$restore_no_purchases";

    #region Variables $ Properties
    /// <summary>
    /// This is static so other code can ask whether the shop is open. It becomes true only after
    /// OnEnable's availability check passes, and OnDisable clears it; HandleAndroidBackButtonPress
    /// reads it.
    /// </summary>
    public static bool isOpen = false;

    #region Public Properties
    /// <summary>
    /// This is true between SetLoading and SetNotLoading. SwapToCategory does nothing while it is
    /// set, so a tab tap during a load is ignored.
    /// </summary>
    public bool loading { get; private set; }
    #endregion

    #region Inspector Assigned Controls
    [SerializeField]
    private Button m_diamondsButton = null;
    [SerializeField]
    private Button m_coinsButton = null;
    [SerializeField]
    private Button m_energyButton = null;
    [SerializeField]
    private Transform m_scrollContents = null;
    [SerializeField]
    private GameObject m_loadingPanel = null;
    [SerializeField]
    private GameObject m_verifyingPurchasePanel = null;


    // Purchasable Item References
    [SerializeField]
    private GameObject m_purchasableItemPrefab = null;

    [SerializeField]
    private GameObject m_VideoFreeItemPrefab = null;
    /// <summary>
    /// Holds the single rewarded-video row for the current tab, or null. It is kept out of
    /// m_currentItems so SortPurchasableItems can always put it after the sorted purchasable rows.
    /// </summary>
    private GameObject m_CurrentAdItemObject;
    #endregion

    #region Private Control Members
    /// <summary>
    /// Rows are keyed by asset name. CreatePurchasableItemObject skips names already present, so an
    /// asset listed twice in the database yields one row.
    /// </summary>
    private Dictionary<string, PurchasableItemObject> m_currentItems = new Dictionary<string, PurchasableItemObject>();
    #endregion

    /// <summary>
    /// None means nothing is shown. In that state PurchasableItemsLoaded does no work, and
    /// SwapToCategory treats any real category as a change.
    /// </summary>
    private PurchasableItemCategory m_currentCategory;
    #endregion

    /// <summary>
    /// This is the tab the next InitializeShopPanel opens. It resets to HardCurrency after each use
    /// and in OnDisable, so a forced tab lasts for one opening only.
    /// </summary>
    private PurchasableItemCategory m_forceOpenCategory = PurchasableItemCategory.HardCurrency;
    /// <summary>
    /// Call this before the panel is enabled. None is mapped to HardCurrency because OnEnable
    /// clears m_currentCategory to None, so SwapToCategory(None) would match it and show nothing.
    /// </summary>
    public void SetForceOpenCategory(PurchasableItemCategory category)
    {
        // This should never be set to 'None'.
        if (category == PurchasableItemCategory.None)
        {
            category = PurchasableItemCategory.HardCurrency;
        }

        m_forceOpenCategory = category;
    }

    #region MonoBehavior Methods
    private void OnEnable()
    {
        // Check and see if the store is generally available.  If not, return.
        bool Available = IAPBilling.IsAvailable();
        if (!Available)
        {
            // If billing is unavailable, a popup is shown and OnExitSelected asks MainUI to hide
            // the store. The return skips setting isOpen and every listener and wallet step below.
            GenericMessagePopup.instance.DisplayMessageImmediate(
                false,
                Localizer.GetLocalizedString("$purchase_store_unavailable"),
                Localizer.GetLocalizedString("$generic_popup_ok"),
                null,
                string.Empty,
                string.Empty,
                null,
                string.Empty,
                null,
                true);
            OnExitSelected();
            return;
        }
        isOpen = true;

		// Each link of the chain is checked because the world, the room or its rewards may be
		// missing; the room's rewards are cleaned up before the shop covers the screen.
		if (World.instance && World.instance.currentRoom && World.instance.currentRoom.rewards)
		{
			World.instance.currentRoom.rewards.Cleanup ();
		}

        if (Wallet.instance != null)
        {
            // Saving is suspended while the shop is open; OnDisable calls SuspendSave(false) to
            // pair with this.
            Wallet.instance.SuspendSave(true);
        }

        // Disable any of the other stuff that could be happening
        Message disableScrollMessage = new Message("Disable_Scroll_Panel");
        // The scroll panel is disabled for the shop's lifetime. OnDisable sends the same message
        // with false, or with true again if the options panel is still open.
        disableScrollMessage.AddParameter("Disable", true);
        MessageCenter.PushMessage(disableScrollMessage);
        MessageCenter.PushMessage("Close VALNEBEX Panel");
        MessageCenter.PushMessage("Close Quest Task Bubbles");

        // Play Sound
        SoundPlayer.instance.PlaySound("window_fly_up");

        // OnDisable removes this listener, so restore results are only handled while the panel is
        // enabled.
        MessageCenter.AddListener("PurchaseRestoreComplete", OnReceiveRestorePurchaseInfo);

        // Registers the failed and cancelled handlers. The purchaseListenersActive flag stops
        // repeated calls from adding duplicates.
        AddPurchaseListeners();

        // Clear Current Category.
        m_currentCategory = PurchasableItemCategory.None;
        // Clearing the category before SwapToCategory runs makes any real category count as a
        // change. The overlay stays up until rows report that they are initialized.
        SetLoading();

		// When products are ready, the shop opens at once. Otherwise the database load started
		// below reaches PurchasableItemsLoaded while the category is still None, so it builds
		// nothing; rows are built later, after InitializeShopPanel picks a tab on "Products
		// Received".
		if (IAPBilling.IsReady())
		{
			InitializeShopPanel();
		}
		else
		{
            // Load the Purchasable Item Database Asset from disk!
            TELNELIN.TELNELINGateway.instance.LoadPurchasableItemAssets(PurchasableItemsLoaded);

            // Wait until all Purchasable Items are ready.
            MessageCenter.AddListener("Products Received", InitializeShopPanel);
		}

        // Pairs with the Shop_Closed message pushed in OnDisable.
        MessageCenter.PushMessage(new Message("Shop_Opened"));
    }

    /// <summary>
    /// Each database entry is loaded on its own and asynchronously, so rows appear in whatever
    /// order the loads finish. An asset gets a row only if its category equals m_currentCategory
    /// when its load completes. For example, on the Coins tab a database holding both diamond and
    /// coin packs yields rows for the coin packs only. The video row is requested right after the
    /// loads are issued, without waiting for them to finish.
    /// </summary>
    void PurchasableItemsLoaded(EntityDatabase purchasableDatabase)
    {
        if (m_currentCategory != PurchasableItemCategory.None)
        {
            // Clear Current Shop Items
            ClearCurrentItems();

            // Fill Shop Items
            for (int i = 0; i < purchasableDatabase.entityList.Length; ++i)
            {
                string purchasableItemName = purchasableDatabase.entityList[i];
                // purchaseNameItemName is declared inside the loop, so each lambda captures its
                // own name and the error log reports the correct asset.
                AssetManager.GetObjectAsync<PurchasableItemAsset>(purchasableItemName, (PurchasableItemAsset purchasableItem) =>
                {
                    if (purchasableItem != null)
                    {
                        if (purchasableItem.m_purchaseCategory == m_currentCategory)
                        {
                            CreatePurchasableItemObject(purchasableItem.name);
                        }
                    }
                    else
                    {
                        Debug.LogError("InGameShopPanel::PurchasableItemsLoaded - Could not load Purchasable Item \"" +
                            purchasableItemName + "\"!");
                    }
                });
            }

            // The video row is offered only when the ad manager reports an ad unit for this
            // currency in the Store location.
            if (AdvertismentUserInterfaceManager.instance.IsAdUnitAvailableForCurrencyInLocation(m_currentCategory, RewardAdUnitManager.AdRewardAdLocations.Store))
            {
                CreateVideoFreeItemObject(m_currentCategory);
            }
        }
    }

    /// <summary>
    /// The optional parameter lets this serve both as a MessageCenter listener and as a direct
    /// call. SetNotLoading must come first because SwapToCategory does nothing while loading is
    /// true; SwapToCategory then sets loading again for its own load. Removing the listener here
    /// makes the wait for "Products Received" a one-time event.
    /// </summary>
    void InitializeShopPanel(Message message = null)
    {
        SetNotLoading();

        MessageCenter.RemoveListener("Products Received", InitializeShopPanel);

        // Force the shop to open back onto main category if specific category isn't set.
        SwapToCategory(m_forceOpenCategory);
        m_forceOpenCategory = PurchasableItemCategory.HardCurrency;
    }

    void OnDisable()
    {
        ClearCurrentItems();

        m_currentCategory = PurchasableItemCategory.None;
        m_forceOpenCategory = PurchasableItemCategory.HardCurrency;
        if (m_loadingPanel != null)
        {
            m_loadingPanel.SetActive(false);
        }
        SetNotLoading();           

        isOpen = false;

        // If the options panel is still open, the scroll panel stays disabled; otherwise it is
        // re-enabled.
        if (OptionsPanel.isOpen)
        {
            Message disableScrollMessage = new Message("Disable_Scroll_Panel");
            disableScrollMessage.AddParameter("Disable", true);
            MessageCenter.PushMessage(disableScrollMessage);
        }
        else
        {
            Message enableScrollMessage = new Message("Disable_Scroll_Panel");
            enableScrollMessage.AddParameter("Disable", false);
            MessageCenter.PushMessage(enableScrollMessage);
        }

        if (Wallet.instance != null)
        {
            Wallet.instance.SuspendSave(false);
        }

        // Play Sound
        SoundPlayer.instance.PlaySound("window_fly_down");
        SoundPlayer.instance.PlaySound("menu_button_forward");

        MessageCenter.PushMessage(new Message("Shop_Closed"));

        MessageCenter.RemoveListener("PurchaseRestoreComplete", OnReceiveRestorePurchaseInfo);
    }

    /// <summary>
    /// Each row's callbacks are unhooked before the row is destroyed, so a destroyed row does not
    /// report back into the panel. The video row is destroyed as well, and its reference is nulled
    /// so later existence checks see it as gone.
    /// </summary>
    void ClearCurrentItems()
    {
        foreach (PurchasableItemObject item in m_currentItems.Values)
        {
            item.DeregisterForOnRemoveMe(RemovePurchasableItemObject);
            item.DeregisterForOnInitialize(OnItemInitialized);
            item.DeregisterForOnAcceptPurchase(OnAcceptPurchase);
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }

        m_currentItems.Clear();

        if (m_CurrentAdItemObject)
        {
            Destroy(m_CurrentAdItemObject);
            m_CurrentAdItemObject = null;
        }
    }
    #endregion
    #region Loading
    void SetLoading()
    {
        loading = true;
        m_loadingPanel.SetActive(true);
    }

    void SetNotLoading()
    {
        loading = false;
        m_loadingPanel.SetActive(false);
    }
    #endregion
    #region UI Callbacks
    /// <summary>
    /// Selecting the 'Diamonds' Purchase Tab.
    /// </summary>
    public void OnDiamondsSelected()
    {
        SwapToCategory(PurchasableItemCategory.HardCurrency);
    }

    /// <summary>
    /// Selecting the 'Coins' Purchase Tab.
    /// </summary>
    public void OnCoinsSelected()
    {
        SwapToCategory(PurchasableItemCategory.SoftCurrency);
    }

    /// <summary>
    /// Selecting the 'Energy' Purchase Tab.
    /// </summary>
    public void OnEnergySelected()
    {
        SwapToCategory(PurchasableItemCategory.Energy);
    }

    /// <summary>
    /// All three tabs are made interactable so a tab that SwapToCategory locked is usable the next
    /// time the shop opens.
    /// </summary>
    public void OnExitSelected()
    {
        m_diamondsButton.interactable = true;    // Hack to reactivate button if user backs out too quickly
        m_coinsButton.interactable = true;       // Hack to reactivate button if user backs out too quickly
        m_energyButton.interactable = true;      // Hack to reactivate button if user backs out too quickly

        MainUI.instance.OnHideInGameStore();
        MessageCenter.PushMessage("Update Window Layering");
        MessageCenter.PushMessage("Open Quest Task Bubbles");
    }

    /// <summary>
    /// Maps the restore status to one of the message keys; any other status leaves the key as
    /// string.Empty.
    /// </summary>
    void OnReceiveRestorePurchaseInfo(Message m)
    {
        IAPListener.PurchaseRestoreStatus status =
            m.GetParameter<IAPListener.PurchaseRestoreStatus>("status");
        string key = string.Empty;

        switch (status)
        {
            case IAPListener.PurchaseRestoreStatus.PRS_complete:
                key = kRestorePurchasesCompleteKey;
                break;
            case IAPListener.PurchaseRestoreStatus.PRS_failed:
                key = kRestorePurchasesFailKey;
                break;
            case IAPListener.PurchaseRestoreStatus.PRS_nothingRestored:
                key = kRestorePurchasesNoneKey;
                break;
        }

        // Hides the overlay that OnRestorePurchasesSelected showed.
        m_verifyingPurchasePanel.SetActive(false);
        GenericMessagePopup.instance.DisplayMessageImmediate(
            false,
            Localizer.GetLocalizedString(key),
            null,
            null,
            Localizer.GetLocalizedString(kRestorePurchasesHeaderKey),
            string.Empty,
            null,
            string.Empty,
            null,
            true);
    }
    /// <summary>
    /// The verifying overlay stays up until the result arrives as "PurchaseRestoreComplete", which
    /// OnReceiveRestorePurchaseInfo handles.
    /// </summary>
    public void OnRestorePurchasesSelected()
    {
        // Play Sound
        SoundPlayer.instance.PlaySound("menu_select");

        m_verifyingPurchasePanel.SetActive(true);

        IAPBilling.RestorePurchases();
    }

    /// <summary>
    /// Runs when an ad reward type becomes available. It acts only while the panel is active, the
    /// current tab converts to that reward type, and no video row exists, so repeated notices do
    /// not stack rows. Because the row is created asynchronously, the sort may run before it
    /// exists; the row then places itself last through SetAsLastSibling.
    /// </summary>
    public void EnableVideoShopItem(RewardAdUnitManager.AdRewardTypes category)
    {
        if (gameObject.activeSelf)
        {
            if (AdvertismentUserInterfaceManager.instance.ConvertItemCategoryToRewardType(m_currentCategory) == category)
            {
                if (m_CurrentAdItemObject == null)
                {
                    CreateVideoFreeItemObject(m_currentCategory);
                    SortPurchasableItems();
                }
            }
        }
    }

    /// <summary>
    /// Removes the video row only when the panel is active and the notice's reward type matches the
    /// current tab.
    /// </summary>
    public void DisableShopVideoItem(RewardAdUnitManager.AdRewardTypes category)
    {
        if (gameObject.activeSelf)
        {
            if (AdvertismentUserInterfaceManager.instance.ConvertItemCategoryToRewardType(m_currentCategory) == category)
            {
                if (m_CurrentAdItemObject)
                {
                    Destroy(m_CurrentAdItemObject);
                    m_CurrentAdItemObject = null;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// The asset name is looked up in the ad manager's m_VideoFreeItemAssetNames by category. Once
    /// the asset loads, the prefab is instantiated and parented under the scroll contents as the
    /// last child. The scale is reset because SetParent keeps world scale by default.
    /// </summary>
    void CreateVideoFreeItemObject(PurchasableItemCategory category)
    {
        AssetManager.GetObjectAsync<VideoFreeItemAsset>((string)AdvertismentUserInterfaceManager.instance.m_VideoFreeItemAssetNames[category], (VideoFreeItemAsset item) =>
        {
            if (item != null)
            {
                m_CurrentAdItemObject = Instantiate(m_VideoFreeItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;

                VideoFreeItemObject newObject = m_CurrentAdItemObject.GetComponent<VideoFreeItemObject>();
                newObject.Initialize(item, RewardAdUnitManager.AdRewardAdLocations.Store);
                newObject.gameObject.transform.SetParent(m_scrollContents);
                newObject.gameObject.transform.localScale = Vector3.one;
                newObject.gameObject.transform.SetAsLastSibling();
            }
            else
            {
                Debug.LogError("InGameShopPanel::CreatePurchasableAdItemObject - Could not load Video Item \"" +
                    (string)AdvertismentUserInterfaceManager.instance.m_VideoFreeItemAssetNames[category] + "\"!");
            }
        });
    }

    #region Category Swapping and Population
    /// <summary>
    /// Three guards must all pass: products ready, a different category, and no load in progress.
    /// For example, tapping Coins while on Coins, or tapping any tab mid-load, does nothing. All
    /// tabs are unlocked and then only the chosen one is locked, so the current tab cannot be
    /// re-tapped. loading stays true until OnItemInitialized finds every row initialized.
    /// </summary>
    void SwapToCategory(PurchasableItemCategory category)
    {
        if (IAPBilling.IsReady() && category != m_currentCategory && !loading)
        {
            SetLoading();

            ClearCurrentItems();
            m_diamondsButton.interactable = true;
            m_coinsButton.interactable = true;
            m_energyButton.interactable = true;


            switch (category)
            {
                case PurchasableItemCategory.HardCurrency:
                    m_diamondsButton.interactable = false;
                    break;
                case PurchasableItemCategory.SoftCurrency:
                    m_coinsButton.interactable = false;
                    break;
                case PurchasableItemCategory.Energy:
                    m_energyButton.interactable = false;
                    break;
            }

            m_currentCategory = category;
            // m_currentCategory is set before the load so PurchasableItemsLoaded filters by the
            // new tab.
            AssetManager.GetObjectAsync<EntityDatabase>("PurchasableItemAssetDB", PurchasableItemsLoaded);
        }
    }

    /// <summary>
    /// Instantiates a new object and places it into the Current Items dictionary.
    /// </summary>
    /// <param name="assetName"></param>
    void CreatePurchasableItemObject(string assetName)
    {
        // Load Object and instantiate it.
        if (!m_currentItems.ContainsKey(assetName))
        {
            GameObject newObj = Instantiate(m_purchasableItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            PurchasableItemObject objRef = newObj.GetComponent<PurchasableItemObject>();

            if (objRef != null)
            {
                m_currentItems.Add(assetName, objRef);
                objRef.SetAssetName(assetName);

                objRef.RegisterForOnRemoveMe(RemovePurchasableItemObject);
                objRef.RegisterForOnInitialize(OnItemInitialized);
                objRef.RegisterForOnAcceptPurchase(OnAcceptPurchase);

                objRef.Initialize();
                newObj.gameObject.transform.SetParent(m_scrollContents);
                newObj.gameObject.transform.localScale = Vector3.one;
            }
            else
            {
                Debug.LogError("InGameShopPanel::CreatePurchasableItemObject - Unable to find Purchasable Item Object Component " +
                    "on Purchasable Item Prefab!  Destroying Game Object!");
                // When the prefab lacks the component, no entry is added, so a later call with the
                // same name tries again.
                Destroy(newObj);
            }
        }
    }

    /// <summary>
    /// Rows call this through OnRemoveMe. It unhooks and destroys the row and drops its entry; an
    /// unknown name does nothing.
    /// </summary>
    void RemovePurchasableItemObject(string assetName)
    {
        // Remove object from scene.
        if (m_currentItems.ContainsKey(assetName))
        {
            PurchasableItemObject objRef = m_currentItems[assetName];
            objRef.DeregisterForOnRemoveMe(RemovePurchasableItemObject);
            objRef.DeregisterForOnInitialize(OnItemInitialized);
            objRef.DeregisterForOnAcceptPurchase(OnAcceptPurchase);
            Destroy(objRef.gameObject);
            m_currentItems.Remove(assetName);
        }
    }

    /// <summary>
    /// Does nothing until billing is ready. While loading, a row that reports initialized stops
    /// listening, and the overlay is kept up as long as any row is still uninitialized. For
    /// example, with three rows, reports from the first two find the third pending and wait; the
    /// third report sorts the rows and hides the overlay. Outside a load, any report resorts the
    /// rows immediately.
    /// </summary>
    void OnItemInitialized(string assetName)
    {
        if (IAPBilling.IsReady())
        {
            if (loading || m_loadingPanel.activeInHierarchy)
            {
                bool waitingForCompletion = false;
                if (m_currentItems.ContainsKey(assetName) && m_currentItems[assetName].initialized)
                {
                    m_currentItems[assetName].DeregisterForOnInitialize(OnItemInitialized);
                }

                foreach (PurchasableItemObject item in m_currentItems.Values)
                {
                    if (!item.initialized)
                    {
                        waitingForCompletion = true;
                        break;
                    }
                }

                if (!waitingForCompletion)
                {
                    SortPurchasableItems();
                    SetNotLoading();
                }
            }
            else
            {
                SortPurchasableItems();
                SetNotLoading();
            }
        }
    }

    /// <summary>
    /// Every row is detached and has its best-value mark cleared. The rows are then sorted
    /// ascending by m_amountToAdd and reattached in that order, so child order follows the amount.
    /// For amounts 100, 500 and 50 the order becomes 50, 100, 500, and only the 500 row is marked
    /// best value. List.Sort is not stable, so rows with equal amounts may appear in either order.
    /// </summary>
    void SortPurchasableItems()
    {
        // Sort all the purchasable Items by the amount they add
        List<PurchasableItemObject> items = new List<PurchasableItemObject>();
        foreach (PurchasableItemObject item in m_currentItems.Values)
        {
            item.gameObject.transform.SetParent(null);
            item.SetBestValue(false);
            items.Add(item);
        }

        if (items.Count > 0)
        {
            items.Sort((PurchasableItemObject a, PurchasableItemObject b) =>
                {
                    return a.itemAsset.m_amountToAdd.CompareTo(b.itemAsset.m_amountToAdd);
                });

            for (int i = 0; i < items.Count; ++i)
            {
                items[i].gameObject.transform.SetParent(m_scrollContents);
                items[i].gameObject.transform.localScale = Vector3.one;
            }

            items.Last().SetBestValue(true);
        }

        if (m_CurrentAdItemObject)
        {
            // The video row is moved after the sorted purchasable rows.
            m_CurrentAdItemObject.transform.SetParent(m_scrollContents);
            m_CurrentAdItemObject.transform.localScale = Vector3.one;
            m_CurrentAdItemObject.transform.SetAsLastSibling();
        }
    }
    #endregion

    #region Purchase Listeners
    /// <summary>
    /// Tracks whether the failed and cancelled listeners are registered, so that adding and
    /// removing each happen once.
    /// </summary>
    private bool purchaseListenersActive = false;
    /// <summary>
    /// While this is true, HandleAndroidBackButtonPress leaves the shop open; OnPurchaseFailed
    /// clears it.
    /// </summary>
    private bool startedPurchaseProcess = false;

    void AddPurchaseListeners()
    {
        if (!purchaseListenersActive)
        {
            MessageCenter.AddListener("Purchase Failed", OnPurchaseFailed);
            MessageCenter.AddListener("Purchase Cancelled", OnPurchaseFailed);

            purchaseListenersActive = true;
        }
    }

    void RemovePurchaseListeners()
    {
        if (purchaseListenersActive)
        {
            MessageCenter.RemoveListener("Purchase Failed", OnPurchaseFailed);
            MessageCenter.RemoveListener("Purchase Cancelled", OnPurchaseFailed);

            purchaseListenersActive = false;
        }
    }

    /// <summary>
    /// OnPurchaseFailed removes the listeners, so accepting a new purchase registers them again for
    /// that attempt.
    /// </summary>
    void OnAcceptPurchase(string assetName)
    {
        AddPurchaseListeners();
    }

    /// <summary>
    /// This handles both failed and cancelled purchases. The popup's button calls OnExitSelected,
    /// so dismissing the popup closes the shop.
    /// </summary>
    void OnPurchaseFailed(Message message)
    {
        startedPurchaseProcess = false;
        RemovePurchaseListeners();
        m_verifyingPurchasePanel.SetActive(false);

        GenericMessagePopup.instance.DisplayMessageImmediate(
                    false,
                    Localizer.GetLocalizedString("$purchase_failed"),
                    Localizer.GetLocalizedString("$generic_popup_ok"),
                    OnExitSelected,
                    string.Empty,
                    string.Empty,
                    null,
                    string.Empty,
                    null,
                    true);
    }

    /// <summary>
    /// Removes its own listener, so each registration handles one validation-complete message and
    /// hides the verifying overlay.
    /// </summary>
    void ReceiptValidationComplete(Message m)
    {
        MessageCenter.RemoveListener("Descendants_ReceiptValidationComplete", ReceiptValidationComplete);
        m_verifyingPurchasePanel.SetActive(false);
    }

    /// <summary>
    /// The OK button closes the shop, and the handler removes itself after the first message.
    /// </summary>
    void HandleShopUnavailable(Message m)
    {
        GenericMessagePopup.instance.DisplayMessageImmediate(
                    false,
                    Localizer.GetLocalizedString("$purchase_store_unavailable"),
                    Localizer.GetLocalizedString("$generic_popup_ok"),
                    OnExitSelected,
                    string.Empty,
                    string.Empty,
                    null,
                    string.Empty,
                    null,
                    true);
        MessageCenter.RemoveListener("Store Unavailable", HandleShopUnavailable);
    }
    #endregion

    /// <summary>
    /// Returns true when it consumed the back press by closing the shop. It returns false when the
    /// shop is closed or a purchase is in progress, leaving the press to the caller.
    /// </summary>
    public bool HandleAndroidBackButtonPress()
    {
        bool used = false;
        if (isOpen && !startedPurchaseProcess)
        {
            used = true;
            OnExitSelected();
        }
        return used;
    }

    /// <summary>
    /// Wraps an asset reference that is set once in the constructor and read-only afterwards.
    /// </summary>
    public class PurchasableItem
    {
        public PurchasableItem(PurchasableItemAsset itemAsset)
        {
            this.itemAsset = itemAsset;
        }

        public PurchasableItemAsset itemAsset { get; private set; }
    }
}
