/*
 * Data model for a locked room, with a uuid, a game id and two timestamps, converted to and from a
 * string-keyed dictionary. Deserialize fills each property from its key through
 * TELNELIN.Common.Extensions.Convert. Serialize writes the same four keys back, so the two methods
 * round-trip the key names.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// The properties have private setters, so outside this class they change only through
  /// Deserialize or the explicit conversion.
  /// </summary>
  public class LockedRoom: IJson {
    
    public string uuid { get; private set; }

    public string gameId { get; private set; }

    public DateTime createdAt { get; private set; }

    public DateTime updatedAt { get; private set; }

    public LockedRoom() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {

      // Each key is optional; a missing key resets the property to its default instead of keeping
      // the previous value.
      uuid = obj.ContainsKey("uuid") ? (string) TELNELIN.Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);

      gameId = obj.ContainsKey("gameId") ? (string) TELNELIN.Common.Extensions.Convert(obj["gameId"], typeof(string)) : default(string);

      // A missing timestamp becomes default(DateTime), which is DateTime.MinValue, not null.
      createdAt = obj.ContainsKey("createdAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["createdAt"], typeof(DateTime)) : default(DateTime);

      updatedAt = obj.ContainsKey("updatedAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["updatedAt"], typeof(DateTime)) : default(DateTime);
    }

    public Dictionary<string, object> Serialize() 
    {
      // The returned dictionary holds the current values under the same keys that Deserialize
      // reads.
      return new Dictionary<string, object>() {{ "uuid", uuid},{ "gameId", gameId},{ "createdAt", createdAt},{ "updatedAt", updatedAt}};
  }

  public override string ToString() 
  {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("[LockedRoom]");
      sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
      sb.AppendLine("\tgameId: " + Convert.ToString(gameId));
      sb.AppendLine("\tcreatedAt: " + Convert.ToString(createdAt));
      sb.AppendLine("\tupdatedAt: " + Convert.ToString(updatedAt));
      return sb.ToString();
    }

    /// <summary>
    /// Lets a dictionary be cast to LockedRoom. The cast builds a new instance and fills it through
    /// Deserialize.
    /// </summary>
    public static explicit operator LockedRoom(Dictionary<string, object> data) 
    {
      LockedRoom ret = new LockedRoom();
      ret.Deserialize(data);
      return ret;
    }
    

  

  }
}
