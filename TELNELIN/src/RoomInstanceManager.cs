/*
 * Tracks which quests are tied to each room, so callers can ask which quest instances a room
 * holds. Initialize restores the saved current quest room, starts an asynchronous load of the
 * RoomManifest and subscribes to task messages. Task begin and complete events for action-sequence
 * keys add or remove the quest under the room that the manifest maps that sequence to, and calls
 * that arrive before the manifest loads are queued and replayed in order. GetRoomInstances merges
 * these quests with the quests on the room's spawn points, keeps only active quests and drops
 * social ones.
 */
using System.Collections.Generic;
using UnityEngine;
using elveNex;

public static class RoomInstanceManager
{
    /// <summary>
    /// Key inside the "questSave" save group under which CurrentQuestRoom persists between
    /// sessions.
    /// </summary>
    const string saveKey = "RoomInstanceManager_RoomQuest";

    static string questRoom = string.Empty;
    
    static RoomManifest roomManifest;
    public static bool initialized = false;
    
    static Dictionary<string, int> capacity;
    static Dictionary<string, int> usedSlots;
    static Dictionary<string, int> usedSlotsForScrollWindow;

    /// <summary>
    /// Maps a room ID to the quests with an action sequence there. List.Remove takes out one
    /// occurrence, so a quest added twice needs two removals before it leaves the list.
    /// </summary>
    static Dictionary<string, List<Quest>> actionPointQuestPairs = new Dictionary<string, List<Quest>>();

    // Room changes requested before the manifest has loaded, run in order once it arrives.
    static List<System.Action> pendingRoomActions = new List<System.Action>();

    public static string CurrentQuestRoom
    {
        get { return questRoom; }
        // Every assignment writes to the save before updating the field, including the assignment
        // Initialize makes with the value it has just loaded.
        set
        {
            SaveManager.Save(saveKey, value, "questSave");
            questRoom = value;
        }
    }

    public static void Initialize()
    {
        CurrentQuestRoom = SaveManager.LoadOrGetDefault(saveKey, string.Empty, "questSave");

        // The manifest loads asynchronously; until the callback runs, task events are held in
        // pendingRoomActions and the other methods that use roomManifest will fail.
        AssetManager.GetObjectAsync<RoomManifest>("RoomManifest", data =>
        {
            roomManifest = data;
            initialized = true;
            // By the time this loop runs, initialized is already true, so the replayed
            // AddActionRoom and RemoveActionRoom calls do their work directly and do not queue
            // themselves again.
            for (int i = 0; i < pendingRoomActions.Count; i++)
            {
                pendingRoomActions[i]();
            }
            pendingRoomActions.Clear();
        });

        MessageCenter.AddListener("Task Began", TaskBegan);
        MessageCenter.AddListener("Task Complete", TaskComplete);
        MessageCenter.AddListener("Task Result", TaskResult);
    }

    private static void TaskBegan(Message m)
    {
        Task t = m.GetParameter<Task>("Task");
        string questID = m.GetParameter<string>("Quest ID");
        string taskKey = t.taskKey;
        string taskValue = t.taskValue;
        
        Quest q = GameQuestManager.GetQuest(questID);
        //Strings used for quest keys and filters
        switch (taskKey)
        {
            // Both keys register the room when the task begins and unregister it when the task
            // completes, so a quest counts toward the room only while such a task is in progress.
            case "Start Action Sequence":
            case "Complete Action Sequence":
                AddActionRoom(taskValue, q);
                break;
        }

    }
    private static void TaskComplete(Message m)
    {
        Task t = m.GetParameter<Task>("Task");
        string questID = m.GetParameter<string>("Quest ID");
        string taskKey = t.taskKey;
        string taskValue = t.taskValue;

        Quest q = GameQuestManager.GetQuest(questID);

        //Strings used for quest keys and filters
        switch (taskKey)
        {
            case "Start Action Sequence":
            case "Complete Action Sequence":
                RemoveActionRoom(taskValue, q);
                break;
            case "Complete Dialog":
                
                break;
        }
    }
    
    private static void TaskResult(Message m)
    {
        string resultKey = m.GetParameter<string>("Result Key");
        string resultValue = m.GetParameter<string>("Result Value");
        string questID = m.GetParameter<string>("Quest ID");

        Quest q = GameQuestManager.GetQuest(questID);
        //Strings used for quest keys and filters
        switch (resultKey)
        {
            case "Set Quest Instance":
                // The value is taken only when the reporting quest ID equals the stored value or
                // nothing is stored yet. For example, with "Q1" stored, a result from quest "Q2"
                // is ignored.
                if (questID == CurrentQuestRoom || string.IsNullOrEmpty(CurrentQuestRoom))
                {
                    CurrentQuestRoom = resultValue;
                }
                break;
        }
    }

    private static void AddActionRoom(string actionSequence, Quest q)
    {
        // Before the manifest arrives, the call is captured with its arguments and replayed by the
        // Initialize callback.
        if (!initialized)
        {
            pendingRoomActions.Add(() => AddActionRoom(actionSequence, q));
            return;
        }
        string room = roomManifest.GetRoomForActionSet(actionSequence);
        // A sequence that the manifest does not map is logged and dropped, so the quest is tied to
        // no room.
        if(room == null)
        {
            string errorMessage = "[RoomInstanceManager::AddActionRoom] Failed to load room for " + actionSequence + "\n(RoomManifest needs to be updated)";
            Debug.LogError(errorMessage);
            return;
        }

        if(!actionPointQuestPairs.ContainsKey(room))
        {
            actionPointQuestPairs.Add(room, new List<Quest>());
        }

        actionPointQuestPairs[room].Add(q);
    }

    private static void RemoveActionRoom(string actionSequence, Quest q)
    {
        if (!initialized)
        {
            pendingRoomActions.Add(() => RemoveActionRoom(actionSequence, q));
            return;
        }
        string room = roomManifest.GetRoomForActionSet(actionSequence);
        if (room == null)
        {
            string errorMessage = "[RoomInstanceManager::RemoveActionRoom] Failed to load room for " + actionSequence;
            Debug.LogError(errorMessage);
            return;
        }
        
        // Even on removal an empty list is created for an unknown room, so the room gets an entry
        // and Remove on it has no effect.
        if (!actionPointQuestPairs.ContainsKey(room))
        {
            actionPointQuestPairs.Add(room, new List<Quest>());
        }

        actionPointQuestPairs[room].Remove(q);
    }

    /// <summary>
    /// These queries use roomManifest directly and are not queued, so they need the manifest load
    /// to have finished.
    /// </summary>
    public static bool IsRoomHub(string roomID)
    {
        return roomManifest.IsRoomHub(roomID);
    }

    public static bool IsConversationSpotInHub(string location)
    {
        // A location that maps to no room gives false without asking about hub status.
        string room = roomManifest.GetRoomForCharacterSpawn(location);
        if(string.IsNullOrEmpty(room))
        {
            return false;
        }
        return roomManifest.IsRoomHub(room);
    }
    
    public static bool IsRoomSocial(string roomID)
    {
        return roomManifest.IsRoomSocial(roomID);
    }

    public static HashSet<Quest> GetRoomInstances(string room)
    {
        // The "$prev" marker and hub rooms never report instances and always get a fresh empty
        // set.
        if(room == "$prev")
        {
            return new HashSet<Quest>();
        }

        if (roomManifest.IsRoomHub(room))
        {
            return new HashSet<Quest>();
        }

        var actionQuests = new List<Quest>();
        var spawnPointQuests = GetSpawnPointQuestsForRoom(room);
        HashSet<Quest> returnSet = new HashSet<Quest>();

        // A room with no action-sequence entry adds nothing here and only its spawn-point quests
        // count.
        if (actionPointQuestPairs.TryGetValue(room, out actionQuests))
        {
            returnSet.UnionWith(actionQuests);
        }

        if(spawnPointQuests != null)
        {
            returnSet.UnionWith(spawnPointQuests);
        }
        
        // Keeps only quests that are currently in GameQuestManager.activeQuests.
        returnSet.IntersectWith(GameQuestManager.activeQuests);
        // activeQuests can hold null slots, as the loop below checks, so a null entry could
        // survive the intersection.
        returnSet.Remove(null);

        HashSet<Quest> socialSet = new HashSet<Quest>();
        for(int i = 0; i < GameQuestManager.activeQuests.Length; i++)
        {
            if(GameQuestManager.activeQuests[i] == null)
            {
                continue;
            }

            // Social quests are excluded even when tied to the room. For example, active quests A
            // (Social) and B, both in the room, leave {B}.
            if(GameQuestManager.activeQuests[i]["Category"] == "Social")
            {
                socialSet.Add(GameQuestManager.activeQuests[i]);
            }
        }
        returnSet.ExceptWith(socialSet);
        
        return returnSet;
    }

    private static List<Quest> GetSpawnPointQuestsForRoom(string roomID)
    {
        // An unknown room has no spawn keys and yields an empty list.
        var spawnPointKeys = roomManifest.GetSpawnsForRoom(roomID);
        List<Quest> spawnPointQuests = new List<Quest>();

        if(spawnPointKeys == null)
        {
            return spawnPointQuests;
        }

        for(int i = 0; i < spawnPointKeys.Length; i++)
        {
            // A spawn point can list several quest keys, and any duplicates across spawn points
            // collapse later in the caller's HashSet.
            var questKeys = CharacterSpawnPoints.GetQuests(spawnPointKeys[i]);
            for(int k = 0; k < questKeys.Length; k++)
            {
                spawnPointQuests.Add(GameQuestManager.GetQuest(questKeys[k]));
            }
        }
        return spawnPointQuests;
    }
}
