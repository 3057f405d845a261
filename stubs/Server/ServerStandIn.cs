// Stand-in for the game's server: an in-memory HTTP service on 127.0.0.1 answering the routes of the game's REST client under /api.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace TELNELIN.Server
{
    public class ServerStandIn : IDisposable
    {
        // Player sub-collections holding at most one record per player, answered as a single object.
        static readonly HashSet<string> s_single = new HashSet<string> { "wallets", "currentlocations", "currentoutfits", "questlists" };
        // List property of a collection's list model, where it differs from the collection name.
        static readonly Dictionary<string, string> s_listKey = new Dictionary<string, string> {
            { "currentitems", "currentItems" }, { "lockedrooms", "lockedRooms" }, { "currentevents", "currentEvents" },
            { "storeitems", "storeItems" }, { "friends", "players" } };
        // Fields the server keeps for itself: a posted value never replaces them.
        static readonly HashSet<string> s_managed = new HashSet<string> { "uuid", "createdAt", "updatedAt" };

        class Record { public JsonObject data; public string owner; }

        class HttpError : Exception
        {
            public readonly int status;
            public HttpError(int status, string message) : base(message) { this.status = status; }
        }

        public readonly int port;
        public readonly string minimumClientVersion;
        public readonly bool purchaseValidation;
        // Called with "METHOD path -> status" after each answer.
        public Action<string> log;

        readonly HttpListener m_listener = new HttpListener();
        readonly Dictionary<string, Dictionary<string, Record>> m_store = new Dictionary<string, Dictionary<string, Record>>();
        readonly List<string> m_requests = new List<string>();

        public ServerStandIn(int port, string minimumClientVersion = "1.0.0", bool purchaseValidation = false)
        {
            this.port = port;
            this.minimumClientVersion = minimumClientVersion;
            this.purchaseValidation = purchaseValidation;
        }

        // Every request received so far, as "METHOD path" (e.g. "GET /api/serverinfo/self/").
        public IReadOnlyList<string> requests { get { lock (m_requests) return m_requests.ToArray(); } }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        public void Start()
        {
            // Both names are the loopback address; the game's local host path says "localhost".
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Prefixes.Add("http://localhost:" + port + "/");
            m_listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            m_listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        async Task Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_listener.GetContextAsync(); }
                catch (Exception) { return; } // the listener was closed
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string method = context.Request.HttpMethod;
            string path = context.Request.Url.AbsolutePath;
            lock (m_requests) m_requests.Add(method + " " + path);
            int status = 200;
            JsonNode reply;
            try
            {
                JsonNode body = method == "POST" ? ReadBody(context.Request) : null;
                if (!path.StartsWith("/api/", StringComparison.Ordinal)) throw new HttpError(404, "no such route");
                string[] segments = path.Substring(5).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                lock (m_store) reply = Route(method, segments, body);
            }
            catch (HttpError e) { status = e.status; reply = new JsonObject { ["error"] = e.Message }; }
            catch (Exception e) { status = 500; reply = new JsonObject { ["error"] = e.Message }; }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            log?.Invoke(method + " " + path + " -> " + status);
        }

        JsonNode Route(string method, string[] s, JsonNode body)
        {
            bool post = method == "POST";
            if (!post && method != "GET") throw new HttpError(405, "method not allowed");
            string a = s.Length > 0 ? s[0] : "";
            if (s.Length <= 2 && a == "serverinfo" && !post)
                return new JsonObject { ["minimumClientVersion"] = minimumClientVersion, ["time"] = Now() };
            if (s.Length == 2 && a == "oauth2" && s[1] == "token" && post)
                return CreateToken();
            if (s.Length == 2 && a == "purchasevalidationflag" && !post)
                return new JsonObject { ["enabled"] = purchaseValidation };
            if (s.Length == 3 && a == "purchases" && s[1] == "receiptvalidation" && post)
                return Create("receiptvalidations", new JsonObject { ["receiptData"] = Str(body) ?? body?.ToJsonString(), ["store"] = s[2] }, null);
            if (s.Length == 2 && (a == "facebooktoken" || a == "gamecentertoken") && !post)
            {
                string field = a == "facebooktoken" ? "faceBookToken" : "gameCenterToken";
                return ListOf("players", Records("players").Where(r => Str(r.data[field]) == s[1]));
            }
            if (s.Length == 3 && a == "players")
            {
                Find("players", s[1]);
                if (post) return Create(s[2], body, s[1]);
                IEnumerable<Record> owned = Records(s[2]).Where(r => r.owner == s[1]);
                if (!s_single.Contains(s[2])) return ListOf(s[2], owned);
                Record one = owned.FirstOrDefault() ?? throw new HttpError(404, "player " + s[1] + " has no " + s[2]);
                return one.data.DeepClone();
            }
            if (s.Length == 1 && post)
            {
                // A posted array (analytics) stores each element; the answer is the last record stored.
                if (!(body is JsonArray items)) return Create(a, body, null);
                JsonNode last = new JsonObject();
                foreach (JsonNode item in items) last = Create(a, item?.DeepClone(), null);
                return last;
            }
            if (s.Length == 1) return ListOf(a, Records(a));
            if (s.Length == 2) return post ? Update(Find(a, s[1]), body) : Find(a, s[1]).data.DeepClone();
            throw new HttpError(404, "no such route");
        }

        JsonNode Create(string collection, JsonNode body, string owner)
        {
            JsonObject data = AsObject(body);
            // A top-level create naming a known player in "player" is linked to that player too.
            if (owner == null && Str(data["player"]) is string named && Collection("players").ContainsKey(named)) owner = named;
            if (owner != null && s_single.Contains(collection) && Records(collection).Any(r => r.owner == owner))
                throw new HttpError(400, "player " + owner + " already has one of " + collection);
            string now = Now();
            string uuid = Guid.NewGuid().ToString();
            data["uuid"] = uuid;
            data["createdAt"] = now;
            data["updatedAt"] = now;
            if (owner != null) data["player"] = owner;
            Collection(collection)[uuid] = new Record { data = data, owner = owner };
            return data.DeepClone();
        }

        JsonNode Update(Record record, JsonNode body)
        {
            foreach (KeyValuePair<string, JsonNode> field in AsObject(body).ToList())
            {
                if (s_managed.Contains(field.Key) || (field.Key == "player" && record.owner != null)) continue;
                record.data[field.Key] = field.Value?.DeepClone();
            }
            record.data["updatedAt"] = Now();
            return record.data.DeepClone();
        }

        static JsonNode CreateToken()
        {
            return new JsonObject {
                ["accessToken"] = RandomToken(), ["tokenType"] = "Bearer", ["refreshToken"] = RandomToken(),
                ["expiresAt"] = Stamp(DateTime.UtcNow.AddHours(1)), ["expiresIn"] = 3600L };
        }

        static JsonObject ListOf(string collection, IEnumerable<Record> records)
        {
            JsonArray items = new JsonArray(records.Select(r => (JsonNode)r.data.DeepClone()).ToArray());
            string key = s_listKey.TryGetValue(collection, out string name) ? name : collection;
            return new JsonObject { [key] = items, ["meta"] = new JsonObject { ["total"] = items.Count, ["limit"] = items.Count, ["offset"] = 0 } };
        }

        Dictionary<string, Record> Collection(string name)
        {
            if (!m_store.TryGetValue(name, out Dictionary<string, Record> records)) m_store[name] = records = new Dictionary<string, Record>();
            return records;
        }

        IEnumerable<Record> Records(string collection)
        {
            return Collection(collection).Values.ToList();
        }

        Record Find(string collection, string uuid)
        {
            return Collection(collection).TryGetValue(uuid, out Record record) ? record : throw new HttpError(404, collection + "/" + uuid + " not found");
        }

        static JsonNode ReadBody(HttpListenerRequest request)
        {
            string text;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
            if (text.Trim().Length == 0) return null;
            try { return JsonNode.Parse(text); }
            catch (JsonException) { return JsonValue.Create(text); } // a plain-text body (e.g. a receipt)
        }

        // The posted object; a JSON string holding an object is unwrapped; anything else is kept under "body".
        static JsonObject AsObject(JsonNode body)
        {
            if (body is JsonObject obj) return obj;
            string text = Str(body);
            if (text != null)
            {
                try { if (JsonNode.Parse(text) is JsonObject inner) return inner; }
                catch (JsonException) { }
            }
            return body == null ? new JsonObject() : new JsonObject { ["body"] = body.DeepClone() };
        }

        static string Str(JsonNode node)
        {
            return node is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }

        static string RandomToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        }

        static string Now()
        {
            return Stamp(DateTime.UtcNow);
        }

        static string Stamp(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }
    }
}
