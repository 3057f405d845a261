using UnityEngine;
using System;
using System.Collections.Generic;
using TELNELIN.MiniJSON;

namespace TELNELIN
{
    /// <summary>
    /// Queues analytics events as JSON strings. The queue is only ever cleared and is never sent
    /// from this class.
    /// </summary>
    public class wfAnalyticsLogger
    {
	    /// <summary>
		/// Analytic logging.
		/// </summary>
		private static readonly List<string> m_analyticObjects = new List<string>();
		
		/// <summary>
		/// Holds the users' counry.
		/// </summary>
		public static string m_countryCode = string.Empty;
		public static string m_isJailBroken = string.Empty;
		
		/// <summary>
		/// How long between analytics updates.
		/// </summary>
		private const long TICKS_TO_UPDATE = 3000000000;
		private static long m_updateTime = 0;
		
		/// <summary>
		/// A stub method for linking to the social framework's IP lookup.
		/// </summary>
		/// <param name="receiver">Game object to receive message.</param>
		/// <param name="method">Message to receive.</param>
		public static void RequestCountryId(string receiver, string method)
		{
			// Not set up for the Descendants Narwhal right now.
		}
		
		/// <summary>
		/// A stub method for linking to the social framework's jailbreak detector.
		/// </summary>
		/// <param name="receiver">Game object to receive message.</param>
		/// <param name="method">Message to receive.</param>
		public static void CheckIsJailbroken(string receiver, string method)
		{
			// Not set up for the Descendants Narwhal right now.
		}
		
		/// <summary>
		/// Clears the queued analytic events.
		/// </summary>
		public static void PushAnalytics()
		{
			if (m_analyticObjects.Count > 0)
			{
				m_analyticObjects.Clear();
			}
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public static void Initialize()
        {
			MessageCenter.AddListener("TimeManager_Initialized", OnTimeManagerInitialized);
        }
		
		/// <summary>
		/// Handle the initialization of the TimeManager.
		/// </summary>
		/// <param name="m"></param>
		private static void OnTimeManagerInitialized(Message m)
		{
			MessageCenter.RemoveListener("TimeManager_Initialized", OnTimeManagerInitialized);
			// The timer starts only after TimeManager is initialized, because it reads
			// TimeManager.TotalTime.
			m_updateTime = TimeManager.TotalTime.Ticks + TICKS_TO_UPDATE;
			TimeManager.RegisterTickAction(Tick);
		}


		/// <summary>
		/// Pushes the analytics once the update interval has passed.
		/// </summary>
		/// <param name="timeSpan"></param>
		private static void Tick(TimeSpan timeSpan)
		{
			if (TimeManager.TotalTime.Ticks >= m_updateTime)
			{
				m_updateTime = TimeManager.TotalTime.Ticks + TICKS_TO_UPDATE;
				PushAnalytics();
			}
		}

		/// <summary>
		/// Logs an event with custom attributes.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void LogGameAction(Dictionary<string, object> data)
		{
			LogAnalytic("game_action", data);
		}
		
		/// <summary>
		/// Logs an analytic event for payments.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void LogPaymentAction(Dictionary<string, object> data)
		{
			LogAnalytic("payment_action", data);
		}

		public static void LogInAppCurrencyAction(Dictionary<string, object> data)
		{
			LogAnalytic("in_app_currency_action", data);
		}
		
		/// <summary>
		/// Logs an instance of time spent in an arbitrary step.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void LogStepTimingAction(Dictionary<string, object> data)
		{
			LogAnalytic("step_timing", data);
		}
		
		/// <summary>
		/// Logs a user action.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void LogUserInfoAction(Dictionary<string, object> data)
		{
			LogAnalytic("user_info", data);
		}
		
		/// <summary>
		/// Logs a navigation action in the game.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void LogNavigationAction(Dictionary<string, object> data)
		{
			LogAnalytic("navigation_action", data);
		}
		
		/// <summary>
		/// Logs a page view in the game.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void LogPageViewAction(Dictionary<string, object> data)
		{
			LogAnalytic("page_view", data);
		}

        public static void LogPlayerInfoAction(Dictionary<string, object> data)
        {
            // This changes the caller's dictionary. A key that is already there makes Add throw,
            // so one dictionary cannot be logged twice.
            data.Add("app_version", TELNELINGateway.GameVersion);
            LogAnalytic("player_info", data);
        }

        public static void LogInitialPlayerInfo()
        {
            var data = new Dictionary<string, object>();
            data.Add("player_id", SystemInfo.deviceUniqueIdentifier);
            data.Add("player_name", TELNELINGateway.instance.PlayerName);
            data.Add("app_version", TELNELINGateway.GameVersion);
            data.Add("device_id_type", SystemInfo.deviceModel);
            data.Add("os_type", SystemInfo.operatingSystem);
            data.Add("os_version", SystemInfo.operatingSystem);
            data.Add("geo_country", m_countryCode);
            data.Add("is_jailbroken", m_isJailBroken);

            // Only the year is known, so the birth date is January 1. The year is clamped at 0,
            // and DateTime accepts only 1 to 9999, so an age that reaches the current year or more
            // throws.
            int birthYear = Mathf.Max(0, DateTime.Now.Year - TELNELINGateway.instance.PlayerAge);
            DateTime birthday = new DateTime(birthYear, 1, 1);
            data.Add("birth_date", birthday);

            string gender = TELNELINGateway.instance.IsPlayerMale() ? "male" : "female";
            data.Add("gender", gender);
            LogAnalytic("player_info", data);
        }

        /// <summary>
        /// Logs an ad impression or click.
        /// </summary>
        /// <param name="placement">Placement.</param>
        /// <param name="reward">Reward.</param>
        /// <param name="wasClicked">Whether the ad was clicked.</param>
        public static void LogRewardAdAnalytic(string placement, string reward = "", bool wasClicked = false)
        {
            var data = new Dictionary<string, object>();
            data.Add("context", placement);
            data.Add("currency", reward);
            var type = wasClicked ? "click" : "impression";
            data.Add("type", type);

            LogAnalytic("ad_action", data);     
        }

		
		/// <summary>
		/// Logs an analytic event with attributes.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="data">Data.</param>
		private static void LogAnalytic(string type, Dictionary<string, object> data)
		{
			// Add throws if the caller already set method or createdAt; the same dictionary must
			// not be passed twice.
			data.Add("method", type);
            data.Add("createdAt", TimeManager.Now);
			if (data.ContainsKey("player_id") == false)
			{
                data.Add("player_id", SystemInfo.deviceUniqueIdentifier);
			} 
			else
			{
				// A player_id value that is not a string makes this cast throw; null or empty is
				// replaced with the device id.
				if (string.IsNullOrEmpty((string)data["player_id"])==true)
                    data["player_id"] = SystemInfo.deviceUniqueIdentifier;
			}
			m_analyticObjects.Add(Json.Serialize(data));
		}
	}
}
