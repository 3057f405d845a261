using UnityEngine;

/// <summary>
/// Asset record with the icon shown in an action point's bubble.
/// </summary>
public class ActionPointIcon : AssetData
{
    public Sprite icon;
}
