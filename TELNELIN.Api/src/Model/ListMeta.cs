/*
 * Paging numbers of a list. Each field is converted from the parsed JSON number to int, and a
 * missing key gives 0.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// Paging metadata of a list.
  /// </summary>
  public class ListMeta: IJson {

    public int total { get; private set; }

    public int limit { get; private set; }

    public int offset { get; private set; }

    public ListMeta() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {
      // A parsed number such as long 25 becomes int 25 through ChangeType; a value above
      // int.MaxValue throws OverflowException instead of wrapping.
      total = obj.ContainsKey("total") ? (int) TELNELIN.Common.Extensions.Convert(obj["total"], typeof(int)) : default(int);
      limit = obj.ContainsKey("limit") ? (int) TELNELIN.Common.Extensions.Convert(obj["limit"], typeof(int)) : default(int);
      offset = obj.ContainsKey("offset") ? (int) TELNELIN.Common.Extensions.Convert(obj["offset"], typeof(int)) : default(int);
    }

    public Dictionary<string, object> Serialize() 
    {
      return new Dictionary<string, object>() {{ "total", total},{ "limit", limit},{ "offset", offset}};
    }

    public static explicit operator ListMeta(Dictionary<string, object> data) 
    {
      ListMeta ret = new ListMeta();
      ret.Deserialize(data);
      return ret;
    }
  }
}
