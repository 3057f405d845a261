using System;
using UnityEngine;
using elveNex;

/// <summary>
/// Asks the player to confirm buying a dorm furniture piece or overlay. Accepting charges the
/// wallet (or opens the currency shop when short) and tells quests what was bought; the dorm menu
/// hears whether the purchase went through.
/// </summary>
public class DormPurchasePrompt : MonoBehaviour
{
	private ShopItemInfo m_ItemInfo;
	private Action<bool> m_OnPurchaseExit;
	private string m_ItemID;
	private string m_ItemType;

	public void Initialize(ShopItemInfo _itemInfo, Action<bool> _onPurchaseExit, string _itemID, string _itemType)
	{
		m_ItemInfo = _itemInfo;
		m_OnPurchaseExit = _onPurchaseExit;
		m_ItemID = _itemID;
		m_ItemType = _itemType;

		string description;
		if (_itemInfo.costGems > 0 && _itemInfo.costCoins > 0)
		{
			description = string.Format(Localizer.GetLocalizedString("$purchase_confirmation_credits_gems"), _itemInfo.costCoins, _itemInfo.costGems);
		}
		else if (_itemInfo.costGems > 0)
		{
			description = string.Format(Localizer.GetLocalizedString("$purchase_confirmation_gems"), _itemInfo.costGems);
		}
		else
		{
			description = string.Format(Localizer.GetLocalizedString("$purchase_confirmation_credits"), _itemInfo.costCoins);
		}

		GenericMessagePopup.instance.DisplayMessageImmediate(false, description,
			Localizer.GetLocalizedString("$purchase_clothing_accept"), OnAccept, Localizer.GetLocalizedString("$purchase_header"),
			Localizer.GetLocalizedString("$generic_popup_cancel"), OnReject);
	}

	void OnAccept()
	{
		bool purchased = m_ItemInfo.Buy();
		if (purchased)
		{
			QuestMessage.SendBasicQuestMessage(m_ItemType, m_ItemID);
		}
		Exit(purchased);
	}

	void OnReject()
	{
		Exit(false);
	}

	// The callback is cleared first so a second answer to the same prompt is ignored.
	void Exit(bool _purchased)
	{
		Action<bool> onPurchaseExit = m_OnPurchaseExit;
		m_OnPurchaseExit = null;
		if (onPurchaseExit != null)
		{
			onPurchaseExit(_purchased);
		}
	}
}
