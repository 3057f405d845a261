using System;
using System.Collections.Generic;

/// <summary>
/// Values from 1 to 3 index the currency images and buttons (value - 1), so their order is fixed.
/// </summary>
public enum PurchasableItemCategory
{
	None,
	SoftCurrency,
	HardCurrency,
	Energy,
	Bundle,
	// Marks a category field that takes its value from the asset instead.
	Ignore,
}

public enum PurchasableItemPurchaseType
{
	InAppPurchase,
}

/// <summary>
/// A store product: a pack of one currency (m_amountToAdd of m_purchaseCategory), or a bundle of
/// currencies and clothing with its own offer pictures and descriptions.
/// </summary>
[Serializable]
public class PurchasableItemAsset : AssetData
{
	// The store's product ID, also the stem of the product's localisation keys.
	public string m_purchaseID;
	public PurchasableItemCategory m_purchaseCategory;
	public PurchasableItemPurchaseType m_purchaseType;

	[DBValue(typeof(SpriteAsset), "", true)]
	public string m_itemIcon;
	public int m_amountToAdd;

	// Bundle contents.
	public int m_HardCurrencyReward;
	public int m_SoftCurrencyReward;
	public int m_EnergyReward;
	public List<string> m_maleClothingIDs = new List<string>();
	public List<string> m_femaleClothingIDs = new List<string>();
	public SpriteAssetAndAmountToAddPair[] m_MaleBundleItems = new SpriteAssetAndAmountToAddPair[0];
	public SpriteAssetAndAmountToAddPair[] m_FemaleBundleItems = new SpriteAssetAndAmountToAddPair[0];
	public string m_descriptionID;
	public string m_descriptionID_Female;

	/// <summary>
	/// The ID the billing plugin knows the product by. This build sells through one store, whose
	/// IDs are the purchase IDs.
	/// </summary>
	public string GetPlatformPurchaseID()
	{
		return m_purchaseID;
	}
}
