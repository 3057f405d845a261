/*
 * Holds one item record and maps it to and from the dictionary form of JSON. Deserialize reads
 * each known key through Extensions.Convert and leaves a missing key at its default: null for
 * strings, DateTime.MinValue for dates. Serialize writes all five keys back, with dates as
 * DateTime values. Setters are private, so only Deserialize fills the object, including through
 * the conversion from a dictionary.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// One item a player holds.
  /// </summary>
  public class CurrentItem: IJson {

    public string uuid { get; private set; }

    public string itemId { get; private set; }

    public string status { get; private set; }

    public DateTime createdAt { get; private set; }

    public DateTime updatedAt { get; private set; }

    public CurrentItem() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {
      // A key present with a null value also yields null, because Convert returns null for
      // reference types.
      uuid = obj.ContainsKey("uuid") ? (string) TELNELIN.Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);
      itemId = obj.ContainsKey("itemId") ? (string) TELNELIN.Common.Extensions.Convert(obj["itemId"], typeof(string)) : default(string);
      status = obj.ContainsKey("status") ? (string) TELNELIN.Common.Extensions.Convert(obj["status"], typeof(string)) : default(string);
      createdAt = obj.ContainsKey("createdAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["createdAt"], typeof(DateTime)) : default(DateTime);
      updatedAt = obj.ContainsKey("updatedAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["updatedAt"], typeof(DateTime)) : default(DateTime);
    }

    public Dictionary<string, object> Serialize() 
    {
      return new Dictionary<string, object>() {{ "uuid", uuid},{ "itemId", itemId},{ "status", status},{ "createdAt", createdAt},{ "updatedAt", updatedAt}};
    }

    /// <summary>
    /// Implicit, unlike the other models here, so a dictionary can be assigned to a CurrentItem
    /// without a cast.
    /// </summary>
    public static implicit operator CurrentItem(Dictionary<string, object> data) 
    {
      CurrentItem ret = new CurrentItem();
      ret.Deserialize(data);
      return ret;
    }
  }
}
