/*
 * Holds a player's wallet numbers read from server JSON and writes them back out as a dictionary.
 * Setters are private, so values arrive only through Deserialize, called directly or through the
 * explicit cast. Serialize writes the same thirteen keys that Deserialize reads, so a round trip
 * turns missing keys into explicit zero, null or DateTime.MinValue entries.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;

namespace TELNELIN.Model {
  /// <summary>
  /// A player's wallet: currencies, energy and spirit as the server keeps them.
  /// </summary>
  public class Wallet: IJson {

    public string uuid { get; private set; }

    public int experience { get; private set; }

    public int softCurrency { get; private set; }

    public int hardCurrency { get; private set; }

    public int energy { get; private set; }

    /// <summary>
    /// A missing key leaves DateTime.MinValue here, and that value is the only sign that no time
    /// was sent.
    /// </summary>
    public DateTime nextEnergyAt { get; private set; }

    public int spirit { get; private set; }

    public int spiritRank { get; private set; }

    public int highestSpiritRankAchieved { get; private set; }

    public int clothingSocial { get; private set; }

    public int clothingSpirit { get; private set; }

    public DateTime createdAt { get; private set; }

    public DateTime updatedAt { get; private set; }

    /// <summary>
    /// Every field stays at its type default until Deserialize runs.
    /// </summary>
    public Wallet() {}

    /// <summary>
    /// Each call overwrites all thirteen fields, so a partial map clears the ones it leaves out:
    /// {"energy": 5} gives energy 5, softCurrency 0 and uuid null.
    /// </summary>
    public void Deserialize(Dictionary<string, object> obj) 
    {
      uuid = obj.ContainsKey("uuid") ? (string) TELNELIN.Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);
      experience = obj.ContainsKey("experience") ? (int) TELNELIN.Common.Extensions.Convert(obj["experience"], typeof(int)) : default(int);
      softCurrency = obj.ContainsKey("softCurrency") ? (int) TELNELIN.Common.Extensions.Convert(obj["softCurrency"], typeof(int)) : default(int);
      hardCurrency = obj.ContainsKey("hardCurrency") ? (int) TELNELIN.Common.Extensions.Convert(obj["hardCurrency"], typeof(int)) : default(int);
      energy = obj.ContainsKey("energy") ? (int) TELNELIN.Common.Extensions.Convert(obj["energy"], typeof(int)) : default(int);
      // Any conversion from the JSON value to DateTime is done by Extensions.Convert, not by this
      // class.
      nextEnergyAt = obj.ContainsKey("nextEnergyAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["nextEnergyAt"], typeof(DateTime)) : default(DateTime);
      spirit = obj.ContainsKey("spirit") ? (int) TELNELIN.Common.Extensions.Convert(obj["spirit"], typeof(int)) : default(int);
      spiritRank = obj.ContainsKey("spiritRank") ? (int) TELNELIN.Common.Extensions.Convert(obj["spiritRank"], typeof(int)) : default(int);
      highestSpiritRankAchieved = obj.ContainsKey("highestSpiritRankAchieved") ? (int) TELNELIN.Common.Extensions.Convert(obj["highestSpiritRankAchieved"], typeof(int)) : default(int);
      clothingSocial = obj.ContainsKey("clothingSocial") ? (int) TELNELIN.Common.Extensions.Convert(obj["clothingSocial"], typeof(int)) : default(int);
      clothingSpirit = obj.ContainsKey("clothingSpirit") ? (int) TELNELIN.Common.Extensions.Convert(obj["clothingSpirit"], typeof(int)) : default(int);
      createdAt = obj.ContainsKey("createdAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["createdAt"], typeof(DateTime)) : default(DateTime);
      updatedAt = obj.ContainsKey("updatedAt") ? (DateTime) TELNELIN.Common.Extensions.Convert(obj["updatedAt"], typeof(DateTime)) : default(DateTime);
    }

    public Dictionary<string, object> Serialize() 
    {
      // DateTime fields go in as DateTime values, so how they become text is left to whatever
      // serializes this dictionary.
      return new Dictionary<string, object>() {{ "uuid", uuid},{ "experience", experience},{ "softCurrency", softCurrency},{ "hardCurrency", hardCurrency},{ "energy", energy},{ "nextEnergyAt", nextEnergyAt},{ "spirit", spirit},{ "spiritRank", spiritRank},{ "highestSpiritRankAchieved", highestSpiritRankAchieved},{ "clothingSocial", clothingSocial},{ "clothingSpirit", clothingSpirit},{ "createdAt", createdAt},{ "updatedAt", updatedAt}};
    }

    /// <summary>
    /// Each cast builds a new Wallet; the source dictionary is only read, never kept.
    /// </summary>
    public static explicit operator Wallet(Dictionary<string, object> data) 
    {
      Wallet ret = new Wallet();
      ret.Deserialize(data);
      return ret;
    }
  }
}
