/*
 * Client for the purchase endpoints: it validates a store receipt and creates, fetches and updates
 * purchase records through a shared ApiInvoker. Each request method builds a relative path from a
 * template, puts escaped arguments into its placeholders and replaces null query or header
 * dictionaries with empty ones. It then rejects missing required arguments with ApiException(400)
 * and hands the request to the invoker together with a wrapper callback. The wrapper deserializes
 * the string response into the model type, or passes null when there is none. A 404 ApiException
 * raised while the request starts becomes callback(null), and other ApiExceptions propagate.
 */
using System;
using System.Collections.Generic;
using wfHttps;
using TELNELIN.Common;
using TELNELIN.Model;



namespace TELNELIN.Api {

    public class PurchasesApi {
        /// <summary>
        /// Passed separately from the built path to every invoker call and read at call time, so
        /// setBasePath changes only requests started afterwards.
        /// </summary>
        private String basePath;
        /// <summary>
        /// Set from ApiInvoker.GetInstance() when the client is constructed; getInvoker returns
        /// this same object.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        /// <summary>
        /// Initializes a new instance of the <see cref="PurchasesApi"/> class.
        /// </summary>
        /// <param name="basePath"></param>
        public PurchasesApi(String basePath = "/api") {
            // Defaults to "/api" when no base path is given.
            this.basePath = basePath;
        }
    
        /// <summary>
        /// Gets the API invoker used by this client.
        /// </summary>
        /// <returns>The API invoker</returns>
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
        ///  Validates a purchase receipt object.
        /// </summary>
        /// <param name="store"> </param>
        /// <returns>ReceiptValidation</returns>
        public void createPlayerPurchase (string body, string store, Action<ReceiptValidation> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null) {
    
            // create path and map variables
            var path = "/purchases/receiptvalidation/{store}".Replace("{" + "format" + "}","json").Replace("{" + "store" + "}", apiInvoker.escapeString(store.ToString()));
            // Null dictionaries become empty ones, so the invoker always receives a collection; a
            // dictionary supplied by the caller is passed on as it is.
            if(queryParams == null){queryParams = new Dictionary<String, String>();}
            if(headerParams == null){headerParams = new Dictionary<String, String>();}

            // verify required params are set
            if(body == null || store == null) {
                // Reported by throwing to the caller, not through onError, and no request is made.
                throw new ApiException(400, "missing required params");
            }
            // Only an ApiException thrown while the request is being started is handled here;
            // failures the invoker delivers through onError do not pass through this catch.
            try {
                    if (typeof(ReceiptValidation) == typeof(byte[])) {
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                callback(response as ReceiptValidation);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, localCallback, onError);
                    } else {
                        // Turns the raw string response into a ReceiptValidation with
                        // ApiInvoker.deserialize; a null response gives callback(null), and with a
                        // null callback the response is ignored.
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                if (response != null) {
                                    callback((ReceiptValidation) ApiInvoker.deserialize((string) response, typeof(ReceiptValidation)));
                                } else {
                                    callback(null);
                                }
                            }
                        };
                        // The body string is sent by POST; for example, store "ios" gives the path
                        // "/purchases/receiptvalidation/ios" under basePath.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, localCallback, onError);
                    }
            } catch (ApiException ex) {
                // A not-found result reaches the caller as a null ReceiptValidation instead of an
                // exception; any other error code is rethrown.
                if (ex.ErrorCode == 404) {
                    callback(null);
                } else {
                    throw ex;
                }
            }    
        }
    
        /// <summary>
        /// gets a purchase object
        /// </summary>
        /// <param name="purchase_uuid"> </param>
        /// <returns>Purchase</returns>
        public void getPurchase (string purchase_uuid, Action<Purchase> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null) {
    
            // create path and map variables
            var path = "/purchases/{purchase_uuid}/".Replace("{" + "format" + "}","json").Replace("{" + "purchase_uuid" + "}", apiInvoker.escapeString(purchase_uuid.ToString()));
            // Same defaulting as in the other request methods, so later code never sees null
            // collections.
            if(queryParams == null){queryParams = new Dictionary<String, String>();}
            if(headerParams == null){headerParams = new Dictionary<String, String>();}

            // verify required params are set
            if(purchase_uuid == null) {
                // Thrown before any request is made; onError is not called.
                throw new ApiException(400, "missing required params");
            }
            try {
                    if (typeof(Purchase) == typeof(byte[])) {
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                callback(response as Purchase);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, localCallback, onError);
                    } else {
                        // Deserializes the string response into a Purchase, or passes null when
                        // the response is null.
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                if (response != null) {
                                    callback((Purchase) ApiInvoker.deserialize((string) response, typeof(Purchase)));
                                } else {
                                    callback(null);
                                }
                            }
                        };
                        // Plain GET with no body; the purchase is identified only by the escaped
                        // purchase_uuid in the path, e.g. "/purchases/abc/" for "abc".
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, localCallback, onError);
                    }
            } catch (ApiException ex) {
                // Treats a missing purchase as a null result; other ApiExceptions propagate to the
                // caller.
                if (ex.ErrorCode == 404) {
                    callback(null);
                } else {
                    throw ex;
                }
            }    
        }
    
        /// <summary>
        /// updates a purchase object. Only cancelExpires can be modified.
        /// </summary>
        /// <param name="purchase_uuid"> </param>
        /// <param name="body">The incoming updated purchase object</param>
        /// <returns>Purchase</returns>
        public void updatePurchase (string purchase_uuid, Purchase body, Action<Purchase> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null) {
    
            // create path and map variables
            var path = "/purchases/{purchase_uuid}/".Replace("{" + "format" + "}","json").Replace("{" + "purchase_uuid" + "}", apiInvoker.escapeString(purchase_uuid.ToString()));
            // Replaced only when null; entries supplied by the caller are sent unchanged.
            if(queryParams == null){queryParams = new Dictionary<String, String>();}
            if(headerParams == null){headerParams = new Dictionary<String, String>();}

            // verify required params are set
            if(purchase_uuid == null || body == null) {
                // Both the identifier and the updated object are required; either being null stops
                // the call here.
                throw new ApiException(400, "missing required params");
            }
            try {
                    if (typeof(Purchase) == typeof(byte[])) {
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                callback(response as Purchase);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, localCallback, onError);
                    } else {
                        // The server's reply is deserialized into a fresh Purchase object that is
                        // separate from the body that was passed in.
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                if (response != null) {
                                    callback((Purchase) ApiInvoker.deserialize((string) response, typeof(Purchase)));
                                } else {
                                    callback(null);
                                }
                            }
                        };
                        // Uses the same path as getPurchase, and POST instead of GET makes it an
                        // update; the Purchase object is handed to the invoker as the request
                        // body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, localCallback, onError);
                    }
            } catch (ApiException ex) {
                // A 404 here means the purchase to update was not found, and it is delivered as
                // callback(null).
                if (ex.ErrorCode == 404) {
                    callback(null);
                } else {
                    throw ex;
                }
            }    
        }
    
        /// <summary>
        /// Creates a purchase object
        /// </summary>
        /// <param name="body">The incoming purchase object</param>
        /// <returns>Purchase</returns>
        public void createPurchase (Purchase body, Action<Purchase> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null) {
    
            // create path and map variables
            var path = "/purchases/".Replace("{" + "format" + "}","json");
            // The template has no placeholders, so the path is always "/purchases/" under
            // basePath.
            if(queryParams == null){queryParams = new Dictionary<String, String>();}
            if(headerParams == null){headerParams = new Dictionary<String, String>();}

            // verify required params are set
            if(body == null) {
                // A null purchase is rejected before any request is made.
                throw new ApiException(400, "missing required params");
            }
            try {
                    if (typeof(Purchase) == typeof(byte[])) {
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                callback(response as Purchase);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, localCallback, onError);
                    } else {
                        // Deserializes the created Purchase returned by the server, or passes null
                        // when the response is null.
                        Action<object> localCallback = (response) => {
                            if (callback != null) {
                                if (response != null) {
                                    callback((Purchase) ApiInvoker.deserialize((string) response, typeof(Purchase)));
                                } else {
                                    callback(null);
                                }
                            }
                        };
                        // POSTs the new purchase to the collection path; nothing in this call
                        // identifies an existing purchase.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, localCallback, onError);
                    }
            } catch (ApiException ex) {
                if (ex.ErrorCode == 404) {
                    // A 404 is delivered as a null Purchase, and any other ApiException is
                    // rethrown.
                    callback(null);
                } else {
                    throw ex;
                }
            }    
        }
    }
}
