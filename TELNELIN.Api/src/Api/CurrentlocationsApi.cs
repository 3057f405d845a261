/*
 * Wraps the current-location endpoint in two asynchronous calls: a GET that reads a record and a
 * POST that sends an updated one. Each call puts the escaped uuid into the path and fills in empty
 * query and header maps. It then hands the base path, the path, the method and any body to the
 * invoker, together with a handler. The handler turns the string response into a CurrentLocation
 * before calling the caller's callback, while failures go to onError. The base path is kept per
 * client and may be changed between calls.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    /// <summary>
    /// Typed client for a player's current location record.
    /// </summary>
    public class CurrentlocationsApi
    {

        String basePath;
        /// <summary>
        /// Taken from ApiInvoker.GetInstance() when the client is built and used for every request
        /// this client makes.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        /// <summary>
        /// The base path travels separately from the relative path, so both calls end up under
        /// "/api" unless another base is given.
        /// </summary>
        public CurrentlocationsApi(String basePath = "/api")
        {
            this.basePath = basePath;
        }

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
    /// Get A Current Location Gets a current location.
    /// </summary>
        public void getCurrentLocation(String currentlocation_uuid, Action<CurrentLocation> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/currentlocations/{currentlocation_uuid}/".Replace("{format}","json").Replace("{" + "currentlocation_uuid" + "}", apiInvoker.escapeString(currentlocation_uuid.ToString()));
            // Missing maps become empty ones so invokeAPI always receives dictionaries; a map the
            // caller passes is used as is, not copied.
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (currentlocation_uuid == null) throw new ApiException(400, "missing required params");

            // A null response reaches the callback as null instead of being deserialized; with no
            // callback the response is dropped.
            Action<object> handler = (response) =>
            {
                if (callback != null)
                {
                    callback(response != null ? (CurrentLocation)ApiInvoker.deserialize(response as String, typeof(CurrentLocation)) : null);
                }
            };
            // GET carries no body, hence the null.
            this.apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
        }

    /// <summary>
    /// Update A Current Location Updates a current location.
    /// </summary>
        public void updateCurrentLocation(String currentlocation_uuid, CurrentLocation body, Action<CurrentLocation> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/currentlocations/{currentlocation_uuid}/".Replace("{format}","json").Replace("{" + "currentlocation_uuid" + "}", apiInvoker.escapeString(currentlocation_uuid.ToString()));
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (currentlocation_uuid == null || body == null) throw new ApiException(400, "missing required params");

            Action<object> handler = (response) =>
            {
                if (callback != null)
                {
                    callback(response != null ? (CurrentLocation)ApiInvoker.deserialize(response as String, typeof(CurrentLocation)) : null);
                }
            };
            // Same path and handler as the read, but POST with the record as body; the server's
            // reply is read back as a CurrentLocation.
            this.apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, handler, onError);
        }
    }
}
