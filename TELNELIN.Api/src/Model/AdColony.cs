/*
 * Holds a flat record of ad settings (a group, a cap and level, three reward probabilities, three
 * reward amounts, two enable flags and two timestamps) and converts it to and from a string-keyed
 * object dictionary. Deserialize fills every property from such a dictionary. Serialize builds one
 * back with the same thirteen keys, and the explicit cast creates an instance and runs Deserialize
 * on it. Since every setter is private, calling Deserialize, either directly or through the cast,
 * is the only way to change the values after construction. ToString writes one tab-indented line
 * per property.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;
using System.ComponentModel.DataAnnotations;

namespace TELNELIN.Model {
  public class AdColony: IJson {
    

    public AdColony() { }

    // properties
    public string group { get; private set; }
    public int cap { get; private set; }
    public int level { get; private set; }
    public float Coin_Probability { get; private set; }
    public float Gem_Probability { get; private set; }
    public float Energy_Probability { get; private set; }
    public bool Enable_Interstitial { get; private set; }
    public bool Enable_Reward { get; private set; }
    public int Coin_Amount { get; private set; }
    public int Gem_Amount { get; private set; }
    public int Energy_Amount { get; private set; }
    public DateTime createdAt { get; private set; }
    public DateTime updatedAt { get; private set; }
    
    /// <summary>
    /// Assigns every property on each call, either from its key or from a default, so a reused
    /// instance keeps none of its earlier values; a null dictionary throws at the first ContainsKey
    /// call.
    /// </summary>
    public void Deserialize(Dictionary<string, System.Object> obj) {

    if (obj.ContainsKey("group"))
    group = (string) Extensions.Convert(obj["group"], typeof(string));
    else
    group = null;
    
    // Each value passes through Extensions.Convert and is then cast; for the value-type properties
    // this cast is an unboxing, which throws InvalidCastException unless the returned object is
    // exactly that type.
    if (obj.ContainsKey("cap"))
    cap = (int) Extensions.Convert(obj["cap"], typeof(int));
    else
    cap = 0;
    
    if (obj.ContainsKey("level"))
    level = (int) Extensions.Convert(obj["level"], typeof(int));
    else
    level = 0;
    
    // A missing probability becomes 0, so an absent key and an explicit 0 look the same
    // afterwards.
    if (obj.ContainsKey("Coin_Probability"))
    Coin_Probability = (float) Extensions.Convert(obj["Coin_Probability"], typeof(float));
    else
    Coin_Probability = 0;
    
    if (obj.ContainsKey("Gem_Probability"))
    Gem_Probability = (float) Extensions.Convert(obj["Gem_Probability"], typeof(float));
    else
    Gem_Probability = 0;
    
    if (obj.ContainsKey("Energy_Probability"))
    Energy_Probability = (float) Extensions.Convert(obj["Energy_Probability"], typeof(float));
    else
    Energy_Probability = 0;
    
    if (obj.ContainsKey("Enable_Interstitial"))
    Enable_Interstitial = (bool) Extensions.Convert(obj["Enable_Interstitial"], typeof(bool));
    else
    Enable_Interstitial = false;
    
    if (obj.ContainsKey("Enable_Reward"))
    Enable_Reward = (bool) Extensions.Convert(obj["Enable_Reward"], typeof(bool));
    else
    Enable_Reward = false;
    
    if (obj.ContainsKey("Coin_Amount"))
    Coin_Amount = (int) Extensions.Convert(obj["Coin_Amount"], typeof(int));
    else
    Coin_Amount = 0;
    
    if (obj.ContainsKey("Gem_Amount"))
    Gem_Amount = (int) Extensions.Convert(obj["Gem_Amount"], typeof(int));
    else
    Gem_Amount = 0;
    
    if (obj.ContainsKey("Energy_Amount"))
    Energy_Amount = (int) Extensions.Convert(obj["Energy_Amount"], typeof(int));
    else
    Energy_Amount = 0;
    
    // Without the key, the timestamp is default(DateTime), 0001-01-01 00:00:00, which callers can
    // test for to tell an absent time.
    if (obj.ContainsKey("createdAt"))
    createdAt = (DateTime) Extensions.Convert(obj["createdAt"], typeof(DateTime));
    else
    createdAt = default(DateTime);
    
    if (obj.ContainsKey("updatedAt"))
    updatedAt = (DateTime) Extensions.Convert(obj["updatedAt"], typeof(DateTime));
    else
    updatedAt = default(DateTime);
    }
    /// <summary>
    /// Always emits all thirteen keys, defaults included, so a dictionary that was read without cap
    /// is written back with cap set to 0; the values are the raw boxed properties.
    /// </summary>
    public Dictionary<string, System.Object> Serialize() {
      return new Dictionary<string, System.Object>(){
        {"group", 
        group},
        
        {"cap", 
        cap},
        
        {"level", 
        level},
        
        {"Coin_Probability", 
        Coin_Probability},
        
        {"Gem_Probability", 
        Gem_Probability},
        
        {"Energy_Probability", 
        Energy_Probability},
        
        {"Enable_Interstitial", 
        Enable_Interstitial},
        
        {"Enable_Reward", 
        Enable_Reward},
        
        {"Coin_Amount", 
        Coin_Amount},
        
        {"Gem_Amount", 
        Gem_Amount},
        
        {"Energy_Amount", 
        Energy_Amount},
        
        {"createdAt", 
        createdAt},
        
        {"updatedAt", 
        updatedAt}
        
      };
    }
    
    /// <summary>
    /// Convert.ToString uses the current culture, so floats and dates may print differently per
    /// machine, such as 0.5 as 0,5; a null group prints as nothing after its label.
    /// </summary>
    public override string ToString() {
      var sb = new StringBuilder();
      sb.AppendLine("[AdColony]");
      sb.AppendLine("\tgroup: " + Convert.ToString(group));
      sb.AppendLine("\tcap: " + Convert.ToString(cap));
      sb.AppendLine("\tlevel: " + Convert.ToString(level));
      sb.AppendLine("\tCoin_Probability: " + Convert.ToString(Coin_Probability));
      sb.AppendLine("\tGem_Probability: " + Convert.ToString(Gem_Probability));
      sb.AppendLine("\tEnergy_Probability: " + Convert.ToString(Energy_Probability));
      sb.AppendLine("\tEnable_Interstitial: " + Convert.ToString(Enable_Interstitial));
      sb.AppendLine("\tEnable_Reward: " + Convert.ToString(Enable_Reward));
      sb.AppendLine("\tCoin_Amount: " + Convert.ToString(Coin_Amount));
      sb.AppendLine("\tGem_Amount: " + Convert.ToString(Gem_Amount));
      sb.AppendLine("\tEnergy_Amount: " + Convert.ToString(Energy_Amount));
      sb.AppendLine("\tcreatedAt: " + Convert.ToString(createdAt));
      sb.AppendLine("\tupdatedAt: " + Convert.ToString(updatedAt));
      return sb.ToString();
    }
    
    public static explicit operator AdColony(Dictionary<string, System.Object> data)
    {
      AdColony ret = new AdColony();
      ret.Deserialize(data);
      return ret;
    }
    
  }
  
}
