/*
 * Data model for a quest list: a uuid, five quest strings and creation and update times. It is
 * read from and written to a string-keyed dictionary. Deserialize sets all eight properties on
 * each call, using the value under each key or the type's default when the key is missing.
 * Serialize emits the same eight keys, so the output can be passed back to Deserialize.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// The private setters mean a QuestList changes only through Deserialize, either directly or
  /// through the explicit conversion.
  /// </summary>
  public class QuestList: IJson {
    
    public string uuid { get; private set; }

    public string questOne { get; private set; }

    public string questTwo { get; private set; }

    public string questThree { get; private set; }

    public string questFour { get; private set; }

    public string questFive { get; private set; }

    public DateTime createdAt { get; private set; }

    public DateTime updatedAt { get; private set; }

    public QuestList() {}

    public void Deserialize(Dictionary<string, object> obj) 
    {

      // For example, given {"uuid":"q1","questOne":"a"}, questTwo through questFive become null
      // and both timestamps become DateTime.MinValue.
      uuid = obj.ContainsKey("uuid") ? (string) TELNELIN.Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);

      questOne = obj.ContainsKey("questOne") ? (string) TELNELIN.Common.Extensions.Convert(obj["questOne"], typeof(string)) : default(string);

      questTwo = obj.ContainsKey("questTwo") ? (string) TELNELIN.Common.Extensions.Convert(obj["questTwo"], typeof(string)) : default(string);

      questThree = obj.ContainsKey("questThree") ? (string) TELNELIN.Common.Extensions.Convert(obj["questThree"], typeof(string)) : default(string);

      questFour = obj.ContainsKey("questFour") ? (string) TELNELIN.Common.Extensions.Convert(obj["questFour"], typeof(string)) : default(string);

      questFive = obj.ContainsKey("questFive") ? (string) TELNELIN.Common.Extensions.Convert(obj["questFive"], typeof(string)) : default(string);

      // Each value is converted with TELNELIN.Common.Extensions.Convert to DateTime; a missing key
      // falls back to default(DateTime).
      createdAt = obj.ContainsKey("createdAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["createdAt"], typeof(DateTime)) : default(DateTime);

      updatedAt = obj.ContainsKey("updatedAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["updatedAt"], typeof(DateTime)) : default(DateTime);
    }

    public Dictionary<string, object> Serialize() 
    {
      // Always contains all eight keys. Unset strings appear as null and unset times as
      // DateTime.MinValue.
      return new Dictionary<string, object>() {{ "uuid", uuid},{ "questOne", questOne},{ "questTwo", questTwo},{ "questThree", questThree},{ "questFour", questFour},{ "questFive", questFive},{ "createdAt", createdAt},{ "updatedAt", updatedAt}};
  }

  /// <summary>
  /// Writes one tab-indented "name: value" line per property under a "[QuestList]" header. A null
  /// string prints as nothing after the colon.
  /// </summary>
  public override string ToString() 
  {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("[QuestList]");
      sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
      sb.AppendLine("\tquestOne: " + Convert.ToString(questOne));
      sb.AppendLine("\tquestTwo: " + Convert.ToString(questTwo));
      sb.AppendLine("\tquestThree: " + Convert.ToString(questThree));
      sb.AppendLine("\tquestFour: " + Convert.ToString(questFour));
      sb.AppendLine("\tquestFive: " + Convert.ToString(questFive));
      sb.AppendLine("\tcreatedAt: " + Convert.ToString(createdAt));
      sb.AppendLine("\tupdatedAt: " + Convert.ToString(updatedAt));
      return sb.ToString();
    }

    /// <summary>
    /// Casting a dictionary builds a new QuestList and fills it through Deserialize.
    /// </summary>
    public static explicit operator QuestList(Dictionary<string, object> data) 
    {
      QuestList ret = new QuestList();
      ret.Deserialize(data);
      return ret;
    }
    

  

  }
}
