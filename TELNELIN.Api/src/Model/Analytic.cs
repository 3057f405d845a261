/*
 * Moves an analytics event between a loosely typed key/value dictionary and typed properties, and
 * prints it for debugging. Deserialize reads each of the forty-one keys through Extensions.Convert
 * into a property with a private setter. Serialize writes the same keys back into a new
 * dictionary, and ToString lists them as text. The three methods and the property list keep the
 * same field order and the same literal key names, and only that repetition ties them together.
 * Adding or renaming a field means editing the property, its Deserialize block, its Serialize
 * entry and its ToString line, or the round trip quietly drops or renames it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELNELIN.Common;
using System.ComponentModel.DataAnnotations;

namespace TELNELIN.Model {
  /// <summary>
  /// Event record for analytics. Every property has a private setter, so after construction the
  /// values come only from Deserialize or the explicit cast from a dictionary.
  /// </summary>
  public class Analytic: IJson {
    

    /// <summary>
    /// A new instance keeps the type defaults (null strings, zero numbers, default DateTime) until
    /// Deserialize is called.
    /// </summary>
    public Analytic() { }

    // properties
    public string method { get; private set; }
    /// <summary>
    /// context, action, type and message, like most fields here, are plain strings with no length,
    /// format or allowed-value check in this class, so whatever Extensions.Convert returns is
    /// stored as is.
    /// </summary>
    public string context { get; private set; }
    public string action { get; private set; }
    public string type { get; private set; }
    public string message { get; private set; }
    /// <summary>
    /// level is the only int property. Every other number is either a float or kept as a string.
    /// </summary>
    public int level { get; private set; }
    public string currency { get; private set; }
    public float amount { get; private set; }
    /// <summary>
    /// amount and balance are independent values. Nothing here checks that balance reflects amount,
    /// or that either is non-negative.
    /// </summary>
    public float balance { get; private set; }
    public string locale { get; private set; }
    public string result { get; private set; }
    public string score { get; private set; }
    public string gold { get; private set; }
    public string silver { get; private set; }
    public string gems { get; private set; }
    public string location { get; private set; }
    /// <summary>
    /// user_id, device_id and player_id are separate strings that this class never links or
    /// compares, so an event may carry any mix of them or none.
    /// </summary>
    public string user_id { get; private set; }
    public string device_id { get; private set; }
    public string item_count { get; private set; }
    /// <summary>
    /// os_version is text, so an ordinal string comparison of two versions would put "10" before
    /// "9". Ordering versions needs parsing first.
    /// </summary>
    public string os_version { get; private set; }
    public string subtype { get; private set; }
    public string player_id { get; private set; }
    public string item_id { get; private set; }
    public float amount_paid { get; private set; }
    public string elapsed_time { get; private set; }
    public string user_id_domain { get; private set; }
    /// <summary>
    /// page_url and target_url are stored as given, with no validation as URIs.
    /// </summary>
    public string page_url { get; private set; }
    public string button_pressed { get; private set; }
    public string from_location { get; private set; }
    public string to_location { get; private set; }
    public string target_url { get; private set; }
    /// <summary>
    /// app_version has the same text-only ordering as os_version.
    /// </summary>
    public string app_version { get; private set; }
    public string player_name { get; private set; }
    public string birth_date { get; private set; }
    public string device_id_type { get; private set; }
    public string geo_country { get; private set; }
    /// <summary>
    /// ip_address is kept as a string and is never parsed into an address type here.
    /// </summary>
    public string ip_address { get; private set; }
    public string is_jailbroken { get; private set; }
    public string os_type { get; private set; }
    /// <summary>
    /// createdAt and updatedAt are the only DateTime properties, and the only ones whose absent
    /// value is not null or zero.
    /// </summary>
    public DateTime createdAt { get; private set; }
    public DateTime updatedAt { get; private set; }
    
    /// <summary>
    /// Every property is reassigned on each call, so reusing an instance never leaves stale values.
    /// A key that is absent resets its property to the default.
    /// </summary>
    public void Deserialize(Dictionary<string, System.Object> obj) {

    // Only key presence is checked. A key that is present but holds null is still passed to
    // Extensions.Convert, and the result depends on that helper.
    if (obj.ContainsKey("method"))
    method = (string) Extensions.Convert(obj["method"], typeof(string));
    else
    method = null;
    
    // Each block has the same shape: test for the key, convert on a hit, otherwise write the
    // default. Because every branch assigns, the order of these blocks does not change the result.
    if (obj.ContainsKey("context"))
    context = (string) Extensions.Convert(obj["context"], typeof(string));
    else
    context = null;
    
    if (obj.ContainsKey("action"))
    action = (string) Extensions.Convert(obj["action"], typeof(string));
    else
    action = null;
    
    if (obj.ContainsKey("type"))
    type = (string) Extensions.Convert(obj["type"], typeof(string));
    else
    type = null;
    
    if (obj.ContainsKey("message"))
    message = (string) Extensions.Convert(obj["message"], typeof(string));
    else
    message = null;
    
    // Numeric fields fall back to 0 when absent, so a missing key and an explicit zero look the
    // same afterwards.
    if (obj.ContainsKey("level"))
    level = (int) Extensions.Convert(obj["level"], typeof(int));
    else
    level = 0;
    
    // currency is read independently of amount. A payload with an amount but no currency key
    // leaves currency null while amount keeps its value.
    if (obj.ContainsKey("currency"))
    currency = (string) Extensions.Convert(obj["currency"], typeof(string));
    else
    currency = null;
    
    // Money-like values such as amount, balance and amount_paid are float here, so large or
    // fractional amounts can lose precision on the round trip.
    if (obj.ContainsKey("amount"))
    amount = (float) Extensions.Convert(obj["amount"], typeof(float));
    else
    amount = 0;
    
    // The (float) cast unboxes the object that Extensions.Convert returns, so it succeeds only
    // when that object is a boxed float. A boxed double or int would throw InvalidCastException
    // here instead of converting.
    if (obj.ContainsKey("balance"))
    balance = (float) Extensions.Convert(obj["balance"], typeof(float));
    else
    balance = 0;
    
    if (obj.ContainsKey("locale"))
    locale = (string) Extensions.Convert(obj["locale"], typeof(string));
    else
    locale = null;
    
    if (obj.ContainsKey("result"))
    result = (string) Extensions.Convert(obj["result"], typeof(string));
    else
    result = null;
    
    // score, gold, silver, gems and item_count are kept as strings even though they read like
    // numbers. They are converted and serialized as strings, so changing them to numeric types
    // changes the wire format.
    if (obj.ContainsKey("score"))
    score = (string) Extensions.Convert(obj["score"], typeof(string));
    else
    score = null;
    
    // For example, a gold value of "10" round-trips as the text "10", not the number 10, and this
    // class does no arithmetic on it.
    if (obj.ContainsKey("gold"))
    gold = (string) Extensions.Convert(obj["gold"], typeof(string));
    else
    gold = null;
    
    if (obj.ContainsKey("silver"))
    silver = (string) Extensions.Convert(obj["silver"], typeof(string));
    else
    silver = null;
    
    if (obj.ContainsKey("gems"))
    gems = (string) Extensions.Convert(obj["gems"], typeof(string));
    else
    gems = null;
    
    if (obj.ContainsKey("location"))
    location = (string) Extensions.Convert(obj["location"], typeof(string));
    else
    location = null;
    
    if (obj.ContainsKey("user_id"))
    user_id = (string) Extensions.Convert(obj["user_id"], typeof(string));
    else
    user_id = null;
    
    if (obj.ContainsKey("device_id"))
    device_id = (string) Extensions.Convert(obj["device_id"], typeof(string));
    else
    device_id = null;
    
    if (obj.ContainsKey("item_count"))
    item_count = (string) Extensions.Convert(obj["item_count"], typeof(string));
    else
    item_count = null;
    
    if (obj.ContainsKey("os_version"))
    os_version = (string) Extensions.Convert(obj["os_version"], typeof(string));
    else
    os_version = null;
    
    if (obj.ContainsKey("subtype"))
    subtype = (string) Extensions.Convert(obj["subtype"], typeof(string));
    else
    subtype = null;
    
    if (obj.ContainsKey("player_id"))
    player_id = (string) Extensions.Convert(obj["player_id"], typeof(string));
    else
    player_id = null;
    
    if (obj.ContainsKey("item_id"))
    item_id = (string) Extensions.Convert(obj["item_id"], typeof(string));
    else
    item_id = null;
    
    // amount_paid goes through the same float unboxing as amount and balance, so it throws the
    // same InvalidCastException when the converted value is not a float.
    if (obj.ContainsKey("amount_paid"))
    amount_paid = (float) Extensions.Convert(obj["amount_paid"], typeof(float));
    else
    amount_paid = 0;
    
    if (obj.ContainsKey("elapsed_time"))
    elapsed_time = (string) Extensions.Convert(obj["elapsed_time"], typeof(string));
    else
    elapsed_time = null;
    
    if (obj.ContainsKey("user_id_domain"))
    user_id_domain = (string) Extensions.Convert(obj["user_id_domain"], typeof(string));
    else
    user_id_domain = null;
    
    if (obj.ContainsKey("page_url"))
    page_url = (string) Extensions.Convert(obj["page_url"], typeof(string));
    else
    page_url = null;
    
    if (obj.ContainsKey("button_pressed"))
    button_pressed = (string) Extensions.Convert(obj["button_pressed"], typeof(string));
    else
    button_pressed = null;
    
    if (obj.ContainsKey("from_location"))
    from_location = (string) Extensions.Convert(obj["from_location"], typeof(string));
    else
    from_location = null;
    
    if (obj.ContainsKey("to_location"))
    to_location = (string) Extensions.Convert(obj["to_location"], typeof(string));
    else
    to_location = null;
    
    if (obj.ContainsKey("target_url"))
    target_url = (string) Extensions.Convert(obj["target_url"], typeof(string));
    else
    target_url = null;
    
    if (obj.ContainsKey("app_version"))
    app_version = (string) Extensions.Convert(obj["app_version"], typeof(string));
    else
    app_version = null;
    
    if (obj.ContainsKey("player_name"))
    player_name = (string) Extensions.Convert(obj["player_name"], typeof(string));
    else
    player_name = null;
    
    // birth_date is requested as typeof(string), unlike createdAt and updatedAt below, so it keeps
    // whatever text form it arrived in and is never turned into a DateTime.
    if (obj.ContainsKey("birth_date"))
    birth_date = (string) Extensions.Convert(obj["birth_date"], typeof(string));
    else
    birth_date = null;
    
    if (obj.ContainsKey("device_id_type"))
    device_id_type = (string) Extensions.Convert(obj["device_id_type"], typeof(string));
    else
    device_id_type = null;
    
    if (obj.ContainsKey("geo_country"))
    geo_country = (string) Extensions.Convert(obj["geo_country"], typeof(string));
    else
    geo_country = null;
    
    if (obj.ContainsKey("ip_address"))
    ip_address = (string) Extensions.Convert(obj["ip_address"], typeof(string));
    else
    ip_address = null;
    
    // is_jailbroken is a string, not a bool, so Serialize emits it as text, and any test on it is
    // a string comparison that is case-sensitive with ==.
    if (obj.ContainsKey("is_jailbroken"))
    is_jailbroken = (string) Extensions.Convert(obj["is_jailbroken"], typeof(string));
    else
    is_jailbroken = null;
    
    // os_type is the last string field. Only the two timestamps after it are converted to
    // DateTime.
    if (obj.ContainsKey("os_type"))
    os_type = (string) Extensions.Convert(obj["os_type"], typeof(string));
    else
    os_type = null;
    
    // An absent timestamp becomes default(DateTime) (year 1), not null. Callers can't tell a
    // missing timestamp from a real one without checking against that default.
    if (obj.ContainsKey("createdAt"))
    createdAt = (DateTime) Extensions.Convert(obj["createdAt"], typeof(DateTime));
    else
    createdAt = default(DateTime);
    
    // updatedAt is read on its own. Nothing checks that it is not earlier than createdAt, and
    // either one may be set while the other stays at its default.
    if (obj.ContainsKey("updatedAt"))
    updatedAt = (DateTime) Extensions.Convert(obj["updatedAt"], typeof(DateTime));
    else
    updatedAt = default(DateTime);
    }
    /// <summary>
    /// Every key is always emitted, including null strings and default numbers and dates. The key
    /// names must match those read in Deserialize for a round trip to keep its values.
    /// </summary>
    public Dictionary<string, System.Object> Serialize() {
      // The collection initializer calls Add for each pair, so a repeated key would throw
      // ArgumentException the first time Serialize runs. A new dictionary is built on every call,
      // so adding or removing keys in it leaves this instance unchanged.
      return new Dictionary<string, System.Object>(){
        {"method", 
        method},
        
        {"context", 
        context},
        
        {"action", 
        action},
        
        {"type", 
        type},
        
        {"message", 
        message},
        
        {"level", 
        level},
        
        {"currency", 
        currency},
        
        {"amount", 
        amount},
        
        {"balance", 
        balance},
        
        {"locale", 
        locale},
        
        {"result", 
        result},
        
        {"score", 
        score},
        
        {"gold", 
        gold},
        
        {"silver", 
        silver},
        
        {"gems", 
        gems},
        
        {"location", 
        location},
        
        {"user_id", 
        user_id},
        
        {"device_id", 
        device_id},
        
        {"item_count", 
        item_count},
        
        {"os_version", 
        os_version},
        
        {"subtype", 
        subtype},
        
        {"player_id", 
        player_id},
        
        {"item_id", 
        item_id},
        
        {"amount_paid", 
        amount_paid},
        
        {"elapsed_time", 
        elapsed_time},
        
        {"user_id_domain", 
        user_id_domain},
        
        {"page_url", 
        page_url},
        
        {"button_pressed", 
        button_pressed},
        
        {"from_location", 
        from_location},
        
        {"to_location", 
        to_location},
        
        {"target_url", 
        target_url},
        
        {"app_version", 
        app_version},
        
        {"player_name", 
        player_name},
        
        {"birth_date", 
        birth_date},
        
        {"device_id_type", 
        device_id_type},
        
        {"geo_country", 
        geo_country},
        
        {"ip_address", 
        ip_address},
        
        {"is_jailbroken", 
        is_jailbroken},
        
        {"os_type", 
        os_type},
        
        {"createdAt", 
        createdAt},
        
        {"updatedAt", 
        updatedAt}
        
      };
    }
    
    /// <summary>
    /// Debug text, one tab-indented "name: value" line per field. Convert.ToString turns null
    /// strings into an empty string, so unset and empty values print alike.
    /// </summary>
    public override string ToString() {
      // The header line comes first, then one line per field in declaration order.
      var sb = new StringBuilder();
      sb.AppendLine("[Analytic]");
      sb.AppendLine("\tmethod: " + Convert.ToString(method));
      sb.AppendLine("\tcontext: " + Convert.ToString(context));
      sb.AppendLine("\taction: " + Convert.ToString(action));
      sb.AppendLine("\ttype: " + Convert.ToString(type));
      sb.AppendLine("\tmessage: " + Convert.ToString(message));
      sb.AppendLine("\tlevel: " + Convert.ToString(level));
      sb.AppendLine("\tcurrency: " + Convert.ToString(currency));
      // Convert.ToString formats floats, ints and DateTimes with the current culture, so the same
      // object can print differently on machines with different settings. For example, an amount
      // of 1.5 prints as "1,5" under a culture with a comma decimal separator.
      sb.AppendLine("\tamount: " + Convert.ToString(amount));
      sb.AppendLine("\tbalance: " + Convert.ToString(balance));
      sb.AppendLine("\tlocale: " + Convert.ToString(locale));
      sb.AppendLine("\tresult: " + Convert.ToString(result));
      sb.AppendLine("\tscore: " + Convert.ToString(score));
      sb.AppendLine("\tgold: " + Convert.ToString(gold));
      sb.AppendLine("\tsilver: " + Convert.ToString(silver));
      sb.AppendLine("\tgems: " + Convert.ToString(gems));
      sb.AppendLine("\tlocation: " + Convert.ToString(location));
      sb.AppendLine("\tuser_id: " + Convert.ToString(user_id));
      sb.AppendLine("\tdevice_id: " + Convert.ToString(device_id));
      sb.AppendLine("\titem_count: " + Convert.ToString(item_count));
      sb.AppendLine("\tos_version: " + Convert.ToString(os_version));
      sb.AppendLine("\tsubtype: " + Convert.ToString(subtype));
      sb.AppendLine("\tplayer_id: " + Convert.ToString(player_id));
      sb.AppendLine("\titem_id: " + Convert.ToString(item_id));
      sb.AppendLine("\tamount_paid: " + Convert.ToString(amount_paid));
      sb.AppendLine("\telapsed_time: " + Convert.ToString(elapsed_time));
      sb.AppendLine("\tuser_id_domain: " + Convert.ToString(user_id_domain));
      sb.AppendLine("\tpage_url: " + Convert.ToString(page_url));
      sb.AppendLine("\tbutton_pressed: " + Convert.ToString(button_pressed));
      sb.AppendLine("\tfrom_location: " + Convert.ToString(from_location));
      sb.AppendLine("\tto_location: " + Convert.ToString(to_location));
      sb.AppendLine("\ttarget_url: " + Convert.ToString(target_url));
      sb.AppendLine("\tapp_version: " + Convert.ToString(app_version));
      sb.AppendLine("\tplayer_name: " + Convert.ToString(player_name));
      sb.AppendLine("\tbirth_date: " + Convert.ToString(birth_date));
      sb.AppendLine("\tdevice_id_type: " + Convert.ToString(device_id_type));
      sb.AppendLine("\tgeo_country: " + Convert.ToString(geo_country));
      sb.AppendLine("\tip_address: " + Convert.ToString(ip_address));
      sb.AppendLine("\tis_jailbroken: " + Convert.ToString(is_jailbroken));
      sb.AppendLine("\tos_type: " + Convert.ToString(os_type));
      // default(DateTime) prints as midnight of 1 January, year 1, in the current culture's date
      // format. That is how an absent timestamp shows up in this dump.
      sb.AppendLine("\tcreatedAt: " + Convert.ToString(createdAt));
      sb.AppendLine("\tupdatedAt: " + Convert.ToString(updatedAt));
      // AppendLine adds a line break after every field, so the text ends with a newline and holds
      // one header line plus forty-one field lines.
      return sb.ToString();
    }
    
    /// <summary>
    /// Explicit cast from a key/value dictionary: a fresh instance filled by Deserialize, so keys
    /// absent from data take their defaults.
    /// </summary>
    public static explicit operator Analytic(Dictionary<string, System.Object> data)
    {
      // The constructor leaves every property at its type default. Deserialize then assigns every
      // one of them, so the result depends only on data.
      Analytic ret = new Analytic();
      // A null data reaches obj.ContainsKey inside Deserialize and throws NullReferenceException
      // before any property is set.
      ret.Deserialize(data);
      return ret;
    }
    
  }
  
}
