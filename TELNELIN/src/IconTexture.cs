/*
 * An AssetData subclass whose only data is one Texture2D icon reference.
 */
using UnityEngine;

public class IconTexture : AssetData {
  public Texture2D icon;
}
