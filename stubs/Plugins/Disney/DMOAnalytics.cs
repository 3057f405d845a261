// Stand-in for the publisher's analytics SDK: nothing is sent; every event is written to the console.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Disney.DMOAnalytics
{
    public class DMOAnalytics
    {
        public static DMOAnalytics SharedAnalytics { get; set; } = new DMOAnalytics();

        public void LogGameAction(Dictionary<string, object> actionData)
        {
            LogAnalyticsEventWithContext("game_action", actionData);
        }

        public void LogAnalyticsEventWithContext(string eventName, Dictionary<string, object> eventInfo)
        {
            Debug.Log("[analytics] " + eventName + " " + string.Join(", ", eventInfo.Select(kv => kv.Key + "=" + kv.Value)));
        }
    }
}
