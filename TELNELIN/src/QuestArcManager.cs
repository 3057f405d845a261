using System;
using System.Collections.Generic;
using System.Text;
using elveNex;

/// <summary>
/// Tracks story arcs as complete, active or remaining, and alternates them with a queue of
/// procedural quests; the current arc and that queue are persisted through SaveManager.
/// </summary>
public class QuestArcManager
{
    /// <summary>
    /// Rooms only try to serve a quest while fewer arcs than this are active.
    /// </summary>
    const int kSimultaneousArcTarget = 1;
    /// <summary>
    /// Upper bound on procedurals queued per meta arc; fewer are queued when no more procedural
    /// quests come back.
    /// </summary>
    const int kProceduralsPerArc = 2;
    const string kInitMessage = "QuestArcManager_RunInitSynchronously";

    /// <summary>
    /// Persisted meta arc state: the story arc last served and the procedurals still queued after
    /// it.
    /// </summary>
    public class QuestMetaArcData
    {
        const string arcKey = "MetaArc_QuestArc";
        const string proceduralKey = "MetaArc_ProceduralList";

        public string questArc;
        public List<string> proceduralQuests = new List<string>();

        /// <summary>
        /// Loaded values replace the in-memory defaults; the procedural list can come back null and
        /// is refilled in OnLoadedData.
        /// </summary>
        public void Load()
        {
            questArc = SaveManager.LoadOrGetDefault<string>(arcKey);
            proceduralQuests = SaveManager.LoadOrGetDefault<List<string>>(proceduralKey);
        }

        /// <summary>
        /// Must be called after every change to the queue, or a reload serves quests already run.
        /// </summary>
        public void Save()
        {
            SaveManager.Save(arcKey, questArc);
            SaveManager.Save(proceduralKey, proceduralQuests);
        }
    }


    QuestArcData arcData;
    QuestManager manager;
    HashSet<string> completeArcs = new HashSet<string>();
    HashSet<string> remainingArcs = new HashSet<string>();
    Dictionary<string, string> questTriggers = new Dictionary<string, string>();
    List<string> activeArcs = new List<string>();

    QuestMetaArcData metaQuestGroup = new QuestMetaArcData();

    public QuestArcData ArcData
    {
        get { return arcData; }
    }

    public bool IsArcActive(string arc)
    {
        return activeArcs.Contains(arc);
    }

    /// <summary>
    /// Initialize the Quest Arc Manager. All Quest Arc Manager logic
    /// will take place after all initial quests are registered, but some logic may take place before it.
    /// This means some functions outside the quest system might not work after these calls.
    /// </summary>
    /// <param name="manager">The quest manager our instance is associated with.</param>
    public void Initialize(QuestManager manager)
    {
        this.manager = manager;

        // the quest manager may be waiting for a number of things that are considered requirements
        // to register starting quests. Since we're already in this function we know the quest manager
        // is ready for us to do so.
        MessageCenter.AddListener(kInitMessage, SynchronousInit);
        // Queued rather than run inline, so loading starts only once the message center delivers
        // it.
        MessageCenter.QueueMessage(new Message(kInitMessage));
    }

    /// <summary>
    /// Predicts the next quest without changing any state; returns null before any meta arc has
    /// been set.
    /// </summary>
    public Quest GetNextQuest()
    {
        if (string.IsNullOrEmpty(metaQuestGroup.questArc))
        {
            return null;
        }
        
        // if the previous meta arc was a story arc, there should be no procedurals ready.
        if (completeArcs.Contains(metaQuestGroup.questArc))
        {
            // if we have procedurals queued, serve them.
            if (metaQuestGroup.proceduralQuests.Count > 0)
            {
                string procedural = metaQuestGroup.proceduralQuests[0];
                return GameQuestManager.GetQuest(procedural);
            }
            // otherwise, serve the next story arc.
            else
            {
                string newArc = arcData.GetNextArc(remainingArcs);
                string firstQuest = arcData.GetStartingQuest(newArc);
                return GameQuestManager.GetQuest(firstQuest);
            }
        }
        // after a procedural arc, check if we have new arcs to serve.
        else
        {
            // Takes the trigger target of the active story quest, which is the next quest in that
            // arc.
            string nextQuestID = GetActiveArcQuest();
            nextQuestID = GetFollowingArcQuest(nextQuestID);

            if (!string.IsNullOrEmpty(nextQuestID))
            {
                return GameQuestManager.GetQuest(nextQuestID);
            }
            // no arcs active, serve a random procedural.
            else if (metaQuestGroup.proceduralQuests.Count > 0)
            {
                nextQuestID = metaQuestGroup.proceduralQuests[0];
                return GameQuestManager.GetQuest(nextQuestID);
            }
            else
            {
                // no procedurals queued, serve a story arc.
                string newArc = arcData.GetNextArc(remainingArcs);
                nextQuestID = arcData.GetStartingQuest(newArc);
                return GameQuestManager.GetQuest(nextQuestID);
            }
        }
    }

    /// <summary>
    /// Predicts the quest after the next one, following the same order as GetNextQuest but one step
    /// further.
    /// </summary>
    public Quest Get2QuestsAhead()
    {
        if (string.IsNullOrEmpty(metaQuestGroup.questArc))
        {
            return null;
        }

        // if the previous meta arc was a story arc, there should be no procedurals ready.
        if (completeArcs.Contains(metaQuestGroup.questArc))
        {
            // if we have 2 procedurals queued, serve the second one.
            if (metaQuestGroup.proceduralQuests.Count >= 2)
            {
                string procedural = metaQuestGroup.proceduralQuests[1];
                return GameQuestManager.GetQuest(procedural);
            }
            // otherwise, serve any story arc that we can.
            else if (metaQuestGroup.proceduralQuests.Count == 1)
            {
                string newArc = arcData.GetNextArc(remainingArcs);
                string firstQuest = arcData.GetStartingQuest(newArc);
                return GameQuestManager.GetQuest(firstQuest);
            }
            else
            {
                string newArc = arcData.GetNextArc(remainingArcs);
                string firstQuest = arcData.GetStartingQuest(newArc);
                if (firstQuest == null)
                {
                    return null;
                }
                // With nothing queued the next arc's first quest is next, so the one after it is
                // that quest's trigger target.
                if (questTriggers.ContainsKey(firstQuest))
                {
                    firstQuest = questTriggers[firstQuest];
                    return GameQuestManager.GetQuest(firstQuest);
                }
            }

            return null;
        }

        // after a procedural arc, check if we have new arcs to serve.
        string procQuestID = GetActiveArcQuest();
        // Two trigger hops from the active story quest: the next quest in the arc, then the one
        // after it.
        string nextArcQuest = GetFollowingArcQuest(procQuestID);
        string storyArcQuest = GetFollowingArcQuest(nextArcQuest);

        if (!string.IsNullOrEmpty(storyArcQuest))
        {
            return GameQuestManager.GetQuest(storyArcQuest);
        }

        // the active arc has exactly one more quest after the current one.
        if (!string.IsNullOrEmpty(nextArcQuest))
        {
            // if we have procedurals queued, serve the cached procedural. If we don't, we don't know what the procedural is.
            // in theory, we could try and GetProcedural(previousProcedurals) but that isn't the path we know will be correct.
            // The previous version of the quests system did this, and it looked almost correct - except it actually serves up
            // the wrong procedural for the purpose we're using this for. Only rely on the known procedurals.
            if (metaQuestGroup.proceduralQuests.Count > 0)
            {
                procQuestID = metaQuestGroup.proceduralQuests[0];
                return GameQuestManager.GetQuest(procQuestID);
            }
            else
            {
                Quest activeArcQuest = GameQuestManager.GetQuest(procQuestID);
                if (activeArcQuest == null)
                {
                    return null;
                }
                // ignoredArcs is built but never read; GetNextArc receives remainingArcs.
                HashSet<string> ignoredArcs = new HashSet<string>(remainingArcs);
                ignoredArcs.Add(activeArcQuest["Arc / Procedural Type"]);
                string newArc = arcData.GetNextArc(remainingArcs);
                string firstQuest = arcData.GetStartingQuest(newArc);

                return GameQuestManager.GetQuest(firstQuest);
            }
        }
        // if we have a procedural queue we can serve a procedural.
        else if (metaQuestGroup.proceduralQuests.Count >= 2)
        {
            procQuestID = metaQuestGroup.proceduralQuests[1];
            return GameQuestManager.GetQuest(procQuestID);
        }
        else if (metaQuestGroup.proceduralQuests.Count == 1)
        {
            Quest proceduralQuest = GameQuestManager.GetQuest(procQuestID);
            if (proceduralQuest == null)
            {
                return null;
            }
            HashSet<string> ignoredArcs = new HashSet<string>(remainingArcs);
            ignoredArcs.Add(proceduralQuest["Arc / Procedural Type"]);
            string newArc = arcData.GetNextArc(remainingArcs);
            string firstQuest = arcData.GetStartingQuest(newArc);
            return GameQuestManager.GetQuest(firstQuest);
        }
        else
        {
            Quest proceduralQuest = GameQuestManager.GetQuest(procQuestID);
            if (proceduralQuest == null)
            {
                return null;
            }
            HashSet<string> ignoredArcs = new HashSet<string>(remainingArcs);
            ignoredArcs.Add(proceduralQuest["Arc / Procedural Type"]);
            string newArc = arcData.GetNextArc(remainingArcs);
            string firstQuest = arcData.GetStartingQuest(newArc);
            if (firstQuest != null && questTriggers.ContainsKey(firstQuest))
            {
                return GameQuestManager.GetQuest(questTriggers[firstQuest]);
            }
        }

        // nothing found
        return null;
    }

    /// <summary>
    /// Returns null when the quest is unknown or triggers nothing, so calls can be chained.
    /// </summary>
    string GetFollowingArcQuest(string questID)
    {
        if (questID == null)
        {
            return null;
        }
        if (questTriggers.ContainsKey(questID))
        {
            return questTriggers[questID];
        }
        return null;
    }

    /// <summary>
    /// Returns the key of the first active quest in a story arc, or null when none is in one.
    /// </summary>
    string GetActiveArcQuest()
    {
        for (int i = 0; i < GameQuestManager.activeQuests.Length; i++)
        {
            if (GameQuestManager.activeQuests[i] != null && arcData.IsStoryArc(GameQuestManager.activeQuests[i]["Arc / Procedural Type"]))
            {
                return GameQuestManager.activeQuests[i].questKey;
            }
        }

        return null;
    }

    void SynchronousInit(Message obj)
    {
        // Removed first so a repeated init message cannot start a second load.
        MessageCenter.RemoveListener(kInitMessage, SynchronousInit);
        AssetManager.GetObjectAsync<QuestArcData>("QuestArcData", OnLoadedData);
    }

    void OnLoadedData(QuestArcData data)
    {
        arcData = data;
        // Sorted before anything asks it for the next arc.
        arcData.Sort();

        metaQuestGroup.Load();

        // A second load (the migration to a local save, a start over) starts again from empty sets.
        completeArcs.Clear();
        remainingArcs.Clear();
        questTriggers.Clear();
        activeArcs.Clear();

        // Order matters: complete arcs exclude active ones, and remaining arcs exclude both.
        ProcessActiveQuests();
        ProcessCompleteQuests();
        ProcessAvailableArcs();
        ProcessQuestTriggers();
        LogStatus();

        // if the metaQuestGroup didn't have a group, and any active quests are in an arc, set the
        // active arc to be one of those supplied.
        if (metaQuestGroup.questArc == null && activeArcs.Count > 0)
        {
            string activeArcQuest = GetActiveArcQuest();
            if (activeArcQuest != null)
            {
                Quest quest = GameQuestManager.GetQuest(activeArcQuest);
                if (quest != null)
                {
                    metaQuestGroup.questArc = quest["Arc / Procedural Type"];
                }
            }
        }

        // A missing saved queue gets a fresh set of procedurals; an empty saved list is kept as it
        // is.
        if (metaQuestGroup.proceduralQuests == null)
        {
            metaQuestGroup.proceduralQuests = GetProceduralsForMetaArc(new List<string>());
        }

        // The listeners of an earlier load (before a start over) are replaced, not doubled.
        MessageCenter.RemoveListener("Quest Began", OnQuestBegin);
        MessageCenter.RemoveListener("Quest Complete And Results Fired", OnQuestEnd);
        MessageCenter.RemoveListener("Descendants_OnRoomPreload", OnRoomEntrance);
        MessageCenter.AddListener("Quest Began", OnQuestBegin);
        MessageCenter.AddListener("Quest Complete And Results Fired", OnQuestEnd);
        MessageCenter.AddListener("Descendants_OnRoomPreload", OnRoomEntrance);

        // Listeners are attached before this, so quest events after initialization are always
        // seen.
        MessageCenter.PushMessage(MessageList.kArcManagerInitialized);
    }

    /// <summary>
    /// Maps each quest to the first "Trigger Quest" result it holds, or to null, so every quest key
    /// has an entry; a duplicate quest key makes Add throw.
    /// </summary>
    void ProcessQuestTriggers()
    {
        for (int i = 0; i < manager.allQuests.Count; i++)
        {
            Quest quest = manager.allQuests[i];

            for (int t = 0; t < quest.taskList.Count; t++)
            {
                for (int r = 0; r < quest.taskList[t].results.Count; r++)
                {
                    if (quest.taskList[t].results[r].resultKey == "Trigger Quest")
                    {
                        questTriggers.Add(quest.questKey, quest.taskList[t].results[r].resultValue);
                        // Ends the task loop as well as the result loop, keeping only the first
                        // trigger.
                        t = quest.taskList.Count ;
                        break;
                    }
                }
            }

            if (!questTriggers.ContainsKey(quest.questKey))
            {
                questTriggers.Add(quest.questKey, null);
            }
        }
    }

    void ProcessActiveQuests()
    {
        for (int i = 0; i < GameQuestManager.activeQuests.Length; i++)
        {
            Quest quest = GameQuestManager.activeQuests[i];

            if (quest == null)
            {
                continue;
            }

            string questArc = GetQuestArc(quest);

            if (!arcData.IsStoryArc(questArc))
            {
                continue;
            }

            if (!activeArcs.Contains(questArc))
            {
                activeArcs.Add(questArc);
            }
        }
    }

    // Complete arcs should only contain completed arcs, but should not contain any arc that has
    // an unlocked quest.
    void ProcessCompleteQuests()
    {
        foreach (string questID in manager.completedQuests)
        {
            Quest quest = manager.allQuests.Find(x => x.questKey == questID);

            if (quest == null)
            {
                continue;
            }

            string questArc = GetQuestArc(quest);

            if (!arcData.IsStoryArc(questArc))
            {
                continue;
            }

            if (!activeArcs.Contains(questArc) && !completeArcs.Contains(questArc))
            {
                completeArcs.Add(questArc);
            }
        }
    }

    // available arcs are arcs that are not complete, and not active.
    void ProcessAvailableArcs()
    {
        for (int i = 0; i < arcData.allArcData.Count; i++)
        {
            QuestArcData.ArcData arc = arcData.allArcData[i];

            if (completeArcs.Contains(arc.arcID))
            {
                continue;
            }
            if (activeArcs.Contains(arc.arcID))
            {
                continue;
            }
            if (arcData.IsStoryArc(arc.arcID))
            {
                remainingArcs.Add(arc.arcID);
            }
        }
    }

    string GetQuestArc(Quest q)
    {
        return q["Arc / Procedural Type"];
    }

    /// <summary>
    /// Matches keys ignoring case; throws if no quest matches, because the result is indexed
    /// without a null check.
    /// </summary>
    string GetQuestArc(string questID)
    {
        Quest quest = manager.allQuests.Find( x => string.Equals(x.questKey, questID, System.StringComparison.InvariantCultureIgnoreCase) );
        return quest["Arc / Procedural Type"];
    }

    void LogStatus()
    {
        StringBuilder statusLog = new StringBuilder();
        statusLog.AppendLine("[QuestArcManager::OnLoadedData] Quest Arc Manager Initialized.");
        foreach (string arc in completeArcs)
        {
            statusLog.AppendLine("Complete Arc: " + arc);
        }
        foreach (string arc in activeArcs)
        {
            statusLog.AppendLine("Active Arc: " + arc);
        }
        foreach (string arc in remainingArcs)
        {
            statusLog.AppendLine("Unstarted Arc: " + arc);
        }

        UnityEngine.Debug.Log(statusLog.ToString());
    }

    void OnQuestBegin(Message obj)
    {
        Quest begun = obj.GetParameter<Quest>("Quest");

        string beginArc = GetQuestArc(begun);

        // if the quest isn't in a story arc we care about, return.
        if (!arcData.IsStoryArc(beginArc))
        {
            return;
        }
        
        // Quest began, usually because the player started it. If it it doesn't appear in our active arcs, someone started the quest
        // without checking if the quest was already started. This probably means quests can run simultaneously.
        if (!activeArcs.Contains(beginArc))
        {
            activeArcs.Add(GetQuestArc(begun));
            UnityEngine.Debug.LogError("[QuestArcManager::OnQuestBegin] Arc started without Arc Manager starting it!");
        }

        if (completeArcs.Contains(beginArc))
        {
            UnityEngine.Debug.LogError("[QuestArcManager::OnQuestBegin] Quest in a completed arc was just started!");
        }
    }
    
    void OnQuestEnd(Message obj)
    {
        string endQuestID = obj.GetParameter<string>("QuestID");
        Quest begun = GameQuestManager.GetQuest(endQuestID);

        // Throws if the ended quest ID is unknown, as the lookup result is used without a null
        // check.
        string endArc = GetQuestArc(begun);
        
        if (!arcData.IsStoryArc(endArc))
        {
            return;
        }

        if (!activeArcs.Contains(endArc))
        {
            UnityEngine.Debug.LogError("[QuestArcManager::OnQuestEnd] Quest ended but wasn't in an active arc!");
        }

        // Check if any other quests in the active quests array are in the arc we just completed.
        bool arcPersists = false;
        for (int i = 0; i < GameQuestManager.activeQuests.Length; i++)
        {
            Quest quest = GameQuestManager.activeQuests[i];
            if (quest == null)
            {
                continue;
            }

            if (GetQuestArc(quest) == endArc)
            {
                arcPersists = true;
                break;
            }
        }
        // A quest of the arc still waiting for its slot (triggered by the quest just ended) keeps it open too.
        foreach (Quest quest in GameQuestManager.waitingQuests)
        {
            arcPersists |= GetQuestArc(quest) == endArc;
        }

        if (!arcPersists)
        {
            EndArc(endArc);
        }
    }

    void EndArc(string arc)
    {
        UnityEngine.Debug.Log("[QuestArcManager::EndArc] Completing arc " + arc);

        activeArcs.Remove(arc);
        completeArcs.Add(arc);

        // Only with no arc left running is another quest served.
        if (activeArcs.Count == 0)
        {
            TryServeQuest();
        }

        MessageCenter.PushMessage("Quest Arc Ended");
    }

    void ServeArc(string arc)
    {
        string startingQuest = arcData.GetStartingQuest(arc);
        // Logged but not stopped; the arc is still marked active and the empty ID is still
        // triggered.
        if (string.IsNullOrEmpty(startingQuest))
        {
            UnityEngine.Debug.LogError("[QuestArcManager::ServeNewArc] Starting quest missing for arc " + arc);
        }
        UnityEngine.Debug.Log("[QuestArcManager::ServeNewArc] Now serving arc: " + arc);
        remainingArcs.Remove(arc);
        activeArcs.Add(arc);
        GameQuestManager.TriggerQuest(startingQuest);
        GameQuestManager.PushActiveQuests();
    }

    /// <summary>
    /// Runs at most one adventure quest beside a social quest: served only with no quest active, or
    /// with only the social quest active.
    /// </summary>
    void TryServeQuest()
    {
        // if we have active quests that aren't a social quest, return.
        bool hasSocialQuest = GameQuestManager.GetActiveSocialQuest() != null;

        // if we have adventure quests active, exit regardless of if we have a social quest running.
        if (GameQuestManager.activeQuestCount > 0 && !hasSocialQuest)
        {
            return;
        }

        // if we have more than 1 quest active and one of those is a social quest, don't do anything.
        if (GameQuestManager.activeQuestCount > 1 && hasSocialQuest)
        {
            return;
        }

        bool noArc = metaQuestGroup.questArc == null;
        bool arcRemaining = remainingArcs.Count > 0;
        bool noProcedurals = (metaQuestGroup.proceduralQuests == null || metaQuestGroup.proceduralQuests.Count == 0);

        // no meta arc yet and an arc remaining, or no procedural quests queued.
        if ((noArc && arcRemaining) || noProcedurals)
        {
            ServeNextMetaArc();
        }
        else if (metaQuestGroup.proceduralQuests.Count > 0)
        {
            string proceduralID = metaQuestGroup.proceduralQuests[0];
            // Taken off the queue before it runs, then saved so a reload does not run it again.
            metaQuestGroup.proceduralQuests.RemoveAt(0);
            GameQuestManager.RunProcedural(proceduralID);
            GameQuestManager.PushActiveQuests();

            // if this is the last arc, use quests that are exclusive to this group, if any exist.
            if (remainingArcs.Count == 0)
            {
                List<string> lastGroup = new List<string>(metaQuestGroup.proceduralQuests);
                lastGroup = GetProceduralsForMetaArc(lastGroup);
                metaQuestGroup.proceduralQuests = lastGroup;
            }
            metaQuestGroup.Save();
        }
        else
        {
            ServeNextMetaArc();
        }
    }

    void ServeNextMetaArc()
    {
        List<string> proceduralList = GetProceduralsForMetaArc(new List<string>());
        
        metaQuestGroup.proceduralQuests = proceduralList;
        ServeNextArc();
        metaQuestGroup.Save();
        // When no arc could start, a quest is tried again straight away with the new queue (an empty
        // queue would only come back here).
        if (GameQuestManager.activeQuestCount == 0 && proceduralList.Count > 0)
        {
            TryServeQuest();
        }
    }

    /// <summary>
    /// Fills the given list in place up to kProceduralsPerArc, passing the arcs already used so
    /// they are not picked again. Example: one ID passed in gives one more pick, for two in all.
    /// </summary>
    List<string> GetProceduralsForMetaArc(List<string> questIDs)
    {
        List<string> arcList = new List<string>();

        for (int i = 0; i < questIDs.Count; i++)
        {
            string questID = questIDs[i];
            arcList.Add(GetQuestArc(questID));
        }

        while (questIDs.Count < kProceduralsPerArc)
        {
            string newQuestID = GameQuestManager.GetProceduralQuest(arcList);

            if (!string.IsNullOrEmpty(newQuestID))
            {
                questIDs.Add(newQuestID);
                arcList.Add(GetQuestArc(newQuestID));
            }
            else
            {
                // Stops when no procedural comes back, so the list can be shorter than the target.
                break;
            }
        }

        return questIDs;
    }

    void ServeNextArc()
    {
        // No remaining arcs.
        string arc = arcData.GetNextArc(remainingArcs);
        // A null or empty arc means none remain; the meta arc is then left unchanged.
        if (string.IsNullOrEmpty(arc))
        {
            UnityEngine.Debug.Log("[QuestArcManager::ServeNewArc] No arcs to serve.");
            return;
        }

        metaQuestGroup.questArc = arc;
        ServeArc(arc);
    }

    void OnRoomEntrance(Message obj)
    {
        if (activeArcs.Count < kSimultaneousArcTarget)
        {
            TryServeQuest();
        }
    }
}
