/*
 * Data for one piece of furniture: the slot type it fills, its shop purchase info, and whether it
 * is a default.
 */
using UnityEngine;

public class FurnitureAsset : PrefabAsset 
{
    public enum Type
    {
        None,
        Bed,
        Chair,
        Desk,
        Dresser,
        NightStand,
        Poster,
        Pet,
    }
    public Type FurnitureType;
    public ShopItemInfo PurchaseInfo;
    public bool IsDefault;
}
