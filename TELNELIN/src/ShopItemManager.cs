/*
 * A MonoBehaviour that holds only the save key constant for shop item locks.
 */
using UnityEngine;

public class ShopItemManager : MonoBehaviour {
  public const string kSaveKey = "Shop Item Locks";
}
