using System;
using System.Collections.Generic;
using TELNELIN.Common;
using wfHttps;
using TELNELIN.Model;

namespace TELNELIN.Api {
  
  /// <summary>
  /// Client for the ad settings endpoint. All calls go through the shared ApiInvoker singleton, so
  /// settings on the invoker affect every API class.
  /// </summary>
  public class AdcolonyApi {

    private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

    /// <summary>
    /// basePath is put in front of each relative path given to the invoker. The default "/api" plus
    /// "/adcolony/{deviceId}" gives "/api/adcolony/{deviceId}".
    /// </summary>
    public AdcolonyApi(String basePath="/api"){
      this.basePath = basePath;
    }

    private string basePath;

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

    public ApiInvoker getInvoker(){
      return apiInvoker;
    }

    
    /// <remarks>
    /// /api/adcolony/{deviceId}
    /// </remarks>
    ///<param name="callback">Callback function to receive the result of the operation.</param>
    ///<param name="onError">Error function to receive the error result of the operation.</param>
    /// <param name="deviceId">device to retrieve the settings for</param>
    /// <param name="queryParams">Dictionary of query parameters</param>
    /// <param name="headerParams">Dictionary of header parameters</param>
    /// <returns>AdColony</returns>
    public void getAdColony (string deviceId, Action<AdColony> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null) {
    // The path has no {format} token, so the next Replace leaves it unchanged.
    var path = "/adcolony/{deviceId}";
    path = path.Replace("{format}", "json");

    // deviceId.ToString() is called here, before the null check further down. A null deviceId
    // therefore fails at this line and never reaches the ApiException(400).
    path = path.Replace("{" + "deviceId" + "}", apiInvoker.escapeString(deviceId.ToString()));
    if (queryParams == null) queryParams = new Dictionary<String, String>();
    if (headerParams == null) headerParams = new Dictionary<String, String>();

    
    // verify required params are set
    if(deviceId == null) throw new ApiException(400, "missing required params");


    
   
    
    

    try {
      
      // AdColony is never byte[], so this branch can't run. Responses always take the
      // string-deserialize path below.
      if(typeof(AdColony) == typeof(byte[])) {
        Action<System.Object> resultCallback = (response) => {
          if (callback != null) {
          callback(response as AdColony);
          }
        };
        apiInvoker.invokeBinaryAPI (basePath, path, "GET", queryParams, null, headerParams, resultCallback, onError);
      } else {
        Action<System.Object> resultCallback = (response) => {
          if (callback != null) {
            if(response != null){
            // A null response reaches the callback as null. Otherwise the response string is
            // deserialized into AdColony.
            callback((AdColony) ApiInvoker.deserialize((String) response, typeof(AdColony)));
            } else {
              callback(null);
            }
          }
        };
        apiInvoker.invokeAPI (basePath, path, "GET", queryParams, null, headerParams, resultCallback, onError);
      }
      
    }
    catch (ApiException ex) {
      
      // A 404 thrown synchronously while the call starts is reported as a null result, not as an
      // error. Callback is not null-checked here, unlike inside the result handlers.
      if(ex.ErrorCode == 404){
        
        callback(null);
        
      } else {
        throw ex;
      }
    }
  }
    
  }

}
