// Stand-in for the publisher's analytics SDK: nothing is sent; every event is written to the console and kept in `logged`.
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

        // Test hook: every event logged, as its console line's text ("name key=value, ...").
        public static readonly List<string> logged = new List<string>();

        public void LogAnalyticsEventWithContext(string eventName, Dictionary<string, object> eventInfo)
        {
            logged.Add(eventName + " " + string.Join(", ", eventInfo.Select(kv => kv.Key + "=" + kv.Value)));
            Debug.Log("[analytics] " + logged[logged.Count - 1]);
        }
    }
}
