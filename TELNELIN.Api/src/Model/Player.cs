/*
 * Holds a player record and converts it to and from a string-keyed dictionary of field values.
 * Deserialize reads each known key with the Convert extension and falls back to the type's default
 * when a key is absent. Serialize writes all twelve fields back under the same keys. The explicit
 * cast from a dictionary creates an instance and calls Deserialize, and ToString renders the
 * fields as a tab-indented listing.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model
{
  /// <summary>
  /// Player Object
  /// </summary>
  public class Player : IJson 
  { 
    /// <summary>
    /// Gets or Sets uuid
    /// </summary>
    public String uuid { get; private set; }
    /// <summary>
    /// Gets or Sets name
    /// </summary>
    public String name { get; private set; }
    /// <summary>
    /// Gets or Sets gender
    /// </summary>
    public String gender { get; private set; }
    /// <summary>
    /// Gets or Sets coppa
    /// </summary>
    public bool coppa { get; private set; }
    /// <summary>
    /// Gets or Sets age
    /// </summary>
    public int age { get; private set; }
    /// <summary>
    /// Gets or Sets lastActiveAt
    /// </summary>
    public DateTime lastActiveAt { get; private set; }
    /// <summary>
    /// Gets or Sets lastSpinAt
    /// </summary>
    public DateTime lastSpinAt { get; private set; }
    /// <summary>
    /// Gets or Sets fbScopeId
    /// </summary>
    public String fbScopeId { get; private set; }
    /// <summary>
    /// Gets or Sets faceBookToken
    /// </summary>
    public String faceBookToken { get; private set; }
    /// <summary>
    /// Gets or Sets gameCenterToken
    /// </summary>
    public String gameCenterToken { get; private set; }
    /// <summary>
    /// Gets or Sets createdAt
    /// </summary>
    public DateTime createdAt { get; private set; }
    /// <summary>
    /// Gets or Sets updatedAt
    /// </summary>
    public DateTime updatedAt { get; private set; }
    /// <summary>
    /// Leaves every field at its default; values are filled only by Deserialize, since the property
    /// setters are private.
    /// </summary>
    public Player() { }
    /// <summary>
    /// Overwrites every field: a key present in obj is converted to the property's type and cast,
    /// and a missing key resets the field, so reusing an instance never keeps values from a
    /// previous dictionary. A null obj fails at the first ContainsKey call.
    /// </summary>
    public void Deserialize(Dictionary<string, object> obj)
    {
      if (obj.ContainsKey("uuid"))
      {
          this.uuid =  (String) obj["uuid"].Convert(typeof(String))       ;
      }
      else
         this.uuid = null;
      if (obj.ContainsKey("name"))
      {
          this.name =  (String) obj["name"].Convert(typeof(String))       ;
      }
      else
         this.name = null;
      if (obj.ContainsKey("gender"))
      {
          this.gender =  (String) obj["gender"].Convert(typeof(String))       ;
      }
      else
         this.gender = null;
      // An absent coppa key yields false rather than leaving the previous value.
      if (obj.ContainsKey("coppa"))
      {
          this.coppa =  (bool) obj["coppa"].Convert(typeof(bool))       ;
      }
      else
         this.coppa = false;
      // An absent age reads as 0, which cannot be told apart from a stored age of 0.
      if (obj.ContainsKey("age"))
      {
          this.age =  (int) obj["age"].Convert(typeof(int))       ;
      }
      else
         this.age = 0;
      // Missing timestamps become default(DateTime), the minimum DateTime value, and Serialize
      // later writes that same value out for them.
      if (obj.ContainsKey("lastActiveAt"))
      {
          this.lastActiveAt =  (DateTime) obj["lastActiveAt"].Convert(typeof(DateTime))       ;
      }
      else
         this.lastActiveAt = default(DateTime);
      if (obj.ContainsKey("lastSpinAt"))
      {
          this.lastSpinAt =  (DateTime) obj["lastSpinAt"].Convert(typeof(DateTime))       ;
      }
      else
         this.lastSpinAt = default(DateTime);
      if (obj.ContainsKey("fbScopeId"))
      {
          this.fbScopeId =  (String) obj["fbScopeId"].Convert(typeof(String))       ;
      }
      else
         this.fbScopeId = null;
      if (obj.ContainsKey("faceBookToken"))
      {
          this.faceBookToken =  (String) obj["faceBookToken"].Convert(typeof(String))       ;
      }
      else
         this.faceBookToken = null;
      if (obj.ContainsKey("gameCenterToken"))
      {
          this.gameCenterToken =  (String) obj["gameCenterToken"].Convert(typeof(String))       ;
      }
      else
         this.gameCenterToken = null;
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
        /// Builds a new dictionary with one entry per field under the keys Deserialize reads;
        /// defaults such as null strings, 0 and default(DateTime) are written rather than omitted.
        /// </summary>
        public Dictionary<string, object> Serialize()
    {
      Dictionary<string, object> obj = new Dictionary<string, object>();
      obj.Add("uuid", this.uuid);
      obj.Add("name", this.name);
      obj.Add("gender", this.gender);
      obj.Add("coppa", this.coppa);
      obj.Add("age", this.age);
      obj.Add("lastActiveAt", this.lastActiveAt);
      obj.Add("lastSpinAt", this.lastSpinAt);
      obj.Add("fbScopeId", this.fbScopeId);
      obj.Add("faceBookToken", this.faceBookToken);
      obj.Add("gameCenterToken", this.gameCenterToken);
      obj.Add("createdAt", this.createdAt);
      obj.Add("updatedAt", this.updatedAt);
      return obj;
    }

    /// <summary>
    /// Produces a [Player] header line followed by one tab-indented name: value line per field; a
    /// null string field prints as an empty value, and dates use the default DateTime text form.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.AppendLine("[Player]");
      sb.Append("\tuuid: ").Append(this.uuid).AppendLine();
      sb.Append("\tname: ").Append(this.name).AppendLine();
      sb.Append("\tgender: ").Append(this.gender).AppendLine();
      sb.Append("\tcoppa: ").Append(this.coppa).AppendLine();
      sb.Append("\tage: ").Append(this.age).AppendLine();
      sb.Append("\tlastActiveAt: ").Append(this.lastActiveAt).AppendLine();
      sb.Append("\tlastSpinAt: ").Append(this.lastSpinAt).AppendLine();
      sb.Append("\tfbScopeId: ").Append(this.fbScopeId).AppendLine();
      sb.Append("\tfaceBookToken: ").Append(this.faceBookToken).AppendLine();
      sb.Append("\tgameCenterToken: ").Append(this.gameCenterToken).AppendLine();
      sb.Append("\tcreatedAt: ").Append(this.createdAt).AppendLine();
      sb.Append("\tupdatedAt: ").Append(this.updatedAt).AppendLine();
      return sb.ToString();
    }
    
    /// <summary>
    /// Explicit conversion so a parsed dictionary can be cast straight to Player; it is equivalent
    /// to new Player() followed by Deserialize(data).
    /// </summary>
    public static explicit operator Player (Dictionary<string, object> data){
        Player instance = new Player();
        instance.Deserialize(data);
        return instance;
    }
  }
  
}
