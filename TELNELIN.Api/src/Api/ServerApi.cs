using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    /// <summary>
    /// Typed client for the server's own information (version requirements and clock).
    /// </summary>
    public class ServerApi
    {

        String basePath;
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public ServerApi(String basePath = "/api")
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
    /// Get Server Info Gets the server's minimum client version and its current time.
    /// </summary>
        public void getServerInfo(String server_id, Action<ServerInfo> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/serverinfo/{server_id}/".Replace("{format}","json").Replace("{" + "server_id" + "}", apiInvoker.escapeString(server_id.ToString()));
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (server_id == null) throw new ApiException(400, "missing required params");

            Action<object> handler = (response) =>
            {
                if (callback != null)
                {
                    callback(response != null ? (ServerInfo)ApiInvoker.deserialize(response as String, typeof(ServerInfo)) : null);
                }
            };
            this.apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
        }
    }
}
