/*
 * Purchase model exchanged as a dictionary through TELNELIN.Api.IJson. Deserialize reads ten keys,
 * Serialize writes the same ten, ToString lists them, and an explicit cast from a dictionary
 * builds an instance by calling Deserialize. Setters are private, so values enter only through
 * Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TELNELIN.Model {
	
    public class Purchase : TELNELIN.Api.IJson {
        /// <summary>
        /// Gets and Sets uuid
        /// </summary>
        public string uuid { get; private set; }
        /// <summary>
        /// Gets and Sets receiptId
        /// </summary>
        public string receiptId { get; private set; }
        /// <summary>
        /// Gets and Sets receiptData
        /// </summary>
        public string receiptData { get; private set; }
        /// <summary>
        /// Gets and Sets store
        /// </summary>
        public string store { get; private set; }
        /// <summary>
        /// Gets and Sets quantity
        /// </summary>
        public int quantity { get; private set; }
        /// <summary>
        /// Gets and Sets purchasedAt
        /// </summary>
        public DateTime purchasedAt { get; private set; }
        /// <summary>
        /// Gets and Sets status
        /// </summary>
        public string status { get; private set; }
        /// <summary>
        /// Gets and Sets softCurrency
        /// </summary>
        public int softCurrency { get; private set; }
        /// <summary>
        /// Gets and Sets hardCurrency
        /// </summary>
        public int hardCurrency { get; private set; }
        /// <summary>
        /// Gets and Sets energy
        /// </summary>
        public int energy { get; private set; }

        /// <summary>
        /// A key absent from obj sets its property to the type default: null for the five strings,
        /// 0 for quantity and the three currency counts, and DateTime.MinValue for purchasedAt.
        /// Earlier values are therefore never kept.
        /// </summary>
        public void Deserialize(Dictionary<string, object> obj) {
            this.uuid = obj.ContainsKey("uuid") ? (string)Common.Extensions.Convert(obj["uuid"], typeof(string)) : default(string);
            this.receiptId = obj.ContainsKey("receiptId") ? (string)Common.Extensions.Convert(obj["receiptId"], typeof(string)) : default(string);
            this.receiptData = obj.ContainsKey("receiptData") ? (string)Common.Extensions.Convert(obj["receiptData"], typeof(string)) : default(string);
            this.store = obj.ContainsKey("store") ? (string)Common.Extensions.Convert(obj["store"], typeof(string)) : default(string);
            // Counts are converted to int. The unboxing cast expects Convert to return an int for
            // this target type.
            this.quantity = obj.ContainsKey("quantity") ? (int)Common.Extensions.Convert(obj["quantity"], typeof(int)) : default(int);
            // purchasedAt is requested as a DateTime; Common.Extensions.Convert decides how the
            // incoming value becomes a date.
            this.purchasedAt = obj.ContainsKey("purchasedAt") ? (DateTime)Common.Extensions.Convert(obj["purchasedAt"], typeof(DateTime)) : default(DateTime);
            this.status = obj.ContainsKey("status") ? (string)Common.Extensions.Convert(obj["status"], typeof(string)) : default(string);
            this.softCurrency = obj.ContainsKey("softCurrency") ? (int)Common.Extensions.Convert(obj["softCurrency"], typeof(int)) : default(int);
            this.hardCurrency = obj.ContainsKey("hardCurrency") ? (int)Common.Extensions.Convert(obj["hardCurrency"], typeof(int)) : default(int);
            this.energy = obj.ContainsKey("energy") ? (int)Common.Extensions.Convert(obj["energy"], typeof(int)) : default(int);
        }

        /// <summary>
        /// Every property is written, defaults included. A purchase read without a status therefore
        /// still serializes status, as null.
        /// </summary>
        public Dictionary<String, object> Serialize() {
            Dictionary<String, object> obj = new Dictionary<String, object>();
            obj.Add("uuid", this.uuid);
            obj.Add("receiptId", this.receiptId);
            obj.Add("receiptData", this.receiptData);
            obj.Add("store", this.store);
            obj.Add("quantity", this.quantity);
            // The DateTime goes into the dictionary as a DateTime value, not as text.
            obj.Add("purchasedAt", this.purchasedAt);
            obj.Add("status", this.status);
            obj.Add("softCurrency", this.softCurrency);
            obj.Add("hardCurrency", this.hardCurrency);
            obj.Add("energy", this.energy);
            return obj;
        }

        /// <summary>
        /// Writes one line per field under a [Purchase] header; receiptData is printed in full.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendLine("[Purchase]");
            sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
            sb.AppendLine("\treceiptId: " + Convert.ToString(receiptId));
            sb.AppendLine("\treceiptData: " + Convert.ToString(receiptData));
            sb.AppendLine("\tstore: " + Convert.ToString(store));
            sb.AppendLine("\tquantity: " + Convert.ToString(quantity));
            // Convert.ToString on the date uses the current culture's format.
            sb.AppendLine("\tpurchasedAt: " + Convert.ToString(purchasedAt));
            sb.AppendLine("\tstatus: " + Convert.ToString(status));
            sb.AppendLine("\tsoftCurrency: " + Convert.ToString(softCurrency));
            sb.AppendLine("\thardCurrency: " + Convert.ToString(hardCurrency));
            sb.AppendLine("\tenergy: " + Convert.ToString(energy));

            return sb.ToString();
        }

        /// <summary>
        /// Builds a Purchase from dictionary data by way of Deserialize. A null dictionary throws
        /// at the first ContainsKey.
        /// </summary>
        public static explicit operator Purchase(Dictionary<string, object> data) {
            Purchase ret = new Purchase();
            ret.Deserialize(data);
            return ret;
        }
    }
    
}
