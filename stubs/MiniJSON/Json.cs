// Stand-in for the MiniJSON library (TELNELIN.MiniJSON.Json): parsing and writing handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace TELNELIN.MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Parses JSON text into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null.
        /// Returns null for text that is not JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return ToObject(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>
        /// Writes dictionaries, lists, strings, numbers, bools, enums (as numbers) and DateTime (ISO 8601) as JSON text.
        /// </summary>
        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object obj)
        {
            // Enums and chars go out as numbers here and DateTime as an ISO 8601 UTC string,
            // unlike MiniJSON, which writes an enum's name, a char as a one-character string and a
            // DateTime through its ToString().
            if (obj == null) w.WriteNullValue();
            else if (obj is string s) w.WriteStringValue(s);
            else if (obj is bool b) w.WriteBooleanValue(b);
            else if (obj is DateTime d) w.WriteStringValue(d.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
            else if (obj is Enum) w.WriteNumberValue(System.Convert.ToInt64(obj));
            else if (obj is float f) w.WriteNumberValue(f);
            else if (obj is double db) w.WriteNumberValue(db);
            else if (obj is decimal m) w.WriteNumberValue(m);
            else if (obj is IConvertible && obj.GetType().IsPrimitive) w.WriteNumberValue(System.Convert.ToInt64(obj));
            else if (obj is IDictionary dict)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (obj is IEnumerable list)
            {
                w.WriteStartArray();
                foreach (object item in list) Write(w, item);
                w.WriteEndArray();
            }
            else w.WriteStringValue(obj.ToString());
        }
    }
}
