/*
 * A serializable color entry that pairs purchase info with a tint color, an additive color and an
 * icon color, each with its own default.
 */
using UnityEngine;

[System.Serializable]
public class ItemColor {
  public static ItemColor NONE = new ItemColor();

	public ShopItemInfo PurchaseInfo;

	public Color Tint = Color.white;
	public Color Additive = Color.clear;
	public Color Icon = Color.white;
}
