using System.Collections.Generic;

/// <summary>
/// One clothing item: the slot it is worn in (and any further slots it covers), the textures
/// composited for it, its shop icon, prices and unlock requirements. Lock and attention state live
/// in the ClothingManager under uniqueID.
/// </summary>
public class ItemData : AssetData
{
	/// <summary>
	/// Indexes OutfitData.clothingIDs and sets the compositing order (lower slots are drawn first).
	/// The lower-cased names are the outfit keys on the server ("base" is sent as "basenocolor").
	/// </summary>
	public enum CustomizationSlot
	{
		Base,
		Head,
		Eyes,
		Eyebrows,
		EyeShadow,
		EyeOutline,
		Nose,
		Mouth,
		Blush,
		StockingAccessory,
		Pants,
		Skirt,
		Shoes,
		Shirt,
		Jacket,
		NeckAccessory,
		Bracelet,
		Ring,
		Earring,
		Purse,
		Hair,
		HairAccessory,
		Glasses,
	}

	public int uniqueID;
	public CustomizationSlot itemSlot;
	// Every slot the piece takes up, itemSlot included; a multi-slot piece (a dress, a jumpsuit) lists more than one.
	public List<CustomizationSlot> itemSlots = new List<CustomizationSlot>();
	public List<string> clothingTextures = new List<string>();
	public string iconTexture;
	public bool maleItem;
	public int softCurrencyCost;
	public int hardCurrencyCost;
	public int levelRequirement;
	public int spiritRequirement;
	public int sortWeight;
	public bool isAvailable = true;

	public bool HasAttention
	{
		get { return World.instance.clothingManager.HasAttention(uniqueID); }
		set { World.instance.clothingManager.SetAttention(uniqueID, value); }
	}

	/// <summary>
	/// The level gate only: a grid cell shows the required level while this is false. Spirit and
	/// funds are checked by the buy panel.
	/// </summary>
	public bool CanBuy()
	{
		return Wallet.instance.Level >= levelRequirement;
	}

	/// <summary>
	/// A free item is never locked, whatever its stored lock flag says.
	/// </summary>
	public bool IsLocked()
	{
		return (softCurrencyCost > 0 || hardCurrencyCost > 0) && World.instance.clothingManager.IsLocked(uniqueID);
	}

	public void Unlock()
	{
		ClothingManager clothingManager = World.instance.clothingManager;
		if (clothingManager.IsLocked(uniqueID))
		{
			clothingManager.SetLocked(uniqueID, false);
		}
	}

	/// <summary>
	/// Accessories and jackets can be taken off by clicking them again; every other slot always
	/// holds something.
	/// </summary>
	public bool IsTogglable()
	{
		return DressupTab.GetItemTab(itemSlot) == DressupTab.TabType.Other || itemSlot == CustomizationSlot.Jacket;
	}

	/// <summary>
	/// The outfit colour a slot's textures are tinted with; NONE keeps the texture's own colours.
	/// </summary>
	public static CustomizationTexture.TintType GetTintType(CustomizationSlot _slot)
	{
		switch (_slot)
		{
			case CustomizationSlot.Base:
			case CustomizationSlot.Head:
			case CustomizationSlot.Nose:
				return CustomizationTexture.TintType.Skin;
			case CustomizationSlot.Eyes:
				return CustomizationTexture.TintType.Eyes;
			case CustomizationSlot.Mouth:
				return CustomizationTexture.TintType.Mouth;
			case CustomizationSlot.Hair:
			case CustomizationSlot.Eyebrows:
				return CustomizationTexture.TintType.Hair;
		}
		return CustomizationTexture.TintType.NONE;
	}
}
