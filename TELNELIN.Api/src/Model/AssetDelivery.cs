/*
 * Holds one asset delivery record: eight fields filled from a string-keyed dictionary and written
 * back to one. Every setter is private, so Deserialize and the explicit conversion operator are
 * the only ways values get in. Serialize and ToString read them out.
 */
using System;

using System.Collections.Generic;
using TELNELIN.Common;
using System.Text;


namespace TELNELIN.Model {
  
public class AssetDelivery : IJson {
    public AssetDelivery() {}
    public String uuid { get; private set; }
    public String minimumClient { get; private set; }
    public String deviceType { get; private set; }
    public String assetList { get; private set; }
    public String fileHash { get; private set; }
    public Boolean available { get; private set; }
    public DateTime createdAt { get; private set; }
    public DateTime updatedAt { get; private set; }

    /// <summary>
    /// Each key is looked up on its own. An absent key resets its field to null, false or
    /// DateTime.MinValue rather than keeping an earlier value, so reusing an instance never mixes
    /// two records. For example, {"uuid":"a1"} sets uuid through Extensions.Convert, leaves the
    /// other four strings null, available false and both dates at DateTime.MinValue. A null
    /// dictionary throws on the first ContainsKey.
    /// </summary>
    public void Deserialize(Dictionary<string, object> obj) {
        if (obj.ContainsKey("uuid")) {
            this.uuid = (String) Extensions.Convert(obj["uuid"], typeof(String));
        }
        else {
            this.uuid = null;
        }
        if (obj.ContainsKey("minimumClient")) {
            this.minimumClient = (String) Extensions.Convert(obj["minimumClient"], typeof(String));
        }
        else {
            this.minimumClient = null;
        }
        if (obj.ContainsKey("deviceType")) {
            this.deviceType = (String) Extensions.Convert(obj["deviceType"], typeof(String));
        }
        else {
            this.deviceType = null;
        }
        if (obj.ContainsKey("assetList")) {
            this.assetList = (String) Extensions.Convert(obj["assetList"], typeof(String));
        }
        else {
            this.assetList = null;
        }
        if (obj.ContainsKey("fileHash")) {
            this.fileHash = (String) Extensions.Convert(obj["fileHash"], typeof(String));
        }
        else {
            this.fileHash = null;
        }
        if (obj.ContainsKey("available")) {
            this.available = (Boolean) Extensions.Convert(obj["available"], typeof(Boolean));
        }
        else {
            this.available = default(Boolean);
        }
        if (obj.ContainsKey("createdAt")) {
            this.createdAt = (DateTime) Extensions.Convert(obj["createdAt"], typeof(DateTime));
        }
        else {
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
    /// Writes all eight fields under the same keys Deserialize reads, including null strings and
    /// default dates, so no key is ever omitted.
    /// </summary>
    public Dictionary<string, object> Serialize() {
        return new Dictionary<string, object>(){
        {"uuid", this.uuid},
        {"minimumClient", this.minimumClient},
        {"deviceType", this.deviceType},
        {"assetList", this.assetList},
        {"fileHash", this.fileHash},
        {"available", this.available},
        {"createdAt", this.createdAt},
        {"updatedAt", this.updatedAt},
        };
    }

    /// <summary>
    /// One header line, then one tab-indented line per field. A null string prints as nothing after
    /// its colon.
    /// </summary>
    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("[AssetDelivery]");
        sb.AppendLine("\tuuid: " + Convert.ToString(uuid));
        sb.AppendLine("\tminimumClient: " + Convert.ToString(minimumClient));
        sb.AppendLine("\tdeviceType: " + Convert.ToString(deviceType));
        sb.AppendLine("\tassetList: " + Convert.ToString(assetList));
        sb.AppendLine("\tfileHash: " + Convert.ToString(fileHash));
        sb.AppendLine("\tavailable: " + Convert.ToString(available));
        sb.AppendLine("\tcreatedAt: " + Convert.ToString(createdAt));
        sb.AppendLine("\tupdatedAt: " + Convert.ToString(updatedAt));
        return sb.ToString();
    }

    /// <summary>
    /// Lets callers write (AssetDelivery)dict. It builds an empty instance and runs Deserialize on
    /// it, so the same missing-key defaults apply.
    /// </summary>
    public static explicit operator AssetDelivery(Dictionary<string, object> data) {
        var instance = new AssetDelivery();
        instance.Deserialize(data);
        return instance;
    }
}
}
