/*
 * Exposes the wallet endpoints of a remote HTTP API as three callback-based methods for creating,
 * reading and updating a Wallet. Requests are built as relative paths under /wallets/ and are sent
 * through the class's ApiInvoker with basePath and the caller's optional query and header
 * dictionaries. Successful responses arrive as strings that ApiInvoker.deserialize turns into
 * Wallet objects for the callback, and a null response is forwarded as null. Errors the invoker
 * reports go to onError. A 404 ApiException thrown while starting a request becomes
 * callback(null), and any other ApiException is rethrown.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    public class WalletsApi
    {

        /// <summary>
        /// Passed to the invoker with each relative path; it is /api unless the constructor or
        /// setBasePath supplies another value.
        /// </summary>
        String basePath;
        /// <summary>
        /// The invoker this instance sends through, obtained from ApiInvoker.GetInstance() when the
        /// object is created.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public WalletsApi(String basePath = "/api")
        {
            this.basePath = basePath;
        }

        /// <summary>
        /// Gets Api Invoker
        /// </summary>
        /// <returns></returns>
        public ApiInvoker getInvoker()
        {
            return apiInvoker;
        }

        // sets base path
        public void setBasePath(String basePath)
        {
            this.basePath = basePath;
        }

        // gets base path
        public String getBasePath()
        {
            return basePath;
        }


    /// <summary>
    /// Create A Wallet Create a wallet for a player
    /// </summary>
        /// <exception cref="TELNELIN.Common.ApiException">If the API call does not return 200 OK.</exception> 
        /// <param name="body"></param>
        /// <returns></returns>
        public void createWallet(Wallet body, Action<Wallet> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/wallets/".Replace("{format}","json");
            // Missing dictionaries become empty ones before any request work, so later code never
            // sees null here.
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (body == null) throw new ApiException(400, "missing required params");


            // Only ApiExceptions thrown while issuing the request are caught; the 400 check above
            // lies outside this try and propagates unchanged.
            try
            {
                // binary nullable (swagger file) data
                if (typeof(Wallet) == typeof(byte[]))
                {
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            callback(response as Wallet);
                        }
                    };
                    this.apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
                else
                {
                    // Invoked with the raw response. Parsing happens only when both the callback
                    // and the response are non-null, so a null reply yields callback(null).
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            if (response != null)
                            {
                                callback((Wallet)ApiInvoker.deserialize(response as String, typeof(Wallet)));
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                    };
                    // POSTs the new Wallet as the body to /wallets/; the result is delivered
                    // through handler or onError rather than returned.
                    this.apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, handler, onError);
                }
            
            }
            catch (ApiException ex)
            {
                // Turns a 404 into a null result for the callback and stops; other error codes go
                // back to the caller.
                if (ex.ErrorCode == 404)
                {
                    callback(null);
                    return;
                }
                else
                {
                    throw ex;
                }
            }
        }
    /// <summary>
    /// Get A Wallet Gets a players wallet.
    /// </summary>
        /// <exception cref="TELNELIN.Common.ApiException">If the API call does not return 200 OK.</exception> 
        /// <param name="wallet_uuid"></param>
        /// <returns></returns>
        public void getWallet(String wallet_uuid, Action<Wallet> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/wallets/{wallet_uuid}/".Replace("{format}","json").Replace("{" + "wallet_uuid" + "}", apiInvoker.escapeString(wallet_uuid.ToString()));
            // The wallet id is escaped by the invoker before it is put into the template above;
            // for an id w1 the path is /wallets/ plus the escaped w1 plus a trailing slash.
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (wallet_uuid == null) throw new ApiException(400, "missing required params");


            // The required-id ApiException is raised before this try, so it is not mapped by the
            // catch below.
            try
            {
                // binary nullable (swagger file) data
                if (typeof(Wallet) == typeof(byte[]))
                {
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            callback(response as Wallet);
                        }
                    };
                    this.apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
                else
                {
                    // Deserializes the response string into a Wallet for the callback, or passes
                    // null when no response was delivered.
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            if (response != null)
                            {
                                callback((Wallet)ApiInvoker.deserialize(response as String, typeof(Wallet)));
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                    };
                    // Reads the wallet with a bodyless GET on the per-wallet path.
                    this.apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
            
            }
            catch (ApiException ex)
            {
                // A 404 thrown at this point becomes callback(null) and a normal return.
                if (ex.ErrorCode == 404)
                {
                    callback(null);
                    return;
                }
                else
                {
                    throw ex;
                }
            }
        }
    /// <summary>
    /// Update A Wallet Update a wallet for a player.
    /// </summary>
        /// <exception cref="TELNELIN.Common.ApiException">If the API call does not return 200 OK.</exception> 
        /// <param name="wallet_uuid"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public void updateWallet(String wallet_uuid, Wallet body, Action<Wallet> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/wallets/{wallet_uuid}/".Replace("{format}","json").Replace("{" + "wallet_uuid" + "}", apiInvoker.escapeString(wallet_uuid.ToString()));
            // Both the id and the replacement Wallet must be non-null; the id is placed in the
            // same per-wallet path that getWallet uses.
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (wallet_uuid == null || body == null) throw new ApiException(400, "missing required params");


            try
            {
                // binary nullable (swagger file) data
                if (typeof(Wallet) == typeof(byte[]))
                {
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            callback(response as Wallet);
                        }
                    };
                    this.apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
                else
                {
                    // Parses the server's reply to the update into a Wallet, in the same way as
                    // getWallet's handler.
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            if (response != null)
                            {
                                callback((Wallet)ApiInvoker.deserialize(response as String, typeof(Wallet)));
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                    };
                    // The whole Wallet is sent as a POST body to the per-wallet path rather than
                    // as a partial set of fields.
                    this.apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, handler, onError);
                }
            
            }
            catch (ApiException ex)
            {
                // 404 handling matches the other wallet calls: null to the callback, then return.
                if (ex.ErrorCode == 404)
                {
                    callback(null);
                    return;
                }
                else
                {
                    throw ex;
                }
            }
        }
    }
}
