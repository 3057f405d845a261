using Disney.DMOAnalytics;
using TELNELIN;
using UnityEngine;
using elveNex;
using System.Collections.Generic;

public class AnalyticsLogger
{
	// Save key where we store the context to play nice with sprit down and closet logging
    private const string kContextSaveKey = "ContextSaveKey";

    /// <summary>
    /// This is static, so it lasts for the process lifetime and resets on the next launch.
    /// </summary>
    static bool qualifiedSentThisSession = false;

	public AnalyticsLogger()
	{
	}
	
	#region logging level
	private static string m_context = string.Empty;
	#endregion

    public static void SaveContext()
    {
        // Save our currently good context
        if (!string.IsNullOrEmpty(m_context))
        {
            SaveManager.Save(kContextSaveKey, m_context, "savefile");
        }
    }
	
	// Course of Action: Start
	public static void LogQuestStart(string questName, int taskNumber, string questID)
	{
		// Only quest start, task success and completion rate update the context that currency and
		// purchase events later read.
		m_context = questName;
		
		// {1:D2} zero-pads the task number to two digits. For example, quest "Q1" task 3 gives
		// "Start Quest_Q1_03".
		OnLogGameAction( "game_start", GetSpirit(), questName, string.Format("Start Quest_{0}_{1:D2}", questID, taskNumber) );
	}
	
	// Course of Action: Success
	public static void LogTaskSuccess(string questName, int taskNumber, string questID)
	{
		m_context = questName;
		
		OnLogGameAction( "success", GetSpirit(), questName, string.Format("{0}_{1:D2}", questID, taskNumber) );
	}
	
	
	public static void LogEventCompletionRate( string questName, float percentComplete )
	{
		m_context = questName;
		
		OnLogGameAction( "action_sequence_id", GetSpirit(), questName, percentComplete.ToString() );
	}
	
	// Course of Action: After Wait Skipped
	public static void LogSkipWait(string questName, string taskNumber, string questID)
	{
		// taskNumber is a string here, and the D2 format only pads numbers, so the value is
		// inserted unchanged.
		OnLogGameAction( "skip_clock", GetSpirit(), questName, string.Format("{0}_{1:D2}", questID, taskNumber) );
	}
	
	public static void LogOutOfEnergy()
	{
		OnLogGameAction( "out_of_energy", GetSpirit() );
	}
	
	public static void LogActionPoint(int amountEarned, string questName, int taskNumber, string questID)
	{
		// This is plain concatenation with no padding. For example, "Q1" and 3 give "Q1_3", not
		// "Q1_03".
		OnLogGameAction( "action_point", amountEarned.ToString(), questName, questID+"_"+taskNumber );
	}
	
	public static void LogLevelUp()
	{
		OnLogGameAction( "level_up", Wallet.instance.Level.ToString(), "spirit_change", GetSpirit() );
	}
	
	public static void LogSpiritUp()
	{
		OnLogGameAction( "spirit_up", string.Empty, "spirit_status", GetSpirit() );
	}
	
	// dev called, when spirit goes down.
	public static void LogSpiritDown()
	{
		OnLogGameAction( "spirit_down", string.Empty, "spirit_status", GetSpirit() );
	}
	
	public static void LogBonusReceived(string rewardItem)
	{
		OnLogGameAction( "receive_bonus", string.Empty, "bonus", rewardItem );
	}
	
	public static void LogFTUEAction(string ftueStep)
	{
		OnLogGameAction( "ftue", Wallet.instance.Level.ToString(), "ftue", ftueStep );
	}
	
	public static void LogTransition(string nextRoom, string previousRoom)
	{
		string activeQuests = string.Empty;
		
		// This joins the names of non-null active quests with ", ". If none are active or the
		// array is null, the message is sent empty.
		if ( GameQuestManager.activeQuests != null )
		{
			for ( int i = 0; i < GameQuestManager.activeQuests.Length; ++i)
			{
				if ( GameQuestManager.activeQuests[i] != null )
				{
					if ( string.IsNullOrEmpty(activeQuests) )
						activeQuests += GameQuestManager.activeQuests[i]["Name"];
					else
						activeQuests += ", " + GameQuestManager.activeQuests[i]["Name"];
				}
			}
		}
		
		OnLogGameAction( "transition", activeQuests, nextRoom, previousRoom );
	}
	
	public static void LogHotSpot(int amountRewarded, string location, string hotSpotID)
	{
		OnLogGameAction( "hot_spot", amountRewarded.ToString(), location, hotSpotID );
	}

    // Start session should only be called once per application launch
    public static void LogStartSession()
    {
    }


    // End session should only be called once right before the applicaiton quits
    public static void LogEndSession(double sessionDurationInSeconds)
    {
    }

    #region DLC
    public static void LogViewDLC(string dlcID)
    {
        OnLogGameAction("view_dlc", string.Empty, "dlc", dlcID);
    }

    public static void LogInitiateDLC(string dlcID)
    {
        OnLogGameAction("initiate_dlc", string.Empty, "dlc", dlcID);
    }

    public static void LogCompleteDLC(string dlcID)
    {
        OnLogGameAction("complete_dlc", string.Empty, "dlc", dlcID);
    }
    #endregion

    #region APP LAUNCH
    public static void LogAppLaunchFromNotification()
    {
        OnLogGameAction("launch_app", string.Empty, "notification", string.Empty);
    }
    #endregion

    #region NOTIFICATION

    public static void LogNotificationSubscription(bool accepted)
    {
        OnLogGameAction("subscribe_notification", string.Empty, "notification", accepted ? "Accept" : "Deny");
    }
    #endregion

    #region In App Purchase (IAP)
    public static void LogFailedReceiptValidation(string itemID, string error)
    {
        Debug.Log("[AnalyticsLogger] LogFailedReceiptValidation()");
        Dictionary<string, object> actionData = new Dictionary<string, object>();

        // context = locale in the game where the exception took place
        actionData.Add("context", "IAP");

        // action = type of action that took place
        actionData.Add("action", "failed_receipt");

        // action = type of content the exception occured
        actionData.Add("type", itemID);

        // message describing the exception 
        actionData.Add("message", error);

        // player_id = unique id of the player that saw the exception
        actionData.Add("player_id", GetPlayerIDString());

        // Each event goes to both analytics sinks. Keep them in step when changing the keys.
        DMOAnalytics.SharedAnalytics.LogGameAction(actionData);
        wfAnalyticsLogger.LogGameAction(actionData);
    }
    #endregion

    #region Age Gate
    public static void LogAgeGate(string ageOfUser)
    {
        Dictionary<string, object> actionData = new Dictionary<string, object>();
        // context = The current context - always empty string for age gate
        actionData.Add("context", "age_gate");
        // action = the action that was taken based on the age ( either pass or no_pass )
        actionData.Add("action", ( TELNELINGateway.instance.isInitialized && TELNELINGateway.instance.PlayerAge >= 13) ? "pass" : "no_pass");
        // type = The age value that the user selected when asked in the age gate
        actionData.Add("type", ageOfUser);
        // message = always absent for age gate
        actionData.Add("message", string.Empty);
        // level = 1 if above set TELNELIN restriction or 0 if below ( this is not the player level )
        actionData.Add("level", ( TELNELINGateway.instance.isInitialized && TELNELINGateway.instance.PlayerAge >= 13) ? "1" : "0");
        // player_id = unique player id of the user in the age gate
        actionData.Add("player_id", GetPlayerIDString());

        DMOAnalytics.SharedAnalytics.LogGameAction(actionData);
        wfAnalyticsLogger.LogGameAction(actionData);
    }
    #endregion

    /// <summary>
    /// Returns the uniqueid of the current device (which is used as the player id)
    /// </summary>
    /// <returns></returns>
    private static string GetPlayerIDString()
    {
        // The device identifier serves as the player id, so all events from one device share it.
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Argument order is action, message, context, type. Callers pass them by position, so swapping
    /// the last three silently mislabels fields.
    /// </summary>
    private static void OnLogGameAction(string action, string message, string context = "", string type = "")
    {
        Dictionary<string, object> actionData = new Dictionary<string, object>();

        // context = The current context
        actionData.Add("context", context);

        // action = type of action that took place
        actionData.Add("action", action);

        // type = type of content
        actionData.Add("type", type);

        // message = further description of content
        actionData.Add("message", message);

        // level = player's current level
        actionData.Add("level", Wallet.instance != null && Wallet.instance.initialized ? Wallet.instance.Level.ToString() : "0");

        // player_id = unique player id of the user in game
        actionData.Add("player_id", GetPlayerIDString());

        // Every game action goes to both sinks with the same dictionary.
        DMOAnalytics.SharedAnalytics.LogGameAction(actionData);
        wfAnalyticsLogger.LogGameAction(actionData);
    }

    #region Currency
    public static void LogSoftCurrencyBuy(int amountGained, string itemID, int itemCount)
    {
        LogCurrency("soft_currency", amountGained, Wallet.instance.Cash, itemID, itemCount, "buy", "item_gained_from");
    }

    public static void LogSoftCurrencyUse(int amountLost, string itemID = "", int itemCount = 0, string type = "item_used_on")
    {
        LogCurrency("soft_currency", amountLost, Wallet.instance.Cash, itemID, itemCount, "use", type);
    }

    public static void LogSoftCurrencyEarned(int amountGained, string questName = "")
    {
        LogCurrency("soft_currency", amountGained, Wallet.instance.Cash, string.Empty, 0, "earn", "item_gained_from");
    }

    public static void LogHardCurrencyBuy(int amountGained, string itemID, int itemCount)
    {
        LogCurrency("hard_currency", amountGained, Wallet.instance.Gems, itemID, itemCount, "buy", "item_gained_from");
    }

    public static void LogHardCurrencyUse(int amountLost, string itemID = "", int itemCount = 0, string type = "item_used_on")
    {
        LogCurrency("hard_currency", amountLost, Wallet.instance.Gems, itemID, itemCount, "use", type);
    }

    public static void LogHardCurrencyEarned(int amountGained, string questName = "")
    {
        LogCurrency("hard_currency", amountGained, Wallet.instance.Gems, string.Empty, 0, "earn", "item_gained_from");
    }

    public static void LogEnergyBuy(int amountGained, string itemID, int itemCount)
    {
        LogCurrency("energy", amountGained, Wallet.instance.Energy, itemID, itemCount, "buy", "item_gained_from");
    }

    public static void LogEnergyUse(int amountLost, string itemID = "", int itemCount = 0)
    {
        LogCurrency("energy", amountLost, Wallet.instance.Energy, itemID, itemCount, "use", "item_used_on");

        // During the FTUE the energy use is sent twice: once as a normal "use" event and once
        // under the "ftue" context.
        if (false == World.instance.FTUEComplete)
        {
            LogFTUEEnergyUse(amountLost, itemID, itemCount);
        }
    }

    public static void LogEnergyEarned(int amountGained, string questName = "")
    {
        LogCurrency("energy", amountGained, Wallet.instance.Energy, string.Empty, 0, "earn", "item_gained_from");
    }

    /// <summary>
    /// Logs energy used while the FTUE is not yet complete.
    /// </summary>
    /// <param name="amountLost"></param>
    /// <param name="itemID"></param>
    /// <param name="itemCount"></param>
    public static void LogFTUEEnergyUse(int amountLost, string itemID = "", int itemCount = 0)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("player_id", GetPlayerIDString());
        eventInfo.Add("currency", "energy");
        eventInfo.Add("amount", ((float)amountLost).ToString());

        // Same item rule as LogCurrency: no "item" key unless the id is non-empty and the count is
        // positive.
        if (false == string.IsNullOrEmpty(itemID) && itemCount > 0)
        {
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("item_id", itemID);
            item.Add("item_count", itemCount.ToString());
            eventInfo.Add("item", item);
        }

        // get arbitrary context from game
        eventInfo.Add("context", "ftue");

        eventInfo.Add("balance", Wallet.instance.Energy.ToString());

        eventInfo.Add("type", "item_used_on");

        eventInfo.Add("subtype", "consumable");

        eventInfo.Add("message", "use");

        eventInfo.Add("level", Wallet.instance.Level.ToString());

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("in_app_currency_action", eventInfo);
        wfAnalyticsLogger.LogInAppCurrencyAction(eventInfo);
    }

    /// <summary>
    /// This event should be used when the FTUE conversation takes currency and the player cannot claim the reward until 
    /// the conversation is complete.      
    /// </summary>
    /// <param name="amountLost"></param>
    /// <param name="itemID"></param>
    /// <param name="itemCount"></param>
    /// <param name="questName"></param>
    public static void LogFTUEConversationEnergyUse(int amountLost, string itemID = "", int itemCount = 0, string questName = "")
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("player_id", GetPlayerIDString());
        eventInfo.Add("currency", "energy");
        eventInfo.Add("amount", ( (float)amountLost ).ToString() );

        // Same item rule as LogCurrency. The context is the quest name given, and it may be empty.
        if (false == string.IsNullOrEmpty(itemID) && itemCount > 0)
        {
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("item_id", itemID);
            item.Add("item_count", itemCount.ToString());
            eventInfo.Add("item", item);
        }

        // get arbitrary context from game
        eventInfo.Add("context", questName);

        eventInfo.Add("balance", Wallet.instance.Energy.ToString());

        eventInfo.Add("type", "npc_action");

        eventInfo.Add("subtype", "consumable");

        eventInfo.Add("message", string.Empty);

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("in_app_currency_action", eventInfo);
        wfAnalyticsLogger.LogInAppCurrencyAction(eventInfo);
    }

    #region currency private methods

    private static void LogCurrency(string currencyType, int amountGainedOrLost, int newBalance, string itemID, int itemCount, string message, string type = "")
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("player_id", GetPlayerIDString());
        eventInfo.Add("currency", currencyType);
        // The int goes through float before formatting. For example, 5 becomes "5".
        eventInfo.Add("amount", ((float)amountGainedOrLost).ToString());

        // The nested item entry is added only when an id is given and the count is positive.
        // Otherwise the event carries no "item" key.
        if (false == string.IsNullOrEmpty(itemID) && itemCount > 0)
        {
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("item_id", itemID);
            item.Add("item_count", itemCount.ToString());
            eventInfo.Add("item", item);
        }

        // get actual context
        eventInfo.Add("context", GetContext());
        eventInfo.Add("balance", newBalance.ToString());
        eventInfo.Add("type", type);
        eventInfo.Add("subtype", "consumable");
        eventInfo.Add("message", message);
        eventInfo.Add("level", Wallet.instance.Level.ToString());

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("in_app_currency_action", eventInfo);
        wfAnalyticsLogger.LogInAppCurrencyAction(eventInfo);
    }

	public static void LogPurchasedConsumable(string currencyLocale, string locale, float amountPaid, string itemID, int itemCount, string subType = "consumable")
	{
		Dictionary<string, object> purchaseInfo = new Dictionary<string, object>();

		// currency = paying currency
		// ex. "USD"
		purchaseInfo.Add("currency", currencyLocale);

		// locale = Price (in localized currency) of transaction
		// ex. "99.99"
		purchaseInfo.Add("locale", locale);

		// amount = actual amount, units spent by user. always as a negative (indicates user spent money). Precision of 2.
		// Example. "amount":-49.990000
		purchaseInfo.Add("amount_paid", -amountPaid);

		// itemid = store item sku
		// itemcount = amount the user spent (in game)
		// item = Multiple items, in the event of a bundle purchase.
		Dictionary<string, object> item = new Dictionary<string, object>();
		item.Add("item_id", itemID);
		// Here the count is stored as an int, while the currency events store it as a string.
		item.Add("item_count", itemCount);
		purchaseInfo.Add("item", item);

		// type = store item sku
		purchaseInfo.Add("type", itemID);

		// subtype = consumable
		purchaseInfo.Add("subtype", subType);

        LogInAppPurchase(purchaseInfo);
	}

    public static void LogDurableRestore(string itemID)
    {
        OnLogGameAction( "restore_purchase", itemID + "_restored", GetContext(), itemID );
    }

    /// <summary>
    /// This adds "context" and "level" with Dictionary.Add, so the caller's dictionary must not
    /// already hold either key, or Add throws.
    /// </summary>
    private static void LogInAppPurchase(Dictionary<string, object> purchaseInfo)
    {
        // get actual context
        purchaseInfo.Add("context", GetContext());
        // level = player's current level
        purchaseInfo.Add("level", Wallet.instance.Level);

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("payment_action", purchaseInfo);
        wfAnalyticsLogger.LogPaymentAction(purchaseInfo);
    }
    #endregion
    #endregion

    public static void LogQuestCompletionDuration(string questName, int secondsToComplete)
    {
        Dictionary<string, object> actionData = new Dictionary<string, object>();

        // player_id = player's user id, ex. "31c453fdc46a2429"
        actionData.Add("player_id", GetPlayerIDString());

        // context = ex. "hotspot_dressingdestroyed_ftue", Name of the title's step, provided by client
        actionData.Add("context", questName);

        // location = player's current level
        actionData.Add("location", Wallet.instance.Level.ToString());

        // elapsed_time = current time - start time, in seconds
        // Example “elapsed_time”: “60”
        if (secondsToComplete == int.MinValue)
        {
            // No positive int equals -int.MinValue, so Mathf.Abs on it cannot give a positive
            // result; the value is first clamped to int.MaxValue. For example, -60 is sent as "60"
            // and int.MinValue as "2147483647".
            secondsToComplete = int.MaxValue;
        }
        actionData.Add("elapsed_time", Mathf.Abs(secondsToComplete).ToString());

        // result = "success"
        // Value passed back from client, to identify success, failure or abandoned state
        actionData.Add("result", "success");

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("step_timing", actionData);
        wfAnalyticsLogger.LogStepTimingAction(actionData);
    }
    
    #region User info
    public static void LogInitialPlayerInfo()
    {
        wfAnalyticsLogger.LogInitialPlayerInfo();
    }
    
	/// <summary>
	///	Logs the player's level, currencies and spirit rank.
	///	
	///	Silver = cash 
	///	Gold = Energy
	///	Gems = gems
	/// </summary>
	/// <param name="userIdDomain">The last login type of the user, if known.</param>
	public static void LogPlayerInfo( string userIdDomain = null )
	{
		Dictionary<string, object> actionData = new Dictionary<string, object>();
		
		// player_id = unique player id of the user in game
		actionData.Add("player_id", GetPlayerIDString());
		
        string playerID = GetPlayerIDString();
		actionData.Add("user_id", playerID);
		
		// user_id_domain = The last login type of the user, if given
		if ( null != userIdDomain )
		{
		    actionData.Add("user_id_domain", userIdDomain);
		}

		// level = player's level
		actionData.Add("level", Wallet.instance.Level);
		
		// soft_currency [silver]= Dictionary of current silver: (cash) and amount
		Dictionary<string, object> soft_currency = new Dictionary<string, object>();
		soft_currency.Add("silver", Wallet.instance.Cash.ToString() );
		soft_currency.Add("gold", Wallet.instance.Energy.ToString() );
		actionData.Add("soft_currency", soft_currency );
		
		// hard_currency = Dictionary of currency key and amount
		Dictionary<string, object> hard_currency = new Dictionary<string, object>();
		hard_currency.Add("gems", Wallet.instance.Gems.ToString() );
		actionData.Add("hard_currency", hard_currency );
		
		// score = spirit rank
		actionData.Add("score", GetSpirit() );

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("player_info", actionData);
        wfAnalyticsLogger.LogPlayerInfoAction(actionData);
	}

    // Log the player's Facebook ID when logging in
    public static void LogFacebookID(string facebookID)
    {
        Dictionary<string, object> actionData = new Dictionary<string, object>();

        // user_id = unique player id of the user in game
        actionData.Add("user_id", GetPlayerIDString() );
        actionData.Add("user_id_domain", "fb");

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("user_info", actionData);
        wfAnalyticsLogger.LogUserInfoAction(actionData);
    }
    #endregion

    #region Navigation
    public static void LogNavigationAction(string fromLocation, string toLocation, string targetURL = null)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("button_pressed", "door");
        eventInfo.Add("from_location", fromLocation);
        eventInfo.Add("to_location", toLocation);
        // The target_url key is present only when a URL is passed.
        if ( targetURL != null )
         eventInfo.Add("target_url", targetURL );
        
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", eventInfo);
        wfAnalyticsLogger.LogNavigationAction(eventInfo);
    }
    #endregion

    public static void LogRewardAdAction(string placement, string reward = "", bool wasClicked = false)
    {
        // Log ad impression or click
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        eventInfo.Add("placement", placement);
        eventInfo.Add("offer", reward);
        // Whether the event counts as a click or an impression depends only on wasClicked. This
        // event goes to the shared sink only.
        eventInfo.Add("type", wasClicked ? "click" : "impression");

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("ad_action", eventInfo);
    }

    public static void LogAdAction_QualifiedUser()
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();

        // Only send this event once per session
        if (qualifiedSentThisSession)
        {
            return;
        }

        // The flag is set before sending and is static with no reset here, so a second call in the
        // same run returns early even if the first send failed.
        qualifiedSentThisSession = true;

        eventInfo.Add("creative", "rewarded_video");
        eventInfo.Add("type", "qualified_user");

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("ad_action", eventInfo);
    }

    public static void LogAdAction_TriggerAchieved(string placement, string message = null)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();

        eventInfo.Add("creative", "rewarded_video");
        eventInfo.Add("type", "trigger_achieved");
        eventInfo.Add("placement", placement);
        // The message key is present only when a message is passed.
        if (null != message)
        {
            eventInfo.Add("message", message);
        }

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("ad_action", eventInfo);
    }

    public static void LogAdAction_OfferExtended(string placement)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();

        eventInfo.Add("creative", "rewarded_video");
        eventInfo.Add("type", "offer_extended");
        eventInfo.Add("placement", placement);

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("ad_action", eventInfo);
    }

    public static void LogAdAction_OfferAccepted(string placement)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();

        eventInfo.Add("creative", "rewarded_video");
        eventInfo.Add("type", "offer_accepted");
        eventInfo.Add("placement", placement);

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("ad_action", eventInfo);
    }

    public static void LogAdAction_RewardReceived(string placement)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        
        eventInfo.Add("creative", "rewarded_video");
        eventInfo.Add("type", "reward_received");
        eventInfo.Add("placement", placement);

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("ad_action", eventInfo);
    }
    
    public static void LogAdAction_OfferFailed(string placement, string message)
    {
        Dictionary<string, object> eventInfo = new Dictionary<string, object>();
        
        eventInfo.Add("creative", "rewarded_video");
        eventInfo.Add("type", "offer_failed");
        eventInfo.Add("placement", placement);
        eventInfo.Add("message", message);

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("ad_action", eventInfo);
    }

	#region helper methods

	private static string GetSpirit()
	{
		// The spirit rank is sent as its numeric value, not its name.
		return ( (int) Wallet.instance.spiritRank  ).ToString();
	}
	
	// used in replacement of hardocded "m_context" for better security against sprite down/closet sessions
	private static string GetContext()
	{
		// The closet check comes before the stored quest context, so currency and purchase events
		// raised while the closet is open are tagged "closet" whatever quest was last set.
		if ( MainUI.instance != null && true == MainUI.instance.IsClosetActive() )
		{
			return "closet";
		}

        // This is a lazy way of checking to see if this is the second time we've gotten the context since the game loaded.
        // If this is false on the second time, that's okay since we have a valid state either way (however the m_context will need to be passed into the call)
        if (string.IsNullOrEmpty(m_context))
        {
            // When the in-memory context is empty, fall back to the last value SaveContext stored.
            // Once loaded it stays in m_context, so the save file is read at most until a
            // non-empty value is found. If nothing was saved, this returns the empty default.
            m_context = SaveManager.LoadOrGetDefault<string>(kContextSaveKey, string.Empty, "savefile");
        }

		return m_context;
	}
	#endregion
}
