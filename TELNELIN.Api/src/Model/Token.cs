/*
 * Carries the fields of an issued access token and maps them to and from a dictionary keyed by
 * field name. Present keys are converted to the property type, and absent ones are reset to null,
 * default(DateTime) or 0L. Serialize writes all six fields back under the same keys.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model
{
  /// <summary>
  /// Token
  /// </summary>
  public class Token : IJson 
  { 
    /// <summary>
    /// Gets or Sets accessToken
    /// </summary>
    public String accessToken { get; private set; }
    /// <summary>
    /// Gets or Sets tokenType
    /// </summary>
    public String tokenType { get; private set; }
    /// <summary>
    /// Gets or Sets scope
    /// </summary>
    public String scope { get; private set; }
    /// <summary>
    /// Gets or Sets refreshToken
    /// </summary>
    public String refreshToken { get; private set; }
    /// <summary>
    /// Gets or Sets expiresAt
    /// </summary>
    public DateTime expiresAt { get; private set; }
    /// <summary>
    /// Gets or Sets expiresIn
    /// </summary>
    public long expiresIn { get; private set; }
    public Token() { }
    /// <summary>
    /// Resets or converts all six properties on every call; string fields absent from obj become
    /// null.
    /// </summary>
    public void Deserialize(Dictionary<string, object> obj)
    {
      if (obj.ContainsKey("accessToken"))
      {
          this.accessToken =  (String) obj["accessToken"].Convert(typeof(String))       ;
      }
      else
         this.accessToken = null;
      if (obj.ContainsKey("tokenType"))
      {
          this.tokenType =  (String) obj["tokenType"].Convert(typeof(String))       ;
      }
      else
         this.tokenType = null;
      if (obj.ContainsKey("scope"))
      {
          this.scope =  (String) obj["scope"].Convert(typeof(String))       ;
      }
      else
         this.scope = null;
      if (obj.ContainsKey("refreshToken"))
      {
          this.refreshToken =  (String) obj["refreshToken"].Convert(typeof(String))       ;
      }
      else
         this.refreshToken = null;
      // expiresAt and expiresIn are read independently; nothing here derives one from the other,
      // so either may be missing while the other is set.
      if (obj.ContainsKey("expiresAt"))
      {
          this.expiresAt =  (DateTime) obj["expiresAt"].Convert(typeof(DateTime))       ;
      }
      else
         this.expiresAt = default(DateTime);
      // expiresIn is a long, so the absent case uses 0L.
      if (obj.ContainsKey("expiresIn"))
      {
          this.expiresIn =  (long) obj["expiresIn"].Convert(typeof(long))       ;
      }
      else
         this.expiresIn = 0L;
    }

        /// <summary>
        /// Returns a new dictionary holding every field, including nulls and default values, under
        /// the keys Deserialize expects.
        /// </summary>
        public Dictionary<string, object> Serialize()
    {
      Dictionary<string, object> obj = new Dictionary<string, object>();
      obj.Add("accessToken", this.accessToken);
      obj.Add("tokenType", this.tokenType);
      obj.Add("scope", this.scope);
      obj.Add("refreshToken", this.refreshToken);
      obj.Add("expiresAt", this.expiresAt);
      obj.Add("expiresIn", this.expiresIn);
      return obj;
    }

    /// <summary>
    /// Formats a [Token] header and one tab-indented line per field, with every field's text as
    /// stored.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.AppendLine("[Token]");
      sb.Append("\taccessToken: ").Append(this.accessToken).AppendLine();
      sb.Append("\ttokenType: ").Append(this.tokenType).AppendLine();
      sb.Append("\tscope: ").Append(this.scope).AppendLine();
      sb.Append("\trefreshToken: ").Append(this.refreshToken).AppendLine();
      sb.Append("\texpiresAt: ").Append(this.expiresAt).AppendLine();
      sb.Append("\texpiresIn: ").Append(this.expiresIn).AppendLine();
      return sb.ToString();
    }
    
    /// <summary>
    /// Cast helper: a new Token followed by Deserialize(data).
    /// </summary>
    public static explicit operator Token (Dictionary<string, object> data){
        Token instance = new Token();
        instance.Deserialize(data);
        return instance;
    }
  }
  
}
