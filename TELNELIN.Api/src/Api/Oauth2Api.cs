using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    /// <summary>
    /// Typed client for the access tokens a device signs in with.
    /// </summary>
    public class Oauth2Api
    {

        String basePath;
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public Oauth2Api(String basePath = "/api")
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
    /// Create A Token Creates an access token from a token request.
    /// </summary>
        public void createToken(Dictionary<String, object> body, Action<Token> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/oauth2/token/".Replace("{format}","json");
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (body == null) throw new ApiException(400, "missing required params");

            Action<object> handler = (response) =>
            {
                if (callback != null)
                {
                    callback(response != null ? (Token)ApiInvoker.deserialize(response as String, typeof(Token)) : null);
                }
            };
            this.apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, handler, onError);
        }
    }
}
