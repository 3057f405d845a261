/*
 * Keeps a local copy of the player's room events, keyed by event id, and syncs it with the server.
 * Initialize fetches the events asynchronously. The result or failure comes back as a queued
 * MessageCenter message, which reports to playerInfo.HandleInitResponse; on failure it also hands
 * over RetryLoad. UpdateEvent and CompleteEvent replace an entry and mark its key as changed.
 * PushEventUpdates then creates or updates each changed event on the server, and
 * ReceivePushedEvent merges the server's uuid back in.
 */
using System.Collections.Generic;
using TELNELIN.Api;
using TELNELIN.Model;
using wfHttps;

namespace TELNELIN {
    /// <summary>
    /// Mirrors the player's room events (credit, progress, active) on the server, keyed by event
    /// key. Local changes are kept until PushEventUpdates sends them.
    /// </summary>
    public class EventInfo {
        private const string kEventsReady = "Descendants_EventInfoReady";
        private const string kEventsInitError = "Descendants_EventInfoInitError";

        /// <summary>
        /// One entry per event id. Entries are replaced whole, never changed in place.
        /// </summary>
        private Dictionary<string, CurrentEvent> m_events = new Dictionary<string, CurrentEvent>();
        /// <summary>
        /// Keys changed since the last push; a set, so several changes to one event are sent once.
        /// </summary>
        private HashSet<string> m_changed = new HashSet<string>();

        private PlayersApi m_playerApi {
            get { return TELNELINGateway.instance.playersApi; }
        }
        private CurrenteventsApi m_eventApi {
            get { return TELNELINGateway.instance.currenetEventApi; }
        }

        /// <summary>
        /// Reads the player's events; when the host is disabled nothing is requested.
        /// </summary>
        public void Initialize() {
            // With the host disabled nothing is requested and no listener is added, so the
            // dictionary stays empty.
            if ( TELNELINGateway.instance.apiHost == TELNELINGateway.Host.Disabled ) {
                return;
            }
            // Listeners are added before Load so the queued result message is handled.
            MessageCenter.AddListener( kEventsReady, OnEventsReady );
            MessageCenter.AddListener( kEventsInitError, HandleInitError );
            Load();
        }

        private void Load() {
            m_playerApi.getPlayerCurrentEvent( TELNELINGateway.instance.playerInfo.UUID, ReceiveEvents, ReceiveEventsFail, null, TELNELINGateway.instance.GetHeader() );
        }

        private void ReceiveEvents( CurrentEventList list ) {
            if ( list.currentEvents != null ) {
                foreach ( CurrentEvent ev in list.currentEvents ) {
                    // A repeated eventId in the list keeps the last entry.
                    m_events[ev.eventId] = ev;
                }
            }
            MessageCenter.QueueMessage( new Message( kEventsReady ) );
        }

        private void ReceiveEventsFail( wfHttpsException ex ) {
            MessageCenter.QueueMessage( new Message( kEventsInitError ) );
        }

        private void OnEventsReady( Message m ) {
            // Reports success to playerInfo first, then announces that an item finished
            // initializing.
            TELNELINGateway.instance.playerInfo.HandleInitResponse( this );
            MessageCenter.QueueMessage( new Message( MessageList.kItemInitialized ) );
        }

        private void HandleInitError( Message m ) {
            // RetryLoad is handed over so playerInfo can start another attempt.
            TELNELINGateway.instance.playerInfo.HandleInitResponse( this, RetryLoad );
        }

        private void RetryLoad() {
            // Registers this object in playerInfo's response list again before requesting once
            // more.
            TELNELINGateway.instance.playerInfo.AddToResponseList( this );
            Load();
        }

        public void UpdateEvent( string key, int credit, float progress, int numActionPoints ) {
            // Action points are stored as text; an update always marks the event active.
            SetEvent( key, credit, progress, numActionPoints.ToString(), true );
        }

        public void CompleteEvent( string key ) {
            CurrentEvent ev;
            m_events.TryGetValue( key, out ev );
            // Completion keeps the stored credit, progress and action points and only clears
            // active. An unknown key gives credit 0, progress 1 and empty action points.
            SetEvent( key, ev != null ? ev.accumulatedCredit : 0, ev != null ? ev.progress : 1f, ev != null ? ev.actionPoints : string.Empty, false );
        }

        private void SetEvent( string key, int credit, float progress, string actionPoints, bool active ) {
            CurrentEvent old;
            m_events.TryGetValue( key, out old );
            // Carrying over the old uuid makes the next push update the same server record. A new
            // key gets an empty uuid and is created on push.
            m_events[key] = Make( old != null ? old.uuid : string.Empty, key, credit, progress, actionPoints, active );
            m_changed.Add( key );
        }

        private static CurrentEvent Make( string uuid, string key, int credit, float progress, string actionPoints, bool active ) {
            // The event is built from a dictionary of its field names and values.
            return (CurrentEvent)new Dictionary<string, object> {
                { "uuid", uuid },
                { "eventId", key },
                { "accumulatedCredit", credit },
                { "progress", progress },
                { "actionPoints", actionPoints },
                { "active", active }
            };
        }

        /// <summary>
        /// Creates events the server has not seen yet and updates the others.
        /// </summary>
        public void PushEventUpdates() {
            List<CurrentEvent> changed = new List<CurrentEvent>();
            // The changed events are collected and the set is cleared before any request goes out,
            // so a change made while requests are in flight is tracked again.
            foreach ( string key in m_changed ) {
                changed.Add( m_events[key] );
            }
            m_changed.Clear();
            foreach ( CurrentEvent ev in changed ) {
                // An empty uuid means the server has no record yet, so it is created under the
                // player instead of updated.
                if ( string.IsNullOrEmpty( ev.uuid ) ) {
                    m_playerApi.createPlayerCurrentEvent( TELNELINGateway.instance.playerInfo.UUID, ev, ReceivePushedEvent, ReceivePushFail, null, TELNELINGateway.instance.GetHeader() );
                } else {
                    m_eventApi.updateEvent( ev.uuid, ev, ReceivePushedEvent, ReceivePushFail, null, TELNELINGateway.instance.GetHeader() );
                }
            }
        }

        /// <summary>
        /// The server's copy carries the uuid later updates go to; a newer local change keeps its values.
        /// </summary>
        private void ReceivePushedEvent( CurrentEvent ev ) {
            CurrentEvent local;
            // When the key was changed again after this push, the local values win and only the
            // uuid is taken. The key stays in m_changed, so the next push sends an update to that
            // uuid.
            if ( m_changed.Contains( ev.eventId ) && m_events.TryGetValue( ev.eventId, out local ) ) {
                m_events[ev.eventId] = Make( ev.uuid, local.eventId, local.accumulatedCredit, local.progress, local.actionPoints, local.active );
            } else {
                m_events[ev.eventId] = ev;
            }
        }

        private void ReceivePushFail( wfHttpsException ex ) {
            // The key was already cleared, so a failed event is sent again only after its next
            // change.
            UnityEngine.Debug.LogWarning( "[EventInfo] Could not push an event: " + ex.Message );
        }

        public Dictionary<string, CurrentEvent> GetCurrentEventsDictionary() {
            // A new dictionary, so callers can't add or remove entries; the CurrentEvent objects
            // are shared.
            return new Dictionary<string, CurrentEvent>( m_events );
        }
    }
}
