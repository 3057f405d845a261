using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TELNELIN.MiniJSON;
using wfHttps;

namespace TELNELIN.Common
{
    /// <summary>
    /// Sends the API classes' requests over HTTP and hands the answers back; one instance serves them all.
    /// </summary>
    public class ApiInvoker
    {
        private static readonly ApiInvoker instance = new ApiInvoker();

        public static ApiInvoker GetInstance()
        {
            return instance;
        }

        public string escapeString(string str)
        {
            return Uri.EscapeDataString(str);
        }

        /// <summary>
        /// The response text goes to callback; an HTTP error status or a failed connection goes to onError.
        /// </summary>
        public void invokeAPI(string host, string path, string method, Dictionary<string, string> queryParams, object body, Dictionary<string, string> headerParams, Action<object> callback, Action<wfHttpsException> onError)
        {
            invoke(host, path, method, queryParams, body, headerParams, response => callback(response.Text), onError);
        }

        /// <summary>
        /// Same as invokeAPI, with the response bytes handed to callback.
        /// </summary>
        public void invokeBinaryAPI(string host, string path, string method, Dictionary<string, string> queryParams, object body, Dictionary<string, string> headerParams, Action<object> callback, Action<wfHttpsException> onError)
        {
            invoke(host, path, method, queryParams, body, headerParams, response => callback(response.Bytes), onError);
        }

        private void invoke(string host, string path, string method, Dictionary<string, string> queryParams, object body, Dictionary<string, string> headerParams, Action<wfHttpsResponse> callback, Action<wfHttpsException> onError)
        {
            StringBuilder url = new StringBuilder(host).Append(path);
            string separator = "?";
            foreach (KeyValuePair<string, string> param in queryParams)
            {
                url.Append(separator).Append(escapeString(param.Key)).Append("=").Append(escapeString(param.Value));
                separator = "&";
            }

            byte[] data = null;
            if (body != null)
            {
                data = Encoding.UTF8.GetBytes(body is string ? (string)body : Json.Serialize(serialize(body)));
            }
            wfHttpsRequest.Send(method, url.ToString(), headerParams, data, "application/json", callback, onError);
        }

        /// <summary>
        /// Models become their Serialize() dictionaries, all the way down; lists and dictionaries keep their shape.
        /// </summary>
        private static object serialize(object obj)
        {
            if (obj is IJson)
            {
                return serialize(((IJson)obj).Serialize());
            }
            if (obj is IDictionary)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    dict[entry.Key.ToString()] = serialize(entry.Value);
                }
                return dict;
            }
            if (obj is IList)
            {
                List<object> list = new List<object>();
                foreach (object item in (IList)obj)
                {
                    list.Add(serialize(item));
                }
                return list;
            }
            return obj;
        }

        /// <summary>
        /// JSON text to the given type: a model (or a list of models) is filled through its Deserialize.
        /// </summary>
        public static object deserialize(string json, Type type)
        {
            if (type == typeof(string))
            {
                return json;
            }
            return Extensions.Convert(Json.Deserialize(json), type);
        }
    }
}
