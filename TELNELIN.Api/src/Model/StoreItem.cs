/*
 * Three more IJson models: StoreItem, which holds per-store ids, availability flags and float
 * pricing numbers, and two list wrappers, StoreItemList and PlayerList, each pairing a list with a
 * ListMeta. All follow one pattern. Deserialize converts each present key through
 * Common.Extensions.Convert and defaults the missing ones, Serialize writes the same keys into a
 * new dictionary, ToString dumps one line per property, and an explicit cast from a dictionary
 * constructs the object and runs Deserialize. StoreitemsApi passes typeof(StoreItem) to
 * ApiInvoker.deserialize for its responses.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TELNELIN.Model {
	
    /// <summary>
    /// Setters are private, so code outside this class gives a StoreItem values only through
    /// Deserialize or the cast.
    /// </summary>
    public class StoreItem : TELNELIN.Api.IJson {
        /// <summary>
        /// Gets and Sets uuid
        /// </summary>
        public string uuid { get; private set; }
        /// <summary>
        /// Gets and Sets googleId
        /// </summary>
        public string googleId { get; private set; }
        /// <summary>
        /// Gets and Sets amazonId
        /// </summary>
        public string amazonId { get; private set; }
        /// <summary>
        /// Gets and Sets appleId
        /// </summary>
        public string appleId { get; private set; }
        /// <summary>
        /// Gets and Sets available
        /// </summary>
        public bool available { get; private set; }
        /// <summary>
        /// Gets and Sets priceDiscount
        /// </summary>
        public float priceDiscount { get; private set; }
        /// <summary>
        /// Gets and Sets quantityBonus
        /// </summary>
        public float quantityBonus { get; private set; }
        /// <summary>
        /// Gets and Sets quantity
        /// </summary>
        public float quantity { get; private set; }
        /// <summary>
        /// Gets and Sets onSale
        /// </summary>
        public bool onSale { get; private set; }
        /// <summary>
        /// Gets and Sets gameUuid
        /// </summary>
        public string gameUuid { get; private set; }

        /// <summary>
        /// Missing keys reset fields: null for the three store ids, uuid and gameUuid; false for
        /// available and onSale; 0f for priceDiscount, quantityBonus and quantity.
        /// </summary>
        public void Deserialize(Dictionary<string, object> obj) {
            this.uuid = obj.ContainsKey("uuid") ? (string)Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);
            this.googleId = obj.ContainsKey("googleId") ? (string)Common.Extensions.Convert(obj["googleId"], typeof(string)) : default(string);
            this.amazonId = obj.ContainsKey("amazonId") ? (string)Common.Extensions.Convert(obj["amazonId"], typeof(string)) : default(string);
            this.appleId = obj.ContainsKey("appleId") ? (string)Common.Extensions.Convert(obj["appleId"], typeof(string)) : default(string);
            this.available = obj.ContainsKey("available") ? (bool)Common.Extensions.Convert(obj["available"], typeof(bool)) : default(bool);
            this.priceDiscount = obj.ContainsKey("priceDiscount") ? (float)Common.Extensions.Convert(obj["priceDiscount"], typeof(float)) : default(float);
            this.quantityBonus = obj.ContainsKey("quantityBonus") ? (float)Common.Extensions.Convert(obj["quantityBonus"], typeof(float)) : default(float);
            // quantity is a float in this model, unlike the int quantity in Purchase.
            this.quantity = obj.ContainsKey("quantity") ? (float)Common.Extensions.Convert(obj["quantity"], typeof(float)) : default(float);
            this.onSale = obj.ContainsKey("onSale") ? (bool)Common.Extensions.Convert(obj["onSale"], typeof(bool)) : default(bool);
            this.gameUuid = obj.ContainsKey("gameUuid") ? (string)Common.Extensions.Convert(obj["gameUuid"], typeof(string)) : default(string);
        }

        /// <summary>
        /// Writes all ten keys, including false flags and zero numbers, under the names Deserialize
        /// reads.
        /// </summary>
        public Dictionary<String, object> Serialize() {
            Dictionary<String, object> obj = new Dictionary<String, object>();
            obj.Add("uuid", this.uuid);
            obj.Add("googleId", this.googleId);
            obj.Add("amazonId", this.amazonId);
            obj.Add("appleId", this.appleId);
            obj.Add("available", this.available);
            obj.Add("priceDiscount", this.priceDiscount);
            obj.Add("quantityBonus", this.quantityBonus);
            obj.Add("quantity", this.quantity);
            obj.Add("onSale", this.onSale);
            obj.Add("gameUuid", this.gameUuid);
            return obj;
        }

        /// <summary>
        /// Each float and bool goes through Convert.ToString, so floats follow the current culture
        /// and bools print as True or False.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendLine("[StoreItem]");
            sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
            sb.AppendLine("\tgoogleId: " + Convert.ToString(googleId));
            sb.AppendLine("\tamazonId: " + Convert.ToString(amazonId));
            sb.AppendLine("\tappleId: " + Convert.ToString(appleId));
            sb.AppendLine("\tavailable: " + Convert.ToString(available));
            sb.AppendLine("\tpriceDiscount: " + Convert.ToString(priceDiscount));
            sb.AppendLine("\tquantityBonus: " + Convert.ToString(quantityBonus));
            sb.AppendLine("\tquantity: " + Convert.ToString(quantity));
            sb.AppendLine("\tonSale: " + Convert.ToString(onSale));
            sb.AppendLine("\tgameUuid: " + Convert.ToString(gameUuid));

            return sb.ToString();
        }

        /// <summary>
        /// Creates a StoreItem and fills it through Deserialize. A null dictionary throws at the
        /// first ContainsKey.
        /// </summary>
        public static explicit operator StoreItem(Dictionary<string, object> data) {
            StoreItem ret = new StoreItem();
            ret.Deserialize(data);
            return ret;
        }
    }
	
    public class StoreItemList : TELNELIN.Api.IJson {
        /// <summary>
        /// Gets and Sets storeItems
        /// </summary>
        public List<StoreItem> storeItems { get; private set; }
        /// <summary>
        /// Gets and Sets meta
        /// </summary>
        public ListMeta meta { get; private set; }

        /// <summary>
        /// Both entries are converted with nested target types, List&lt;StoreItem&gt; and ListMeta.
        /// A missing key leaves that property null rather than an empty list.
        /// </summary>
        public void Deserialize(Dictionary<string, object> obj) {
            this.storeItems = obj.ContainsKey("storeItems") ? (List<StoreItem>)Common.Extensions.Convert(obj["storeItems"], typeof(List<StoreItem>)) : default(List<StoreItem>);
            this.meta = obj.ContainsKey("meta") ? (ListMeta)Common.Extensions.Convert(obj["meta"], typeof(ListMeta)) : default(ListMeta);
        }

        /// <summary>
        /// The dictionary holds the same List object as this instance; the list is not copied or
        /// expanded into dictionaries.
        /// </summary>
        public Dictionary<String, object> Serialize() {
            Dictionary<String, object> obj = new Dictionary<String, object>();
            obj.Add("storeItems", this.storeItems);
            obj.Add("meta", this.meta);
            return obj;
        }

        /// <summary>
        /// The list line shows only what the List's ToString returns, not its items.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendLine("[StoreItemList]");
            sb.AppendLine("\tstoreItems: " + Convert.ToString(storeItems));
            sb.AppendLine("\tmeta: " + Convert.ToString(meta));

            return sb.ToString();
        }

        public static explicit operator StoreItemList(Dictionary<string, object> data) {
            StoreItemList ret = new StoreItemList();
            ret.Deserialize(data);
            return ret;
        }
    }
	
    public class PlayerList : TELNELIN.Api.IJson {
        /// <summary>
        /// Gets and Sets players
        /// </summary>
        public List<Player> players { get; private set; }
        /// <summary>
        /// Gets and Sets meta
        /// </summary>
        public ListMeta meta { get; private set; }

        /// <summary>
        /// players is converted to List&lt;Player&gt; through the same Convert call. An absent
        /// players key leaves null, not an empty list, so iterating it without a check throws.
        /// </summary>
        public void Deserialize(Dictionary<string, object> obj) {
            this.players = obj.ContainsKey("players") ? (List<Player>)Common.Extensions.Convert(obj["players"], typeof(List<Player>)) : default(List<Player>);
            this.meta = obj.ContainsKey("meta") ? (ListMeta)Common.Extensions.Convert(obj["meta"], typeof(ListMeta)) : default(ListMeta);
        }

        /// <summary>
        /// Returns a fresh two-key dictionary holding the current list and meta references.
        /// </summary>
        public Dictionary<String, object> Serialize() {
            Dictionary<String, object> obj = new Dictionary<String, object>();
            obj.Add("players", this.players);
            obj.Add("meta", this.meta);
            return obj;
        }

        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendLine("[PlayerList]");
            sb.AppendLine("\tplayers: " + Convert.ToString(players));
            sb.AppendLine("\tmeta: " + Convert.ToString(meta));

            return sb.ToString();
        }

        /// <summary>
        /// Builds a PlayerList through Deserialize, like the other models' casts.
        /// </summary>
        public static explicit operator PlayerList(Dictionary<string, object> data) {
            PlayerList ret = new PlayerList();
            ret.Deserialize(data);
            return ret;
        }
    }
    
}
