/*
 * Shows a popup that sells one bundle and runs its store purchase. Initialize fills the icons,
 * amount banners, header and description from a PurchasableItemAsset, choosing by player gender
 * and by whether the item is already purchased. The buy button asks the Android activity whether
 * billing is busy, then shows the verifying panel, subscribes to purchase messages and calls
 * IAPBilling.TryPurchase. A failure or cancel message shows an error popup. A validation message
 * runs the buy-bundle callbacks only if the item is now owned. Every close goes through
 * OnNoThanksPressed. OnEnable and OnDisable suspend and resume Wallet saves while the panel is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BundlePackPanel : MonoBehaviour 
{
  /// <summary>
  /// Image and banner-text arrays are read in step by index in ImportImagesAndText, so entry i of
  /// each belongs to the same bundle item.
  /// </summary>
  [SerializeField]
  protected Image[] m_BundleImages;
  [SerializeField]
  protected Text[] m_BundleBannerTexts;
  [SerializeField]
  protected Text m_HeaderText;
  [SerializeField]
  protected Text m_DescriptionText;
  [SerializeField]
  protected GameObject m_VerifyingPurchasePanel;

  /// <summary>
  /// Both callbacks are multicast delegates built by the Register and Deregister methods and
  /// cleared in OnDestroy.
  /// </summary>
  private System.Action m_NoThanksAction;
  private System.Action m_BuyBundleAction;

  private PurchasableItemAsset m_ItemAsset;
  /// <summary>
  /// Guards the MessageCenter subscriptions so pressing buy twice before a result does not register
  /// the handlers twice.
  /// </summary>
  private bool m_PurchaseListenersActive;

  private bool m_IsDisplaying;
  public bool IsDisplaying { get { return m_IsDisplaying; } }

  /// <summary>
  /// A null asset only logs, leaving any previous m_ItemAsset in place. For purchaseID "bundle1"
  /// the header key is "$bundle1_header".
  /// </summary>
  public void Initialize(PurchasableItemAsset itemAsset)
  {
    if (itemAsset)
    {
      // Must be set before ImportImagesAndText, which reads the purchase ID from this field.
      m_ItemAsset = itemAsset;

      if (TELNELIN.TELNELINGateway.instance.IsPlayerMale())
      {
        ImportImagesAndText(itemAsset.m_MaleBundleItems, m_ItemAsset.m_descriptionID);
      }
      else
      {
        ImportImagesAndText(itemAsset.m_FemaleBundleItems, m_ItemAsset.m_descriptionID_Female);
      }

      m_HeaderText.text = Localizer.GetLocalizedString("$" + m_ItemAsset.m_purchaseID + "_header");
    }
    else
    {
      Debug.LogError("BundlePackPanel::Initialize - ERROR: " + itemAsset + "doesn't EXIST!");
    }
  }

  public void OnBuyPressed()
  {
    SoundPlayer.instance.PlaySound("menu_select");
    
    Debug.Log("OnBuyPressed");

    SetUpBuyBundleDialog();
  }
  
  /// <summary>
  /// Also the shared close path for OnExit, so failure and validation handling invoke the no-thanks
  /// callbacks too.
  /// </summary>
  public void OnNoThanksPressed() 
  {
    if (m_NoThanksAction != null)
    {
      m_NoThanksAction();
    }

    gameObject.SetActive(false);
  }

  public void RegisterForBuyBundleAction(System.Action action)
  {
    m_BuyBundleAction += action;
  }
  public void DeregisterForBuyBundleAction(System.Action action)
  {
    m_BuyBundleAction -= action;
  }

  public void RegisterForNoThanksAction(System.Action action)
  {
    m_NoThanksAction += action;
  }
  public void DeregisterForNoThanksAction(System.Action action)
  {
    m_NoThanksAction -= action;
  }

  public PurchasableItemAsset GetPurchasableItemAsset()
  {
    return m_ItemAsset;
  }

  /// <summary>
  /// Each SuspendSave(true) here is paired with SuspendSave(false) in OnDisable, so saves resume
  /// whenever the panel is hidden.
  /// </summary>
  void OnEnable()
  {
    if (World.instance && World.instance.currentRoom && World.instance.currentRoom.rewards)
    {
      World.instance.currentRoom.rewards.Cleanup();  // When the dailies were last shown, the player's avatar was visible. With this popup on top, we don't want to see the avatar. Just remove the Dailies.
    }

    // Suspend Wallet saves while open.
    if (Wallet.instance != null)
      Wallet.instance.SuspendSave(true);

    m_IsDisplaying = true;
    MessageCenter.PushMessage("MotD_Opened");
    MessageCenter.PushMessage("Close VALNEBEX Panel");
    MessageCenter.PushMessage("Close Quest Task Bubbles");
    SoundPlayer.instance.PlaySound("window_fly_up");
  }

  void OnDisable()
  {
    if (Wallet.instance != null)
      Wallet.instance.SuspendSave(false);

    m_IsDisplaying = false;
    MessageCenter.PushMessage("Update Window Layering");
    MessageCenter.PushMessage("Open Quest Task Bubbles");
    SoundPlayer.instance.PlaySound("window_fly_down");
    SoundPlayer.instance.PlaySound("menu_button_forward");
  }
  
  void OnDestroy()
  {
    m_NoThanksAction = null;
    m_BuyBundleAction = null;
  }

  private void ImportImagesAndText(SpriteAssetAndAmountToAddPair[] spriteAssetIconNames, string descriptionText)
  {
    // Stops at the shorter of the two arrays; images beyond the item count keep whatever sprite
    // they had.
    for (int i = 0; i < m_BundleImages.Length && i < spriteAssetIconNames.Length; i++)
    {
      // The loop variable is copied because the async callback may run after the loop ends and
      // must use this iteration's index.
      int index = i;
      AssetManager.GetObjectAsync<SpriteAsset>(spriteAssetIconNames[index].imageIconName,
        (SpriteAsset image) =>
        {
          if (image)
          {
            m_BundleImages[index].sprite = image.icon;
          }
          else
          {
            Debug.LogError("BundlePackPanel::ImportImagesAndText - ERROR, SpriteAsset " + spriteAssetIconNames[index].imageIconName + "failed to load");
          }
        }
      );

      // For amountToAdd 3 the banner reads "+3"; its parent is hidden when the amount is 0 or
      // less.
      m_BundleBannerTexts[index].text = "+" + spriteAssetIconNames[index].amountToAdd;
      m_BundleBannerTexts[index].transform.parent.gameObject.SetActive(spriteAssetIconNames[index].amountToAdd > 0);
    }

    // Finds the buy button label through the hierarchy: the description's grandparent, child
    // "Buy_Now_Button", then its first child's Text.
    Text m_SalesPitchBannerText = m_DescriptionText.transform.parent.parent.Find("Buy_Now_Button").GetChild(0).GetComponent<Text>();
    // An already purchased item gets restore wording. Otherwise the key is gender-specific, for
    // example "$bundle1_male_description".
    if(IAPBilling.IsPurchased( m_ItemAsset.GetPlatformPurchaseID()) )
    {
      m_SalesPitchBannerText.text = Localizer.GetLocalizedString("$portablesave_confirmation_yes");
      m_DescriptionText.text = Localizer.GetLocalizedString("$" + m_ItemAsset.m_purchaseID + "_restore_description");
    }
    else
    {
      m_SalesPitchBannerText.text = Localizer.GetLocalizedString("$purchase_clothing_accept");
      string descriptionType = TELNELIN.TELNELINGateway.instance.IsPlayerMale() ? "male_description" : "female_description";
      m_DescriptionText.text = Localizer.GetLocalizedString("$" + m_ItemAsset.m_purchaseID + "_" + descriptionType);
    }

    // Runs after either branch, so "[COST]" in any description becomes the store's localized
    // price.
    m_DescriptionText.text = m_DescriptionText.text.Replace("[COST]", IAPBilling.GetPurchasePriceLocale(m_ItemAsset.GetPlatformPurchaseID()));
  }

  private string GetPurchasePopupText(PurchasableItemAsset _itemAsset, string _cost)
  {
    string purchaseInfo = Localizer.GetLocalizedString("$" + _itemAsset.m_purchaseID + "_name");
    string popupText = Localizer.GetLocalizedString("$purchase_bundle_prompt");
    popupText = popupText.Replace("[BUNDLE]", purchaseInfo);
    popupText = popupText.Replace("[COST]", _cost);

    return popupText;
  }

  #region button handling
  private void SetUpBuyBundleDialog()
  {
    // Queries the Android UnityPlayer's current activity; if billing is busy the press does
    // nothing.
    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
    {
      bool isBusy = jo.Call<bool>("isBillingBusy");
      if (isBusy)
        return;
    }
    
    Debug.Log("SetUpBuyBundleDialog");

    OnAcceptPurchase();
  }

  private void OnAcceptPurchase()
  {
    Debug.Log("OnAcceptPurchase");

    // Stays visible until OnPurchaseFailed or ReceiptValidationComplete hides it.
    m_VerifyingPurchasePanel.SetActive(true);

    AddPurchaseListeners();
    IAPBilling.TryPurchase(m_ItemAsset.GetPlatformPurchaseID());
  }

  private void OnRejectPurchase()
  {
    OnExit();
  }

  private void AddCurrentItemAssetRewards()
  {
    Wallet.instance.Gems += m_ItemAsset.m_HardCurrencyReward;
    Wallet.instance.Cash += m_ItemAsset.m_SoftCurrencyReward;
    Wallet.instance.AddPurchasedEnergy(m_ItemAsset.m_EnergyReward);

    foreach (string id in m_ItemAsset.m_maleClothingIDs)
    {
      World.instance.clothingManager.SetLocked( id, false );
    }

    foreach (string id in m_ItemAsset.m_femaleClothingIDs)
    {
      World.instance.clothingManager.SetLocked( id, false );
    }


    if (m_BuyBundleAction != null)
    {
      m_BuyBundleAction();
    }

    gameObject.SetActive(false);
  }
  #endregion button handling

  #region purchasing code
  private void AddPurchaseListeners()
  {
    if (!m_PurchaseListenersActive)
    {
      // A cancel is handled exactly like a failure.
      MessageCenter.AddListener("Purchase Failed", OnPurchaseFailed);
      MessageCenter.AddListener("Purchase Cancelled", OnPurchaseFailed);
      MessageCenter.AddListener("Descendants_ReceiptValidationComplete", ReceiptValidationComplete);
      m_PurchaseListenersActive = true;
    }
  }

  private void RemovePurchaseListeners()
  {
    if (m_PurchaseListenersActive)
    {
      MessageCenter.RemoveListener("Purchase Failed", OnPurchaseFailed);
      MessageCenter.RemoveListener("Purchase Cancelled", OnPurchaseFailed);
      MessageCenter.RemoveListener("Descendants_ReceiptValidationComplete", ReceiptValidationComplete);
      m_PurchaseListenersActive = false;
    }
  }

  private void OnPurchaseFailed( Message message )
  {
    RemovePurchaseListeners();

    m_VerifyingPurchasePanel.SetActive(false);
    
    // Pressing OK on the popup calls OnExit, which closes this panel.
    GenericMessagePopup.instance.DisplayMessageImmediate(false, Localizer.GetLocalizedString("$purchase_failed"), Localizer.GetLocalizedString("$generic_popup_ok"), OnExit );
  }

  private void ReceiptValidationComplete(Message m)
  {
    // The message also follows a failed validation: only a granted bundle, now owned, is bought.
    if (m_BuyBundleAction != null && DurableItemTracker.IsOwned(m_ItemAsset.GetPlatformPurchaseID()))
    {
      m_BuyBundleAction();
    }

    // Unsubscribes after every validation message, so results of later purchases no longer reach
    // this panel.
    RemovePurchaseListeners();
    m_VerifyingPurchasePanel.SetActive(false);

    OnExit(); 
  }

  private void OnExit()
  {
    OnNoThanksPressed();
  }
   
  #endregion
}
