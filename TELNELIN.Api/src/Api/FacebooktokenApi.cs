/*
 * Looks up players for a Facebook token. The token is escaped into the path
 * "/facebooktoken/{token}/" and sent as a GET through the ApiInvoker instance from GetInstance().
 * The response string reaches the callback deserialized as a PlayerList. A null response, or a 404
 * ApiException raised while the request is being started, gives callback(null).
 */
using System;
using System.Collections.Generic;

using TELNELIN.Common;
using TELNELIN.Model;

using wfHttps;


namespace TELNELIN.Api {
  
  /// <summary>
  /// Holds only a settable base path and the invoker, and is read on each call.
  /// </summary>
  public class FacebooktokenApi {
    string basePath;
    readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

    public FacebooktokenApi(String basePath = "/api")
    {
      this.basePath = basePath;
    }

    /// <summary>
    /// Gets ApiInvoker
    /// </summary>
    /// <returns>Invoker</returns>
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
      return this.basePath;
    }

    /// <summary>
    /// The token goes into the path through apiInvoker.escapeString instead of being inserted raw.
    /// A null token throws ApiException 400 before any request is made.
    /// </summary>
    public void getFaceBookToken (string facebooktoken, Action<PlayerList> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) {
      
      // create path and map variables
      var            path = "/facebooktoken/{facebooktoken}/".Replace("{format}", "json").Replace("{" + "facebooktoken" + "}", apiInvoker.escapeString(facebooktoken.ToString()));
      
      // Ensures the invoker always receives dictionaries, even when the caller passes none.
      if (queryParams == null) queryParams = new Dictionary<string, string>();
      if (headerParams == null) headerParams = new Dictionary<string, string>();

      
      

      // verify required params are set
      if(facebooktoken == null) throw new ApiException(400, "missing required params");
      
      
      try {
        
        if (typeof(PlayerList) == typeof(byte[])) {
          Action<System.Object> undefined = (response) => {
            if (callback != null)
              callback(response as PlayerList);
          };
          apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, undefined, onError);
        }
        else {
          // Success handler: null stays null; otherwise the string is parsed into a PlayerList. A
          // null callback ignores the result.
          Action<System.Object> undefined = (response) => {
            if (callback != null) {
              if(response != null)
                callback((PlayerList) ApiInvoker.deserialize((string) response, typeof(PlayerList)));
              else
                callback((PlayerList) null);
            }
          };

          apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, undefined, onError);
        }

      } catch (ApiException ex) {
        // Turns a synchronous 404 into an empty result through the callback; any other
        // ApiException is rethrown.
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
