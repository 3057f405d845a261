/*
 * Declares CraftingAsset as a subclass of PrefabAsset with no members of its own.
 */
using UnityEngine;

public class CraftingAsset : PrefabAsset
{
}
