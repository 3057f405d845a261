/*
 * Keeps the player's current-location record in step with the server. When the API is enabled,
 * Initialize either fetches the record by a uuid saved earlier or asks the server to create one
 * for the player. Every successful response goes to ReveiveCurrLocation, which stores the record
 * and queues kSaveCurrLocationUUID; SaveToLocal answers that message by writing the uuid and room
 * and reporting back to PlayerInfo. A failure queues kLocationInfoInitError, and HandleInitError
 * hands a retry action to PlayerInfo. Later location changes are sent at once before FTUEComplete
 * is true, and after that only through Push.
 */
using UnityEngine;
using System.Collections.Generic;
using TELNELIN.Api;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN {
    public class LocationInfo {

        /// <summary>
        /// Key for the record uuid inside the kSaveGameKey save slot; CanLoad tests it and
        /// SaveToLocal writes it.
        /// </summary>
        public const string kCurrLocationUUID = "currLocationUUID";

        /// <summary>
        /// Becomes true only in ReveiveCurrLocation and is never set back to false.
        /// </summary>
        public bool isReady {
            get;
            private set;
        }

        /// <summary>
        /// Null until the first server response arrives, so GetCurrentLocation must not be called
        /// before isReady is true.
        /// </summary>
        private CurrentLocation m_currentLocation;
        /// <summary>
        /// Retry action picked by a failure callback; HandleInitError passes it to PlayerInfo and
        /// clears it.
        /// </summary>
        private System.Action m_errorHandler;


        /// <summary>
        /// Read from the gateway on each access rather than cached.
        /// </summary>
        private PlayersApi m_playerApi {
            get {
                return TELNELINGateway.instance.playersApi;
            }
        }
        private CurrentlocationsApi m_currLocationApi {
            get {
                return TELNELINGateway.instance.currentLocationApi;
            }
        }

        private string kSaveGameKey {
            get { return TELNELINGateway.instance.kSaveGameKey; }
        }


        public LocationInfo() {
        }

        public void Initialize() {
            // no connecting to API  
            if ( TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled ) {
                // With the API disabled, nothing is requested and no listeners are added, so
                // isReady stays false.
                return;
            }
            else {
                // A saved uuid exists only if SaveToLocal ran in an earlier session.
                if ( CanLoad() ) {
                    Load();
                }
                else {
                    Create();
                }
                MessageCenter.AddListener( MessageList.kSaveCurrLocationUUID, SaveToLocal );
				MessageCenter.AddListener (MessageList.kLocationInfoInitError, HandleInitError);
            }
        }

        private bool CanLoad() {
            return SaveManager.HasData( kCurrLocationUUID, kSaveGameKey );
        }

        private void Load() {
            string uuid = SaveManager.Load<string>( kCurrLocationUUID, kSaveGameKey );
            // Fetches by the saved record uuid, whereas RetryGet asks by the player uuid.
            m_currLocationApi.getCurrentLocation( uuid, ReveiveCurrLocation, ReceiveCurrLocationFail, null, TELNELINGateway.instance.GetHeader() );
        }

        private void Create() {
            // Sends a default record whose location and uuid are empty strings; this needs
            // PlayerInfo to hold a received player so that UUID can be read.
            m_playerApi.createPlayerCurrentLocation( TELNELINGateway.instance.playerInfo.UUID, DefaultCurrLocation(), ReveiveCurrLocation, ReceiveCurrLocationFail, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// Shared by load, create, retry and every update, so each successful update also queues
        /// both messages again. SaveToLocal then rewrites the save and calls HandleInitResponse,
        /// which does nothing further once this object has left PlayerInfo's pending list.
        /// </summary>
        private void ReveiveCurrLocation( CurrentLocation location ) {
            m_currentLocation = location;
            isReady = true;
            Message msg = new Message( MessageList.kSaveCurrLocationUUID );
            MessageCenter.QueueMessage( msg );

            msg = new Message( MessageList.kItemInitialized );
            MessageCenter.QueueMessage( msg );

        }

        private void ReceiveCurrLocationFail( wfHttpsException ex ) {

            string msg = string.Format( "[LocationInfo] Issue retrieving location information on server: {0}\n{1}:\t{2}", ex.Message, ex.StatusCode, ex.Description );
            // Both a failed get and a failed create choose RetryGet, which looks the location up
            // by player uuid.
            m_errorHandler = RetryGet;
            Message createLocErrorMsg = new Message( MessageList.kLocationInfoInitError );
            MessageCenter.QueueMessage( createLocErrorMsg );
        }

        private void RetryCreate() {
            TELNELINGateway.instance.playerInfo.AddToResponseList( this );
            Create();
        }

        private void RetryGet() {
            // Re-adding this object keeps PlayerInfo's init from counting as complete until the
            // retry answers; duplicates are ignored there.
            TELNELINGateway.instance.playerInfo.AddToResponseList( this );
            m_playerApi.getPlayerCurrentLocation( TELNELINGateway.instance.playerInfo.UUID, ReveiveCurrLocation, ReceiveCurrLocationFail, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// The handler is added to PlayerInfo's initErrorCallback. Clearing it afterwards means one
        /// failure adds one retry.
        /// </summary>
        private void HandleInitError( Message m ) {
            TELNELINGateway.instance.playerInfo.HandleInitResponse( this, m_errorHandler );
            m_errorHandler = null;
        }

        private void SaveToLocal(Message m) {
            // In this class, only ReveiveCurrLocation queues the message, and it sets
            // m_currentLocation first.
            SaveManager.Save( kCurrLocationUUID, m_currentLocation.uuid, kSaveGameKey );

            // overriding the auto-save of the current room location so that we can transition AA/Win Game/Exit Prologue correctly.  
            if ( !string.IsNullOrEmpty( m_currentLocation.currentLocation ) ) {
                // Skipped when the location is empty, as in a newly created default record, so the
                // existing Room save stays as it was.
                SaveManager.Save( "Room", m_currentLocation.currentLocation, "savefile" );
            }

            // Removes this object from PlayerInfo's pending list.
            TELNELINGateway.instance.playerInfo.HandleInitResponse( this );
        }

        /// <summary>
        /// Both timestamps take the current UTC time on every call, so each update sends a fresh
        /// createdAt as well.
        /// </summary>
        private CurrentLocation DefaultCurrLocation( string location = "", string uuid = "" ) {
            return (CurrentLocation)new Dictionary<string, object> {
                { "uuid", uuid },
                { "currentLocation", location },
                { "createdAt", System.DateTime.UtcNow },
                { "updatedAt", System.DateTime.UtcNow }
            };
        }

        /// <summary>
        /// Throws if called before a record has been received.
        /// </summary>
        public string GetCurrentLocation() {
            return m_currentLocation.currentLocation;
        }

        /// <summary>
        /// Does nothing until a record has been received; after that it replaces the local copy even
        /// when no request is sent; once FTUEComplete is true the new
        /// value is only sent by Push, which PlayerInfo.Save calls.
        /// </summary>
        public void UpdateCurrLocation( string location ) {
            if ( m_currentLocation == null ) {
                return;
            }
            // The local copy is rebuilt from only the new location and the existing uuid, with
            // fresh timestamps.
            m_currentLocation = DefaultCurrLocation( location, m_currentLocation.uuid );
            if ( !World.instance.FTUEComplete ) {
                m_currLocationApi.updateCurrentLocation( m_currentLocation.uuid, m_currentLocation, ReveiveCurrLocation, ReceiveUpdateFail, null, TELNELINGateway.instance.GetHeader() );
            }
        }

        private void ReceiveUpdateFail( wfHttpsException ex ) {
            // Pressing OK calls HandleUpdateError, which resends the current local record. Each
            // further failure queues another popup, so this repeats until a send succeeds.
            GenericMessagePopup.instance.QueueMessage( "Cannot connect to the network.  Press 'OK' to try again.", "OK",
                HandleUpdateError );
        }

        private void HandleUpdateError() {
            m_currLocationApi.updateCurrentLocation( m_currentLocation.uuid, m_currentLocation, ReveiveCurrLocation, ReceiveUpdateFail, null, TELNELINGateway.instance.GetHeader() );
        }

        /// <summary>
        /// Called from PlayerInfo.Save once FTUE is complete; before any record exists it does
        /// nothing.
        /// </summary>
        public void Push() {
            if ( m_currentLocation != null ) {
                m_currLocationApi.updateCurrentLocation( m_currentLocation.uuid, m_currentLocation, ReveiveCurrLocation, ReceiveUpdateFail, null, TELNELINGateway.instance.GetHeader() );
            }
        }
    }
}
