/*
 * Static cache of the player's profile values and in-progress events, backed by SaveManager under
 * the gateway's save key. Initialize reads each value once, falling back to an empty string, zero,
 * an empty event map or default(DateTime) when nothing is stored. After that, every setter updates
 * its field and writes it straight back. Events are held as plain dictionaries so the whole map
 * can be saved as is and converted to CurrentEvent on demand. Initialize or
 * InitializeCurrentEvents must run before any event method, since the event map is null until
 * then.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Model;

namespace TELNELIN
{
    public static class PlayerSaveData
    {
        // Keys
        public const string kPlayerNameKey = "PlayerName";
        public const string kPlayerGenderKey = "PlayerGender";
        public const string kPlayerAgeKey = "PlayerAge";
        public const string kCurrentEventsKey = "CurrEvents";
        public const string kLastActiveAtKey = "LastActiveAt";

        private static string m_name = string.Empty;
        private static string m_gender = string.Empty;
        private static int m_age;

        private static Dictionary<string, object> m_currentEvents;

        private static DateTime m_lastActiveAt;

        public static void Initialize()
        {
            // NOTE: back-populating these fields because the app data is recreated more often for API calls

            m_name = SaveManager.LoadOrGetDefault<string>(kPlayerNameKey, string.Empty, TELNELINGateway.instance.kSaveGameKey);
            m_gender = SaveManager.LoadOrGetDefault<string>(kPlayerGenderKey, string.Empty, TELNELINGateway.instance.kSaveGameKey);
            m_age = SaveManager.LoadOrGetDefault<int>(kPlayerAgeKey, 0, TELNELINGateway.instance.kSaveGameKey);

            m_currentEvents = SaveManager.LoadOrGetDefault<Dictionary<string, object>>(kCurrentEventsKey, new Dictionary<string, object>(), TELNELINGateway.instance.kSaveGameKey);

            m_lastActiveAt = SaveManager.LoadOrGetDefault<DateTime>(kLastActiveAtKey, default(DateTime), TELNELINGateway.instance.kSaveGameKey);
        }

        public static string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                SaveManager.Save(kPlayerNameKey, m_name, TELNELINGateway.instance.kSaveGameKey);

                Message m = new Message(MessageList.kNameFiltered);
                // Receivers of kNameFiltered are told the name is clean whenever it is set through
                // this property.
                m.AddParameter("Clean", true);
                MessageCenter.QueueMessage(m);
            }
        }

        public static void SetPlayerGender(bool isMale)
        {
            // Stored as text. IsPlayerMale is false both for "Female" and for the empty default
            // when no gender was saved.
            m_gender = (isMale) ? "Male" : "Female";
            SaveManager.Save(kPlayerGenderKey, m_gender, TELNELINGateway.instance.kSaveGameKey);
        }

        public static bool IsPlayerMale()
        {
            return m_gender == "Male";
        }

        public static int Age
        {
            get { return m_age; }
            set
            {
                m_age = value;
                SaveManager.Save(kPlayerAgeKey, m_age, TELNELINGateway.instance.kSaveGameKey);
            }
        }

        /// <summary>
        /// An existing event gets the new credit and progress and is marked active again. A new key
        /// gets a full record with empty actionPoints and uuid placeholders. The whole map is saved
        /// in either case.
        /// </summary>
        public static void UpdateEvent(string key, int credit, float progress, int numActionPoints)
        {
            if (m_currentEvents.ContainsKey(key))
            {
                // The cast assumes every stored entry is a dictionary, which holds because both
                // this method and InitializeCurrentEvents store dictionaries.
                Dictionary<string, object> ev = (Dictionary<string, object>)m_currentEvents[key];
                ev["accumulatedCredit"] = credit;
                ev["progress"] = progress;
                ev["active"] = true;
                m_currentEvents[key] = ev;
            }
            else
            {
                Dictionary<string, object> newEvent = new Dictionary<string, object>();
                newEvent.Add("eventId", key);
                newEvent.Add("accumulatedCredit", credit);
                newEvent.Add("progress", progress);
                newEvent.Add("active", true);
                newEvent.Add("actionPoints", string.Empty);
                newEvent.Add("uuid", string.Empty);
                m_currentEvents.Add(key, newEvent);
            }

            SaveManager.Save(kCurrentEventsKey, m_currentEvents, TELNELINGateway.instance.kSaveGameKey);
        }

        public static void SetEventCompleted(string key)
        {
            // Removing a key that is not present is allowed and still rewrites the saved map.
            m_currentEvents.Remove(key);
            SaveManager.Save(kCurrentEventsKey, m_currentEvents, TELNELINGateway.instance.kSaveGameKey);
        }

        public static TELNELIN.Model.CurrentEvent GetEventForKey(string key)
        {
            if (m_currentEvents.ContainsKey(key))
            {
                Dictionary<string, object> ev = (Dictionary<string, object>)m_currentEvents[key];
                // Uses the explicit conversion from the dictionary. Unknown keys fall through and
                // return null.
                TELNELIN.Model.CurrentEvent result = (CurrentEvent)ev;
                return result;
            }

            return null;
        }

        public static void InitializeCurrentEvents(Dictionary<string, TELNELIN.Model.CurrentEvent> dict)
        {
            // Replaces the whole map, so local events missing from dict are dropped and the saved
            // copy is overwritten.
            m_currentEvents = new Dictionary<string, object>();
            foreach (string key in dict.Keys)
            {
                Dictionary<string, object> ev = dict[key].Serialize();
                m_currentEvents.Add(key, ev);
            }

            SaveManager.Save(kCurrentEventsKey, m_currentEvents, TELNELINGateway.instance.kSaveGameKey);
        }

        /// <summary>
        /// Reads as default(DateTime) until first set if nothing was saved before.
        /// </summary>
        public static DateTime LastActiveAt
        {
            get { return m_lastActiveAt; }
            set
            {
                m_lastActiveAt = value;
                SaveManager.Save(kLastActiveAtKey, m_lastActiveAt, TELNELINGateway.instance.kSaveGameKey);
            }
        }
    }
}
