using UnityEngine;

public static class CyteraReferralStore
{
	//Utility function for users of the SDK to open the standard CyteraStore-provided reward center
	public static void ShowMoreGamesStore()
	{
		ShowReferralStore();
	}

	private static void ShowReferralStore()
	{
		// Android only: asks the running Unity activity to open the store, and does nothing if
		// there is no current activity.
		using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				if (activity != null)
				{
					activity.Call("LaunchCyteraStore");
				}
			}
		}
	}
}
