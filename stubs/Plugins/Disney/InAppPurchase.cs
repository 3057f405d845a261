// Stand-in for the publisher's receipt-verification SDK. It cannot reach a verification service, so every
// purchase is answered "not verified", the way the SDK answers: a JSON string {code, name, message} sent to
// Receive(string) on the game object named in Init. A test may set resultCode to 0 to have receipts verified.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Disney.DI
{
    public static class InAppPurchase
    {
        public const int kVerified = 0;
        public const int kNotVerified = 1;

        // Test hook: the code every verification answers with.
        public static int resultCode = kNotVerified;

        static string s_listenerName;

        public static bool EnableDebugLogging { get; set; }

        public static void Init(string listenerName)
        {
            s_listenerName = listenerName;
        }

        public static void VerifyPurchase(Dictionary<string, object> purchase)
        {
            bool verified = resultCode == kVerified;
            string answer = JsonSerializer.Serialize(new Dictionary<string, object> {
                { "code", resultCode },
                { "name", verified ? "Verified" : "NotVerified" },
                { "message", verified ? "receipt verified" : "receipt verification is not available" }
            });
            Debug.Log("[receipt verification] " + answer);
            GameObject listener = s_listenerName == null ? null : GameObject.Find(s_listenerName);
            if (listener != null) listener.SendMessage("Receive", answer);
        }
    }
}
