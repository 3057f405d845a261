using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    /// <summary>
    /// Client for locked-room layout endpoints. It follows the same call, callback and 404 rules as
    /// CurrentoutfitsApi.
    /// </summary>
    public class LockedroomsApi {
        string basePath;
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public LockedroomsApi(String basePath = "/api")
        {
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
        /// Users can create new layouts of their Lock Room outside the game using this API.///Note - the URL parameter &#x60;uuid&#x60; must be the same as the JSON body&#x27;s &#x60;uuid&#x60; value./This is due to how firewalls work when using PUT and other web techniques. Instead of using PUT we will instead use POST/and follow uuid with /&lt;uuid&gt;/ in creation and update APIs.TELNELIN name: CreateLockedRoom
        /// </summary>
        /// <param name="body">apiquery_description</param>
        /// <returns>LockedRoom</returns>
        public  void createLockedRoom (LockedRoom body, Action<LockedRoom> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/lockedrooms/".Replace("{format}", "json");
	    // Omitted query and header maps are replaced with empty ones, so the invoker never
	    // receives null maps.
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            // A null body throws ApiException 400 outside the try, so it is never turned into
            // callback(null).
            if ( body == null) throw new ApiException(400, "missing required params");
            try {
	        
	                if (typeof(LockedRoom) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as LockedRoom));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    // With no callback the response is ignored. A null response yields
	                    // callback(null), and anything else is deserialized from JSON text into a
	                    // LockedRoom.
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((LockedRoom)ApiInvoker.deserialize((string) response, typeof(LockedRoom)));
                                else callback(null);
                            }
                        };
                        // Creation posts to the collection path, so the uuid travels only inside
                        // the body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, responseCallback, onError);
                    }


        } catch (ApiException ex) {
            // A 404 thrown during the call is handed to callback as null. Any other ApiException
            // reaches the caller.
            if (ex.ErrorCode == 404) {
                                callback(null);
            } else {
                    throw ex;
                }
            }
        }
	
        /// <summary>
        /// TELNELIN name: GetLockedRoom
        /// </summary>
        /// <param name="lockedroom_uuid">apiquery_lockedroom_uuid_description</param>
        /// <returns>LockedRoom</returns>
        public  void getLockedRoom (String lockedroom_uuid, Action<LockedRoom> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/lockedrooms/{lockedroom_uuid}/".Replace("{format}", "json").Replace("{" + "lockedroom_uuid" + "}", apiInvoker.escapeString(lockedroom_uuid.ToString()));
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            if ( lockedroom_uuid == null) throw new ApiException(400, "missing required params");
            try {
	        
	                if (typeof(LockedRoom) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as LockedRoom));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((LockedRoom)ApiInvoker.deserialize((string) response, typeof(LockedRoom)));
                                else callback(null);
                            }
                        };
                        // A read sends no body. The record is chosen by the uuid in the path
                        // alone.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
                    }


        } catch (ApiException ex) {
            if (ex.ErrorCode == 404) {
                                callback(null);
            } else {
                    throw ex;
                }
            }
        }
	
        /// <summary>
        /// Users can update their layouts of their Lock Room outside the game using this API.///Note - the URL parameter &#x60;uuid&#x60; must be the same as the JSON body&#x27;s &#x60;uuid&#x60; value./This is due to how firewalls work when using PUT and other web techniques. Instead of using PUT we will instead use POST/and follow uuid with /&lt;uuid&gt;/ in creation and update APIs.TELNELIN name: LockedRoomsPUT
        /// </summary>
        /// <param name="lockedroom_uuid">apiquery_lockedroom_uuid_description</param>
        /// <param name="body">apiquery_description</param>
        /// <returns>LockedRoom</returns>
        public  void updateLockedRoom (String lockedroom_uuid, LockedRoom body, Action<LockedRoom> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/lockedrooms/{lockedroom_uuid}/".Replace("{format}", "json").Replace("{" + "lockedroom_uuid" + "}", apiInvoker.escapeString(lockedroom_uuid.ToString()));
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            // A null body is refused with ApiException 400 before the request and outside the try.
            if ( lockedroom_uuid == null || body == null) throw new ApiException(400, "missing required params");
            try {
	        
	                if (typeof(LockedRoom) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as LockedRoom));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((LockedRoom)ApiInvoker.deserialize((string) response, typeof(LockedRoom)));
                                else callback(null);
                            }
                        };
                        // POST to the uuid path. Nothing here checks that lockedroom_uuid matches
                        // the uuid inside body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, responseCallback, onError);
                    }


        } catch (ApiException ex) {
            // Same 404 rule as the other methods: a missing room shows up as callback(null).
            if (ex.ErrorCode == 404) {
                                callback(null);
            } else {
                    throw ex;
                }
            }
        }
	
    }
}
