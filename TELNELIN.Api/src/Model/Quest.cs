/*
 * Represents a quest record as nine privately set properties that are filled from, and written
 * back to, a dictionary of field values. Deserialize converts each key that is present and resets
 * the field to its type default when it is not. Serialize emits all nine keys, and the explicit
 * cast from a dictionary wraps construction plus Deserialize.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model
{
  /// <summary>
  /// Quest Object
  /// </summary>
  public class Quest : IJson 
  { 
    /// <summary>
    /// Gets or Sets uuid
    /// </summary>
    public String uuid { get; private set; }
    /// <summary>
    /// Gets or Sets questKey
    /// </summary>
    public String questKey { get; private set; }
    /// <summary>
    /// Gets or Sets questStatus
    /// </summary>
    public String questStatus { get; private set; }
    /// <summary>
    /// Gets or Sets taskProgress
    /// </summary>
    public int taskProgress { get; private set; }
    /// <summary>
    /// Gets or Sets startedAt
    /// </summary>
    public DateTime startedAt { get; private set; }
    /// <summary>
    /// Gets or Sets startedLastTaskAt
    /// </summary>
    public DateTime startedLastTaskAt { get; private set; }
    /// <summary>
    /// Gets or Sets taskCompletion
    /// </summary>
    public String taskCompletion { get; private set; }
    /// <summary>
    /// Gets or Sets createdAt
    /// </summary>
    public DateTime createdAt { get; private set; }
    /// <summary>
    /// Gets or Sets updatedAt
    /// </summary>
    public DateTime updatedAt { get; private set; }
    /// <summary>
    /// Creates an empty quest; only Deserialize can set the properties because their setters are
    /// private.
    /// </summary>
    public Quest() { }
    /// <summary>
    /// Assigns every property on each call, converting present keys and resetting absent ones, so
    /// no value survives from an earlier dictionary.
    /// </summary>
    public void Deserialize(Dictionary<string, object> obj)
    {
      // Each block follows the same pattern: ContainsKey guards the lookup, so a missing key never
      // throws KeyNotFoundException.
      if (obj.ContainsKey("uuid"))
      {
          this.uuid =  (String) obj["uuid"].Convert(typeof(String))       ;
      }
      else
         this.uuid = null;
      if (obj.ContainsKey("questKey"))
      {
          this.questKey =  (String) obj["questKey"].Convert(typeof(String))       ;
      }
      else
         this.questKey = null;
      if (obj.ContainsKey("questStatus"))
      {
          this.questStatus =  (String) obj["questStatus"].Convert(typeof(String))       ;
      }
      else
         this.questStatus = null;
      // A missing taskProgress becomes 0, which cannot be told apart from a stored 0.
      if (obj.ContainsKey("taskProgress"))
      {
          this.taskProgress =  (int) obj["taskProgress"].Convert(typeof(int))       ;
      }
      else
         this.taskProgress = 0;
      // Absent start times are set to default(DateTime) rather than left unchanged.
      if (obj.ContainsKey("startedAt"))
      {
          this.startedAt =  (DateTime) obj["startedAt"].Convert(typeof(DateTime))       ;
      }
      else
         this.startedAt = default(DateTime);
      if (obj.ContainsKey("startedLastTaskAt"))
      {
          this.startedLastTaskAt =  (DateTime) obj["startedLastTaskAt"].Convert(typeof(DateTime))       ;
      }
      else
         this.startedLastTaskAt = default(DateTime);
      // taskCompletion is kept as a string; no parsing of its content happens here.
      if (obj.ContainsKey("taskCompletion"))
      {
          this.taskCompletion =  (String) obj["taskCompletion"].Convert(typeof(String))       ;
      }
      else
         this.taskCompletion = null;
      if (obj.ContainsKey("createdAt"))
      {
          this.createdAt =  (DateTime) obj["createdAt"].Convert(typeof(DateTime))       ;
      }
      else
         this.createdAt = default(DateTime);
      if (obj.ContainsKey("updatedAt"))
      {
          this.updatedAt =  (DateTime) obj["updatedAt"].Convert(typeof(DateTime))       ;
      }
      else
         this.updatedAt = default(DateTime);
    }

        /// <summary>
        /// Writes all nine fields under the same keys Deserialize reads, including null strings and
        /// default dates, into a new dictionary on each call.
        /// </summary>
        public Dictionary<string, object> Serialize()
    {
      Dictionary<string, object> obj = new Dictionary<string, object>();
      obj.Add("uuid", this.uuid);
      obj.Add("questKey", this.questKey);
      obj.Add("questStatus", this.questStatus);
      obj.Add("taskProgress", this.taskProgress);
      obj.Add("startedAt", this.startedAt);
      obj.Add("startedLastTaskAt", this.startedLastTaskAt);
      obj.Add("taskCompletion", this.taskCompletion);
      obj.Add("createdAt", this.createdAt);
      obj.Add("updatedAt", this.updatedAt);
      return obj;
    }

    /// <summary>
    /// Lists the fields under a [Quest] header, one tab-indented line each; null strings appear as
    /// empty values.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.AppendLine("[Quest]");
      sb.Append("\tuuid: ").Append(this.uuid).AppendLine();
      sb.Append("\tquestKey: ").Append(this.questKey).AppendLine();
      sb.Append("\tquestStatus: ").Append(this.questStatus).AppendLine();
      sb.Append("\ttaskProgress: ").Append(this.taskProgress).AppendLine();
      sb.Append("\tstartedAt: ").Append(this.startedAt).AppendLine();
      sb.Append("\tstartedLastTaskAt: ").Append(this.startedLastTaskAt).AppendLine();
      sb.Append("\ttaskCompletion: ").Append(this.taskCompletion).AppendLine();
      sb.Append("\tcreatedAt: ").Append(this.createdAt).AppendLine();
      sb.Append("\tupdatedAt: ").Append(this.updatedAt).AppendLine();
      return sb.ToString();
    }
    
    /// <summary>
    /// Lets a dictionary be cast to Quest; it builds a fresh instance and deserializes into it.
    /// </summary>
    public static explicit operator Quest (Dictionary<string, object> data){
        Quest instance = new Quest();
        instance.Deserialize(data);
        return instance;
    }
  }
  
}
