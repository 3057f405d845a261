using UnityEngine;

/// <summary>
/// Reads locale and currency strings from the current Unity Android activity; each call makes a
/// fresh JNI lookup.
/// </summary>
public static class LocaleInfo
{
	public static string getLocale()
	{
		return GetLocale();
	}

	public static string getCurrency()
	{
		return GetCurrency();
	}

	private static string GetLocale()
	{
		string message = string.Empty;
		
		// Create a reference to the Activity class
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// Create a reference to the Activity object
			using(AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// GetLocaleString must exist on the host activity; a null or empty result leaves
				// the empty string.
				string locale = currentActivity.Call<string>("GetLocaleString");
				if (locale != null && locale.Length > 0 ){
					message = locale;
				}
			}
		}
		return message;
	}

	private static string GetCurrency()
	{
		
		string message = string.Empty;
		
		// Create a reference to the Activity class
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// Create a reference to the Activity object
			using(AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// Same pattern for currency: null or empty from the activity yields string.Empty,
				// never null.
				string locale = currentActivity.Call<string>("GetCurrencyString");
				if (locale != null && locale.Length > 0 ){
					message = locale;
				}
			}
		}
		return message;
		
	}
}
