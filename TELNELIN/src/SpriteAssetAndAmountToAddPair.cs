using System;

/// <summary>
/// One entry of a bundle: the icon shown and the amount the bundle adds.
/// </summary>
[Serializable]
public class SpriteAssetAndAmountToAddPair
{
    [DBValue(typeof(SpriteAsset))]
    public string imageIconName;
    public int amountToAdd;
}
