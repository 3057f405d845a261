using System;
using System.Collections.Generic;
using elveNex;

/// <summary>
/// Action sequences (room events) that quests have started and not yet completed. A room's
/// EventManager starts the matching event when the room is entered, or at once when the sequence
/// starts while its room is the current one.
/// </summary>
public static class ActionSequenceController
{
    public class Sequence
    {
        public Quest quest;
        public DateTime startTime;
    }

    private static Dictionary<string, Sequence> m_active = new Dictionary<string, Sequence>(StringComparer.InvariantCultureIgnoreCase);

    public static void StartActionSequence(string actionSequenceID, Quest q, DateTime startTime)
    {
        Sequence sequence = new Sequence();
        sequence.quest = q;
        sequence.startTime = startTime;
        m_active[actionSequenceID] = sequence;

        if (World.instance != null && World.instance.currentRoom != null && World.instance.currentRoom.eventManager != null)
        {
            World.instance.currentRoom.eventManager.StartActionSequence(actionSequenceID);
        }
    }

    public static void CompleteActionSequence(string actionSequenceID)
    {
        m_active.Remove(actionSequenceID);
    }

    /// <summary>
    /// Null when the sequence is not running.
    /// </summary>
    public static Sequence GetActionSequence(string actionSequenceID)
    {
        Sequence sequence;
        m_active.TryGetValue(actionSequenceID, out sequence);
        return sequence;
    }

    public static void Reset()
    {
        m_active.Clear();
    }
}
