/*
 * Serializable purchase data for one shop item: coin and gem prices, requirements and purchased
 * state. Buy checks both balances, takes both prices from the Wallet singleton, and logs analytics
 * using a name and category read from the asset passed to SetAssetData. It then marks the item
 * purchased.
 */
using UnityEngine;

[System.Serializable]
public class ShopItemInfo {
  public string iconTexture;
  public int uniqueID;
  public int costCoins;
  public int costGems;

  public int levelRequirement;
  public int spiritRequirement;

  public bool maleItem;

  public bool luckyChanceOnly;


  public bool purchased;

  private AssetData assetData;

  public bool isAvailable = true;

  public void SetAssetData(AssetData data) {
    assetData = data;
  }

  public bool Buy() {
    if (!CanBuy()) {
      // Coins are checked first, so lacking both currencies opens only the cash page. For example,
      // a cost of 100 coins and 5 gems against 50 cash and 0 gems shows the cash page.
      if (Wallet.instance.Cash < costCoins) {
        MainUI.instance.ShowBuyCashPage(false);
      } else if (Wallet.instance.Gems < costGems) {
        MainUI.instance.ShowBuyGemsPage(false);
      }
      return false;
    }

    Wallet.instance.Cash -= costCoins;
    Wallet.instance.Gems -= costGems;

    string name = string.Empty;
    string category = string.Empty;
    if (assetData is FurnitureAsset) {
      FurnitureAsset asset = (FurnitureAsset)assetData;
      name = asset.name;
      category = System.Enum.GetName(typeof(FurnitureAsset.Type), asset.FurnitureType);
    } else if (assetData is OverlaySet) {
      OverlaySet asset = (OverlaySet)assetData;
      name = asset.name;
      category = asset.m_EffectedRoom;
    }

    // Each currency is logged only when its price is positive. For assets other than the two types
    // above, the name and category stay empty.
    if (costCoins > 0) {
      AnalyticsLogger.LogSoftCurrencyUse(-costCoins, name, 1, category);
    }

    if (costGems > 0) {
      AnalyticsLogger.LogHardCurrencyUse(-costGems, name, 1, "item_used_on");
    }

    purchased = true;
        
    return true;
  }

  public bool CanBuy() {
    return Wallet.instance.Cash >= costCoins && Wallet.instance.Gems >= costGems;
  }

  /// <summary>
  /// An item with both prices at zero is never locked, whether it has been purchased or not.
  /// </summary>
  public bool IsLocked() {
    return (!purchased && (costCoins > 0 || costGems > 0));
  }
}
