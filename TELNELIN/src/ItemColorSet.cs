/*
 * An AssetData that groups an array of ItemColor entries under one CustomizationTexture tint type.
 */
using UnityEngine;

public class ItemColorSet : AssetData
{
	public CustomizationTexture.TintType tintType;

	public ItemColor[] Colors;
}
