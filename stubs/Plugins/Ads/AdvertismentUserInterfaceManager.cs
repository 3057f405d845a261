// Stand-in for the ad SDK's offer layer (which store/HUD currency offers a rewarded video): it asks the unit
// manager, which has no ad, so no offer is ever made. Currency categories are the game's own enum, taken as
// System.Enum by name (HardCurrency, SoftCurrency, Energy).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdvertismentUserInterfaceManager
{
    public static AdvertismentUserInterfaceManager instance { get; } = new AdvertismentUserInterfaceManager();

    // Currency category -> name of the video-offer asset shown for it; none without an ad network.
    public Dictionary<Enum, string> m_VideoFreeItemAssetNames = new Dictionary<Enum, string>();

    public RewardAdUnitManager.AdRewardTypes ConvertItemCategoryToRewardType(Enum category)
    {
        switch (category.ToString())
        {
            case "HardCurrency": return RewardAdUnitManager.AdRewardTypes.Gems;
            case "SoftCurrency": return RewardAdUnitManager.AdRewardTypes.Coins;
            case "Energy": return RewardAdUnitManager.AdRewardTypes.Energy;
            default: return RewardAdUnitManager.AdRewardTypes.None;
        }
    }

    public bool IsAdUnitAvailableForCurrencyInLocation(Enum category, RewardAdUnitManager.AdRewardAdLocations location)
    {
        RewardAdUnitManager.AdRewardTypes rewardType = ConvertItemCategoryToRewardType(category);
        return rewardType != RewardAdUnitManager.AdRewardTypes.None && RewardAdUnitManager.IsAdUnitAvailable(rewardType, location);
    }

    public void CreateOfferMessage(Enum category, RewardAdUnitManager.AdRewardAdLocations location, int amount)
    {
        Debug.Log("[ads] no rewarded video for " + category + " in " + location);
    }

    public void SetUpEnergyVideoPopupOfferMessage()
    {
        Debug.Log("[ads] no rewarded video for energy");
    }
}
