/*
 * The record the location client reads and sends as the update body. Deserialize fills the four
 * fields through Extensions.Convert and leaves missing keys at null or DateTime.MinValue.
 * Serialize writes the same four keys back.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// The room a player is in.
  /// </summary>
  public class CurrentLocation: IJson {

    public string uuid { get; private set; }

    public string currentLocation { get; private set; }

    public DateTime createdAt { get; private set; }

    public DateTime updatedAt { get; private set; }

    public CurrentLocation() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {
      uuid = obj.ContainsKey("uuid") ? (string) TELNELIN.Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);
      // The room is kept as the raw string the server sends; no lookup against rooms happens here.
      currentLocation = obj.ContainsKey("currentLocation") ? (string) TELNELIN.Common.Extensions.Convert(obj["currentLocation"], typeof(string)) : default(string);
      // An absent timestamp stays DateTime.MinValue, so comparing with default(DateTime) tells
      // whether the server sent one.
      createdAt = obj.ContainsKey("createdAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["createdAt"], typeof(DateTime)) : default(DateTime);
      updatedAt = obj.ContainsKey("updatedAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["updatedAt"], typeof(DateTime)) : default(DateTime);
    }

    public Dictionary<string, object> Serialize() 
    {
      return new Dictionary<string, object>() {{ "uuid", uuid},{ "currentLocation", currentLocation},{ "createdAt", createdAt},{ "updatedAt", updatedAt}};
    }

    /// <summary>
    /// An explicit cast is required, e.g. (CurrentLocation)dict, which runs Deserialize on a fresh
    /// object.
    /// </summary>
    public static explicit operator CurrentLocation(Dictionary<string, object> data) 
    {
      CurrentLocation ret = new CurrentLocation();
      ret.Deserialize(data);
      return ret;
    }
  }
}
