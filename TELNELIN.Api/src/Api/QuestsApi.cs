/*
 * Wraps the quest endpoints of a remote HTTP API in callback-style methods that create, fetch and
 * update a Quest. Each method builds a relative path, fills in empty query and header dictionaries
 * when none are given, and checks its required arguments. It then hands the request, together with
 * basePath, to the class's ApiInvoker. The invoker's response reaches a handler that turns the
 * returned string into a Quest with ApiInvoker.deserialize and passes it to the caller's callback,
 * while failures reported by the invoker go to onError. An ApiException with code 404 thrown
 * inside the try is turned into callback(null) instead of propagating.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN.Api
{
    public class QuestsApi
    {

        /// <summary>
        /// Prefix handed to the invoker with every relative path; it defaults to /api and can be
        /// changed with setBasePath, which affects only calls made afterwards.
        /// </summary>
        String basePath;
        /// <summary>
        /// Taken from ApiInvoker.GetInstance() once per QuestsApi; every request of this class goes
        /// through it, and getInvoker exposes the same object so callers can configure it.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        public QuestsApi(String basePath = "/api")
        {
            this.basePath = basePath;
        }

        /// <summary>
        /// Gets Api Invoker
        /// </summary>
        /// <returns></returns>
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
    /// Create A Quest Create a quest for a player
    /// </summary>
        /// <exception cref="TELNELIN.Common.ApiException">If the API call does not return 200 OK.</exception> 
        /// <param name="body"></param>
        /// <returns></returns>
        public void createQuest(Quest body, Action<Quest> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/quests/".Replace("{format}","json");
            // Null dictionaries are replaced with empty ones so the invoker is given non-null
            // query and header collections.
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (body == null) throw new ApiException(400, "missing required params");


            // The required-argument check above runs outside this try, so its 400 ApiException
            // reaches the caller directly; only exceptions thrown while starting the request are
            // caught below.
            try
            {
                // binary nullable (swagger file) data
                if (typeof(Quest) == typeof(byte[]))
                {
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            callback(response as Quest);
                        }
                    };
                    this.apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
                else
                {
                    // Runs when the invoker delivers a response: a null callback means the result
                    // is dropped, a null response becomes callback(null), and otherwise the
                    // response text is parsed into a Quest.
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            if (response != null)
                            {
                                callback((Quest)ApiInvoker.deserialize(response as String, typeof(Quest)));
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                    };
                    // Sends the Quest as the POST body to /quests/; the result is delivered
                    // through handler or onError rather than as a return value.
                    this.apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, handler, onError);
                }
            
            }
            catch (ApiException ex)
            {
                // A 404 raised while issuing the request is reported as a missing result by
                // calling back with null and returning normally; any other code is rethrown to the
                // caller.
                if (ex.ErrorCode == 404)
                {
                    callback(null);
                    return;
                }
                else
                {
                    throw ex;
                }
            }
        }
    /// <summary>
    /// Get A Quest Get a quest
    /// </summary>
        /// <exception cref="TELNELIN.Common.ApiException">If the API call does not return 200 OK.</exception> 
        /// <param name="quest_uuid"></param>
        /// <returns></returns>
        public void getQuest(String quest_uuid, Action<Quest> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/quests/{quest_uuid}/".Replace("{format}","json").Replace("{" + "quest_uuid" + "}", apiInvoker.escapeString(quest_uuid.ToString()));
            // The path above substitutes the invoker-escaped quest_uuid into the template, so an
            // id abc yields /quests/ followed by the escaped form of abc and a trailing slash.
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (quest_uuid == null) throw new ApiException(400, "missing required params");


            // The missing-id ApiException is raised before this try, so it is never converted into
            // callback(null).
            try
            {
                // binary nullable (swagger file) data
                if (typeof(Quest) == typeof(byte[]))
                {
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            callback(response as Quest);
                        }
                    };
                    this.apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
                else
                {
                    // Same handling as in createQuest: the response string is deserialized into a
                    // Quest, and a null response gives callback(null).
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            if (response != null)
                            {
                                callback((Quest)ApiInvoker.deserialize(response as String, typeof(Quest)));
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                    };
                    // A GET carries no body, hence the null payload argument.
                    this.apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
            
            }
            catch (ApiException ex)
            {
                // A 404 thrown while starting the request is reported to the callback as null.
                if (ex.ErrorCode == 404)
                {
                    callback(null);
                    return;
                }
                else
                {
                    throw ex;
                }
            }
        }
    /// <summary>
    /// Update A Quest Updates a quest by setting the quest_uuid and the requested
    /// parameters. The only parameters that are mutable are: bank_transactions.
    /// </summary>
        /// <exception cref="TELNELIN.Common.ApiException">If the API call does not return 200 OK.</exception> 
        /// <param name="quest_uuid"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public void updateQuest(String quest_uuid, Quest body, Action<Quest> callback, Action<wfHttpsException> onError, Dictionary<String, String> queryParams = null, Dictionary<String, String> headerParams = null)
        {
            // create path and map variables
            String path = "/quests/{quest_uuid}/".Replace("{format}","json").Replace("{" + "quest_uuid" + "}", apiInvoker.escapeString(quest_uuid.ToString()));
            // Both quest_uuid and body are required; the id fills the same /quests/{quest_uuid}/
            // template that getQuest uses.
            if (queryParams == null) queryParams = new Dictionary<String, String>();
            if (headerParams == null) headerParams = new Dictionary<String, String>();

            // verify required params are set
            if (quest_uuid == null || body == null) throw new ApiException(400, "missing required params");


            try
            {
                // binary nullable (swagger file) data
                if (typeof(Quest) == typeof(byte[]))
                {
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            callback(response as Quest);
                        }
                    };
                    this.apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, handler, onError);
                }
                else
                {
                    Action<object> handler = (response) =>
                    {
                        if (callback != null)
                        {
                            if (response != null)
                            {
                                callback((Quest)ApiInvoker.deserialize(response as String, typeof(Quest)));
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                    };
                    // The update is sent as a POST of the whole Quest to the per-quest path, not
                    // as a PUT or PATCH; the server's reply is parsed by handler in the same way
                    // as in the other calls.
                    this.apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, handler, onError);
                }
            
            }
            catch (ApiException ex)
            {
                // Same 404 mapping as the other methods: callback(null), then a normal return.
                if (ex.ErrorCode == 404)
                {
                    callback(null);
                    return;
                }
                else
                {
                    throw ex;
                }
            }
        }
    }
}
