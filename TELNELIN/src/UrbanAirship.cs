/*
 * Launches push notification setup on Android by calling the current Unity activity's LaunchUA
 * method. It does so only when a saved ReceivePush preference exists and is true.
 */
using UnityEngine;
using TELNELIN;

public static class UrbanAirship
{
	#region Urban Airship Utility functions

	public static void EnablePushNotifications(bool enabled)
	{
		SetUANotificationsEnabled(enabled);
	}

    private static void SetUANotificationsEnabled(bool enable)
    {
        AndroidJNI.ExceptionClear();

		// If no ReceivePush preference has been saved, nothing is launched.
		if (SaveManager.HasData("ReceivePush", "UserPrefs"))
		{
	        if (SaveManager.Load<bool>("ReceivePush", "UserPrefs") == true)
	        {
				using (AndroidJavaClass playerActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					using (AndroidJavaObject activity = playerActivityClass.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						if (activity != null)
						{
							activity.Call("LaunchUA");
						}
					}
				}
			}
		}
    }

	#endregion
}
