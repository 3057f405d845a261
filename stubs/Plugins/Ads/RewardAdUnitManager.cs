// Stand-in for the rewarded-video ad SDK's unit manager: no ad network is reachable, so no ad unit is ever available.
public class RewardAdUnitManager
{
    public enum AdRewardAdLocations { Store, Hud }

    public enum AdRewardTypes { None, Gems, Coins, Energy }

    public static bool IsAdUnitAvailable(AdRewardTypes rewardType, AdRewardAdLocations location) { return false; }
}
