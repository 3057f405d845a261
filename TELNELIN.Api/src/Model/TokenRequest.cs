/*
 * Holds the five string fields of a token request and converts them to and from a dictionary keyed
 * by field name, with absent keys read as null. The explicit cast from a dictionary builds an
 * instance through Deserialize, and Serialize returns all five keys.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model
{
  /// <summary>
  /// TokenRequest
  /// </summary>
  public class TokenRequest : IJson 
  { 
    /// <summary>
    /// Gets or Sets grantType
    /// </summary>
    public String grantType { get; private set; }
    /// <summary>
    /// Gets or Sets clientId
    /// </summary>
    public String clientId { get; private set; }
    /// <summary>
    /// Gets or Sets clientSecret
    /// </summary>
    public String clientSecret { get; private set; }
    /// <summary>
    /// Gets or Sets deviceId
    /// </summary>
    public String deviceId { get; private set; }
    /// <summary>
    /// Gets or Sets refreshToken
    /// </summary>
    public String refreshToken { get; private set; }
    /// <summary>
    /// Creates a request with all fields null; the private setters leave Deserialize as the only
    /// way to populate it.
    /// </summary>
    public TokenRequest() { }
    /// <summary>
    /// Every property is a string, so each missing key resets its field to null, while present keys
    /// go through Convert to String.
    /// </summary>
    public void Deserialize(Dictionary<string, object> obj)
    {
      if (obj.ContainsKey("grantType"))
      {
          this.grantType =  (String) obj["grantType"].Convert(typeof(String))       ;
      }
      else
         this.grantType = null;
      if (obj.ContainsKey("clientId"))
      {
          this.clientId =  (String) obj["clientId"].Convert(typeof(String))       ;
      }
      else
         this.clientId = null;
      if (obj.ContainsKey("clientSecret"))
      {
          this.clientSecret =  (String) obj["clientSecret"].Convert(typeof(String))       ;
      }
      else
         this.clientSecret = null;
      if (obj.ContainsKey("deviceId"))
      {
          this.deviceId =  (String) obj["deviceId"].Convert(typeof(String))       ;
      }
      else
         this.deviceId = null;
      if (obj.ContainsKey("refreshToken"))
      {
          this.refreshToken =  (String) obj["refreshToken"].Convert(typeof(String))       ;
      }
      else
         this.refreshToken = null;
    }

        /// <summary>
        /// Emits all five keys into a new dictionary, with null values for unset fields.
        /// </summary>
        public Dictionary<string, object> Serialize()
    {
      Dictionary<string, object> obj = new Dictionary<string, object>();
      obj.Add("grantType", this.grantType);
      obj.Add("clientId", this.clientId);
      obj.Add("clientSecret", this.clientSecret);
      obj.Add("deviceId", this.deviceId);
      obj.Add("refreshToken", this.refreshToken);
      return obj;
    }

    /// <summary>
    /// Prints a [TokenRequest] header followed by one tab-indented line per field, with null fields
    /// shown as empty.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.AppendLine("[TokenRequest]");
      sb.Append("\tgrantType: ").Append(this.grantType).AppendLine();
      sb.Append("\tclientId: ").Append(this.clientId).AppendLine();
      sb.Append("\tclientSecret: ").Append(this.clientSecret).AppendLine();
      sb.Append("\tdeviceId: ").Append(this.deviceId).AppendLine();
      sb.Append("\trefreshToken: ").Append(this.refreshToken).AppendLine();
      return sb.ToString();
    }
    
    /// <summary>
    /// Explicit cast that constructs a TokenRequest and fills it from data via Deserialize.
    /// </summary>
    public static explicit operator TokenRequest (Dictionary<string, object> data){
        TokenRequest instance = new TokenRequest();
        instance.Deserialize(data);
        return instance;
    }
  }
  
}
