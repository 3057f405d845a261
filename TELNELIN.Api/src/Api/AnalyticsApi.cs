/*
 * Client wrapper that posts analytic events. createAnalytic checks its body and builds a request
 * path under a configurable base path. It then hands the call to the ApiInvoker, whose response
 * callback turns the returned string into an Analytic.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;
using wfHttps;
using TELNELIN.Model;

namespace TELNELIN.Api {
    public class AnalyticsApi {

        /// <summary>
        /// Prefix handed to the invoker along with each request path. It is /api unless the
        /// constructor or setBasePath sets another value, and a change affects only later calls.
        /// </summary>
        private string basePath;
        /// <summary>
        /// Obtained once from ApiInvoker.GetInstance() when this object is constructed, and used
        /// for every request it sends.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public AnalyticsApi(String basePath = "/api") {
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
        /// Create a trackable event 
        /// </summary>
        /// <param name="body">An Event object that contains information to create.</param> 
        public void createAnalytic (List<Analytic> body, Action<Analytic> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) { 
            var path = "/analytics/".Replace("{format}","json");
            // Null dictionaries become empty ones, so the invoker always receives non-null query
            // and header collections.
            if (queryParams == null) queryParams = new Dictionary<string, string>();if (headerParams == null) headerParams = new Dictionary<string, string>();

            // verify required params are set
            if (body == null) throw new ApiException(400, "missing required params");

            // A null body has already thrown ApiException 400 synchronously, before any request.
            // Inside this block, an ApiException with code 404 becomes callback(null), and any
            // other ApiException propagates to the caller.
            try {
                if (typeof(Analytic) == typeof(byte[]))
                {
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            callback(response as Analytic);
                        }
                    };
                    apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, onDone, onError);
                } else {
                    // Success handler. With a callback set, a non-null response is cast to string
                    // and deserialized into an Analytic; a null response gives callback(null).
                    // Without a callback the response is dropped.
                    Action<object> onDone = delegate (object response)
                    {
                        if (callback != null) {
                            if (response != null) {
                                callback((Analytic)ApiInvoker.deserialize((string)response, typeof(Analytic)));
                            } else {
                                callback(null);
                            }
                        }
                    };
                    // The list body is sent as a POST. The invoker receives basePath and path
                    // separately, /api and /analytics/ with the default base path.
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
