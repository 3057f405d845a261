/*
 * Data model for a page of quests: a list of Quest and a ListMeta. Deserialize reads them from the
 * keys "quests" and "meta" through TELNELIN.Common.Extensions.Convert, and Serialize writes the
 * same keys back.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  public class QuestBaseList: IJson {

    ///<summary>
    ///My collection of quests
    ///</summary>
    public List<Quest> quests { get; private set; }

    ///<summary>
    ///List pagination metadata
    ///</summary>
    public ListMeta meta { get; private set; }

    public QuestBaseList() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {

      // A missing "quests" key leaves the list null, not empty.
      quests = obj.ContainsKey("quests") ? (List<Quest>) TELNELIN.Common.Extensions.Convert(obj["quests"], typeof(List<Quest>)) : default(List<Quest>);

      // A missing "meta" key leaves the metadata null.
      meta = obj.ContainsKey("meta") ? (ListMeta) TELNELIN.Common.Extensions.Convert(obj["meta"], typeof(ListMeta)) : default(ListMeta);
    }

    public Dictionary<string, object> Serialize() 
    {
      // Puts the list and meta objects into the dictionary as they are, without converting each
      // Quest to a dictionary.
      return new Dictionary<string, object>() {{ "quests", quests},{ "meta", meta}};
  }

  public override string ToString() 
  {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("[QuestBaseList]");
      sb.AppendLine("\tquests: " + Convert.ToString(quests));
      sb.AppendLine("\tmeta: " + Convert.ToString(meta));
      return sb.ToString();
    }

    /// <summary>
    /// Builds a new QuestBaseList from a dictionary by calling Deserialize.
    /// </summary>
    public static explicit operator QuestBaseList(Dictionary<string, object> data) 
    {
      QuestBaseList ret = new QuestBaseList();
      ret.Deserialize(data);
      return ret;
    }
    

  

  }
}
