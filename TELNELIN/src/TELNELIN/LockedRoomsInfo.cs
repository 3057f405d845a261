/*
 * Mirrors the list of rooms that LockedRoomManager holds as unlocked into a server record, stored
 * as one '|'-separated string in the gameId field. Initialize loads the record by a saved uuid or
 * creates an empty one. ReceiveLockedRoom stores the record and queues kLockedRoomsDataReady, and
 * SaveToLocal answers it by saving the uuid or applying the names, then reporting to PlayerInfo.
 * Failure callbacks pick a retry from the error description and queue kLockedRoomsInitError, which
 * HandleInitError forwards. After init, Push sends the encoded list, and a failed send shows a
 * popup whose OK resends it.
 */
using UnityEngine;
using System.Collections.Generic;
using TELNELIN.Api;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN {
    public class LockedRoomsInfo {
        /// <summary>
        /// Key for the record uuid inside the kSaveGameKey save slot.
        /// </summary>
        public const string kLockedRoomUUIDKey = "lockedRoomUUID";

        public bool isReady {
            get;
            private set;
        }

        /// <summary>
        /// Null until a record is received; Push reads its uuid, so SetRoomLock and PushLockedRooms
        /// need a record first.
        /// </summary>
        LockedRoom m_currentRoom;
        /// <summary>
        /// Retry action chosen by the last failure; HandleInitError hands it over and clears it.
        /// </summary>
        System.Action m_errorHandler;

        private PlayersApi m_playerApi {
            get {
                return TELNELINGateway.instance.playersApi;
            }
        }
        private LockedroomsApi m_lockedRoomsApi {
            get {
                return TELNELINGateway.instance.lockedRoomsApi;
            }
        }

        private string kSaveGameKey {
            get { return TELNELINGateway.instance.kSaveGameKey; }
        }

        public LockedRoomsInfo() {
        }

        public void Initialize() {
            // Clears any retry left from an earlier failure before new requests go out.
            m_errorHandler = null;

            // no connecting to API            
            if ( TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled ) {
                // With the API disabled, no request is made and no listeners are added.
                return;
            } else {

                if ( CanLoad() ) {
                    Load();
                }
                else {
                    Create();
                }
                MessageCenter.AddListener( MessageList.kLockedRoomsDataReady, SaveToLocal );
				MessageCenter.AddListener (MessageList.kLockedRoomsInitError, HandleInitError);
            }
        }

        private bool CanLoad() {
            return SaveManager.HasData( kLockedRoomUUIDKey, kSaveGameKey );
        }

        private void Load() {
            string uuid = SaveManager.Load<string>( kLockedRoomUUIDKey, kSaveGameKey );
            // Loads by the record uuid that SaveToLocal stored earlier.
            m_lockedRoomsApi.getLockedRoom( uuid, ReceiveLockedRoom, ReceivedLockedRoomsError, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// Handles load, create and retry-get results; updates go to ReceiveUpdateRooms instead,
        /// which queues no messages.
        /// </summary>
        private void ReceiveLockedRoom( LockedRoom room ) {
            m_currentRoom = room;
            isReady = true;
            Message msg = new Message( MessageList.kLockedRoomsDataReady );
            MessageCenter.QueueMessage( msg );

            msg = new Message( MessageList.kItemInitialized );
            MessageCenter.QueueMessage( msg );
        }

        private void ReceivedLockedRoomsError( wfHttpsException ex ) {

            // The choice depends on the text of the description: if it contains "404", a new
            // record is created; anything else retries the get.
            if ( ex.Description.Contains( "404" ) ) {
                m_errorHandler = RetryCreate;
            } else {
                m_errorHandler = RetryGet;
            }

            Message createLockedRoomsErrorMsg = new Message( MessageList.kLockedRoomsInitError );
            MessageCenter.QueueMessage( createLockedRoomsErrorMsg );
        }

        private void Create() {
            // The new record starts with an empty gameId, meaning no unlocked rooms.
            m_playerApi.createLockedRoom( TELNELINGateway.instance.playerInfo.UUID, DefaultRoomObject(), ReceiveLockedRoom, RecieveCreationFail, null, TELNELINGateway.instance.GetHeader() );
        }

        private void RecieveCreationFail( wfHttpsException ex ) {
            // For a failed create, a "400" in the description leads to a get; any other failure
            // tries the create again.
            if ( ex.Description.Contains( "400" ) ) {
                m_errorHandler = RetryGet;
            } else {
                m_errorHandler = RetryCreate;
            }

            Message createLockedRoomsErrorMsg = new Message( MessageList.kLockedRoomsInitError );
            MessageCenter.QueueMessage( createLockedRoomsErrorMsg );
        }

        private void HandleInitError( Message m ) {
            // Adds the chosen retry to PlayerInfo's callbacks and removes this object from its
            // pending list.
            TELNELINGateway.instance.playerInfo.HandleInitResponse( this, m_errorHandler );
            m_errorHandler = null;
        }

        private void RetryCreate() {
			TELNELINGateway.instance.playerInfo.AddToResponseList (this);
            Create();
        }

        private void RetryGet() {
			TELNELINGateway.instance.playerInfo.AddToResponseList (this);
            // Fetches using the locally saved room uuid when there is one, else the player uuid.
            string id = CanLoad() ? SaveManager.Load<string>( kLockedRoomUUIDKey, kSaveGameKey ) : TELNELINGateway.instance.playerInfo.UUID;
            // After a failed create no uuid has been saved yet, so the lookup goes by player uuid.
            m_lockedRoomsApi.getLockedRoom( id, ReceiveLockedRoom, ReceivedLockedRoomsError, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// When no uuid or a different uuid is saved, the record uuid is only saved; unlocked rooms
        /// are applied from the server only when the saved uuid matches, so a new record never
        /// overwrites local unlocks.
        /// </summary>
        private void SaveToLocal(Message m) {
            string savedUuid = SaveManager.Load<string>( kLockedRoomUUIDKey, kSaveGameKey );
            // A record whose uuid differs from the saved one only has its uuid stored; its gameId
            // is not applied.
            if ( savedUuid != m_currentRoom.uuid ) {
                SaveManager.Save( kLockedRoomUUIDKey, m_currentRoom.uuid, kSaveGameKey );
            }
            else {
                List<string> roomNames = new List<string>();
                // Turns gameId back into names: for example "A|B" becomes ["A", "B"] before
                // LockedRoomManager takes them.
                ParseLockedRoomsData( m_currentRoom.gameId, ref roomNames );
                LockedRoomManager.SetUnlockedRooms( roomNames );
            }

            // Reported on both branches, so PlayerInfo stops waiting either way.
            TELNELINGateway.instance.playerInfo.HandleInitResponse( this );
        }

        // public functions for changing room data
        public void SetRoomLock( string name, bool lockRoom ) {
            // The encoded string comes from LockedRoomManager's current list; this method does not
            // add or remove the name itself.
            string curr_unlocked_rooms = EncodeNames();

            // only do stuff if we need to add/remove this room from their record
            if ( lockRoom != curr_unlocked_rooms.Contains( name ) ) {
                // A push happens when lockRoom is true and the name is missing from the string, or
                // false and present; in the other two cases nothing is sent.
                Push( curr_unlocked_rooms );
            }
        }

        /// <summary>
        /// Same test as SetRoomLock, but it only reports the result.
        /// </summary>
        public bool LockedRoomsStatusChanged( string name, bool lockRoom ) {
            string curr_unlocked_rooms = EncodeNames();

            return ( lockRoom != curr_unlocked_rooms.Contains( name ) );
        }

        public void PushLockedRooms() {
            // Sends the whole list whether or not it has changed.
            Push( EncodeNames() );
        }

        private void Push( string names ) {
            // Overwrites the record under its current uuid with the names and fresh timestamps.
            m_lockedRoomsApi.updateLockedRoom( m_currentRoom.uuid, DefaultRoomObject( names ), ReceiveUpdateRooms, ReceiveUpdateRoomsFail, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// Only replaces the local copy; no save or message follows.
        /// </summary>
        private void ReceiveUpdateRooms( LockedRoom room ) {
            m_currentRoom = room;
        }

        private void ReceiveUpdateRoomsFail( wfHttpsException ex ) {
            // OK re-encodes the list, so changes made while the popup was open are included in the
            // resend.
            GenericMessagePopup.instance.DisplayMessage( "Cannot connect to the network.  Press 'OK' to try again.", "OK", HandleUpdateRoomsFail );
        }

        private void HandleUpdateRoomsFail() {
            Push( EncodeNames() );
        }

        private LockedRoom DefaultRoomObject( string name = "" ) {
            // Concatenating with string.Empty turns a null name into "".
            return (LockedRoom)new Dictionary<string, object> {
                { "gameId", string.Empty + name },
                { "createdAt", System.DateTime.UtcNow },
                { "updatedAt", System.DateTime.UtcNow }
            };
        }

        private void ParseLockedRoomsData( string rooms, ref List<string> list ) {
            // The list is cleared first, so a null or empty string leaves it empty.
            list.Clear();

            if ( !string.IsNullOrEmpty( rooms ) ) {
                char[] delim = { '|' };
                // Empty entries are kept: "A||B" yields "A", "", "B".
                string[] roomsAsStrings = rooms.Split( delim );

                for ( int i = 0 ; i < roomsAsStrings.Length ; ++i ) {
                    list.Add( roomsAsStrings[i] );
                }
            }
        }

        private string EncodeNames() {
            List<string> roomsUnlocked = LockedRoomManager.GetUnlockedRooms();

            string roomString = string.Empty;
            // Adds '|' only between names: ["A", "B", "C"] gives "A|B|C", and an empty list gives
            // "".
            for ( int i = 0 ; i < roomsUnlocked.Count ; i++ ) {
                roomString += roomsUnlocked[i];

                if ( i < roomsUnlocked.Count - 1 ) {
                    roomString += "|";
                }
            }
            return roomString;
        }
    }
}
