/*
 * Wraps two asset-delivery endpoints of an HTTP API: reading one delivery by its uuid and creating
 * one from a string body. Each method builds a relative path, fills in empty query and header
 * dictionaries, checks its required arguments, then hands basePath, path, verb and body to the
 * ApiInvoker. It passes a wrapper that turns the raw response into an AssetDelivery. Results
 * arrive only through the callback; transport errors go to onError.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    public class AssetdeliveriesApi {
        string basePath;
        /// <summary>
        /// Obtained once from ApiInvoker.GetInstance() when the object is built; getInvoker returns
        /// this same instance.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public AssetdeliveriesApi(String basePath = "/api")
        {
            // Read at each call rather than copied, so setBasePath changes only requests started
            // after it.
            this.basePath = basePath;
        }

        public ApiInvoker getInvoker() {
            return apiInvoker;
        }

        // sets base path
        public void setBasePath(String basePath) {
            this.basePath = basePath;
        }

        // gets base path
        public String getBasePath() {
            return basePath;
        }

	
        /// <summary>
        /// TELNELIN name: GetAssetDelivery
        /// </summary>
        /// <param name="asset_delivery_uuid">apiquery_asset_delivery_uuid_description</param>
        /// <param name="VERSION">apiquery_VERSION_description</param>
        /// <param name="PLATFORM">apiquery_PLATFORM_description</param>
        /// <returns>AssetDelivery</returns>
        public  void getAssetDelivery (String asset_delivery_uuid, String VERSION, String PLATFORM, Action<AssetDelivery> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/assetdeliveries/{asset_delivery_uuid}/".Replace("{format}", "json").Replace("{" + "asset_delivery_uuid" + "}", apiInvoker.escapeString(asset_delivery_uuid.ToString()));
	    // Callers may pass null, so a fresh dictionary is made for the header writes below. A
	    // caller-supplied dictionary is used as is and gets the VERSION and PLATFORM entries added
	    // to it.
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            if ( asset_delivery_uuid == null) throw new ApiException(400, "missing required params");
	     // Dictionary.Add throws ArgumentException if headerParams already holds a VERSION or
	     // PLATFORM key, so these values belong only in the parameters.
	     headerParams.Add("VERSION", VERSION);
	     headerParams.Add("PLATFORM", PLATFORM);
            try {
	        
	                if (typeof(AssetDelivery) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as AssetDelivery));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    // The invoker delivers the body as an object. A non-null one is cast to
	                    // string and parsed by ApiInvoker.deserialize into an AssetDelivery, and a
	                    // null body reaches the callback as null. Nothing is called when callback
	                    // is null.
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((AssetDelivery)ApiInvoker.deserialize((string) response, typeof(AssetDelivery)));
                                else callback(null);
                            }
                        };
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
                    }


        } catch (ApiException ex) {
            // A 404 ApiException thrown while the request is being started becomes a null result
            // in the callback, not an exception. Every other ApiException propagates to the
            // caller.
            if (ex.ErrorCode == 404) {
                                callback(null);
            } else {
                    throw ex;
                }
            }
        }
	
        /// <summary>
        /// TELNELIN name: AssetdeliveriesPOST
        /// </summary>
        /// <param name="body">apiquery_description</param>
        /// <returns>AssetDelivery</returns>
        public  void createAssetDelivery (String body, Action<AssetDelivery> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/assetdeliveries/".Replace("{format}", "json");
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            // The body is a raw string sent as is. No VERSION or PLATFORM headers are added here
            // unless the caller puts them in headerParams.
            if ( body == null) throw new ApiException(400, "missing required params");
            try {
	        
	                if (typeof(AssetDelivery) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as AssetDelivery));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((AssetDelivery)ApiInvoker.deserialize((string) response, typeof(AssetDelivery)));
                                else callback(null);
                            }
                        };
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, responseCallback, onError);
                    }


        } catch (ApiException ex) {
            if (ex.ErrorCode == 404) {
                                callback(null);
            } else {
                    throw ex;
                }
            }
        }
	
    }
}
