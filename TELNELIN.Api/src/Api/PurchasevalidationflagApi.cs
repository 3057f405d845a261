using System;
using System.Collections.Generic;
using TELNELIN.Common;
using wfHttps;
using TELNELIN.Model;

namespace TELNELIN.Api {
  
  /// <summary>
  /// Client for per-store purchase validation flags. It uses the same shared ApiInvoker singleton
  /// as the other API classes.
  /// </summary>
  public class PurchasevalidationflagApi {

    private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

    /// <summary>
    /// The default base path "/api" joined with the trailing-slash path gives
    /// "/api/purchasevalidationflag/{name}/". The trailing slash is part of the request path.
    /// </summary>
    public PurchasevalidationflagApi(String basePath="/api"){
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

    
    /// <summary>
    ///  Get the current IAP validation flag for the specified store. Example usage: /api/purchasevalidationflag/googleplay
    /// </summary>
    /// <remarks>
    /// /api/purchasevalidationflag/{name}/
    /// </remarks>
    ///<param name="callback">Callback function to receive the result of the operation.</param>
    ///<param name="onError">Error function to receive the error result of the operation.</param>
    /// <param name="name">store flag to retrieve</param>
    /// <param name="queryParams">Dictionary of query parameters</param>
    /// <param name="headerParams">Dictionary of header parameters</param>
    /// <returns>ServerPurchaseValidation</returns>
    public void getserverpurchasevalidation (string name, Action<ServerPurchaseValidation> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null) {
    var path = "/purchasevalidationflag/{name}/";
    path = path.Replace("{format}", "json");

    // name.ToString() is called before the null check below, so a null name fails here rather than
    // raising the 400 ApiException.
    path = path.Replace("{" + "name" + "}", apiInvoker.escapeString(name.ToString()));
    if (queryParams == null) queryParams = new Dictionary<String, String>();
    if (headerParams == null) headerParams = new Dictionary<String, String>();

    
    // verify required params are set
    if(name == null) throw new ApiException(400, "missing required params");


    
   
    
    

    try {
      
      // ServerPurchaseValidation is never byte[], so the binary branch never runs.
      if(typeof(ServerPurchaseValidation) == typeof(byte[])) {
        Action<System.Object> resultCallback = (response) => {
          if (callback != null) {
          callback(response as ServerPurchaseValidation);
          }
        };
        apiInvoker.invokeBinaryAPI (basePath, path, "GET", queryParams, null, headerParams, resultCallback, onError);
      } else {
        Action<System.Object> resultCallback = (response) => {
          if (callback != null) {
            if(response != null){
            // The response string is deserialized into ServerPurchaseValidation. A null response
            // is passed on as a null result.
            callback((ServerPurchaseValidation) ApiInvoker.deserialize((String) response, typeof(ServerPurchaseValidation)));
            } else {
              callback(null);
            }
          }
        };
        apiInvoker.invokeAPI (basePath, path, "GET", queryParams, null, headerParams, resultCallback, onError);
      }
      
    }
    catch (ApiException ex) {
      
      // A synchronous 404 becomes callback(null). Any other ApiException is rethrown with "throw
      // ex", which resets its stack trace.
      if(ex.ErrorCode == 404){
        
        callback(null);
        
      } else {
        throw ex;
      }
    }
  }
    
  }

}
