/*
 * An AssetData subclass whose only data is one Sprite icon reference.
 */
using UnityEngine;

public class SpriteAsset : AssetData {
  public Sprite icon;
}
