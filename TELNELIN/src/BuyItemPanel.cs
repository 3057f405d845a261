/*
 * Runs the purchase confirmation popup for one item, one colour or a set of items. A ShowBuyPanel
 * overload clears state and stores the target in one of three fields. It then calls the matching
 * CanBuy, which records costs and requirements in shared fields and returns a BuyResult. Display
 * turns that result into localized text and opens GenericMessagePopup, wiring its buttons to
 * YesPressed, UnequipedPressed and NoPressed. Those handlers read the same fields later, so a show
 * call must come first. Each handler ends in DeActivateObject, which fires OnDeactivate once and
 * hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyItemPanel : MonoBehaviour 
{
	public Text title;
	public Text description;
	public Text yesButtonText;
	public GameObject yesButtonIcon;
	public Text noButtonText;
	public GameObject yesButton;
	public GameObject unequipButton;
	public GameObject noButton;

	/// <summary>
	/// Each ShowBuyPanel overload sets one of these three and nulls the other two; the button
	/// handlers test them in the order item, colour, array to pick which event to raise.
	/// </summary>
	private ItemData m_ItemToBuy;
	private ItemColor m_ColorToBuy;
	private ItemData[] m_ItemsToBuy;

	private string m_TitleText = string.Empty;
	/// <summary>
	/// Built by the Display helpers and passed as the popup's body text.
	/// </summary>
	private string m_DescriptionText = string.Empty;

	/// <summary>
	/// Button labels: accept is wired to YesPressed, reject to UnequipedPressed, and utility to
	/// NoPressed.
	/// </summary>
	private string m_AcceptText = "$purchase_clothing_accept";
	private string m_RejectText = "$purchase_clothing_reject";
	private string m_UtilityText = "$generic_popup_cancel";

	private string m_LKeyTitle = "$purchase_header";
	private string m_LKeyTitleFailFunds = "$purchase_header_fail_funds";
	private string m_LKeyTitleFailLevel = "$purchase_header_fail_level";
	private string m_LKeyTitleFailSpirit = "$purchase_header_fail_spirit";

	private string m_LKeyConfirmCredits = "$purchase_confirmation_credits";
	private string m_LKeyConfirmGems = "$purchase_confirmation_gems";
	private string m_LKeyConfirmCreditsGems = "$purchase_confirmation_credits_gems";
	private string m_LKeyConfirmFailLevel = "$purchase_fail_level";
	private string m_LKeyConfirmFailSpirit = "$purchase_fail_spirit";
	private string m_LKeyBuyMoreCredits = "$purchase_coins";
	private string m_LKeyBuyMoreGems = "$purchase_gems";

	/// <summary>
	/// Filled by CanBuy for the current target; for an array the costs are summed and the
	/// requirements hold the largest value seen.
	/// </summary>
	private int m_TotalCashCost;
	private int m_TotalGemCost;
	private int m_SpiritRequirement;
	private int m_LevelRequirement;

	/// <summary>
	/// Result of the last CanBuy made through a show call; YesPressed branches on it to charge or
	/// to open the store.
	/// </summary>
	private BuyResult m_BuyResult;

	/// <summary>
	/// Subscribers are optional; each event is null-checked before it is raised.
	/// </summary>
	public Action<ItemData> OnSuccessItem;
	public Action<ItemColor> OnSuccessColor;
	public Action<ItemData[]> OnSuccessMultipleItems;
	public Action<ItemData> OnUnequipItem;
	public Action<ItemColor> OnUnequipColor;
	public Action<ItemData[]> OnUnequipMultipleItems;
	public Action<ItemData, GameObject> OnCancelItem;
	/// <summary>
	/// One-shot: DeActivateObject clears it after invoking it, so every show needs a fresh
	/// subscription.
	/// </summary>
	public Action OnDeactivate;

	public enum BuyResult
	{
		Success,
		Fail_Cash,
		Fail_Gems,
		Fail_Level,
		Fail_Spirit,
	};

	public void ShowBuyPanel(ItemData item)
	{
		// Resets the totals first so that values from a previous purchase can't leak into this
		// one.
		Clear();
		m_ItemToBuy = item;
		m_ColorToBuy = null;
		m_ItemsToBuy = null;

		m_BuyResult = CanBuy(m_ItemToBuy);
		Display();
	}

	public void ShowBuyPanel(ItemColor color)
	{
		Clear();
		m_ItemToBuy = null;
		m_ColorToBuy = color;
		m_ItemsToBuy = null;
		
		m_BuyResult = CanBuy(m_ColorToBuy);
		Display();
	}

	public void ShowBuyPanel(ItemData[] items)
	{
		Clear();
		m_ItemToBuy = null;
		m_ColorToBuy = null;
		m_ItemsToBuy = items;

		m_BuyResult = CanBuy(m_ItemsToBuy);
		Display();
	}

	void Clear()
	{
		m_TotalCashCost = 0;
		m_TotalGemCost = 0;
		m_SpiritRequirement = 0;
		m_LevelRequirement = 0;
		m_ItemToBuy = null;
		m_ItemsToBuy = null;
	}

	/// <summary>
	/// Records costs and requirements even when failing, so the failure text can quote them. Checks
	/// run level, spirit, cash, gems, and the first failure wins. Example: an item needing level 5
	/// with the wallet at level 3 returns Fail_Level even if cash is also short. Being public, a
	/// direct call also overwrites the totals YesPressed will charge.
	/// </summary>
	public BuyResult CanBuy(ItemData item)
	{
		m_TotalCashCost = item.softCurrencyCost;
		m_TotalGemCost = item.hardCurrencyCost;
		m_SpiritRequirement = item.spiritRequirement;
		m_LevelRequirement = item.levelRequirement;

		if (item.levelRequirement > Wallet.instance.Level)
		{
			return BuyResult.Fail_Level;
		}
		else if (item.spiritRequirement > Wallet.instance.Spirit)
		{
			return BuyResult.Fail_Spirit;
		}
		else if (m_TotalCashCost > Wallet.instance.Cash)
		{
			return BuyResult.Fail_Cash;
		}
		else if (m_TotalGemCost > Wallet.instance.Gems)
		{
			return BuyResult.Fail_Gems;
		}
		else
		{
			return BuyResult.Success;
		}
	}

	/// <summary>
	/// Same order of checks as the single-item overload, with values taken from the colour's
	/// PurchaseInfo.
	/// </summary>
	public BuyResult CanBuy(ItemColor color)
	{
		m_TotalCashCost = color.PurchaseInfo.costCoins;
		m_TotalGemCost = color.PurchaseInfo.costGems;
		m_SpiritRequirement = color.PurchaseInfo.spiritRequirement;
		m_LevelRequirement = color.PurchaseInfo.levelRequirement;

		if (m_LevelRequirement > Wallet.instance.Level)
		{
			return BuyResult.Fail_Level;
		}
		else if (m_SpiritRequirement > Wallet.instance.Spirit)
		{
			return BuyResult.Fail_Spirit;
		}
		else if (m_TotalCashCost > Wallet.instance.Cash)
		{
			return BuyResult.Fail_Cash;
		}
		else if (m_TotalGemCost > Wallet.instance.Gems)
		{
			return BuyResult.Fail_Gems;
		}

		return BuyResult.Success;
	}

	/// <summary>
	/// Level and spirit are checked per item inside the loop, returning on the first item that
	/// fails, while cash and gems are checked only against the totals afterwards. Example: items
	/// costing 100 and 250 cash with 300 in the wallet are each affordable, but the total of 350
	/// gives Fail_Cash. An empty array returns Success with all totals zero.
	/// </summary>
	public BuyResult CanBuy(ItemData[] items)
	{
		m_TotalCashCost = 0;
		m_TotalGemCost = 0;
		m_SpiritRequirement = 0;
		m_LevelRequirement = 0;

		foreach (var item in items)
		{
			m_TotalCashCost += item.softCurrencyCost;
			m_TotalGemCost += item.hardCurrencyCost;
			m_SpiritRequirement = item.spiritRequirement > m_SpiritRequirement ? item.spiritRequirement : m_SpiritRequirement;
			m_LevelRequirement = item.levelRequirement > m_LevelRequirement ? item.levelRequirement : m_LevelRequirement;

			if (item.levelRequirement > Wallet.instance.Level)
			{
				return BuyResult.Fail_Level;
			}
			else if (item.spiritRequirement > Wallet.instance.Spirit)
			{
				return BuyResult.Fail_Spirit;
			}
		}

		if (m_TotalCashCost > Wallet.instance.Cash)
		{
			return BuyResult.Fail_Cash;
		}
		else if (m_TotalGemCost > Wallet.instance.Gems)
		{
			return BuyResult.Fail_Gems;
		}

		return BuyResult.Success;
	}

	void Display()
	{
		switch (m_BuyResult)
		{
			case BuyResult.Success:
			{
				DisplaySuccess();
				break;
			}
			case BuyResult.Fail_Cash:
			{
				DisplayFailCash();
				break;
			}
			case BuyResult.Fail_Gems:
			{
				DisplayFailGems();
				break;
			}
			case BuyResult.Fail_Level:
			{
				DisplayFailLevel();
				break;
			}
			case BuyResult.Fail_Spirit:
			{
				DisplayFailSpirit();
				break;
			}
		}

		// A level failure offers only the utility button; every other result, failures included,
		// shows all three buttons.
		if(m_BuyResult != BuyResult.Fail_Level)
			GenericMessagePopup.instance.DisplayMessageImmediate(false, m_DescriptionText, 
    		                                                     Localizer.GetLocalizedString(m_UtilityText), new Action(NoPressed), string.Empty, 
     		                                                    Localizer.GetLocalizedString(m_RejectText), UnequipedPressed, 
    		                                                    Localizer.GetLocalizedString(m_AcceptText), YesPressed, m_ColorToBuy == null);
		else
			GenericMessagePopup.instance.DisplayMessageImmediate(false, m_DescriptionText, 
				Localizer.GetLocalizedString(m_UtilityText), new Action(NoPressed), string.Empty, 
				string.Empty, null,
				string.Empty, null, true);
	}
	
	private void DisplaySuccess()
	{

		m_TitleText = Localizer.GetLocalizedString(m_LKeyTitle);

		// For a single item or colour, a price in both cash and gems, or in neither, uses the
		// combined key.
		if (m_ItemsToBuy == null)
		{
			// Example: cash 200 and gems 0 picks the credits key and formats {0} as 200.
			if (m_TotalCashCost > 0 && m_TotalGemCost == 0)
			{
				m_DescriptionText = Localizer.GetLocalizedString(m_LKeyConfirmCredits);
				m_DescriptionText = String.Format(m_DescriptionText, m_TotalCashCost);
			}
			else if (m_TotalCashCost == 0 && m_TotalGemCost > 0)
			{
				m_DescriptionText = Localizer.GetLocalizedString(m_LKeyConfirmGems);
				m_DescriptionText = String.Format(m_DescriptionText, m_TotalGemCost);
			}
			else
			{
				m_DescriptionText = Localizer.GetLocalizedString(m_LKeyConfirmCreditsGems);
				m_DescriptionText = String.Format(m_DescriptionText, m_TotalCashCost, m_TotalGemCost);
			}
		}
		else
		{
			if (m_TotalCashCost > 0 && m_TotalGemCost == 0)
			{
				m_DescriptionText = Localizer.GetLocalizedString(m_LKeyConfirmCredits);
				m_DescriptionText = string.Format(m_DescriptionText, m_TotalCashCost);
			}
			else if (m_TotalCashCost == 0 && m_TotalGemCost > 0)
			{
				m_DescriptionText = Localizer.GetLocalizedString(m_LKeyConfirmGems);
				m_DescriptionText = string.Format(m_DescriptionText, m_TotalGemCost);
			}
			else
			{
				m_DescriptionText = Localizer.GetLocalizedString(m_LKeyConfirmCreditsGems);
				m_DescriptionText = string.Format(m_DescriptionText, m_TotalCashCost, m_TotalGemCost);
			} 
		}
	}

	/// <summary>
	/// Cash and gem failures show fixed text without amounts.
	/// </summary>
	private void DisplayFailCash()
	{
		m_TitleText = Localizer.GetLocalizedString(m_LKeyTitleFailFunds);
		m_DescriptionText = Localizer.GetLocalizedString(m_LKeyBuyMoreCredits);
	}

	private void DisplayFailGems()
	{
		m_TitleText = Localizer.GetLocalizedString(m_LKeyTitleFailFunds);
		m_DescriptionText = Localizer.GetLocalizedString(m_LKeyBuyMoreGems);
	}

	private void DisplayFailLevel()
	{
		m_TitleText = Localizer.GetLocalizedString(m_LKeyTitleFailLevel);
		// For an array this is the largest level seen up to and including the item that failed.
		m_DescriptionText = string.Format(Localizer.GetLocalizedString(m_LKeyConfirmFailLevel), m_LevelRequirement);
	}

	private void DisplayFailSpirit()
	{
		m_TitleText = Localizer.GetLocalizedString(m_LKeyTitleFailSpirit);
		m_DescriptionText = string.Format(Localizer.GetLocalizedString(m_LKeyConfirmFailSpirit), m_SpiritRequirement);
	}

	public void YesPressed()
	{
		// A successful purchase charges the wallet and raises the event for the stored target. A
		// single item or colour is charged before its event. For an array the event runs first, so
		// its handlers see the balance from before the charge.
		if (m_BuyResult == BuyResult.Success)
		{
			if (m_ItemToBuy != null)
			{
				Wallet.instance.Cash -= m_TotalCashCost;
				Wallet.instance.Gems -= m_TotalGemCost;

				if (OnSuccessItem != null)
				{
					OnSuccessItem(m_ItemToBuy);
				}
			}
			else if (m_ColorToBuy != null)
			{
				Wallet.instance.Cash -= m_TotalCashCost;
				Wallet.instance.Gems -= m_TotalGemCost;
				
				if (OnSuccessColor != null)
				{
					OnSuccessColor(m_ColorToBuy);
				}
			}
			else
			{
				if (OnSuccessMultipleItems != null)
				{
					OnSuccessMultipleItems(m_ItemsToBuy);
				}
				
				Wallet.instance.Cash -= m_TotalCashCost;
				Wallet.instance.Gems -= m_TotalGemCost;
			}
			
			// Resets totals after charging so that a repeated press can't charge again using stale
			// values.
			Clear();
		}
		else
		{
			// In a failure state the accept button opens the store: the hard-currency page when
			// gems are short, otherwise the soft-currency page.
			if (m_TotalGemCost > Wallet.instance.Gems)
			{
				MainUI.instance.OnShowInGameStore(PurchasableItemCategory.HardCurrency);
			}
			else
			{
				MainUI.instance.OnShowInGameStore(PurchasableItemCategory.SoftCurrency);
			}
			
			// A colour that couldn't be bought is also reported through OnUnequipColor.
			if (m_ColorToBuy != null)
			{
				if (OnUnequipColor != null)
				{
					OnUnequipColor(m_ColorToBuy);
				}
			}
		}

		DeActivateObject();
	}

	/// <summary>
	/// Raises the unequip event matching the stored target; when neither single target is set, the
	/// array event fires with m_ItemsToBuy.
	/// </summary>
	public void UnequipedPressed()
	{
		if (m_ItemToBuy != null)
		{
			if (OnUnequipItem != null)
			{
				OnUnequipItem(m_ItemToBuy);
			}
		}
		else if (m_ColorToBuy != null)
		{
			if (OnUnequipColor != null)
			{
				OnUnequipColor(m_ColorToBuy);
			}
		}
		else
		{
			if (OnUnequipMultipleItems != null)
			{
				OnUnequipMultipleItems(m_ItemsToBuy);
			}
		}

		DeActivateObject();
	}

	/// <summary>
	/// Only a colour raises an unequip event on cancel; item purchases close without notifying
	/// anyone.
	/// </summary>
	public void NoPressed()
	{
		if (m_ColorToBuy != null)
		{
			if (OnUnequipColor != null)
			{
				OnUnequipColor(m_ColorToBuy);
			}
		}

		DeActivateObject();
	}

	private void DeActivateObject()
	{
		if (OnDeactivate != null)
		{
			// Cleared after invoking so that a later deactivation doesn't repeat the callback.
			OnDeactivate();
			OnDeactivate = null;
		}

		this.gameObject.SetActive(false);
	}
}
