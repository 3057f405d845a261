/*
 * One page of items plus its ListMeta. Deserialize builds the list item by item through
 * Extensions.Convert, which calls CurrentItem.Deserialize on each element. Serialize hands back
 * the list and the meta object themselves, not dictionaries.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// One page of a player's items plus the paging metadata for the list.
  /// </summary>
  public class CurrentItemList: IJson {

    public List<CurrentItem> currentItems { get; private set; }

    public ListMeta meta { get; private set; }

    public CurrentItemList() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {
      // A missing "currentItems" key leaves the list null rather than empty, so readers must check
      // for null before iterating.
      currentItems = obj.ContainsKey("currentItems") ? (List<CurrentItem>) TELNELIN.Common.Extensions.Convert(obj["currentItems"], typeof(List<CurrentItem>)) : default(List<CurrentItem>);
      meta = obj.ContainsKey("meta") ? (ListMeta) TELNELIN.Common.Extensions.Convert(obj["meta"], typeof(ListMeta)) : default(ListMeta);
    }

    public Dictionary<string, object> Serialize() 
    {
      return new Dictionary<string, object>() {{ "currentItems", currentItems},{ "meta", meta}};
    }

    public static explicit operator CurrentItemList(Dictionary<string, object> data) 
    {
      CurrentItemList ret = new CurrentItemList();
      ret.Deserialize(data);
      return ret;
    }
  }
}
