/*
 * Data model for a page of locked rooms: a list of LockedRoom plus pagination metadata. It is
 * converted from a dictionary through TELNELIN.Common.Extensions.Convert and written back to one
 * under the keys "lockedRooms" and "meta".
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  public class LockedRoomList: IJson {

    ///<summary>
    ///My collection of lockedrooms
    ///</summary>
    public List<LockedRoom> lockedRooms { get; private set; }

    ///<summary>
    ///List pagination metadata
    ///</summary>
    public ListMeta meta { get; private set; }

    public LockedRoomList() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {

      // If "lockedRooms" is absent the list is null, not empty, so callers must check for null
      // before iterating.
      lockedRooms = obj.ContainsKey("lockedRooms") ? (List<LockedRoom>) TELNELIN.Common.Extensions.Convert(obj["lockedRooms"], typeof(List<LockedRoom>)) : default(List<LockedRoom>);

      meta = obj.ContainsKey("meta") ? (ListMeta) TELNELIN.Common.Extensions.Convert(obj["meta"], typeof(ListMeta)) : default(ListMeta);
    }

    public Dictionary<string, object> Serialize() 
    {
      // Puts the list and meta objects into the dictionary as they are, without converting each
      // LockedRoom to a dictionary.
      return new Dictionary<string, object>() {{ "lockedRooms", lockedRooms},{ "meta", meta}};
  }

  public override string ToString() 
  {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("[LockedRoomList]");
      sb.AppendLine("\tlockedRooms: " + Convert.ToString(lockedRooms));
      sb.AppendLine("\tmeta: " + Convert.ToString(meta));
      return sb.ToString();
    }

    /// <summary>
    /// Casting a dictionary creates a new list object and fills it through Deserialize.
    /// </summary>
    public static explicit operator LockedRoomList(Dictionary<string, object> data) 
    {
      LockedRoomList ret = new LockedRoomList();
      ret.Deserialize(data);
      return ret;
    }
    

  

  }
}
