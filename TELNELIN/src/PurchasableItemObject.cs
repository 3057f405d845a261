using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pack in the in-game store. Initialize loads its asset by name and shows its icon, amount
/// and store price; the shop listens for the entry being ready, removed (asset missing) or bought.
/// </summary>
public class PurchasableItemObject : MonoBehaviour
{
	[SerializeField]
	private Image m_itemIcon;
	[SerializeField]
	private Text m_itemAmount;
	[SerializeField]
	private Text m_itemCost;
	[SerializeField]
	private GameObject m_bestValueBanner;

	private string m_assetName = string.Empty;
	private Action<string> onRemoveMe;
	private Action<string> onInitialize;
	private Action<string> onAcceptPurchase;

	public PurchasableItemAsset itemAsset { get; private set; }
	public bool initialized { get; private set; }

	public void SetAssetName(string assetName)
	{
		m_assetName = assetName;
	}

	public void Initialize()
	{
		initialized = false;
		AssetManager.GetObjectAsync<PurchasableItemAsset>(m_assetName, OnAssetLoaded);
	}

	void OnAssetLoaded(PurchasableItemAsset asset)
	{
		// The shop may have destroyed this entry while the asset was loading.
		if (!this)
		{
			return;
		}

		if (asset == null)
		{
			Debug.LogError("PurchasableItemObject::OnAssetLoaded - Could not load Purchasable Item \"" + m_assetName + "\"!");
			if (onRemoveMe != null)
			{
				onRemoveMe(m_assetName);
			}
			return;
		}

		itemAsset = asset;
		AssetManager.GetObjectAsync<SpriteAsset>(asset.m_itemIcon, (SpriteAsset icon) =>
		{
			if (this && icon != null)
			{
				m_itemIcon.sprite = icon.icon;
			}
		});
		m_itemAmount.text = "+" + asset.m_amountToAdd;
		m_itemCost.text = IAPBilling.GetPurchasePriceLocale(asset.GetPlatformPurchaseID());

		initialized = true;
		if (onInitialize != null)
		{
			onInitialize(m_assetName);
		}
	}

	public void SetBestValue(bool isBestValue)
	{
		m_bestValueBanner.SetActive(isBestValue);
	}

	/// <summary>
	/// The shop is told first so it can listen for a failed or cancelled purchase.
	/// </summary>
	public void OnBuyPressed()
	{
		if (!initialized)
		{
			return;
		}

		SoundPlayer.instance.PlaySound("menu_select");
		if (onAcceptPurchase != null)
		{
			onAcceptPurchase(m_assetName);
		}
		IAPBilling.TryPurchase(itemAsset.GetPlatformPurchaseID());
	}

	public void RegisterForOnRemoveMe(Action<string> callback)
	{
		onRemoveMe += callback;
	}

	public void DeregisterForOnRemoveMe(Action<string> callback)
	{
		onRemoveMe -= callback;
	}

	public void RegisterForOnInitialize(Action<string> callback)
	{
		onInitialize += callback;
	}

	public void DeregisterForOnInitialize(Action<string> callback)
	{
		onInitialize -= callback;
	}

	public void RegisterForOnAcceptPurchase(Action<string> callback)
	{
		onAcceptPurchase += callback;
	}

	public void DeregisterForOnAcceptPurchase(Action<string> callback)
	{
		onAcceptPurchase -= callback;
	}
}
