/*
 * Client wrapper for store items: createStoreItem posts a new item, getStoreItem fetches one by
 * id, and updateStoreItem posts changes to that id. Each method turns null query and header
 * dictionaries into empty ones, checks its required arguments, builds a path under the
 * configurable base path, and passes the request to the ApiInvoker held in a field. Responses come
 * back through an onDone delegate that deserializes the returned string into a StoreItem for the
 * caller's callback. onError is handed to the invoker unchanged.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;
using wfHttps;
using TELNELIN.Model;

namespace TELNELIN.Api {
    public class StoreitemsApi {

        /// <summary>
        /// Prefix given to the invoker with each path. It is /api unless the constructor or
        /// setBasePath sets another value, and a change affects only requests made afterwards.
        /// </summary>
        private string basePath;
        /// <summary>
        /// Fetched once from ApiInvoker.GetInstance() at construction and shared by all three
        /// request methods of this object.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public StoreitemsApi(String basePath = "/api") {
            this.basePath = basePath;
        }

        /// <summary>
        /// Gets the API invoker
        /// </summary>
        public ApiInvoker getInvoker() {
            return apiInvoker;
        }

        /// <summary>
        /// Sets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public void setBasePath(String basePath) {
            this.basePath = basePath;
        }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String getBasePath() {
            return basePath;
        }

        /// <summary>
        /// create a store item 
        /// </summary>
        /// <param name="body">A storeItem object that contains information to create.</param> 
        public void createStoreItem (StoreItem body, Action<StoreItem> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) { 
            var path = "/storeitems/".Replace("{format}","json");
            if (queryParams == null) queryParams = new Dictionary<string, string>();if (headerParams == null) headerParams = new Dictionary<string, string>();

            // verify required params are set
            if (body == null) throw new ApiException(400, "missing required params");

            // Only an ApiException with code 404 thrown inside this block becomes callback(null).
            // Any other ApiException is rethrown to the caller.
            try {
                if (typeof(StoreItem) == typeof(byte[]))
                {
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            callback(response as StoreItem);
                        }
                    };
                    apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, onDone, onError);
                } else {
                    // With no callback the response is dropped. Otherwise a non-null response must
                    // be a string, which ApiInvoker.deserialize turns into a StoreItem.
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            if (response != null) {
                                callback((StoreItem)ApiInvoker.deserialize((string)response, typeof(StoreItem)));
                            } else {
                                callback(null);
                            }
                        }
                    };
                    // Creation is a POST that carries the StoreItem as the body to the collection
                    // path.
                    apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, onDone, onError);
                }
           } catch (ApiException ex) {
            if(ex.ErrorCode == 404) {
             callback(null);
            }
            else {
             throw ex;
            }
           }
        }
        /// <summary>
        /// Retrieve one store item 
        /// </summary>
        /// <param name="storeitem_uuid">ID of store item to fetch</param> 
        public void getStoreItem (string storeitem_uuid, Action<StoreItem> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) { 
            // The {storeitem_uuid} placeholder is replaced by the id after escapeString. For
            // example, an id abc that escapeString leaves as it is yields /storeitems/abc/.
            var path = "/storeitems/{storeitem_uuid}/".Replace("{format}","json").Replace("{" + "storeitem_uuid" + "}", apiInvoker.escapeString(storeitem_uuid.ToString()));
            // Both dictionaries default to empty so they can be passed on without null checks.
            if (queryParams == null) queryParams = new Dictionary<string, string>();if (headerParams == null) headerParams = new Dictionary<string, string>();

            // verify required params are set
            if (storeitem_uuid == null) throw new ApiException(400, "missing required params");

            // Same 404 rule as createStoreItem: a not-found ApiException here reaches the caller
            // as callback(null), not as an exception.
            try {
                if (typeof(StoreItem) == typeof(byte[]))
                {
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            callback(response as StoreItem);
                        }
                    };
                    apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, onDone, onError);
                } else {
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            if (response != null) {
                                callback((StoreItem)ApiInvoker.deserialize((string)response, typeof(StoreItem)));
                            } else {
                                callback(null);
                            }
                        }
                    };
                    // Retrieval is a GET with a null body, so only the id in the path and any
                    // query parameters select the item.
                    apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, onDone, onError);
                }
           } catch (ApiException ex) {
            if(ex.ErrorCode == 404) {
             callback(null);
            }
            else {
             throw ex;
            }
           }
        }
        /// <summary>
        /// Edit one store item 
        /// </summary>
        /// <param name="storeitem_uuid">ID of store item to modify</param> 
        /// <param name="body">A storeItem object that contains information to modify the store item.</param> 
        public void updateStoreItem (string storeitem_uuid, StoreItem body, Action<StoreItem> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) { 
            // Builds the same item path as getStoreItem, so both methods address one item by the
            // escaped id.
            var path = "/storeitems/{storeitem_uuid}/".Replace("{format}","json").Replace("{" + "storeitem_uuid" + "}", apiInvoker.escapeString(storeitem_uuid.ToString()));
            if (queryParams == null) queryParams = new Dictionary<string, string>();if (headerParams == null) headerParams = new Dictionary<string, string>();

            // verify required params are set
            if (storeitem_uuid == null || body == null) throw new ApiException(400, "missing required params");

            // Reached only with a non-null body; the request below carries that body to the item
            // path.
            try {
                if (typeof(StoreItem) == typeof(byte[]))
                {
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            callback(response as StoreItem);
                        }
                    };
                    apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, onDone, onError);
                } else {
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            if (response != null) {
                                callback((StoreItem)ApiInvoker.deserialize((string)response, typeof(StoreItem)));
                            } else {
                                callback(null);
                            }
                        }
                    };
                    // The update is a POST of the modified StoreItem to the item path. The
                    // returned item is deserialized for the callback as in the other two methods.
                    apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, onDone, onError);
                }
           } catch (ApiException ex) {
            if(ex.ErrorCode == 404) {
             callback(null);
            }
            else {
             throw ex;
            }
           }
        }
    }
}
