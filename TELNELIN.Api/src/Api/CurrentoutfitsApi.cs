using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    /// <summary>
    /// Client for the current-outfit endpoints. Every method returns void and hands its result to
    /// callback, or to onError for failures the invoker reports.
    /// </summary>
    public class CurrentoutfitsApi {
        string basePath;
        /// <summary>
        /// Fetched from ApiInvoker.GetInstance() when this object is built and never replaced,
        /// because the field is readonly.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        /// <summary>
        /// basePath defaults to "/api" and is joined with each endpoint path when a request is
        /// made.
        /// </summary>
        public CurrentoutfitsApi(String basePath = "/api")
        {
            this.basePath = basePath;
        }

        /// <summary>
        /// Gives callers the same invoker these methods send through, so settings made on it apply
        /// to later calls here.
        /// </summary>
        public ApiInvoker getInvoker() {
            return apiInvoker;
        }

        // sets base path
        public void setBasePath(String basePath) {
            // Only affects calls made after it, since each method reads basePath when it sends its
            // request.
            this.basePath = basePath;
        }

        // gets base path
        public String getBasePath() {
            return basePath;
        }

	
        /// <summary>
        /// Users can create CurrentOutFits of their avatars outside the game using this API.///Note - the URL parameter &#x60;uuid&#x60; must be the same as the JSON body&#x27;s &#x60;uuid&#x60; value./This is due to how firewalls work when using PUT and other web techniques. Instead of using PUT we will instead use POST/and follow uuid with /&lt;uuid&gt;/ in creation and update APIs.TELNELIN name: CreateCurrentOutFit
        /// </summary>
        /// <param name="body">apiquery_description</param>
        /// <returns>CurrentOutFit</returns>
        public  void createCurrentOutFit (CurrentOutFit body, Action<CurrentOutFit> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/currentoutfits/".Replace("{format}", "json");
	    // Empty maps stand in for omitted arguments, so the invoker always gets non-null query and
	    // header maps.
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            // A null body throws ApiException 400 before any request is sent. The throw is outside
            // the try below, so the caller always sees it and it never turns into a null callback.
            if ( body == null) throw new ApiException(400, "missing required params");
            try {
	        
	                if (typeof(CurrentOutFit) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as CurrentOutFit));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    // Response handling: with no callback the response is dropped, a null
	                    // response gives callback(null), and anything else is read as a JSON
	                    // string and deserialized into a CurrentOutFit.
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((CurrentOutFit)ApiInvoker.deserialize((string) response, typeof(CurrentOutFit)));
                                else callback(null);
                            }
                        };
                        // Creation posts to the collection path with no uuid in the URL, so the
                        // record's uuid comes only from the body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, responseCallback, onError);
                    }


        } catch (ApiException ex) {
            // A 404 thrown as ApiException during the call is reported as a null result. Callers
            // cannot tell "not found" apart from an empty response.
            if (ex.ErrorCode == 404) {
                                callback(null);
            } else {
                    // Any other status code propagates to the caller as the ApiException.
                    throw ex;
                }
            }
        }
	
        /// <summary>
        /// TELNELIN name: GetCurrentOutFit
        /// </summary>
        /// <param name="currentoutfit_uuid">apiquery_currentoutfit_uuid_description</param>
        /// <returns>CurrentOutFit</returns>
        public  void getCurrentOutFit (String currentoutfit_uuid, Action<CurrentOutFit> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/currentoutfits/{currentoutfit_uuid}/".Replace("{format}", "json").Replace("{" + "currentoutfit_uuid" + "}", apiInvoker.escapeString(currentoutfit_uuid.ToString()));
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            if ( currentoutfit_uuid == null) throw new ApiException(400, "missing required params");
            try {
	        
	                if (typeof(CurrentOutFit) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as CurrentOutFit));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((CurrentOutFit)ApiInvoker.deserialize((string) response, typeof(CurrentOutFit)));
                                else callback(null);
                            }
                        };
                        // A read sends no body. Only the uuid in the path selects the record.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
                    }


        } catch (ApiException ex) {
            if (ex.ErrorCode == 404) {
                                // Same rule as in createCurrentOutFit: a 404 becomes
                                // callback(null), not an error.
                                callback(null);
            } else {
                    throw ex;
                }
            }
        }
	
        /// <summary>
        /// Users can update their CurrentOutFits of their avatars outside the game using this API.///Note - the URL parameter &#x60;uuid&#x60; must be the same as the JSON body&#x27;s &#x60;uuid&#x60; value./This is due to how firewalls work when using PUT and other web techniques. Instead of using PUT we will instead use POST/and follow uuid with /&lt;uuid&gt;/ in creation and update APIs.TELNELIN name: CurrentOutFitsPUT
        /// </summary>
        /// <param name="currentoutfit_uuid">apiquery_currentoutfit_uuid_description</param>
        /// <param name="body">apiquery_description</param>
        /// <returns>CurrentOutFit</returns>
        public  void updateOutFit (String currentoutfit_uuid, CurrentOutFit body, Action<CurrentOutFit> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            var path = "/currentoutfits/{currentoutfit_uuid}/".Replace("{format}", "json").Replace("{" + "currentoutfit_uuid" + "}", apiInvoker.escapeString(currentoutfit_uuid.ToString()));
	    if (queryParams == null) queryParams = new Dictionary<String, String>();
	    if (headerParams == null) headerParams = new Dictionary<String, String>();
            // A null body is rejected with ApiException 400 before the request, outside the try,
            // so it reaches the caller directly.
            if ( currentoutfit_uuid == null || body == null) throw new ApiException(400, "missing required params");
            try {
	        
	                if (typeof(CurrentOutFit) == typeof(byte[])) {
	                    Action<object> responseCallback = delegate(object response){
	                        if (callback != null) callback((response as CurrentOutFit));
	                    };
                            apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, responseCallback, onError);
	                } else {
	                    Action<object> responseCallback = delegate(object response){
                            if (callback != null) {
                                if (response != null) callback((CurrentOutFit)ApiInvoker.deserialize((string) response, typeof(CurrentOutFit)));
                                else callback(null);
                            }
                        };
                        // POST goes to the uuid path. The URL uuid and body.uuid are not compared
                        // here, so keeping them equal is left to the caller.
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
