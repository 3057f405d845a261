// Stand-in for the interstitial ad SDK's launcher: no ad network is reachable, so no ad is ever shown.
using UnityEngine;

public class AdvertisementLauncher
{
    public static AdvertisementLauncher instance { get; } = new AdvertisementLauncher();

    public void DisplayAdNow()
    {
        Debug.Log("[ads] no interstitial ad available");
    }
}
