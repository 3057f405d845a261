/*
 * Three data models for JSON exchange, CurrentEvent, CurrentEventList and Device, each
 * implementing TELNELIN.Api.IJson in the same way. Deserialize reads a string-keyed dictionary and
 * converts each present key through Common.Extensions.Convert to its property type. Serialize
 * writes the same keys back, so both directions share one key set. Properties have private
 * setters, so outside code fills an instance only through Deserialize or the explicit cast from a
 * dictionary, which creates the object and calls Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TELNELIN.Model {
	
    public class CurrentEvent : TELNELIN.Api.IJson {
        /// <summary>
        /// Gets and Sets uuid
        /// </summary>
        public string uuid { get; private set; }
        /// <summary>
        /// Gets and Sets eventId
        /// </summary>
        public string eventId { get; private set; }
        /// <summary>
        /// Gets and Sets accumulatedCredit
        /// </summary>
        public int accumulatedCredit { get; private set; }
        /// <summary>
        /// Gets and Sets progress
        /// </summary>
        public float progress { get; private set; }
        /// <summary>
        /// Gets and Sets actionPoints
        /// </summary>
        public string actionPoints { get; private set; }
        /// <summary>
        /// Gets and Sets active
        /// </summary>
        public bool active { get; private set; }

        /// <summary>
        /// Each assignment runs on its own. A missing key resets that property to its type default
        /// (null, 0, 0f or false) rather than keeping the old value, so calling Deserialize again
        /// on a filled instance does not merge.
        /// </summary>
        public void Deserialize(Dictionary<string, object> obj) {
            this.uuid = obj.ContainsKey("uuid") ? (string)Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);
            this.eventId = obj.ContainsKey("eventId") ? (string)Common.Extensions.Convert(obj["eventId"], typeof(string)) : default(string);
            this.accumulatedCredit = obj.ContainsKey("accumulatedCredit") ? (int)Common.Extensions.Convert(obj["accumulatedCredit"], typeof(int)) : default(int);
            // The cast after Convert expects a boxed value of the requested type: progress is
            // requested as float and unboxed as float.
            this.progress = obj.ContainsKey("progress") ? (float)Common.Extensions.Convert(obj["progress"], typeof(float)) : default(float);
            this.actionPoints = obj.ContainsKey("actionPoints") ? (string)Common.Extensions.Convert(obj["actionPoints"], typeof(string)) : default(string);
            this.active = obj.ContainsKey("active") ? (bool)Common.Extensions.Convert(obj["active"], typeof(bool)) : default(bool);
        }

        /// <summary>
        /// Builds a new dictionary on each call with all six keys, defaults included. It uses the
        /// same names Deserialize reads, so Serialize followed by Deserialize restores the fields.
        /// </summary>
        public Dictionary<String, object> Serialize() {
            Dictionary<String, object> obj = new Dictionary<String, object>();
            obj.Add("uuid", this.uuid);
            obj.Add("eventId", this.eventId);
            obj.Add("accumulatedCredit", this.accumulatedCredit);
            obj.Add("progress", this.progress);
            obj.Add("actionPoints", this.actionPoints);
            obj.Add("active", this.active);
            return obj;
        }

        /// <summary>
        /// Writes a [CurrentEvent] header, then one tab-indented name: value line per property. A
        /// null string shows as nothing after the colon, and the float is formatted with the
        /// current culture.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendLine("[CurrentEvent]");
            sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
            sb.AppendLine("\teventId: " + Convert.ToString(eventId));
            sb.AppendLine("\taccumulatedCredit: " + Convert.ToString(accumulatedCredit));
            sb.AppendLine("\tprogress: " + Convert.ToString(progress));
            sb.AppendLine("\tactionPoints: " + Convert.ToString(actionPoints));
            sb.AppendLine("\tactive: " + Convert.ToString(active));

            return sb.ToString();
        }

        /// <summary>
        /// Builds an instance by creating it and calling Deserialize. A null dictionary fails at
        /// the first ContainsKey with a NullReferenceException.
        /// </summary>
        public static explicit operator CurrentEvent(Dictionary<string, object> data) {
            CurrentEvent ret = new CurrentEvent();
            ret.Deserialize(data);
            return ret;
        }
    }
	
    public class CurrentEventList : TELNELIN.Api.IJson {
        /// <summary>
        /// Gets and Sets currentEvents
        /// </summary>
        public List<CurrentEvent> currentEvents { get; private set; }
        /// <summary>
        /// Gets and Sets meta
        /// </summary>
        public ListMeta meta { get; private set; }

        /// <summary>
        /// Nested values go through the same Convert call, with List&lt;CurrentEvent&gt; and
        /// ListMeta as target types. A missing key leaves that property null rather than an empty
        /// list.
        /// </summary>
        public void Deserialize(Dictionary<string, object> obj) {
            this.currentEvents = obj.ContainsKey("currentEvents") ? (List<CurrentEvent>)Common.Extensions.Convert(obj["currentEvents"], typeof(List<CurrentEvent>)) : default(List<CurrentEvent>);
            this.meta = obj.ContainsKey("meta") ? (ListMeta)Common.Extensions.Convert(obj["meta"], typeof(ListMeta)) : default(ListMeta);
        }

        /// <summary>
        /// The list and meta objects are stored as they are; this method does not turn them into
        /// nested dictionaries.
        /// </summary>
        public Dictionary<String, object> Serialize() {
            Dictionary<String, object> obj = new Dictionary<String, object>();
            obj.Add("currentEvents", this.currentEvents);
            obj.Add("meta", this.meta);
            return obj;
        }

        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendLine("[CurrentEventList]");
            // Convert.ToString on the list prints whatever the list's ToString returns, not each
            // event.
            sb.AppendLine("\tcurrentEvents: " + Convert.ToString(currentEvents));
            sb.AppendLine("\tmeta: " + Convert.ToString(meta));

            return sb.ToString();
        }

        public static explicit operator CurrentEventList(Dictionary<string, object> data) {
            CurrentEventList ret = new CurrentEventList();
            ret.Deserialize(data);
            return ret;
        }
    }
	
    public class Device : TELNELIN.Api.IJson {
        /// <summary>
        /// Gets and Sets uuid
        /// </summary>
        public string uuid { get; private set; }
        /// <summary>
        /// Gets and Sets deviceId
        /// </summary>
        public string deviceId { get; private set; }
        /// <summary>
        /// Gets and Sets deviceOperatingSystem
        /// </summary>
        public string deviceOperatingSystem { get; private set; }
        /// <summary>
        /// Gets and Sets deviceVersion
        /// </summary>
        public string deviceVersion { get; private set; }
        /// <summary>
        /// Gets and Sets player
        /// </summary>
        public Player player { get; private set; }
        /// <summary>
        /// Gets and Sets createdAt
        /// </summary>
        public DateTime createdAt { get; private set; }
        /// <summary>
        /// Gets and Sets updatedAt
        /// </summary>
        public DateTime updatedAt { get; private set; }

        /// <summary>
        /// Besides strings, Device converts a nested Player and two DateTime values. A missing date
        /// key leaves DateTime.MinValue, the type's default.
        /// </summary>
        public void Deserialize(Dictionary<string, object> obj) {
            this.uuid = obj.ContainsKey("uuid") ? (string)Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);
            this.deviceId = obj.ContainsKey("deviceId") ? (string)Common.Extensions.Convert(obj["deviceId"], typeof(string)) : default(string);
            this.deviceOperatingSystem = obj.ContainsKey("deviceOperatingSystem") ? (string)Common.Extensions.Convert(obj["deviceOperatingSystem"], typeof(string)) : default(string);
            this.deviceVersion = obj.ContainsKey("deviceVersion") ? (string)Common.Extensions.Convert(obj["deviceVersion"], typeof(string)) : default(string);
            this.player = obj.ContainsKey("player") ? (Player)Common.Extensions.Convert(obj["player"], typeof(Player)) : default(Player);
            this.createdAt = obj.ContainsKey("createdAt") ? (DateTime)Common.Extensions.Convert(obj["createdAt"], typeof(DateTime)) : default(DateTime);
            this.updatedAt = obj.ContainsKey("updatedAt") ? (DateTime)Common.Extensions.Convert(obj["updatedAt"], typeof(DateTime)) : default(DateTime);
        }

        /// <summary>
        /// Adds all seven keys. The player and the two DateTime values go in as objects, leaving
        /// their encoding to whatever consumes the dictionary.
        /// </summary>
        public Dictionary<String, object> Serialize() {
            Dictionary<String, object> obj = new Dictionary<String, object>();
            obj.Add("uuid", this.uuid);
            obj.Add("deviceId", this.deviceId);
            obj.Add("deviceOperatingSystem", this.deviceOperatingSystem);
            obj.Add("deviceVersion", this.deviceVersion);
            obj.Add("player", this.player);
            obj.Add("createdAt", this.createdAt);
            obj.Add("updatedAt", this.updatedAt);
            return obj;
        }

        /// <summary>
        /// Dates are printed through Convert.ToString, so their text follows the current culture.
        /// The player line shows the result of that object's ToString, or nothing when it is null.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendLine("[Device]");
            sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
            sb.AppendLine("\tdeviceId: " + Convert.ToString(deviceId));
            sb.AppendLine("\tdeviceOperatingSystem: " + Convert.ToString(deviceOperatingSystem));
            sb.AppendLine("\tdeviceVersion: " + Convert.ToString(deviceVersion));
            sb.AppendLine("\tplayer: " + Convert.ToString(player));
            sb.AppendLine("\tcreatedAt: " + Convert.ToString(createdAt));
            sb.AppendLine("\tupdatedAt: " + Convert.ToString(updatedAt));

            return sb.ToString();
        }

        /// <summary>
        /// Same construction path as the other models: a new instance, then Deserialize on the
        /// given dictionary.
        /// </summary>
        public static explicit operator Device(Dictionary<string, object> data) {
            Device ret = new Device();
            ret.Deserialize(data);
            return ret;
        }
    }
    
}
