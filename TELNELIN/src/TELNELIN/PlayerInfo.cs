/*
 * Holds the player record and drives the start-up of the per-area info objects. Initialize loads
 * the player by a saved uuid or creates a new one; with the API disabled it builds a local default
 * and sends nothing. Update is polled: once a player has been received, it saves a newly created
 * uuid, makes the wallet, then creates each info object once and adds it to initResponseList. Each
 * object later calls HandleInitResponse to leave that list, possibly passing a retry action. When
 * nothing is pending and retries have been gathered, a popup runs them all. Property setters
 * rewrite the serialized player and push it to the server.
 */
using UnityEngine;
using System;
using System.Net;
using System.Text;
using System.Collections.Generic;

using TELNELIN.Api;
using TELNELIN.Model;

using wfHttps;

namespace TELNELIN {
    public class PlayerInfo {

        /// <summary>
        /// Save key for the player uuid in the kSaveGameKey slot, shared by Save, Update,
        /// SavePlayerUUID and GetPlayerUUIDFromSave.
        /// </summary>
        public const string kPlayerUUIDKey = "playerUUID";

        // this is used for the initial player setup page staring a new save
        public string name {
            private get;
            set;
        }

        // player object
        public Player player {
            // Replaced as a whole by every UpdateJSON call and every server response.
            get;
            private set;
        }

        /// <summary>
        /// Set only by PlayerReceived; it gates Update, Save and the debug view.
        /// </summary>
        private bool _isReady = false;
        /// <summary>
        /// True only after Update has created the info objects at least once, all of them have
        /// answered, and no retry callback is waiting.
        /// </summary>
        private bool isInfoDataInitComplete {
            get {
                if ( initResponseList.Count > 0 ) {
                    StringBuilder objectsHolding = new StringBuilder();
                    for ( int i = 0 ; i < initResponseList.Count ; ++i ) {
                        objectsHolding.AppendLine( initResponseList[i].ToString() );
                    }
                }

                return ( startedInfoDataInit && initResponseList.Count == 0 && initErrorCallback == null );
            }
        }

        /// <summary>
        /// Each true read also writes the save to disk, so polling this property triggers repeated
        /// writes.
        /// </summary>
        public bool isReady {
            get {
                bool ready = walletInfo != null && walletInfo.isReady && isInfoDataInitComplete;
                if ( ready ) {
                    SaveManager.WriteToDisk();
                }
                return ready;
            }
        }

        /// <summary>
        /// Set by Create and consumed once in Update to save the new player's uuid right away.
        /// </summary>
        private bool _createdNew = false;

        /// <summary>
        /// The fields stay null until Update creates them; walletInfo is tracked through its own
        /// isReady instead of initResponseList.
        /// </summary>
        public WalletInfo walletInfo;
        public ItemInfo itemInfo;
        public PlayerOutfitInfo outfitInfo;
        public LockedRoomsInfo roomInfo;
        public QuestsInfo questInfo;
        public LocationInfo locationInfo;
        public EventInfo eventInfo;

        private PlayersApi api {
            get {
                return TELNELINGateway.instance.playersApi;
            }
        }

        // --- PUBLIC API
        public string UUID {
            // Setting the uuid pushes the whole player when the value differs.
            get { return player.uuid; }
            set { UpdateJSON( "uuid", value, true ); }
        }

        public string PlayerName {
            get { return player.name; }
            // Pushes even when the name is unchanged, so SetPlayerName always gets a server answer
            // to report as the filter result.
            set { UpdateJSON( "name", value, true, true ); }
        }

        public string Gender {
            get { return player.gender; }
            set { UpdateJSON( "gender", value ); }
        }

        public bool IsAgeRestricted {
            get { return player.coppa; }
        }

        public int Age {
            get { return player.age; }
            set {
                // Under 13 is restricted: an age of 12 sets coppa to true, while 13 sets it to
                // false.
                bool isAgeRestricted = value >= 13 ? false : true;
                UpdateJSON( "coppa", isAgeRestricted, false, false );        // don't push this value bc it'll auto-push with the age value   
                UpdateJSON( "age", value ); // auto-push
            }
        }

        public DateTime LastSpinAt {
            get { return player.lastSpinAt; }
            set { UpdateJSON( "lastSpinAt", value ); }
        }

        public DateTime LastActiveAt {
            get { return player.lastActiveAt; }
            private set { UpdateJSON( "lastActiveAt", value ); }
        }

        public string FB_Scope_ID {
            get { return player.fbScopeId; }
            set { UpdateJSON( "fbScopeId", value ); }
        }

        public string FB_Token {
            get { return player.faceBookToken; }
            set { UpdateJSON( "faceBookToken", value ); }
        }

        public string GC_Token {
            get { return player.gameCenterToken; }
            set { UpdateJSON( "gameCenterToken", value ); }
        }

        public DateTime CreatedAt {
            get { return player.createdAt; }
        }

        public DateTime LastUpdatedAt {
            get { return player.lastActiveAt; }
        }

        /// <summary>
        /// The default player has an empty name, so this stays false until a name is set.
        /// </summary>
        public bool initialized {
            get {
                return !string.IsNullOrEmpty( PlayerName );
            }
        }

        public bool isMale {
            get {
                // Any value other than "Male", including an empty string, counts as false.
                return ( Gender == "Male" );
            }
            set {
                if ( value ) Gender = "Male";
                else Gender = "Female";
            }
        }
        /// <summary>
        /// Set by SetPlayerName and cleared when the next response or a 406 error reports the
        /// filter result.
        /// </summary>
        bool filteringName = false;

        public void SetPlayerName( string inputName ) {
            filteringName = true;
            PlayerName = inputName;
        }

        /// <summary>
        /// Serializes the player, changes one key, casts the data back and optionally pushes.
        /// </summary>
        private void UpdateJSON( string keyToUpdate, object value, bool push = true, bool pushIfNoChange = false ) {
            var json = player.Serialize();

            // don't bother updating the player/pushing to the api if the data hasn't changed
            if ( !(pushIfNoChange) && json[keyToUpdate].ToString() == value.ToString() ) {
                // Values are compared by their ToString forms; for example, setting Gender to
                // "Female" when it is already "Female" returns with no push.
                return;
            }

            json[keyToUpdate] = value;
            player = (Player)json;

            // Push does nothing while the API is disabled, so changes made offline stay local.
            if ( push ) {
                Push();
            }
        }

        private static string kSaveGameKey {
            get { return TELNELINGateway.instance.kSaveGameKey; }
        }

        // --- PUBLIC API

        public void Initialize() {
            // no connecting to API            
            if ( TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled ) {
                // Offline, _isReady never becomes true, so Update and Save do nothing.
                player = DefaultPlayer();
            } else {
                if ( CanLoad() ) {

                    Load();
                } else {
                    Create();
                }
            }
        }

        /// <summary>
        /// The default player exists locally before the server answers.
        /// </summary>
        public void Create() {
            _createdNew = true;
            player = DefaultPlayer();
            // The answer replaces the default player and enables Update.
            api.createPlayer( player, PlayerReceived, PlayerError, null, TELNELINGateway.instance.GetHeader() );
        }

        private Player DefaultPlayer() {
            return (Player)new Dictionary<string, object> {
                { "name", string.Empty },
                { "gender", string.Empty },
                { "faceBookToken", string.Empty },
                { "gameCenterToken", string.Empty },
                { "lastSpinAt", System.DateTime.UtcNow },
                { "lastActiveAt", System.DateTime.UtcNow }
            };
        }

        /// <summary>
        /// Shared by create, get and update, so every push replaces the local player with the
        /// server's copy.
        /// </summary>
        private void PlayerReceived( Player p ) {
            player = p;
            _isReady = true;

            // Only a pending name change produces a filter result.
            if ( filteringName ) {
                Message msg = new Message( MessageList.kNameFiltered );
                msg.AddParameter( "Clean", true );
                MessageCenter.QueueMessage( msg );
                filteringName = false;
            }
        }

        private void PlayerError( wfHttpsException ex ) {

            // A 406 status during name filtering is reported as an unclean name; every other error
            // shows a popup.
            if ( ex.Response.StatusCode == HttpStatusCode.NotAcceptable && filteringName ) {
                Message msg = new Message( MessageList.kNameFiltered );
                msg.AddParameter( "Clean", false );
                MessageCenter.QueueMessage( msg );
                filteringName = false;
            } else {
                // Before any player exists, the uuid shown in the popup comes from the save.
                string msg = string.Format( "Issue Creating Player.\nError Code: {0}\nUser ID: {1}", ex.StatusCode, player != null ? UUID : GetPlayerUUIDFromSave() );
                GenericMessagePopup.instance.QueueMessage( msg, "OK" );
            }

        }

        private bool CanLoad() {
            return SaveManager.HasData( kPlayerUUIDKey, kSaveGameKey );
        }

        /// <summary>
        /// Sends the whole current player under its current UUID.
        /// </summary>
        private void Push() {
            if ( TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled ) {
                return; // Don't push if we are offline
            }

            // push the updated json to the api
            api.updatePlayer( UUID, player, PlayerReceived, PlayerError, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// Returns an empty string when no uuid has been saved.
        /// </summary>
        public static string GetPlayerUUIDFromSave() {
            if ( !SaveManager.HasData( kPlayerUUIDKey, kSaveGameKey ) ) {
                return string.Empty;
            } else {
                string playerUUID = SaveManager.Load<string>( kPlayerUUIDKey, kSaveGameKey );
                return playerUUID;
            }
        }

        private void Load() {
			string playerUUID = GetPlayerUUIDFromSave();
            api.getPlayer( playerUUID, PlayerReceived, PlayerError, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// Does nothing until a player has been received.
        /// </summary>
        public void Save() {
            if ( _isReady ) {
                SaveManager.Save( kPlayerUUIDKey, player.uuid.ToString(), kSaveGameKey );

                if ( walletInfo != null ) {
                    walletInfo.Save();
                }
                if ( eventInfo != null ) {
                    eventInfo.PushEventUpdates();
                }
                // The location is pushed here only after FTUE is complete; before that,
                // LocationInfo.UpdateCurrLocation sends each change itself.
                if ( locationInfo != null && World.instance != null && World.instance.FTUEComplete ) {
                    locationInfo.Push();
                }
            }
        }

        // put the update method at the bottom of this file to help code-completion work okay
        public void Update() {

            // basically wait in an idle state until the player is ready
            if ( _isReady ) {

                // NOTE :: this is only for saving the player UUID before anything else is ready - if something depends on the player uuid, it'll overwrite what is in this save slot
                // this will push the new uuid to the save right away (like on spin over FTUE)
                if ( _createdNew ) {
                    // The flag is cleared first, so the uuid is written and flushed to disk only
                    // once.
                    _createdNew = false;
                    SaveManager.Save( kPlayerUUIDKey, player.uuid.ToString(), kSaveGameKey );
                    SaveManager.WriteToDisk();
                }

                // only bootstrap the wallet after we know the player name
                // In the event that the player quits early, this makes sure that we don't crash on reload of the game
                if ( walletInfo == null && Wallet.instance.initialized ) {
                    // The wallet is created at most once and only when Wallet.instance reports
                    // that it is initialized.
                    walletInfo = new WalletInfo();
                    walletInfo.Initialize( player, api );
                }

                // --------   items and outfits
                if ( itemInfo == null ) {
                    // Each object is created once; adding it to initResponseList makes isReady
                    // wait for its HandleInitResponse.
                    itemInfo = new ItemInfo();
                    itemInfo.Initialize();
                    initResponseList.Add( itemInfo );
                }

                if ( outfitInfo == null ) {
                    outfitInfo = new PlayerOutfitInfo();
                    outfitInfo.Initialize();
                    initResponseList.Add( outfitInfo );
                }
                // --------

                //--------   room lock info
                if ( roomInfo == null ) {
                    roomInfo = new LockedRoomsInfo();
                    roomInfo.Initialize();
                    initResponseList.Add( roomInfo );
                }
                //--------

                //--------   quests
                if ( questInfo == null ) {
                    questInfo = new QuestsInfo();
                    questInfo.Initialize();
					initResponseList.Add( questInfo );
                }
                //--------

                //--------   location
                if ( locationInfo == null ) {
                    locationInfo = new LocationInfo();
                    locationInfo.Initialize();
					initResponseList.Add( locationInfo );
                }
                // ------

                //--------   NEW EVENT INFO
                if ( eventInfo == null ) {
                    eventInfo = new EventInfo();
                    eventInfo.Initialize();
					initResponseList.Add( eventInfo );
                }
                //-------

                startedInfoDataInit = true;

                // Shows the retry popup only once nothing is pending, some retry is waiting and no
                // popup is already showing.
                if ( NeedToShowErrorMsg() ) {
                    GenericMessagePopup.instance.QueueMessage( "Cannot connect to the network.  Press 'OK' to try again.", "OK", HandleErrorPopup );
                }
            }
        }

        /// <summary>
        /// Uses GUILayout, so it must be called from Unity's OnGUI.
        /// </summary>
        public void DrawDebug() {

            string debug_p_status = string.Format( "No player information yet." );
            if ( _isReady ) {
                debug_p_status = string.Format( "Player: {0}", player.uuid );

                if ( GUILayout.Button( "Copy uuid" ) ) {
                    TextEditor t = new TextEditor();
                    t.content = new GUIContent( player.uuid );
                    t.SelectAll();
                    t.Copy();
                }
            }

            GUILayout.Label( debug_p_status );

            if ( walletInfo != null ) {
                GUILayout.Label( "Wallet Info: " + ( walletInfo.isReady ? walletInfo.wallet.uuid.ToString() : "Not initialized" ) );
            }

            if ( itemInfo != null ) {
                GUILayout.Label( "Item Info: " + ( itemInfo.isReady ? "Ready" : "Not initialized" ) );
            }

            if ( outfitInfo != null ) {
                GUILayout.Label( "Outfit Info: " + ( outfitInfo.isReady ? "Ready" : "Not initialized" ) );
            }

            if ( roomInfo != null ) {
                GUILayout.Label( "Room Info: " + ( roomInfo.isReady ? "Ready" : "Not initialized" ) );
            }

            if ( questInfo != null ) {
                GUILayout.Label( "questInfo Info: " + ( questInfo.isReady ? "Ready" : "Not initialized" ) );
            }

            if ( locationInfo != null ) {
                GUILayout.Label( "Location Info: " + ( locationInfo.isReady ? "Ready" : "Not initialized" ) );
            }


        }

        #region Initial Data Response Handling

        /// <summary>
        /// Objects still waiting for their init response; an empty list is one of the conditions
        /// for readiness.
        /// </summary>
        List<object> initResponseList = new List<object>();

        /// <summary>
        /// A combined delegate that collects retry actions from failed inits until the popup runs
        /// them.
        /// </summary>
        System.Action initErrorCallback;

        /// <summary>
        /// Retries call this before sending, and an object already in the list is not added twice.
        /// </summary>
        public void AddToResponseList( object obj ) {
            if ( !initResponseList.Contains( obj ) ) {
                initResponseList.Add( obj );
            }
        }

        public void HandleInitResponse( object obj, System.Action errorCallback = null ) {
            // Combining with null leaves the delegate unchanged, so a successful response adds no
            // retry.
            initErrorCallback += errorCallback;

            // An object that is not in the list is ignored, so repeated success reports are
            // harmless.
            if ( initResponseList.Contains( obj ) ) {
                initResponseList.Remove( obj );
            }
        }

        bool startedInfoDataInit = false;

        private bool NeedToShowErrorMsg() {
            return ( initResponseList.Count == 0 && initErrorCallback != null && !GenericMessagePopup.instance.isDisplayingMessage );
        }

        private void HandleErrorPopup() {
            // The callback is copied and cleared before being invoked, so retries that fail again
            // can gather fresh callbacks. Each combined action runs in the order it was added.
            System.Action temp = initErrorCallback;
            initErrorCallback = null;
            temp();
        }

        #endregion

        /// <summary>
        /// Saves a player's UUID - good if a save is wiped on an app update.
        /// </summary>
        /// <param name="UUID"></param>
        public void SavePlayerUUID( string UUID ) {
            // Unlike Update, this does not write to disk.
            SaveManager.Save( kPlayerUUIDKey, UUID, kSaveGameKey );
        }

    }
}
