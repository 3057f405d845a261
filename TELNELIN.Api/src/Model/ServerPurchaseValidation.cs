/*
 * Wraps a single enabled flag that is read from and written to a string-keyed object dictionary;
 * the explicit cast creates an instance and fills it through Deserialize.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;
using System.ComponentModel.DataAnnotations;

namespace TELNELIN.Model {
  public class ServerPurchaseValidation: IJson {
    

    public ServerPurchaseValidation() { }

    // properties
    public bool enabled { get; private set; }
    
    /// <summary>
    /// A missing enabled key gives false, so an empty dictionary reads as disabled, the same as an
    /// explicit false.
    /// </summary>
    public void Deserialize(Dictionary<string, System.Object> obj) {

    if (obj.ContainsKey("enabled"))
    enabled = (bool) Extensions.Convert(obj["enabled"], typeof(bool));
    else
    enabled = false;
    }
    /// <summary>
    /// Always writes the enabled key, even when Deserialize filled it in by default.
    /// </summary>
    public Dictionary<string, System.Object> Serialize() {
      return new Dictionary<string, System.Object>(){
        {"enabled", 
        enabled}
        
      };
    }
    
    public override string ToString() {
      var sb = new StringBuilder();
      sb.AppendLine("[ServerPurchaseValidation]");
      sb.AppendLine("\tenabled: " + Convert.ToString(enabled));
      return sb.ToString();
    }
    
    public static explicit operator ServerPurchaseValidation(Dictionary<string, System.Object> data)
    {
      ServerPurchaseValidation ret = new ServerPurchaseValidation();
      ret.Deserialize(data);
      return ret;
    }
    
  }
  
}
