// Stand-in for the platform sign-in service (game-center style): there is no platform account here, so
// sign-in is never granted.
using UnityEngine;

public class SocialInitializer
{
    public static SocialInitializer instance { get; } = new SocialInitializer();

    public void AuthenticateGameCenter()
    {
        Debug.Log("[sign-in] no platform account available");
    }
}
