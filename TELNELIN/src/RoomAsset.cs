/*
 * Declares RoomAsset as a subclass of PrefabAsset with no members of its own.
 */
using UnityEngine;

public class RoomAsset : PrefabAsset
{
}
