/*
 * Carries a receipt payload and the store it came from, as two strings, and converts them to and
 * from a string-keyed object dictionary. The explicit cast builds an instance through Deserialize,
 * which is the only member that sets the values.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;
using System.ComponentModel.DataAnnotations;

namespace TELNELIN.Model {
  public class ReceiptValidation: IJson {
    

    public ReceiptValidation() { }

    // properties
    public string receiptData { get; private set; }
    public string store { get; private set; }
    
    /// <summary>
    /// Both fields are reset on each call, and a missing key sets null, so a dictionary holding
    /// only store leaves receiptData null.
    /// </summary>
    public void Deserialize(Dictionary<string, System.Object> obj) {

    if (obj.ContainsKey("receiptData"))
    receiptData = (string) Extensions.Convert(obj["receiptData"], typeof(string));
    else
    receiptData = null;
    
    if (obj.ContainsKey("store"))
    store = (string) Extensions.Convert(obj["store"], typeof(string));
    else
    store = null;
    }
    public Dictionary<string, System.Object> Serialize() {
      return new Dictionary<string, System.Object>(){
        {"receiptData", 
        receiptData},
        
        {"store", 
        store}
        
      };
    }
    
    /// <summary>
    /// A null field prints as empty text after its label.
    /// </summary>
    public override string ToString() {
      var sb = new StringBuilder();
      sb.AppendLine("[ReceiptValidation]");
      sb.AppendLine("\treceiptData: " + Convert.ToString(receiptData));
      sb.AppendLine("\tstore: " + Convert.ToString(store));
      return sb.ToString();
    }
    
    public static explicit operator ReceiptValidation(Dictionary<string, System.Object> data)
    {
      ReceiptValidation ret = new ReceiptValidation();
      ret.Deserialize(data);
      return ret;
    }
    
  }
  
}
