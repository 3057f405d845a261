/*
 * CurrentOutFit maps a flat dictionary onto 25 string slots and two timestamps, and maps them back
 * again. Data comes in through the explicit cast, which builds a fresh instance and hands the
 * dictionary to Deserialize. Deserialize runs each present value through Extensions.Convert, casts
 * it, and overwrites every property in declaration order. Serialize rebuilds a dictionary with the
 * same 27 keys, and ToString renders the same fields for debugging. No state exists beyond the
 * properties, and Deserialize is the only code here that writes them.
 */
using System;

using System.Collections.Generic;
using TELNELIN.Common;
using System.Text;


namespace TELNELIN.Model {
  
/// <summary>
/// Avatar outfit record exchanged as JSON. Every slot is a string, and a slot that is absent from
/// the data stays null.
/// </summary>
public class CurrentOutFit : IJson {
    /// <summary>
    /// The parameterless constructor leaves all 25 strings null and both timestamps at
    /// DateTime.MinValue, so Serialize on an instance that was never deserialized emits exactly
    /// those values.
    /// </summary>
    public CurrentOutFit() {}
    /// <summary>
    /// Setters are private, so only Deserialize, and through it the explicit cast, can fill an
    /// instance.
    /// </summary>
    public String uuid { get; private set; }
    /// <summary>
    /// Each slot is matched by a key spelled exactly like the property, using the comparer of the
    /// caller's dictionary. With the default ordinal comparer, a key such as "basenoColor" would
    /// not match, and this slot would stay null.
    /// </summary>
    public String basenocolor { get; private set; }
    public String head { get; private set; }
    public String eyebrows { get; private set; }
    public String eyes { get; private set; }
    public String eyeshadow { get; private set; }
    public String eyeoutline { get; private set; }
    public String nose { get; private set; }
    public String mouth { get; private set; }
    public String hair { get; private set; }
    public String hairaccessory { get; private set; }
    public String jacket { get; private set; }
    public String shirt { get; private set; }
    public String stockingaccessory { get; private set; }
    public String pants { get; private set; }
    public String shoes { get; private set; }
    public String bracelet { get; private set; }
    public String earring { get; private set; }
    public String ring { get; private set; }
    public String purse { get; private set; }
    public String glasses { get; private set; }
    public String neckaccessory { get; private set; }
    public String blush { get; private set; }
    public String skirt { get; private set; }
    public String color { get; private set; }
    /// <summary>
    /// Left as DateTime.MinValue when the key is missing, never null, since DateTime is a value
    /// type.
    /// </summary>
    public DateTime createdAt { get; private set; }
    /// <summary>
    /// Nothing checks updatedAt against createdAt. Each timestamp is filled independently, so
    /// either one can be present without the other.
    /// </summary>
    public DateTime updatedAt { get; private set; }

    /// <summary>
    /// Every property is assigned on each call: the converted value if the key is present,
    /// otherwise null or default. Reusing an instance therefore clears fields that the new
    /// dictionary lacks instead of keeping old ones.
    /// </summary>
    public void Deserialize(Dictionary<string, object> obj) {
        // Each field does a ContainsKey test and then an indexer read. A key that is present but
        // holds null still goes through Extensions.Convert instead of the null branch, so the
        // result depends on that helper.
        if (obj.ContainsKey("uuid")) {
            // The (String) cast throws InvalidCastException if Convert returns a non-string
            // object. Fields are written one by one, so a throw partway through leaves earlier
            // properties already overwritten and later ones still holding their previous values.
            this.uuid = (String) Extensions.Convert(obj["uuid"], typeof(String));
        }
        else {
            this.uuid = null;
        }
        // Example: for a dictionary holding only "uuid" and "hair", those two come from Convert,
        // the other 23 strings become null, and both timestamps become DateTime.MinValue.
        if (obj.ContainsKey("basenocolor")) {
            this.basenocolor = (String) Extensions.Convert(obj["basenocolor"], typeof(String));
        }
        else {
            this.basenocolor = null;
        }
        if (obj.ContainsKey("head")) {
            this.head = (String) Extensions.Convert(obj["head"], typeof(String));
        }
        else {
            this.head = null;
        }
        if (obj.ContainsKey("eyebrows")) {
            this.eyebrows = (String) Extensions.Convert(obj["eyebrows"], typeof(String));
        }
        else {
            this.eyebrows = null;
        }
        if (obj.ContainsKey("eyes")) {
            this.eyes = (String) Extensions.Convert(obj["eyes"], typeof(String));
        }
        else {
            this.eyes = null;
        }
        if (obj.ContainsKey("eyeshadow")) {
            this.eyeshadow = (String) Extensions.Convert(obj["eyeshadow"], typeof(String));
        }
        else {
            this.eyeshadow = null;
        }
        if (obj.ContainsKey("eyeoutline")) {
            this.eyeoutline = (String) Extensions.Convert(obj["eyeoutline"], typeof(String));
        }
        else {
            this.eyeoutline = null;
        }
        if (obj.ContainsKey("nose")) {
            this.nose = (String) Extensions.Convert(obj["nose"], typeof(String));
        }
        else {
            this.nose = null;
        }
        if (obj.ContainsKey("mouth")) {
            this.mouth = (String) Extensions.Convert(obj["mouth"], typeof(String));
        }
        else {
            this.mouth = null;
        }
        if (obj.ContainsKey("hair")) {
            this.hair = (String) Extensions.Convert(obj["hair"], typeof(String));
        }
        else {
            this.hair = null;
        }
        if (obj.ContainsKey("hairaccessory")) {
            this.hairaccessory = (String) Extensions.Convert(obj["hairaccessory"], typeof(String));
        }
        else {
            this.hairaccessory = null;
        }
        if (obj.ContainsKey("jacket")) {
            this.jacket = (String) Extensions.Convert(obj["jacket"], typeof(String));
        }
        else {
            this.jacket = null;
        }
        if (obj.ContainsKey("shirt")) {
            this.shirt = (String) Extensions.Convert(obj["shirt"], typeof(String));
        }
        else {
            this.shirt = null;
        }
        if (obj.ContainsKey("stockingaccessory")) {
            this.stockingaccessory = (String) Extensions.Convert(obj["stockingaccessory"], typeof(String));
        }
        else {
            this.stockingaccessory = null;
        }
        if (obj.ContainsKey("pants")) {
            this.pants = (String) Extensions.Convert(obj["pants"], typeof(String));
        }
        else {
            this.pants = null;
        }
        if (obj.ContainsKey("shoes")) {
            this.shoes = (String) Extensions.Convert(obj["shoes"], typeof(String));
        }
        else {
            this.shoes = null;
        }
        if (obj.ContainsKey("bracelet")) {
            this.bracelet = (String) Extensions.Convert(obj["bracelet"], typeof(String));
        }
        else {
            this.bracelet = null;
        }
        if (obj.ContainsKey("earring")) {
            this.earring = (String) Extensions.Convert(obj["earring"], typeof(String));
        }
        else {
            this.earring = null;
        }
        if (obj.ContainsKey("ring")) {
            this.ring = (String) Extensions.Convert(obj["ring"], typeof(String));
        }
        else {
            this.ring = null;
        }
        if (obj.ContainsKey("purse")) {
            this.purse = (String) Extensions.Convert(obj["purse"], typeof(String));
        }
        else {
            this.purse = null;
        }
        if (obj.ContainsKey("glasses")) {
            this.glasses = (String) Extensions.Convert(obj["glasses"], typeof(String));
        }
        else {
            this.glasses = null;
        }
        if (obj.ContainsKey("neckaccessory")) {
            this.neckaccessory = (String) Extensions.Convert(obj["neckaccessory"], typeof(String));
        }
        else {
            this.neckaccessory = null;
        }
        if (obj.ContainsKey("blush")) {
            this.blush = (String) Extensions.Convert(obj["blush"], typeof(String));
        }
        else {
            this.blush = null;
        }
        if (obj.ContainsKey("skirt")) {
            this.skirt = (String) Extensions.Convert(obj["skirt"], typeof(String));
        }
        else {
            this.skirt = null;
        }
        // color is the last string slot. Adding a new slot means adding the property, a branch
        // here, an entry in Serialize and a line in ToString, or the round trip silently drops it.
        if (obj.ContainsKey("color")) {
            this.color = (String) Extensions.Convert(obj["color"], typeof(String));
        }
        else {
            this.color = null;
        }
        if (obj.ContainsKey("createdAt")) {
            // The (DateTime) cast unboxes the object Convert returns. Anything other than a boxed
            // DateTime throws here, and the stored value keeps whatever Kind that object carries.
            this.createdAt = (DateTime) Extensions.Convert(obj["createdAt"], typeof(DateTime));
        }
        else {
            // default(DateTime) is DateTime.MinValue. Compare against it to detect a timestamp
            // that was not sent.
            this.createdAt = default(DateTime);
        }
        if (obj.ContainsKey("updatedAt")) {
            this.updatedAt = (DateTime) Extensions.Convert(obj["updatedAt"], typeof(DateTime));
        }
        else {
            this.updatedAt = default(DateTime);
        }
    }

    /// <summary>
    /// Always emits all 27 keys, including null strings and default timestamps. A freshly built
    /// instance therefore sends DateTime.MinValue for createdAt and updatedAt. The values stay as
    /// .NET objects here, and turning them into JSON text happens elsewhere.
    /// </summary>
    public Dictionary<string, object> Serialize() {
        // A new dictionary is built on every call, so callers may modify it without touching this
        // instance. The initializer uses Add, so a duplicated key in this list would throw at
        // runtime, not at compile time.
        return new Dictionary<string, object>(){
        {"uuid", this.uuid},
        {"basenocolor", this.basenocolor},
        {"head", this.head},
        {"eyebrows", this.eyebrows},
        {"eyes", this.eyes},
        {"eyeshadow", this.eyeshadow},
        {"eyeoutline", this.eyeoutline},
        {"nose", this.nose},
        {"mouth", this.mouth},
        {"hair", this.hair},
        {"hairaccessory", this.hairaccessory},
        {"jacket", this.jacket},
        {"shirt", this.shirt},
        {"stockingaccessory", this.stockingaccessory},
        {"pants", this.pants},
        {"shoes", this.shoes},
        {"bracelet", this.bracelet},
        {"earring", this.earring},
        {"ring", this.ring},
        {"purse", this.purse},
        {"glasses", this.glasses},
        {"neckaccessory", this.neckaccessory},
        {"blush", this.blush},
        {"skirt", this.skirt},
        {"color", this.color},
        {"createdAt", this.createdAt},
        {"updatedAt", this.updatedAt},
        };
    }

    /// <summary>
    /// Debug text with one tab-indented line per field. A null string prints as an empty value
    /// after the label.
    /// </summary>
    public override string ToString() {
        // AppendLine ends each line with Environment.NewLine, so the line breaks in this text
        // depend on the platform.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("[CurrentOutFit]");
        // Fields print in the same order as Serialize writes them. This keeps the debug output
        // easy to compare against a serialized dictionary.
        sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
        sb.AppendLine("\tbasenocolor: " + Convert.ToString(basenocolor));
        sb.AppendLine("\thead: " + Convert.ToString(head));
        sb.AppendLine("\teyebrows: " + Convert.ToString(eyebrows));
        sb.AppendLine("\teyes: " + Convert.ToString(eyes));
        sb.AppendLine("\teyeshadow: " + Convert.ToString(eyeshadow));
        sb.AppendLine("\teyeoutline: " + Convert.ToString(eyeoutline));
        sb.AppendLine("\tnose: " + Convert.ToString(nose));
        sb.AppendLine("\tmouth: " + Convert.ToString(mouth));
        sb.AppendLine("\thair: " + Convert.ToString(hair));
        sb.AppendLine("\thairaccessory: " + Convert.ToString(hairaccessory));
        sb.AppendLine("\tjacket: " + Convert.ToString(jacket));
        sb.AppendLine("\tshirt: " + Convert.ToString(shirt));
        sb.AppendLine("\tstockingaccessory: " + Convert.ToString(stockingaccessory));
        sb.AppendLine("\tpants: " + Convert.ToString(pants));
        sb.AppendLine("\tshoes: " + Convert.ToString(shoes));
        sb.AppendLine("\tbracelet: " + Convert.ToString(bracelet));
        sb.AppendLine("\tearring: " + Convert.ToString(earring));
        sb.AppendLine("\tring: " + Convert.ToString(ring));
        sb.AppendLine("\tpurse: " + Convert.ToString(purse));
        sb.AppendLine("\tglasses: " + Convert.ToString(glasses));
        sb.AppendLine("\tneckaccessory: " + Convert.ToString(neckaccessory));
        sb.AppendLine("\tblush: " + Convert.ToString(blush));
        sb.AppendLine("\tskirt: " + Convert.ToString(skirt));
        sb.AppendLine("\tcolor: " + Convert.ToString(color));
        // Convert.ToString on a DateTime uses the current culture, so this text differs between
        // machines and is not meant for parsing.
        sb.AppendLine("\tcreatedAt: " + Convert.ToString(createdAt));
        sb.AppendLine("\tupdatedAt: " + Convert.ToString(updatedAt));
        return sb.ToString();
    }

    /// <summary>
    /// Always builds a new instance. A null dictionary fails at the first ContainsKey in
    /// Deserialize.
    /// </summary>
    public static explicit operator CurrentOutFit(Dictionary<string, object> data) {
        // A fresh instance is used, so no values from another object can leak in. Whatever
        // Deserialize throws propagates out of the cast.
        var instance = new CurrentOutFit();
        instance.Deserialize(data);
        return instance;
    }
}
}
