/*
 * Server self-description with a version string and a clock value. Deserialize converts both
 * through Extensions.Convert, and Serialize writes them back under the same keys.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// What the server says of itself: the oldest client it accepts and its clock.
  /// </summary>
  public class ServerInfo: IJson {

    /// <summary>
    /// Kept as text; nothing here compares it against a client version.
    /// </summary>
    public string minimumClientVersion { get; private set; }

    public DateTime time { get; private set; }

    public ServerInfo() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {
      minimumClientVersion = obj.ContainsKey("minimumClientVersion") ? (string) TELNELIN.Common.Extensions.Convert(obj["minimumClientVersion"], typeof(string)) : default(string);
      // A time sent without an offset is taken as UTC and comes back as local time, following
      // Extensions.Convert.
      time = obj.ContainsKey("time") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["time"], typeof(DateTime)) : default(DateTime);
    }

    public Dictionary<string, object> Serialize() 
    {
      return new Dictionary<string, object>() {{ "minimumClientVersion", minimumClientVersion},{ "time", time}};
    }

    public static explicit operator ServerInfo(Dictionary<string, object> data) 
    {
      ServerInfo ret = new ServerInfo();
      ret.Deserialize(data);
      return ret;
    }
  }
}
