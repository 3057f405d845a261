/*
 * Client for quest-list endpoints under basePath. It creates a QuestList at the collection path,
 * reads one by uuid, and updates one by posting to its uuid path. Every call goes through the
 * ApiInvoker instance from GetInstance() and reports asynchronously. A QuestList parsed from the
 * response string, or null, goes to the callback, and transport failures go to onError. Required
 * arguments are checked before sending, and a failed check throws ApiException 400. A 404
 * ApiException thrown while a request is being started becomes callback(null).
 */
using System;
using System.Collections.Generic;

using TELNELIN.Common;
using TELNELIN.Model;

using wfHttps;


namespace TELNELIN.Api {
  
  /// <summary>
  /// Apart from basePath, an instance holds no mutable state, so its calls do not depend on one
  /// another.
  /// </summary>
  public class QuestlistsApi {
    /// <summary>
    /// Read when each request is sent, for example "/api" followed by "/questlists/".
    /// </summary>
    string basePath;
    /// <summary>
    /// The invoker used to escape the uuid and to send every quest-list request.
    /// </summary>
    readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

    /// <summary>
    /// With no argument requests go to "/api"; the given prefix is stored unchanged.
    /// </summary>
    public QuestlistsApi(String basePath = "/api")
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
    /// Creates a quest list by posting the body to "/questlists/". A null body throws ApiException
    /// 400 and no request is sent.
    /// </summary>
    public void createQuestList (QuestList body, Action<TELNELIN.Model.QuestList> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) {
      
      // create path and map variables
      var            path = "/questlists/".Replace("{format}", "json");
      
      // Null arguments become empty dictionaries; a dictionary passed by the caller is forwarded
      // as the same object.
      if (queryParams == null) queryParams = new Dictionary<string, string>();
      if (headerParams == null) headerParams = new Dictionary<string, string>();

      
      

      // verify required params are set
      if(body == null) throw new ApiException(400, "missing required params");
      
      
      // body params
      var            postBody = body;
      
      try {
        
        if (typeof(TELNELIN.Model.QuestList) == typeof(byte[])) {
          Action<System.Object> undefined = (response) => {
            if (callback != null)
              callback(response as QuestList);
          };
          apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, undefined, onError);
        }
        else {
          // Handles the response: null becomes callback(null), and otherwise the string is
          // deserialized to QuestList. A null callback means the result is ignored.
          Action<System.Object> undefined = (response) => {
            if (callback != null) {
              if(response != null)
                callback((TELNELIN.Model.QuestList) ApiInvoker.deserialize((string) response, typeof(TELNELIN.Model.QuestList)));
              else
                callback((TELNELIN.Model.QuestList) null);
            }
          };

          // Sends the body with POST and hands over the parser and onError as the two outcome
          // handlers.
          apiInvoker.invokeAPI(basePath, path, "POST", queryParams, postBody, headerParams, undefined, onError);
        }

      } catch (ApiException ex) {
        // Only a 404 thrown while the request is being started is absorbed, by reporting null to
        // the callback; other codes are rethrown.
        if(ex.ErrorCode == 404) {
          callback(null);
        }
        else {
          throw ex;
        }
      }
    }
  
    /// <summary>
    /// Reads one quest list. The uuid is escaped with apiInvoker.escapeString and put in place of
    /// {questlist_uuid}, and a null uuid throws ApiException 400.
    /// </summary>
    public void getQuestList (string questlist_uuid, Action<TELNELIN.Model.QuestList> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) {
      
      // create path and map variables
      var            path = "/questlists/{questlist_uuid}/".Replace("{format}", "json").Replace("{" + "questlist_uuid" + "}", apiInvoker.escapeString(questlist_uuid.ToString()));
      
      if (queryParams == null) queryParams = new Dictionary<string, string>();
      if (headerParams == null) headerParams = new Dictionary<string, string>();

      
      

      // verify required params are set
      if(questlist_uuid == null) throw new ApiException(400, "missing required params");
      
      
      try {
        
        if (typeof(TELNELIN.Model.QuestList) == typeof(byte[])) {
          Action<System.Object> undefined = (response) => {
            if (callback != null)
              callback(response as QuestList);
          };
          apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, undefined, onError);
        }
        else {
          Action<System.Object> undefined = (response) => {
            if (callback != null) {
              if(response != null)
                callback((TELNELIN.Model.QuestList) ApiInvoker.deserialize((string) response, typeof(TELNELIN.Model.QuestList)));
              else
                callback((TELNELIN.Model.QuestList) null);
            }
          };

          // A GET with no body, so null takes the body position.
          apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, undefined, onError);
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
  
    /// <summary>
    /// Updates a quest list by posting the body to its uuid path. A null uuid or a null body throws
    /// ApiException 400 before a request is made.
    /// </summary>
    public void updateQuestList (string questlist_uuid,  QuestList body, Action<TELNELIN.Model.QuestList> callback, Action<wfHttpsException> onError, Dictionary<string, string> queryParams = null, Dictionary<string, string> headerParams = null) {
      
      // create path and map variables
      var            path = "/questlists/{questlist_uuid}/".Replace("{format}", "json").Replace("{" + "questlist_uuid" + "}", apiInvoker.escapeString(questlist_uuid.ToString()));
      
      if (queryParams == null) queryParams = new Dictionary<string, string>();
      if (headerParams == null) headerParams = new Dictionary<string, string>();

      
      

      // verify required params are set
      if(questlist_uuid == null || body == null) throw new ApiException(400, "missing required params");
      
      
      // body params
      var            postBody = body;
      
      try {
        
        if (typeof(TELNELIN.Model.QuestList) == typeof(byte[])) {
          Action<System.Object> undefined = (response) => {
            if (callback != null)
              callback(response as QuestList);
          };
          apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, undefined, onError);
        }
        else {
          Action<System.Object> undefined = (response) => {
            if (callback != null) {
              if(response != null)
                callback((TELNELIN.Model.QuestList) ApiInvoker.deserialize((string) response, typeof(TELNELIN.Model.QuestList)));
              else
                callback((TELNELIN.Model.QuestList) null);
            }
          };

          // Same POST call as creation, aimed at the path that holds the escaped uuid.
          apiInvoker.invokeAPI(basePath, path, "POST", queryParams, postBody, headerParams, undefined, onError);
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
