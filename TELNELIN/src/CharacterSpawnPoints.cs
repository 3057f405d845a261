/*
 * Keeps a case-insensitive map from spawn point id to the character and quest placed there. The
 * map is read from the quest save file on first use and written back after each immediate change.
 * SetCharacterPosition and DisableCharacter both go through Apply, which either queues the change
 * or applies it at once; PushCharacterQueues replays the queue with the delay off. Each applied
 * change posts a "SpawnPointChanged" message naming the spot, so listeners can refresh that spawn
 * point.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Which character stands at which spawn point, as quests place them. A character stands at one
/// spot at a time. Delayed changes wait until PushCharacterQueues, which runs after quests load
/// and whenever the player changes rooms, so nobody pops in or out in view. The placements are
/// kept in the save: a resumed quest runs again only its current task, not the results before it.
/// </summary>
public static class CharacterSpawnPoints
{
    private class Placement
    {
        public string characterID;
        public string questID;
    }

    private class Change
    {
        public string characterID;
        public string position;
        public string questID;
        public bool enable;
    }

    private const string kSaveKey = "Character Spawn Points";

    private static Dictionary<string, Placement> s_spawns = null; // read from the save on first use
    private static List<Change> s_queue = new List<Change>();

    private static Dictionary<string, Placement> Spawns
    {
        get
        {
            if (s_spawns == null)
            {
                s_spawns = new Dictionary<string, Placement>(StringComparer.InvariantCultureIgnoreCase);
                // Each saved entry is a two-element array, character id then quest id, the same
                // shape Save writes.
                foreach (KeyValuePair<string, string[]> saved in SaveManager.LoadOrGetDefault(kSaveKey, new Dictionary<string, string[]>(), elveNex.GameQuestManager.kQuestSaveFile))
                {
                    Placement placement = new Placement();
                    placement.characterID = saved.Value[0];
                    placement.questID = saved.Value[1];
                    s_spawns[saved.Key] = placement;
                }
            }
            return s_spawns;
        }
    }

    private static void Save()
    {
        Dictionary<string, string[]> saved = new Dictionary<string, string[]>();
        foreach (KeyValuePair<string, Placement> spawn in Spawns)
        {
            saved[spawn.Key] = new string[] { spawn.Value.characterID, spawn.Value.questID };
        }
        SaveManager.Save(kSaveKey, saved, elveNex.GameQuestManager.kQuestSaveFile);
    }

    public static string GetCharacter(string spawnID)
    {
        Placement placement;
        return Spawns.TryGetValue(spawnID, out placement) ? placement.characterID : null;
    }

    /// <summary>
    /// The quests that placed characters at the spawn point.
    /// </summary>
    public static string[] GetQuests(string spawnID)
    {
        // A placement holds one quest id, so the result has at most one element; it is empty when
        // the spot is empty or its placement has no quest.
        Placement placement;
        if (Spawns.TryGetValue(spawnID, out placement) && !string.IsNullOrEmpty(placement.questID))
        {
            return new string[] { placement.questID };
        }
        return new string[0];
    }

    public static void SetCharacterPosition(string characterID, string position, string questID, bool delayed)
    {
        Apply(characterID, position, questID, true, delayed);
    }

    public static void DisableCharacter(string characterID, string position, string questID, bool delayed)
    {
        Apply(characterID, position, questID, false, delayed);
    }

    public static void PushCharacterQueues()
    {
        // The queue is copied and cleared first because listeners of the messages Apply posts may
        // queue new delayed changes; adding to s_queue while it is being enumerated would throw,
        // and such changes instead wait for the next push.
        List<Change> queued = new List<Change>(s_queue);
        s_queue.Clear();
        foreach (Change change in queued)
        {
            Apply(change.characterID, change.position, change.questID, change.enable, false);
        }
    }

    public static void Reset()
    {
        // Pending changes are dropped and the empty map is saved, but no change messages are
        // posted for the cleared spots.
        Spawns.Clear();
        s_queue.Clear();
        Save();
    }

    private static void Apply(string characterID, string position, string questID, bool enable, bool delayed)
    {
        if (delayed)
        {
            Change change = new Change();
            change.characterID = characterID;
            change.position = position;
            change.questID = questID;
            change.enable = enable;
            s_queue.Add(change);
            return;
        }

        if (enable)
        {
            // Leave the spot the character stood at before.
            foreach (KeyValuePair<string, Placement> spawn in new List<KeyValuePair<string, Placement>>(Spawns))
            {
                if (string.Equals(spawn.Value.characterID, characterID, StringComparison.InvariantCultureIgnoreCase) &&
                    !string.Equals(spawn.Key, position, StringComparison.InvariantCultureIgnoreCase))
                {
                    Spawns.Remove(spawn.Key);
                    NotifyChanged(spawn.Key);
                }
            }

            Placement placement = new Placement();
            placement.characterID = characterID;
            placement.questID = questID;
            // Whoever stood here before is replaced without a message of its own; only this spot
            // is announced.
            Spawns[position] = placement;
            Save();
            NotifyChanged(position);
        }
        else if (string.Equals(GetCharacter(position), characterID, StringComparison.InvariantCultureIgnoreCase))
        {
            // A disable only takes effect when this spot holds that very character; otherwise
            // nothing is removed, saved or announced.
            Spawns.Remove(position);
            Save();
            NotifyChanged(position);
        }
    }

    private static void NotifyChanged(string spawnID)
    {
        Message m = new Message("SpawnPointChanged");
        m.AddParameter("SpawnID", spawnID);
        MessageCenter.PushMessage(m);
    }
}
