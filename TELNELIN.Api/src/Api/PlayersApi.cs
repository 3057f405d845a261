/*
 * Sends HTTP requests for player resources through the `ApiInvoker` from
 * `ApiInvoker.GetInstance()` and hands each response to a caller-supplied callback. Every request
 * method follows the same sequence. It fills the escaped player id into a path template and
 * replaces null query or header dictionaries with empty ones. It then checks its required
 * arguments and wraps the typed callback in an adapter that turns the invoker's object response
 * into a model through `ApiInvoker.deserialize`. The only mutable state is `basePath`, which each
 * call reads when it invokes, so `setBasePath` affects only later requests. A missing argument
 * throws `ApiException` 400 before any request, and an `ApiException` 404 raised during the invoke
 * becomes `callback(null)`.
 */
using System;
using System.Collections.Generic;
using TELNELIN.Common;
using wfHttps;
using TELNELIN.Model;

namespace TELNELIN.Api {
    /// <summary>
    /// Groups the player endpoints. A GET method and a create method often share one path and
    /// differ in HTTP verb, body and result type, e.g. `/players/{player_uuid}/lockedrooms/` yields
    /// a `LockedRoomList` on GET but a single `LockedRoom` on POST.
    /// </summary>
    public class PlayersApi {
        /// <summary>
        /// Prefix handed to the invoker as its first argument on every request, next to the
        /// relative path each method builds; starts as "/api" unless the constructor is given
        /// another value.
        /// </summary>
        String basePath;
        /// <summary>
        /// Chosen once, when the object is constructed, and used for escaping ids, sending requests
        /// and, through the static `ApiInvoker.deserialize`, for turning responses into models.
        /// </summary>
        private readonly ApiInvoker apiInvoker = ApiInvoker.GetInstance();

        /// <summary>
        /// Only stores the prefix; no request is made and no connection is opened here.
        /// </summary>
        public PlayersApi(String basePath = "/api")
        {
            this.basePath = basePath;
        }

        /// <summary>
        /// Exposes the same invoker the request methods use, so settings applied to it by a caller
        /// also apply to the requests sent from this class.
        /// </summary>
        public ApiInvoker getInvoker() {
            return apiInvoker;
        }

        // sets base path
        public void setBasePath(String basePath) {
            // Takes effect for requests started after this call, since each method reads the field
            // only when it calls the invoker; a request already handed to the invoker keeps the
            // prefix it was given.
            this.basePath = basePath;
        }

        // gets base path
        public String getBasePath() {
            return basePath;
        }

            /// <param name="player_uuid">Players UUID</param>
            public void getPlayer (string player_uuid, Action<Player> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // The escaped id replaces the `{player_uuid}` placeholder. The `{format}`
                // replacement leaves this template as is, since it holds no such token. An id that
                // escapes to p1 gives `/players/p1/`.
                var path = "/players/{player_uuid}/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // A null dictionary becomes an empty one so the invoker always receives a map. A
                // dictionary the caller passes is handed on by reference.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Same normalisation for headers, so callers may omit both optional maps.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // Thrown before the try block, so the 404 handling below never sees it: the
                    // caller always gets this 400 `ApiException` and no request is sent.
                    throw new ApiException(400, "missing required params");
                }
                // Guards only exceptions thrown while the invoke call itself runs; the `onError`
                // delegate is passed to the invoker untouched and is not routed through this
                // catch.
                try
                {
                    // Picks between passing the raw response through and deserializing a JSON
                    // string, by comparing the declared result type, `Player`, with `byte[]`; both
                    // sides are types fixed at compile time.
                    if (typeof(Player) == typeof(byte[])) {
                        // The `as` cast turns any response that is not a `Player` into null rather
                        // than throwing.
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as Player);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        // The adapter the invoker calls with its object response. A null callback
                        // makes the response be dropped, and a null response reaches the callback
                        // as null.
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Expects the response as a string. `ApiInvoker.deserialize`
                                    // builds an object of `typeof(Player)`, which is then cast
                                    // back; a non-null response that is not a string would make
                                    // the `(String)` cast throw `InvalidCastException` inside the
                                    // adapter.
                                    callback((Player) ApiInvoker.deserialize((String) response, typeof(Player)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // Fetches the player with GET and no body; `basePath` is read at this
                        // moment.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // Only error code 404 is turned into a result: the callback receives null, the
                    // same value it gets for an empty response, so callers cannot tell the two
                    // apart.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        // Any other `ApiException` raised during the invoke call propagates to the
                        // caller of `getPlayer`.
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void updatePlayer (string player_uuid, Player body, Action<Player> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same template as `getPlayer`, so reading and updating a player address one
                // resource and differ only in verb and body; an id escaping to p1 gives
                // `/players/p1/`.
                var path = "/players/{player_uuid}/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Normalised to an empty map when omitted, as in every method here.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Headers are normalised the same way and sent alongside the body.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Both the id and the body are required; either being null throws 400 to the
                    // caller before any request.
                    throw new ApiException(400, "missing required params");
                }
                // As in `getPlayer`, only exceptions thrown synchronously by the invoke call are
                // handled below.
                try
                {
                    // The result type is `Player` again: the update hands back the stored player,
                    // not a separate status object.
                    if (typeof(Player) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as Player);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        // Same null handling as the other JSON adapters: no callback means nothing
                        // is done, and a null response yields `callback(null)`.
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The string response is deserialized into a new `Player`
                                    // instance; the body object that was sent is not modified by
                                    // this adapter.
                                    callback((Player) ApiInvoker.deserialize((String) response, typeof(Player)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // Sends the update with POST and the `Player` as body; how the body is
                        // serialized is left to the invoker.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 during the update call reaches the callback as null rather than as an
                    // exception.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        // Other `ApiException`s are rethrown to the caller.
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createLockedRoom (string player_uuid, LockedRoom body, Action<LockedRoom> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/lockedrooms/`; the same path serves
                // `getLockedRoom`, which reads with GET instead of POST.
                var path = "/players/{player_uuid}/lockedrooms/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Creating a locked room needs both the player id and a `LockedRoom` body;
                    // otherwise 400 is thrown before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Compares `LockedRoom`, the single-item result type, with `byte[]` to choose
                    // the response handling.
                    if (typeof(LockedRoom) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as LockedRoom);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        // The adapter receives the invoker's object response and converts it for
                        // the typed callback.
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes into a single `LockedRoom`, the created entry,
                                    // unlike the list type `getLockedRoom` produces from the same
                                    // path.
                                    callback((LockedRoom) ApiInvoker.deserialize((String) response, typeof(LockedRoom)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST carries the `LockedRoom` body to the collection path.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 from the invoke call becomes `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getLockedRoom (string player_uuid, Action<LockedRoomList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same path as `createLockedRoom`; only the verb and the absence of a body differ.
                var path = "/players/{player_uuid}/lockedrooms/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Headers default to an empty map.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // Only the id is required for a read; a null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The result here is `LockedRoomList`, a collection type, compared with
                    // `byte[]` like every other method.
                    if (typeof(LockedRoomList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as LockedRoomList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The JSON string is deserialized as a whole `LockedRoomList`,
                                    // not as individual `LockedRoom` items.
                                    callback((LockedRoomList) ApiInvoker.deserialize((String) response, typeof(LockedRoomList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET without a body lists the player's locked rooms.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 for this list reaches the callback as null, not as an empty list, so
                    // callers must handle null.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        // Other error codes propagate to the caller.
                        throw ex;
                    }
                }
            }
    
            /// <summary>
            /// Creates a player: the only method here whose path has no id segment, so its single
            /// required argument is the body.
            /// </summary>
            public void createPlayer (Player body, Action<Player> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // The template has neither `{format}` nor `{player_uuid}`, so the path stays
                // `/players/`.
                var path = "/players/".Replace("{format}","json");
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(body == null) {
                    // A null body throws 400 before any request is made.
                    throw new ApiException(400, "missing required params");
                }
                // Wraps only the synchronous part of the invoke call.
                try
                {
                    // The result type is `Player`, the created record as the server returns it.
                    if (typeof(Player) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as Player);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        // Adapter for the JSON branch; it does nothing when no callback is given.
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The returned `Player` is a new deserialized object, distinct
                                    // from the `body` instance that was posted.
                                    callback((Player) ApiInvoker.deserialize((String) response, typeof(Player)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `Player` body to the collection root.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 here also yields `callback(null)`, as in every method of the class.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerWallet (string player_uuid, Action<Wallet> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/wallets/`; `createPlayerWallet` posts to
                // the same path.
                var path = "/players/{player_uuid}/wallets/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The result type is `Wallet`, a single object even though the path names a
                    // collection.
                    if (typeof(Wallet) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as Wallet);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The string response is deserialized into one `Wallet`.
                                    callback((Wallet) ApiInvoker.deserialize((String) response, typeof(Wallet)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 means the callback receives null instead of a wallet.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerWallet (string player_uuid, Wallet body, Action<Wallet> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same wallet path as `getPlayerWallet`; this one sends a body with POST.
                var path = "/players/{player_uuid}/wallets/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Requires both the id and a `Wallet` body; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Compares the `Wallet` result type with `byte[]`.
                    if (typeof(Wallet) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as Wallet);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes the server's reply into a fresh `Wallet`.
                                    callback((Wallet) ApiInvoker.deserialize((String) response, typeof(Wallet)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST carries the `Wallet` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 during the call gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerCurrentItem (string player_uuid, CurrentItem body, Action<CurrentItem> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/currentitems/`, shared with
                // `getPlayerCurrentItem`.
                var path = "/players/{player_uuid}/currentitems/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `CurrentItem` body are both required; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The created entry comes back as a single `CurrentItem`.
                    if (typeof(CurrentItem) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentItem);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes into one `CurrentItem`, while the GET on this
                                    // path produces a `CurrentItemList`.
                                    callback((CurrentItem) ApiInvoker.deserialize((String) response, typeof(CurrentItem)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `CurrentItem` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerCurrentItem (string player_uuid, Action<CurrentItemList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same path as `createPlayerCurrentItem`, read with GET.
                var path = "/players/{player_uuid}/currentitems/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The result here is the collection type `CurrentItemList`.
                    if (typeof(CurrentItemList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentItemList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The whole response string becomes one `CurrentItemList`.
                                    callback((CurrentItemList) ApiInvoker.deserialize((String) response, typeof(CurrentItemList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 reaches the callback as null, not as an empty list.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerCurrentLocation (string player_uuid, Action<CurrentLocation> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/currentlocations/`;
                // `createPlayerCurrentLocation` posts to it.
                var path = "/players/{player_uuid}/currentlocations/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Unlike the item and event reads, this GET yields a single `CurrentLocation`,
                    // not a list type.
                    if (typeof(CurrentLocation) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentLocation);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes into one `CurrentLocation`.
                                    callback((CurrentLocation) ApiInvoker.deserialize((String) response, typeof(CurrentLocation)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`, so a player with no location and an empty
                    // response look the same to the caller.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerCurrentLocation (string player_uuid, CurrentLocation body, Action<CurrentLocation> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same path as `getPlayerCurrentLocation`.
                var path = "/players/{player_uuid}/currentlocations/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `CurrentLocation` body are both required; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Both the read and the create on this path use `CurrentLocation` as their
                    // result type.
                    if (typeof(CurrentLocation) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentLocation);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The reply becomes a new `CurrentLocation`; the posted `body`
                                    // object is not changed by this adapter.
                                    callback((CurrentLocation) ApiInvoker.deserialize((String) response, typeof(CurrentLocation)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `CurrentLocation` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerCurrentOutFit (string player_uuid, Action<CurrentOutFit> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/currentoutfits/`, shared with
                // `createPlayerCurrentOutFit`.
                var path = "/players/{player_uuid}/currentoutfits/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The read yields a single `CurrentOutFit`.
                    if (typeof(CurrentOutFit) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentOutFit);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes into one `CurrentOutFit`.
                                    callback((CurrentOutFit) ApiInvoker.deserialize((String) response, typeof(CurrentOutFit)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerCurrentOutFit (string player_uuid, CurrentOutFit body, Action<CurrentOutFit> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same path as `getPlayerCurrentOutFit`.
                var path = "/players/{player_uuid}/currentoutfits/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `CurrentOutFit` body are both required; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Result type `CurrentOutFit`, the same as the read on this path.
                    if (typeof(CurrentOutFit) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentOutFit);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The reply becomes a new `CurrentOutFit` instance.
                                    callback((CurrentOutFit) ApiInvoker.deserialize((String) response, typeof(CurrentOutFit)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `CurrentOutFit` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerQuest (string player_uuid, Quest body, Action<Quest> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/quests/`; `getPlayerQuest` reads the
                // same path.
                var path = "/players/{player_uuid}/quests/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `Quest` body are both required; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The created entry comes back as a single `Quest`.
                    if (typeof(Quest) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as Quest);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes into one `Quest`, whereas the GET on this path
                                    // produces a `QuestBaseList`.
                                    callback((Quest) ApiInvoker.deserialize((String) response, typeof(Quest)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `Quest` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerQuest (string player_uuid, Action<QuestBaseList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Reads `/players/{player_uuid}/quests/`, which is a different path from
                // `/questlists/` used by `getPlayerQuestList`.
                var path = "/players/{player_uuid}/quests/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The result type is `QuestBaseList`, not `QuestList`.
                    if (typeof(QuestBaseList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as QuestBaseList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The response string is deserialized as a `QuestBaseList`.
                                    callback((QuestBaseList) ApiInvoker.deserialize((String) response, typeof(QuestBaseList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 reaches the callback as null.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerQuestList (string player_uuid, Action<QuestList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/questlists/`; `createPlayerQuestList`
                // posts to it.
                var path = "/players/{player_uuid}/questlists/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Both the read and the create on this path use `QuestList` as their result
                    // type.
                    if (typeof(QuestList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as QuestList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes the reply into a `QuestList`.
                                    callback((QuestList) ApiInvoker.deserialize((String) response, typeof(QuestList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerQuestList (string player_uuid, QuestList body, Action<QuestList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same path as `getPlayerQuestList`.
                var path = "/players/{player_uuid}/questlists/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `QuestList` body are both required; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Compares `QuestList` with `byte[]` to pick the response handling.
                    if (typeof(QuestList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as QuestList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The reply becomes a new `QuestList`.
                                    callback((QuestList) ApiInvoker.deserialize((String) response, typeof(QuestList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the whole `QuestList` as body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerCurrentEvent (string player_uuid, CurrentEvent body, Action<CurrentEvent> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/currentevents/`, shared with
                // `getPlayerCurrentEvent`.
                var path = "/players/{player_uuid}/currentevents/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `CurrentEvent` body are both required; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The created entry comes back as a single `CurrentEvent`.
                    if (typeof(CurrentEvent) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentEvent);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes into one `CurrentEvent`, while the GET on this
                                    // path yields a `CurrentEventList`.
                                    callback((CurrentEvent) ApiInvoker.deserialize((String) response, typeof(CurrentEvent)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `CurrentEvent` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerCurrentEvent (string player_uuid, Action<CurrentEventList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same path as `createPlayerCurrentEvent`, read with GET.
                var path = "/players/{player_uuid}/currentevents/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The read yields the collection type `CurrentEventList`.
                    if (typeof(CurrentEventList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as CurrentEventList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The whole response becomes one `CurrentEventList`.
                                    callback((CurrentEventList) ApiInvoker.deserialize((String) response, typeof(CurrentEventList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 reaches the callback as null, not as an empty list.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerStoreItem (string player_uuid, StoreItem body, Action<StoreItem> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/storeitems/`; `getPlayerStoreItem` reads
                // the same path.
                var path = "/players/{player_uuid}/storeitems/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `StoreItem` body are both required; otherwise 400.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The created entry comes back as a single `StoreItem`.
                    if (typeof(StoreItem) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as StoreItem);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // Deserializes into one `StoreItem`.
                                    callback((StoreItem) ApiInvoker.deserialize((String) response, typeof(StoreItem)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `StoreItem` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerStoreItem (string player_uuid, Action<StoreItemList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // Same path as `createPlayerStoreItem`.
                var path = "/players/{player_uuid}/storeitems/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The read yields the collection type `StoreItemList`.
                    if (typeof(StoreItemList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as StoreItemList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The response string becomes one `StoreItemList`.
                                    callback((StoreItemList) ApiInvoker.deserialize((String) response, typeof(StoreItemList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void getPlayerFriends (string player_uuid, Action<PlayerList> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/friends/`; no method here posts to this
                // path.
                var path = "/players/{player_uuid}/friends/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null) {
                    // A null id throws 400 before the try.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // Friends come back as a `PlayerList`, the same model family that `getPlayer`
                    // uses for single players.
                    if (typeof(PlayerList) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as PlayerList);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The response is deserialized as one `PlayerList`.
                                    callback((PlayerList) ApiInvoker.deserialize((String) response, typeof(PlayerList)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // GET with no body.
                        apiInvoker.invokeAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 reaches the callback as null rather than as an empty list.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        throw ex;
                    }
                }
            }
    
            /// <param name="player_uuid">Players UUID</param>
            public void createPlayerPurchase (string player_uuid, Purchase body, Action<Purchase> callback, Action<wfHttps.wfHttpsException> onError, Dictionary<String, String> queryParams = null,Dictionary<String, String> headerParams = null)
            {
                // An id escaping to p1 gives `/players/p1/purchases/`; this class has only a
                // create method for it.
                var path = "/players/{player_uuid}/purchases/".Replace("{format}","json").Replace("{" + "player_uuid" + "}", apiInvoker.escapeString(player_uuid.ToString()));
                // Empty map when omitted.
                if (queryParams == null)
                {
                    queryParams = new Dictionary<String, String>();
                }

                // Empty map when omitted.
                if (headerParams == null)
                {
                    headerParams = new Dictionary<String, String>();
                }

                

                // verify required params are set
                if(player_uuid == null || body == null) {
                    // Id and `Purchase` body are both required; otherwise 400 is thrown and
                    // nothing is sent.
                    throw new ApiException(400, "missing required params");
                }
                try
                {
                    // The reply is a single `Purchase`.
                    if (typeof(Purchase) == typeof(byte[])) {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null) {
                                callback(response as Purchase);
                            }
                        };
                        apiInvoker.invokeBinaryAPI(basePath, path, "GET", queryParams, null, headerParams, apiInvokerCallback, onError);
                    } else {
                        Action<object> apiInvokerCallback = (response) =>
                        {
                            if (callback != null)
                            {
                                if (response != null)
                                {
                                    // The server's reply is deserialized into a new `Purchase`;
                                    // the posted `body` instance is not touched by this adapter.
                                    callback((Purchase) ApiInvoker.deserialize((String) response, typeof(Purchase)));
                                }
                                else
                                {
                                    callback(null);
                                }
                            }
                        };
                        // POST with the `Purchase` body.
                        apiInvoker.invokeAPI(basePath, path, "POST", queryParams, body, headerParams, apiInvokerCallback, onError);
                    }
                }
                catch (ApiException ex)
                {
                    // A 404 during the call gives `callback(null)`.
                    if(ex.ErrorCode == 404) {
                        callback(null);
                    } else {
                        // Any other `ApiException` reaches the caller of `createPlayerPurchase`.
                        throw ex;
                    }
                }
            }
    
        }
}
