using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a character wears: one clothing ID per ItemData.CustomizationSlot (CharacterComposite.kNoItem
/// for an empty slot) and one colour per CustomizationTexture.TintType.
/// </summary>
public class OutfitData : ScriptableObject
{
	public string[] clothingIDs;
	public ItemColor[] clothingColors;
	public bool isMale;

	/// <summary>
	/// The colours are copied too, so edits to the clone never reach a shared outfit asset.
	/// </summary>
	public OutfitData Clone()
	{
		OutfitData clone = CreateInstance<OutfitData>();
		clone.isMale = isMale;
		clone.clothingIDs = (string[])clothingIDs.Clone();
		clone.clothingColors = new ItemColor[clothingColors.Length];
		for (int i = 0; i < clothingColors.Length; ++i)
		{
			ItemColor color = clothingColors[i];
			clone.clothingColors[i] = color == null ? null : new ItemColor { PurchaseInfo = color.PurchaseInfo, Tint = color.Tint, Additive = color.Additive, Icon = color.Icon };
		}
		return clone;
	}

	/// <summary>
	/// Builds the outfit of another player from the server's outfit record; null when there is none.
	/// </summary>
	public static OutfitData FromTELNELINData(TELNELIN.Model.CurrentOutFit _outfit)
	{
		if (_outfit == null)
		{
			return null;
		}

		OutfitData outfit = CreateInstance<OutfitData>();
		string[] slotNames = Enum.GetNames(typeof(ItemData.CustomizationSlot));
		outfit.clothingIDs = new string[slotNames.Length];
		for (int i = 0; i < slotNames.Length; ++i)
		{
			slotNames[i] = slotNames[i].ToLower();
			outfit.clothingIDs[i] = CharacterComposite.kNoItem;
		}

		outfit.clothingColors = new ItemColor[Enum.GetNames(typeof(CustomizationTexture.TintType)).Length];
		for (int i = 0; i < outfit.clothingColors.Length; ++i)
		{
			outfit.clothingColors[i] = new ItemColor();
		}

		TELNELIN.PlayerOutfitInfo.DeserializeCurrOutfit(_outfit, slotNames, ref outfit);
		return outfit;
	}

	public string GetItemInSlot(ItemData.CustomizationSlot _slot)
	{
		return (int)_slot < clothingIDs.Length ? clothingIDs[(int)_slot] : CharacterComposite.kNoItem;
	}

	public void SetItemInSlot(ItemData.CustomizationSlot _slot, string _name)
	{
		clothingIDs[(int)_slot] = _name;
	}

	public bool IsItemInSlot(ItemData.CustomizationSlot _slot, string _name)
	{
		return GetItemInSlot(_slot) == _name;
	}

	public bool IsSlotInUse(ItemData.CustomizationSlot _slot)
	{
		string item = GetItemInSlot(_slot);
		return !string.IsNullOrEmpty(item) && item != CharacterComposite.kNoItem;
	}

	/// <summary>
	/// A worn item is visible unless something covers it: a skirt hides the pants under it.
	/// </summary>
	public bool IsClothingVisible(ItemData.CustomizationSlot _slot)
	{
		return IsSlotInUse(_slot) && !(_slot == ItemData.CustomizationSlot.Pants && IsSlotInUse(ItemData.CustomizationSlot.Skirt));
	}

	// Only visible clothing is composited.
	public bool IsClothingRenderable(ItemData.CustomizationSlot _slot)
	{
		return IsClothingVisible(_slot);
	}

	public ItemColor GetColorInSlot(CustomizationTexture.TintType _tintType)
	{
		return clothingColors[(int)_tintType];
	}

	public void SetColorInSlot(CustomizationTexture.TintType _tintType, ItemColor _color)
	{
		clothingColors[(int)_tintType] = _color;
	}

	/// <summary>
	/// The worn items that are still locked, each listed once; they must be bought or taken off
	/// before the closet closes.
	/// </summary>
	public List<ItemData> AnyClothingLocked()
	{
		List<ItemData> locked = new List<ItemData>();
		for (int i = 0; i < clothingIDs.Length; ++i)
		{
			if (!IsSlotInUse((ItemData.CustomizationSlot)i))
			{
				continue;
			}

			ItemData item = World.instance.clothingManager.GetItem(clothingIDs[i]);
			if (item != null && item.IsLocked() && !locked.Contains(item))
			{
				locked.Add(item);
			}
		}
		return locked;
	}
}
