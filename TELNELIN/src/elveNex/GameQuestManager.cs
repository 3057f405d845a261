/*
 * Static coordinator for the game's quests. It loads the quest definitions, restores saved
 * progress, keeps up to five active quest slots filled from a stack of waiting quests, and turns
 * the quest and task messages it hears on MessageCenter into dialogs, action sequences, texts,
 * popups, rewards and world changes. Init creates the helper controllers and requests the quest
 * list. QuestListLoaded then sets up QuestManager, registers the listeners and restores saved
 * state through LoadFromTELNELIN. InitQuest later loads the conversations and runs RunLoadedQuests
 * to replay completed results and resume active quests. Because WriteToServer always returns
 * false, every write goes to SaveManager: each quest under its uuid, a uuid list, per-quest
 * override data and a five-slot list of active uuids. All state is static, so Init must run before
 * anything else.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Globalization;
using System.Text;
using TELNELIN.Model;
using TELNELIN;
using elveNex;

using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace elveNex
{
/// <summary>
/// Every member is static and shares one set of slots, stacks and helper objects, so calling any
/// quest method before Init and QuestListLoaded have run meets null helpers or a null waitingQuests
/// stack.
/// </summary>
public static class GameQuestManager
{
    /// <summary>
    /// Five fixed slots, where null marks an empty slot. Slot order matters because SaveQuestList
    /// stores each slot under its own name and GetQuestListFromTELNELIN reads them back into the same
    /// index.
    /// </summary>
    public static Quest[] activeQuests = new Quest[kTaskQueueLength];

    /// <summary>
    /// Set to true only in OnArcManagerInitialization. That happens either at once or when the
    /// procedural generator raises OnReady, whichever applies at that time.
    /// </summary>
    public static bool isReady { get; private set; }

    /// <summary>
    /// Save key for the five-slot dictionary built by SaveQuestList, stored in kQuestSaveFile.
    /// </summary>
    private const string kQuestListSave = "activeQuests";
    /// <summary>
    /// Save key for the list of every quest uuid ever saved. LoadFromTELNELIN walks this list to
    /// find each quest's saved entry.
    /// </summary>
    private const string kQuestUUIDListSave = "questUUIDs";
    /// <summary>
    /// Formatted with a quest uuid. It holds that quest's OverrideData list and is written only
    /// when the list is non-empty.
    /// </summary>
    private const string kQuestOverrideSave = "questOverrideInfo{0}";
    /// <summary>
    /// Formatted with a quest uuid. It holds the dictionary from SerializeQuest plus a
    /// "questStatus" entry.
    /// </summary>
    private const string kQuestSaveKey = "quest_{0}";
    /// <summary>
    /// Name of the save file that holds every quest key above. The start-now and duration keys go
    /// to "savefile" instead.
    /// </summary>
    public const string kQuestSaveFile = "questSave";

    /// <summary>
    /// Suffix added to a conversation ID. The save entry under that key stores the formatted
    /// duration text that PushText or PushQuestDialog put in place of the [QUEST DURATION] tag.
    /// </summary>
    public const string kQuestDurationSave = "_QuestDurationSave";

    /// <summary>
    /// Holds the start-now popup state in "savefile". EnableStartNowPopup writes it when it queues
    /// the popup, DequeueStartNowPopup deletes it, and Init reads it back.
    /// </summary>
    public const string kStartNowSaveKey = "StartNowStateSave";

    /// <summary>
    /// True only while UpgradeServerSaveToLocal runs. It makes both load paths read from
    /// TELNELINGateway instead of SaveManager.
    /// </summary>
    private static bool _loadFromServer = false;
    public static bool LoadFromServer { get { return _loadFromServer; } }
    /// <summary>
    /// Constant false, so the TELNELINGateway branches in StartQuest, SaveQuest and SaveQuestList
    /// never run.
    /// </summary>
    public static bool WriteToServer { get { return false; } }

    /// <summary>
    /// All six helpers are created in Init. Reset re-initializes the arc manager and replaces the
    /// procedural generator.
    /// </summary>
    private static QuestArcManager arcManager;
    private static QuestManager manager;
    private static ConversationList conversationList;
    private static GameQuestTimer timerController;
    private static GameQuestEnvironments environmentController;
    private static ProceduralQuestGenerator proceduralGenerator;

    /// <summary>
    /// INACTIVE means no start-now popup is pending. IMMEDIATE means EnableStartNowPopup shows the
    /// built popup at once. QUEUED means the popup waits for a "Dequeue Start Now Popup" result,
    /// and this state is persisted so it survives a restart.
    /// </summary>
    private enum StartNowPopupState
    {
        INACTIVE,
        IMMEDIATE,
        QUEUED
    }

    /// <summary>
    /// Must match the five slot names in SaveQuestList and the five fixed slot assignments in
    /// GetQuestListFromTELNELIN.
    /// </summary>
    public const int kTaskQueueLength = 5;
    public const int kMaxProceduralQuests = 2;

    /// <summary>
    /// Last in, first out: the most recently pushed quest is the first one moved into a free slot.
    /// Created in QuestListLoaded; Push, PushActiveQuests and Reset use it without a null check.
    /// </summary>
    public static Stack<Quest> waitingQuests;
    /// <summary>
    /// Filled in QuestListLoaded with every quest whose autoStart flag is set.
    /// </summary>
    private static List<Quest> autoStartQuests;

    /// <summary>
    /// Recounted on every read by scanning all five slots, so it always reflects the current array
    /// contents.
    /// </summary>
    public static int activeQuestCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i != kTaskQueueLength; ++i)
            {
                if (activeQuests[i] != null)
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Passed as "Delay_Time" for FTUE arrows. The plain show uses zero and the "UI Arrow Delay"
    /// result uses 3.0.
    /// </summary>
    public const float kNoDelayTime = 0.0f;
    public const float kDelayTime = 3.0f;

    /// <summary>
    /// Builds a multi-part popup one piece at a time as "MESSAGE%text%" and "IMAGE%name%" segments.
    /// ShowMultiAlertMessage, QueueSwipePopup, EnableStartNowPopup (when IMMEDIATE) and
    /// DequeueStartNowPopup clear it after use. It must never be null, because several methods call
    /// Equals on it or index its last character.
    /// </summary>
    private static string m_MultiAlertConstructionStr;
    private static string m_ColliderPopupText;
    /// <summary>
    /// Currency held for the next popup. AddMultiAlertGems sets it, and SetPopupCurrencyCallback
    /// pays it out and resets it to None and 0.
    /// </summary>
    private static PurchasableItemCategory m_CurrencyCategory = PurchasableItemCategory.None;
    private static int m_CurrencyToReward = 0;
    private static StartNowPopupState m_StartNowPopupState = StartNowPopupState.INACTIVE;

    /// <summary>
    /// These three record the most recent enable or disable character result. A following "Set NPC
    /// Position" result then knows which character to place, whether to enable it and whether the
    /// change is queued.
    /// </summary>
    private static string lastCharacterDetails;
    private static string lastCharacterOperation;
    private static bool queueSpawnChange = false;

    /// <summary>
    /// Gates task-success and bonus-received analytics. Quest-start analytics in PushActiveQuests
    /// is not gated by it.
    /// </summary>
    private static bool allowAnalytics = false;
    public static bool AllowAnalytics { get { return allowAnalytics; } }

    // ------------------------------------------------------------
    // common quest controller functionality
    // ------------------------------------------------------------

    public static void Init()
    {
        // The helpers are created before the async quest-list request because QuestListLoaded uses
        // manager and proceduralGenerator as soon as it runs.
        manager = new QuestManager();
        arcManager = new QuestArcManager();
        timerController = new GameQuestTimer();
        environmentController = new GameQuestEnvironments();
        proceduralGenerator = new ProceduralQuestGenerator();
        // QuestListLoaded runs once the "QuestList" asset has arrived. Until then manager holds no
        // quests.
        AssetManager.GetObjectAsync("QuestList", (Action<wfQuestList>)QuestListLoaded);

        // Starts the popup builder as an empty string rather than null, since QueueStartNowPopup,
        // QueueSwipePopup and ShowMultiAlertMessage call Equals on it.
        m_MultiAlertConstructionStr = string.Empty;

        // Restores a start-now popup that was still QUEUED when the app last saved. Any other
        // stored value, or no entry at all, starts the state as INACTIVE.
        if (SaveManager.HasData(kStartNowSaveKey, "savefile"))
            m_StartNowPopupState = SaveManager.Load<StartNowPopupState>(kStartNowSaveKey, "savefile");
        else
            m_StartNowPopupState = StartNowPopupState.INACTIVE;
    }

    /// <summary>
    /// Needs QuestListLoaded to have finished, since RunLoadedQuests reads manager.allQuests.
    /// Quests are resumed only after conversationList is assigned, because resumed dialog and text
    /// tasks look their conversations up there.
    /// </summary>
    public static void InitQuest()
    {
        AssetManager.GetObjectAsync("ConversationList", (ConversationList list) =>
        {
            conversationList = list;

            RunLoadedQuests();
        });
    }

    /// <summary>
    /// Rebuilds the in-memory quest state after load. It replays the results of completed quests,
    /// marks level-up close tasks as done in active quests, and then resumes each active slot.
    /// </summary>
    public static void RunLoadedQuests()
    {
        // Set tasks that have already been done
        List<Quest> completedQuests = manager.allQuests.FindAll(x => manager.completedQuests.Contains(x.questKey));
        foreach (Quest q in completedQuests)
        {
            foreach (Task t in q.taskList)
            {
                foreach (Result r in t.results)
                {
                    // Only results for which Task.IsUniqueOrTutorial returns false are fired
                    // again. Unique and tutorial results of completed quests are skipped here.
                    bool unique = Task.IsUniqueOrTutorial(r.resultKey);
                    if (!unique)
                        r.FireResult();
                }
            }
        }

        for (int i = 0; i != activeQuests.Length; ++i)
        {
            if (activeQuests[i] != null)
            {
                // Looks only at tasks before currentTask, and never past the end of taskList.
                // Those earlier "UI Close" / "Level Up" tasks are forced to completed before the
                // quest resumes.
                for (int j = 0; j < activeQuests[i].taskList.Count && j < activeQuests[i].currentTask; ++j)
                {
                    Task t = activeQuests[i].taskList[j];

                    if (t.taskKey == "UI Close" && t.taskValue == "Level Up")
                        activeQuests[i].completedTasks[j] = true;
                }

                float questDelayTime = 0.0f;
                // The delay is read with the invariant culture. For example "1.5" gives 1.5 ×
                // 36,000,000,000 ticks per hour = 54,000,000,000 ticks, or 1 h 30 min. A missing,
                // unparseable or zero delay resumes the quest without a delay.
                if (float.TryParse(activeQuests[i]["Quest Delay (hours)"], NumberStyles.Number, CultureInfo.InvariantCulture, out questDelayTime) && questDelayTime > 0.0f)
                {
                    activeQuests[i].ResumeQuest(new TimeSpan((long)(questDelayTime * TimeSpan.TicksPerHour)));
                }
                else
                {
                    activeQuests[i].ResumeQuest();
                }
            }
        }

        // Run any tasks that were left
        CharacterSpawnPoints.PushCharacterQueues();

        //we want to enable logging of analytics after initial load only
        allowAnalytics = true;
    }

    /// <summary>
    /// Callback for the quest-list asset. From here on manager holds every quest definition.
    /// </summary>
    private static void QuestListLoaded(wfQuestList questList)
    {
        manager.Init(questList);
        // The generator is initialized after manager.Init because it is handed the now-filled
        // manager.
        proceduralGenerator.Init(manager);

        // The waiting stack only exists from this point, so any Push or PushActiveQuests call
        // before it throws.
        waitingQuests = new Stack<Quest>();

        autoStartQuests = manager.allQuests.FindAll(x => x.autoStart);

        // The listeners, including "Descendants_QuestInfoLoaded", must be registered before
        // LoadFromTELNELIN runs, because that method removes the info-loaded listener once a load
        // succeeds.
        AddListeners();
        LoadFromTELNELIN(null);
        // A separate request from the one in InitQuest. It only assigns conversationList and does
        // not resume quests.
        AssetManager.GetObjectAsync("ConversationList", (ConversationList list) =>
            {
                conversationList = list;
            });
    }

    /// <summary>
    /// Conditional("CHEATS") removes calls to this method from builds where the CHEATS symbol is
    /// not defined. It collects each distinct arc name found in the spirit quest block, skipping
    /// quests whose arc is in the social block.
    /// </summary>
    [Conditional("CHEATS")]
    private static void InitializeCheats()
    {
        List<string> arcs = new List<string>();

        //rooms & conversation spots
        foreach (Quest q in manager.allQuests)
        {
            if (proceduralGenerator.socialQuestBlock.ContainsKey(q["Arc / Procedural Type"]))
                continue;

            if (proceduralGenerator.spiritQuestBlock.ContainsKey(q["Arc / Procedural Type"]))
            {
                string arc = q["Arc / Procedural Type"];
                if (!arcs.Contains(arc))
                    arcs.Add(arc);
            }
        }
    }

    // Quest Cheats
    [Conditional("CHEATS")]
    private static void DebugListActiveQuests(int i)
    {
        // Indexes past the last slot show nothing.
        if (i >= activeQuests.Length)
            return;

        StringBuilder sb = new StringBuilder();
        if (activeQuests[i] == null)
            sb.AppendFormat("Quest {0}: null\n", i);
        else
        {
            var quest = activeQuests[i];
            // For example, slot 2 holding a quest at task 3 of 7 prints "Quest 2: <key> <Name>
            // 3/7".
            sb.AppendFormat("Quest {0}: {1} {2} {3}/{4}\n", i, quest.questKey, quest["Name"], quest.currentTask, quest.taskList.Count);
        }

        GenericMessagePopup.instance.DisplayMessageImmediate(false, sb.ToString(), "Ok", () => { }, "Debug Window - Quest Status [i]", string.Empty);
    }

    // Quest progression
    public static void PushActiveQuests()
    {
        // Returns at once when all five slots are full. Otherwise it fills empty slots in index
        // order from the top of waitingQuests until the stack is empty or the slots are full.
        if (activeQuestCount >= kTaskQueueLength)
            return;

        for (int i = 0; i != kTaskQueueLength; ++i)
        {
            if (waitingQuests.Count == 0)
                break;

            // Assign a quest if we don't have one
            if (activeQuests[i] == null)
            {
                activeQuests[i] = waitingQuests.Pop();
                // The quest is marked active in QuestManager before it starts, so status lookups
                // made during StartQuest already see it as active.
                manager.SetQuestActive(activeQuests[i].questKey);

                Debug.Log("[GameQuestManager] Pushing active quest: " + activeQuests[i]);

                //start quest different (only time dependant quests)
                 
                float delay = 0.0f;

                // Logged for every quest moved into a slot, whatever AllowAnalytics is.
                LogQuestStartAnalytics(activeQuests[i]);
                // Same delay rule as RunLoadedQuests, except that a fresh quest calls StartQuest
                // rather than ResumeQuest.
                if (float.TryParse(activeQuests[i]["Quest Delay (hours)"], NumberStyles.Number, CultureInfo.InvariantCulture, out delay) && delay > 0.0f)
                {
                    activeQuests[i].StartQuest(new TimeSpan((long)(delay * TimeSpan.TicksPerHour)));
                }
                else
                {
                    activeQuests[i].StartQuest();
                }
                
                // Stop assigning questd
                if (activeQuestCount >= kTaskQueueLength)
                    return;
            }
        }
    }

    private static void LogQuestStartAnalytics(Quest q)
    {
        AnalyticsLogger.LogQuestStart(q["Name"], q.currentTask, q.questKey);

        // Quests whose arc name contains "FTUE" also log an FTUE action named after the quest,
        // such as "<Name> Started".
        if (q["Arc / Procedural Type"].Contains("FTUE"))
        {
            AnalyticsLogger.LogFTUEAction(q["Name"] + " Started");
        }
    }

    /// <summary>
    /// Every quest is pushed first and the slots are filled afterwards. Because waitingQuests is a
    /// stack, a queue of [A, B] puts B into the first free slot and A into the next one.
    /// </summary>
    private static void PushQuests(List<Quest> queue)
    {
        foreach (Quest q in queue)
        {
            Push(q);
        }
        PushActiveQuests();
    }

    /// <summary>
    /// Puts a quest on the waiting stack as inactive and starts its save record. It only reaches a
    /// slot when PushActiveQuests next runs, which happens from PushQuests, RewardCollected or a
    /// hub EnteredRoom.
    /// </summary>
    private static void Push(Quest q)
    {
        // If the quest belongs to a procedural arc, that arc's spirit quest block is activated
        // before the quest waits.
        string arc = proceduralGenerator.GetArcForQuest(q.questKey);
        if (!string.IsNullOrEmpty(arc))
            AddProceduralBlock(arc);

        Debug.Log("[GameQuestManager] Pushing waiting quest: " + q);

        manager.SetQuestInactive(q.questKey);

        waitingQuests.Push(q);
        // Gives the quest a new uuid and queues a "Descendants_CreateQuest" message, which
        // QuestCreated handles to write its first save entry.
        StartQuest(q);
    }

    // ------------------------------------------------------------
    // game quest-specific functionality
    // ------------------------------------------------------------
    
    public static void TriggerQuest(string questID)
    {
        // Quest keys match here without regard to case. An unknown ID pushes nothing.
        Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, questID, System.StringComparison.InvariantCultureIgnoreCase));
        if (q != null)
        {
            Debug.Log("[GameQuestManager] triggered quest: " + q); 
            Push(q);
        }
    }

    /// <summary>
    /// Saves a quest still in progress as "active" and a finished one as "completed".
    /// </summary>
    private static void QuestProgress(Message m)
    {
        Quest q = m.GetParameter<Quest>("Quest");
        if (q != null)
        {
            if (!q.isDone)
                SaveQuest(q, "active");
            else
            {
                SaveQuest(q, "completed");
                // Runs even when SaveQuest returned early, for example on an empty uuid, so the
                // slot list is still written.
                SaveQuestList();
                // Next quest to come up will be saved at time of push.
            }
        }
    }
    /// <summary>
    /// Registered for "Quest Began", but does nothing.
    /// </summary>
    private static void QuestBegan(Message m)
    {

    }
    /// <summary>
    /// Registered for "Quest Resumed", but does nothing.
    /// </summary>
    private static void QuestResumed(Message m)
    {

    }
    /// <summary>
    /// Environments are reset and the quest is marked completed before its slot is cleared and
    /// saved. The freed slot is not refilled here but on the next PushActiveQuests.
    /// </summary>
    private static void QuestComplete(Message m)
    {
        Quest q = m.GetParameter<Quest>("Quest");
        environmentController.ResetEnvironments(q.questKey);
        manager.CompleteQuest(q.questKey);
        // Every slot whose quest equals the completed one is cleared, not just the first match.
        for (int i = 0; i != activeQuests.Length; ++i)
            if (q.Equals(activeQuests[i]))
                activeQuests[i] = null;

        //save
        SaveQuest(q, "completed");

        // Social quests also send a "Complete Social Quest" message carrying the quest's
        // "Characters" value.
        if (q["Category"] == "Social")
            QuestMessage.SendBasicQuestMessage("Complete Social Quest", q["Characters"], true);
    }

    /// <summary>
    /// Starts the game-side work for a task that has just begun, chosen by its taskKey. Keys not
    /// listed in the switch are ignored.
    /// </summary>
    private static void TaskBegan(Message m)
    {
        Task t = m.GetParameter<Task>("Task");
        string questID = m.GetParameter<string>("Quest ID");
        DateTime time = m.GetParameter<DateTime>("Time");
        string key = t.taskKey;
        string value = t.taskValue;

        //if task is a delayed task, set it as ready at correct time
        if (t.isDelayed)
        {
            timerController.WaitForTask(t, t.taskStartTime);
            return;
        }



        switch (key)
        {
            case "Start Dialog":
            case "Complete Dialog":
                {
                    // The dialog fires by itself only when the task carries the AutoStart flag.
                    PushQuestDialog(questID, value, t.CheckFlags(Task.TaskFlags.AutoStart));
                }
                break;
            case "Start Action Sequence":
            case "Complete Action Sequence":
                {
                    PushActionSequence(questID, value, time);
                }
                break;
            case "Start Text":
            case "Complete Text":
                {
                    PushText(questID, value);
                }
                break;
            case "End Quest":
                {
                    // An "End Quest" task shows the reward. Slots are refilled only after the
                    // reward is collected, in RewardCollected.
                    Reward(questID);
                }
                break;
            case "Wait":
                {
                    timerController.WaitForTask(t, t.taskStartTime);
                }
                break;
            case "Autocomplete":
                {
                    QuestMessage.SendBasicQuestMessage("Autocomplete", value, true);
                }
                break;
        }
    }
    /// <summary>
    /// Removes the dialog that a dialog task pushed earlier. Other task keys need no cleanup here.
    /// </summary>
    private static void TaskComplete(Message m)
    {
        Task t = m.GetParameter<Task>("Task");
        string questID = m.GetParameter<string>("Quest ID");

        switch (t.taskKey)
        {
            case "Start Dialog":
            case "Complete Dialog":
                {
                    PopQuestDialog(questID, t.taskValue);
                }
                break;
        }

        // Skipped during the initial load, before RunLoadedQuests enables analytics.
        if (AllowAnalytics)
            LogQuestSuccess(questID, t);
    }
    /// <summary>
    /// GetQuest matches keys exactly, including case, unlike the case-insensitive lookups
    /// elsewhere. taskIndex is -1 if the task is not in the quest's list.
    /// </summary>
    private static void LogQuestSuccess(string questId, Task t)
    {
        Quest q = GetQuest(questId);
        string questName = q["Name"];
        int taskIndex = q.taskList.IndexOf(t);
        // For example, a "Start Dialog" task in quest "q7" logs the id "Start Dialog_q7".
        string uuid = t.taskKey + "_" + questId;

        AnalyticsLogger.LogTaskSuccess(questName, taskIndex, uuid);
    }

    /// <summary>
    /// Applies one task result, chosen by its key. Character results only record state, and a later
    /// "Set NPC Position" acts on it. Unknown keys are ignored.
    /// </summary>
    private static void TaskResult(Message m)
    {
        string resultKey = m.GetParameter<string>("Result Key");
        string resultValue = m.GetParameter<string>("Result Value");
        string questID = m.GetParameter<string>("Quest ID");

        switch (resultKey)
        {
            case "Queue Disable Character":
                {
                    // The two "Queue" variants set queueSpawnChange to true so the following
                    // position change is passed on as delayed. The plain variants set it to false.
                    queueSpawnChange = true;
                    lastCharacterOperation = resultKey;
                    lastCharacterDetails = resultValue;
                    break;
                }

            case "Disable Character":
                {
                    queueSpawnChange = false;
                    lastCharacterOperation = resultKey;
                    lastCharacterDetails = resultValue;
                    break;
                }

            case "Queue Enable Character":
                {
                    queueSpawnChange = true;
                    lastCharacterOperation = resultKey;
                    lastCharacterDetails = resultValue;
                    break;
                }

            case "Enable Character":
                {
                    queueSpawnChange = false;
                    lastCharacterOperation = resultKey;
                    lastCharacterDetails = resultValue;
                    break;
                }

            case "Set NPC Position":
                {
                    // Uses the last recorded character operation. For example, "Queue Enable
                    // Character" = X followed by "Set NPC Position" = P calls
                    // SetCharacterPosition(X, P, quest, true, true).
                    bool enabled = lastCharacterOperation == "Enable Character" || lastCharacterOperation == "Queue Enable Character";
                    SetCharacterPosition(lastCharacterDetails, resultValue, questID, enabled, queueSpawnChange);
                }
                break;
            case "Enable Dialog":
                {
                    PushQuestDialog(questID, resultValue, false);
                }
                break;
            case "Disable Dialog":
                {
                    PopQuestDialog(questID, resultValue);
                }
                break;
            case "Trigger Quest":
                {
                    Debug.Log("[GameQuestManager] pushing triggering quest: " + resultValue + " from quest: " + questID);
                    TriggerQuest(resultValue);
                }
                break;
            case "Enable Feature":
                {
                    EnableGameFeature(resultValue);
                }
                break;
            case "Grant Clothing":
                {
                    GiveClothing(resultValue);
                }
                break;
            case "Lock Room":
                {
                    SetRoomLocked(resultValue);
                }
                break;
            case "Unlock Room":
                {
                    SetRoomUnlocked(resultValue);
                }
                break;
            case "UI Alert":
                {
                    ShowAlertMessage(resultValue);
                }
                break;
            case "Add Multi UI Alert Text":
                {
                    AddMultiAlertMessage(resultValue);
                }
                break;
            case "Add Multi UI Alert Image":
                {
                    AddMultiAlertImage(resultValue);
                }
                break;
            case "Add UI Gems":
                {
                    AddMultiAlertGems(resultValue);
                }
                break;
            case "Show Multi UI Alert":
                {
                    ShowMultiAlertMessage(resultValue);
                }
                break;
            case "Queue Swipe Popup":
                {
                    QueueSwipePopup(resultValue);
                }
                break;
            case "Queue Start Now Popup":
                {
                    QueueStartNowPopup(resultValue);
                }
                break;
            case "Dequeue Start Now Popup":
                {
                    DequeueStartNowPopup(resultValue);
                }
                break;
            case "Add Contact":
                {
                    AddGameContact(resultValue);
                }
                break;
            case "Set Environment Variation":
                {
                    SetEnvironmentVariation(questID, resultValue);
                }
                break;
            case "Activate Procedural Block":
                {
                    AddProceduralBlock(resultValue);
                }
                break;
            case "Show UI Arrow":
                {
                    SetArrowVisible(resultValue);
                }
                break;
            case "UI Arrow Delay":
                {
                    SetArrowVisibleDelay(resultValue);
                }
                break;
            case "Hide UI Arrow":
                {
                    SetArrowInvisible(resultValue);
                }
                break;
            case "Show UI Swipe":
                {
                    SetSwipeVisible(resultValue);
                }
                break;
            case "Hide UI Swipe":
                {
                    SetSwipeInvisible(resultValue);
                }
                break;
            case "Send Newsfeed":
                {
                    SendNewsfeed(resultValue);
                }
                break;
        }
    }

    /// <summary>
    /// Shows the built popup right away when the state is IMMEDIATE. From INACTIVE or QUEUED it
    /// switches to QUEUED and persists that state instead.
    /// </summary>
    public static void EnableStartNowPopup()
    {
        // Cache off the current 'pop-up state' here, so we can do something different
        if (m_StartNowPopupState == StartNowPopupState.IMMEDIATE)
        {
            // SetPopupCurrencyCallback runs when the player confirms, paying any currency attached
            // with AddMultiAlertGems.
            GenericMessagePopup.instance.DisplayMessage(m_MultiAlertConstructionStr, Localizer.GetLocalizedString("$generic_popup_ok"), SetPopupCurrencyCallback);
            m_MultiAlertConstructionStr = string.Empty;
            m_StartNowPopupState = StartNowPopupState.INACTIVE;
        }
        else
        {
            // we're not going to display our pop-up yet, so we have to save our data off for instances where the user
            // kills the app / etc, then comes back. We want to throw the "start now" pop-up at that point.
            m_StartNowPopupState = StartNowPopupState.QUEUED;
            SaveManager.Save(kStartNowSaveKey, m_StartNowPopupState, "savefile");
        }
    }

    /// <summary>
    /// Does nothing unless a popup is QUEUED. After showing it, the saved state is deleted so a
    /// restart does not bring it back.
    /// </summary>
    private static void DequeueStartNowPopup(string resultValue)
    {
        if (m_StartNowPopupState == StartNowPopupState.QUEUED)
        {
            GenericMessagePopup.instance.DisplayMessage(m_MultiAlertConstructionStr, Localizer.GetLocalizedString("$generic_popup_ok"), SetPopupCurrencyCallback);
            m_MultiAlertConstructionStr = string.Empty;
            m_StartNowPopupState = StartNowPopupState.INACTIVE;
            SaveManager.Delete(kStartNowSaveKey, "savefile");
        }
    }

    /// <summary>
    /// Sets the start-now state but leaves the builder's contents in place, so EnableStartNowPopup
    /// or DequeueStartNowPopup can show them later.
    /// </summary>
    private static void QueueStartNowPopup(string resultValue)
    {
        // Check for proper values
        if (m_MultiAlertConstructionStr.Equals(string.Empty, System.StringComparison.InvariantCultureIgnoreCase))
        {
            Debug.LogError("[GameQuestManager::QueueSwipePopup] - ERROR: images / messages not set for popup, exiting!");
            return;
        }

        // "IMMEDIATE" is matched without regard to case. Any other value keeps a QUEUED popup
        // queued and otherwise resets the state to INACTIVE.
        if (resultValue.Equals("IMMEDIATE", System.StringComparison.InvariantCultureIgnoreCase))
        {
            m_StartNowPopupState = StartNowPopupState.IMMEDIATE;
        }
        else if (m_StartNowPopupState != StartNowPopupState.QUEUED)
        {
            m_StartNowPopupState = StartNowPopupState.INACTIVE;
        }

        // Check for remove %
        if (m_MultiAlertConstructionStr[m_MultiAlertConstructionStr.Length - 1] == '%')
            m_MultiAlertConstructionStr = m_MultiAlertConstructionStr.Remove(m_MultiAlertConstructionStr.Length - 1);
    }

    /// <summary>
    /// Hands the built popup to the swipe tutorial scripts instead of showing it, and registers the
    /// swipe script name with World first.
    /// </summary>
    private static void QueueSwipePopup(string resultValue)
    {
        // Check for proper values
        if (m_MultiAlertConstructionStr.Equals(string.Empty, System.StringComparison.InvariantCultureIgnoreCase))
        {
            Debug.LogError("[GameQuestManager::QueueSwipePopup] - ERROR: images / messages not set for popup, exiting!");
            return;
        }

        // Add in Swipe script name (which uniquely identifies it) to the manager
        World.instance.AddActiveSwipePopupName(resultValue);

        // Check for remove %
        if (m_MultiAlertConstructionStr[m_MultiAlertConstructionStr.Length - 1] == '%')
            m_MultiAlertConstructionStr = m_MultiAlertConstructionStr.Remove(m_MultiAlertConstructionStr.Length - 1);

        // Queue-up message to swipe scripts
        Message msg = new Message("Set Swipe Tutorial Popup Message");
        // The trailing '%' has already been removed, so "MESSAGE%hi%" is sent as "MESSAGE%hi".
        msg.AddParameter("Popup_Message", m_MultiAlertConstructionStr);
        MessageCenter.PushMessage(msg);

        // Clear our string contents
        m_MultiAlertConstructionStr = string.Empty;
    }

    /// <summary>
    /// For example, adding message "hi" and then image "star" builds "MESSAGE%hi%IMAGE%star%".
    /// </summary>
    private static void AddMultiAlertMessage(string resultValue)
    {
        m_MultiAlertConstructionStr += (string.Format("MESSAGE%{0}%", resultValue));
    }

    private static void AddMultiAlertImage(string resultValue)
    {
        m_MultiAlertConstructionStr += (string.Format("IMAGE%{0}%", resultValue));
    }

    /// <summary>
    /// Only one currency can be attached to a popup at a time. A second call before the popup pays
    /// out is rejected with an error.
    /// </summary>
    private static void AddMultiAlertGems(string resultValue)
    {
        if (m_CurrencyCategory == PurchasableItemCategory.None)
        {
            // TryParse sets the amount to 0 on failure, which is then replaced. "5" gives 5, while
            // "" or "five" gives 2.
            if (!int.TryParse(resultValue, out m_CurrencyToReward))
                m_CurrencyToReward = 2; // default to 2 gems
            // This path always attaches hard currency. The category stays set until
            // SetPopupCurrencyCallback resets it.
            m_CurrencyCategory = PurchasableItemCategory.HardCurrency;
            GenericMessagePopup.instance.SetCurrencyImageAndValue(m_CurrencyCategory, m_CurrencyToReward);
        }
        else
        {
            UnityEngine.Debug.LogError("[GameQuestManager::AddMultiAlertGems] - Error: Cannot set 2+ currencies for a single popup!");
        }
    }

    /// <summary>
    /// Pays the pending currency only if the popup reports that a currency was set, and then clears
    /// the popup's currency display. The pending values are reset whether or not anything was paid.
    /// </summary>
    private static void SetPopupCurrencyCallback()
    {
        if (GenericMessagePopup.instance.IsPopupCurrencySet)
        {
            if (m_CurrencyCategory == PurchasableItemCategory.Energy)
                Wallet.instance.AddPurchasedEnergy(m_CurrencyToReward);
            else if (m_CurrencyCategory == PurchasableItemCategory.SoftCurrency)
                Wallet.instance.Cash += m_CurrencyToReward;
            else if (m_CurrencyCategory == PurchasableItemCategory.HardCurrency)
                Wallet.instance.Gems += m_CurrencyToReward;

            GenericMessagePopup.instance.SetCurrencyImageAndValue(PurchasableItemCategory.None, 0);
        }

        m_CurrencyCategory = PurchasableItemCategory.None;
        m_CurrencyToReward = 0;
    }

    private static void ShowMultiAlertMessage(string resultValue)
    {
        // Check for proper values
        if (m_MultiAlertConstructionStr.Equals(string.Empty, System.StringComparison.InvariantCultureIgnoreCase))
        {
            Debug.LogError("[GameQuestManager::ShowMultiAlertMessage] - ERROR: images / messages not set for popup, exiting!");
            return;
        }

        // Check to see if the m_MultiAlertConstructionStr is empty (if it's not, it has stuff). Otherwise, just use the resultValue
        string useStr = m_MultiAlertConstructionStr != string.Empty ? m_MultiAlertConstructionStr : resultValue;

        // convert "word%word%word%word%" to word%word%word%word so it doesn't show an empty image at the end of our array in msg's below.
        if (useStr[useStr.Length - 1] == '%')
            useStr = useStr.Remove(useStr.Length - 1);

        // The confirm button pays out any attached currency through SetPopupCurrencyCallback.
        GenericMessagePopup.instance.DisplayMessage(useStr, Localizer.GetLocalizedString("$generic_popup_ok"), SetPopupCurrencyCallback);
        // Cleanup our string for next time =)
        m_MultiAlertConstructionStr = string.Empty;
    }

    private static void SendNewsfeed(string resultValue)
    {
        // Forwards the newsfeed key with 0 as the second argument.
        NewsfeedManager.instance.QueueUpNewsfeed(resultValue, 0);
    }

    private static void SetArrowInvisible(string resultValue)
    {
        // With a room loaded the arrow is hidden by message. Otherwise the name is removed from
        // PreRoomLoadArrowMessenger's pending list, so it is not shown when a room loads.
        if (World.instance.currentRoom)
        {
            Message msg = new Message("Hide Arrow FTUE");
            msg.AddParameter("Arrow_Name", resultValue);
            MessageCenter.PushMessage(msg);
        }
        else
            PreRoomLoadArrowMessenger.RemoveArrowName(resultValue);
    }

    private static void SetSwipeInvisible(string resultValue)
    {
        // Hides the swipe hint. The result value is not sent with the message.
        Message msg = new Message("Hide Swipe FTUE");
        MessageCenter.PushMessage(msg);
    }

    private static void SetArrowVisible(string resultValue)
    {
        // Same room check as SetArrowInvisible. Before any room is loaded, the arrow is stored
        // with its delay so it can be shown later.
        if (World.instance.currentRoom)
        {
            Message msg = new Message("Show Arrow FTUE");
            msg.AddParameter("Arrow_Name", resultValue);
            msg.AddParameter("Delay_Time", kNoDelayTime);
            MessageCenter.PushMessage(msg);
        }
        else
            PreRoomLoadArrowMessenger.AddArrowName(resultValue, kNoDelayTime);
    }

    private static void SetArrowVisibleDelay(string resultValue)
    {
        // Identical to SetArrowVisible except that it uses kDelayTime (3.0) instead of
        // kNoDelayTime.
        if (World.instance.currentRoom)
        {
            Message msg = new Message("Show Arrow FTUE");
            msg.AddParameter("Arrow_Name", resultValue);
            msg.AddParameter("Delay_Time", kDelayTime);
            MessageCenter.PushMessage(msg);
        }
        else
            PreRoomLoadArrowMessenger.AddArrowName(resultValue, kDelayTime);
    }

    private static void SetSwipeVisible(string resultValue)
    {
        Message msg = new Message("Show Swipe FTUE");
        msg.AddParameter("Swipe_Direction", resultValue);
        MessageCenter.PushMessage(msg);
    }

    private static void PushActionSequence(string questID, string actionSequenceID, DateTime startTime)
    {
        // The quest is found by key and the task by its taskValue, both without regard to case.
        // The first task whose value matches the sequence ID receives the end time.
        Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, questID, System.StringComparison.InvariantCultureIgnoreCase));
        Task t = q.taskList.Find(x => string.Equals(x.taskValue, actionSequenceID, System.StringComparison.InvariantCultureIgnoreCase));

        //set end time for repeating action sequences
        float questDurationTime = 0.0f;
        // The end time is start time plus the quest duration. For example, "2" hours sets
        // taskEndTime to taskStartTime + 2 h. If the duration does not parse, the task's end time
        // is left as it was.
        if (float.TryParse(q["Quest Duration (hours)"], NumberStyles.Number, CultureInfo.InvariantCulture, out questDurationTime))
        {
            t.taskEndTime = t.taskStartTime + new TimeSpan((long)(questDurationTime * TimeSpan.TicksPerHour));
        }

        ActionSequenceController.StartActionSequence(actionSequenceID, q, startTime);
    }

    private static void PopActionSequence(string actionSequenceID)
    {
        ActionSequenceController.CompleteActionSequence(actionSequenceID);
    }

    /// <summary>
    /// Pushes a quest text conversation after resolving its duration tag. The same steps appear in
    /// PushQuestDialog.
    /// </summary>
    private static void PushText(string questID, string conversationID)
    {
        //get conversation
        ConversationList.Conversation conversation = conversationList.GetConversationByID(conversationID);

        // Get the quest by ID
        Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, questID, System.StringComparison.InvariantCultureIgnoreCase));

        //get conversation from conversationList that matches conversation id and replace it with it's corrisponding map before cloning
        double questDurationTime = 0.0;
        string timeCompare = string.Empty;
        if (double.TryParse(q["Quest Duration (hours)"], NumberStyles.Number, CultureInfo.InvariantCulture, out questDurationTime))
        {
            // The duration is rounded up to a whole tick. For example, 0.25 h is 9,000,000,000
            // ticks, or 15 minutes, which formats with the minutes string.
            TimeSpan questDurationTimeSpan = new TimeSpan((long)Math.Ceiling(questDurationTime * TimeSpan.TicksPerHour));
            conversation = ReplaceDurationInConversation(conversation, "[QUEST DURATION]", questDurationTimeSpan, out timeCompare);
            if (!string.IsNullOrEmpty(timeCompare))
            {
                // The formatted text is saved under the conversation ID plus kQuestDurationSave.
                // The next line then puts the [QUEST DURATION] tag back in the conversation.
                SaveManager.Save(conversation.conversationID + kQuestDurationSave, timeCompare, "savefile");
                conversation.Replace(timeCompare, "[QUEST DURATION]");
            }
        }

        // Pushed after the tag has been restored, so the conversation carries the tag. The
        // formatted text is available from the save entry written above.
        VALNEBEXManager.instance.PushVALNEBEXText(conversation);
    }

    /// <summary>
    /// Builds a DialogTree for the conversation's first speaker and attaches it to that character.
    /// Location and quest requirements come from the first node.
    /// </summary>
    private static void PushQuestDialog(string questID, string conversationID, bool autoStart)
    { 
        ConversationList.Conversation conversation = conversationList.GetConversationByID(conversationID);
        // A missing conversation is logged and skipped, so the task goes on without a dialog.
        if (conversation == null)
        {
            UnityEngine.Debug.LogError("Tried to start conversation " + conversationID + " but it could not be found!");
            return;
        }

        // Get the quest by ID
        Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, questID, System.StringComparison.InvariantCultureIgnoreCase));

        //get conversation from conversationList that matches conversation id and replace it with it's corrisponding map before cloning
        double questDurationTime = 0.0;
        string timeCompare = string.Empty;
        if (double.TryParse(q["Quest Duration (hours)"], NumberStyles.Number, CultureInfo.InvariantCulture, out questDurationTime))
        {
            TimeSpan questDurationTimeSpan = new TimeSpan((long)Math.Ceiling(questDurationTime * TimeSpan.TicksPerHour));
            conversation = ReplaceDurationInConversation(conversation, "[QUEST DURATION]", questDurationTimeSpan, out timeCompare);
            if (!string.IsNullOrEmpty(timeCompare))
            {
                SaveManager.Save(conversation.conversationID + kQuestDurationSave, timeCompare, "savefile");
                conversation.Replace(timeCompare, "[QUEST DURATION]");
            }
        }

        // The speaker is upper-cased so the key matches the one PopQuestDialog uses to remove the
        // same dialog.
        string speaker = conversation.conversationNodes[0]["Speaker"].ToUpperInvariant();

        DialogTree newDialog = new DialogTree();
        newDialog.conversationID = conversationID;
        newDialog.enabled = true;
        newDialog.autoFire = autoStart;

        string requiredLocation = conversation.conversationNodes[0]["Location"];
        if (!string.IsNullOrEmpty(requiredLocation))
        {
            newDialog.SetRequirement("Location", requiredLocation);

            // The dialog is tied to this quest only when its required location is not a hub
            // conversation spot. Hub dialogs need only the location.
            if (RoomInstanceManager.IsConversationSpotInHub(requiredLocation) == false)
                newDialog.SetRequirement("Quest ID", questID);
        }

        CharacterDialog.PushCharacterDialog(speaker, newDialog);
    }
    /// <summary>
    /// Removes a dialog pushed by PushQuestDialog, using the same upper-cased first-node speaker as
    /// the key.
    /// </summary>
    private static void PopQuestDialog(string questID, string conversationID)
    {
        ConversationList.Conversation conversation = conversationList.GetConversationByID(conversationID);
        if (conversation == null)
        {
            Debug.LogError("[GameQuestManager::PopQuestDialog] - Problem on quest " + questID + ", conversation " + conversationID);
            return;
        }
        string speaker = conversation.conversationNodes[0]["Speaker"].ToUpperInvariant();
        CharacterDialog.PopCharacterDialog(speaker, conversationID);
    }

    private static void ShowAlertMessage(string localizationKey)
    {
        string message = Localizer.GetLocalizedString(localizationKey);

        // The localized text goes through MainUI.FindReplaceSpecialTags before display. Confirming
        // pays any currency set with AddMultiAlertGems.
        GenericMessagePopup.instance.DisplayMessage(MainUI.FindReplaceSpecialTags(message), Localizer.GetLocalizedString("$generic_popup_ok"), SetPopupCurrencyCallback);
    }

    private static void SetRoomLocked(string roomID)
    {
        World.instance.LockRoom(roomID);
    }
    private static void SetRoomUnlocked(string roomID)
    {
        World.instance.UnlockRoom(roomID);
    }

    private static void GiveClothing(string clothingID)
    {
        // Logged only after the initial load, so clothing granted while completed results are
        // replayed is not logged.
        if (AllowAnalytics)
            AnalyticsLogger.LogBonusReceived(clothingID);

        // Granting clothing means marking that item as unlocked in the clothing manager.
        World.instance.clothingManager.SetLocked(clothingID, false);
    }

    private static void SetCharacterPosition(string characterID, string position, string questID, bool enable, bool delayed)
    {
        // enable chooses placement or removal. delayed is passed through so queued changes can
        // wait in CharacterSpawnPoints.
        if (enable)
        {
            // Queueing Character Up, or activating instantly
            CharacterSpawnPoints.SetCharacterPosition(characterID, position, questID, delayed);
        }
        else
        {
            CharacterSpawnPoints.DisableCharacter(characterID, position, questID, delayed);
        }

    }

    private static void EnableGameFeature(string featureID)
    {
        // Feature IDs match exactly, including case. Unknown IDs do nothing.
        switch (featureID)
        {
            case "VALNEBEX": VALNEBEXManager.instance.ActivateVALNEBEX(); break;
            case "Dorm": MainUI.instance.UnlockClosetRoom(); break;
            case "Contacts": MainUI.instance.UnlockContacts(); break;
            case "HUD": MainUI.instance.UnlockHUD(); break;
            case "Planner": MainUI.instance.UnlockPlanner(); break;
            case "News Feed": MainUI.instance.UnlockNewsFeed(); break;
            case "PlayerDorm": MainUI.instance.UnlockDormRoom(); break;
            case "Message of the Day": MainUI.instance.SetUpdateMotDPanelUnlocked(true); break;
            case "Hotspots": World.instance.MarkHotspotsEnabled(); break;
            case "FTUE Complete": World.instance.MarkFTUECompleted(); break;
            case "Starter Pack": MainUI.instance.UnlockStarterPack(); break;
            case "Social Quests": World.instance.MarkSocialQuestsEnabled(); break;
        }
    }

    private static void AddGameContact(string npcID)
    {
        RelationshipManager.instance.MarkNPCMet(npcID);
    }

    private static void SetEnvironmentVariation(string questID, string environmentVariation)
    {
        environmentController.SetEnvironmentVariation(questID, environmentVariation);
    }

    private static void AddProceduralBlock(string arc)
    {
        proceduralGenerator.AddSpiritQuestBlock(arc);
    }

    // ------------------------------------------------------------
    // quest progress and tasks
    // ------------------------------------------------------------

    private static void Reward(string questID)
    {
        Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, questID, System.StringComparison.InvariantCultureIgnoreCase));
        // Hands the quest to VALNEBEXManager as a completion. Finding the quest by key ignores
        // case.
        VALNEBEXManager.instance.PushQuestCompletion(q);

        SoundPlayer.instance.PlaySound("quest_complete", 1.0f, 1.0f, false);
        MusicPlayer.instance.SwitchMusic("Room_CoronationHall", 1.0f, false);
    }
    /// <summary>
    /// Sends a basic "End Quest" message and then fills any free slots, including the one
    /// QuestComplete cleared.
    /// </summary>
    private static void RewardCollected(Message m)
    {
        QuestMessage.SendBasicQuestMessage("End Quest", string.Empty, false);
        PushActiveQuests();
    }

    /// <summary>
    /// Acts only on hub room loads. It starts the first ready timed task, if any, and then fills
    /// free quest slots.
    /// </summary>
    private static void EnteredRoom(Message m)
    {
        bool isHub = m.GetParameter<bool>("hub");
        if (!isHub)
            return;

        if (timerController.readyTasks.Count > 0)
            timerController.StartReadyTask(timerController.readyTasks[0].uuid);

        PushActiveQuests();
    }

    // ------------------------------------------------------------
    // serialization against server 
    // ------------------------------------------------------------

    private static void AddListeners()
    {
        // Removed again at the end of a successful LoadFromTELNELIN, so later info-loaded messages
        // do not reload.
        MessageCenter.AddListener("Descendants_QuestInfoLoaded", LoadFromTELNELIN);
        MessageCenter.AddListener("Descendants_OnRoomPreload", EnteredRoom);

        MessageCenter.AddListener("Quest Began", QuestBegan);
        MessageCenter.AddListener("Quest Resumed", QuestResumed);
        MessageCenter.AddListener("Quest Complete", QuestComplete);
        MessageCenter.AddListener("Quest Progress", QuestProgress);

        MessageCenter.AddListener("Task Complete", TaskComplete);
        MessageCenter.AddListener("Task Began", TaskBegan);
        MessageCenter.AddListener("Task Result", TaskResult);

        MessageCenter.AddListener("Quest Reward Collected", RewardCollected);

        // "Descendants_CreateQuest" comes back from StartQuest's queued message and gives
        // QuestCreated the new quest's uuid.
        MessageCenter.AddListener("Descendants_Reset", Reset);
        MessageCenter.AddListener("Descendants_CreateQuest", QuestCreated);
    }

    /// <summary>
    /// Reads every quest and the slot list through TELNELINGateway, then writes everything to local
    /// save. Each quest gets a status: active wins over completed, and anything else is inactive.
    /// </summary>
    public static void UpgradeServerSaveToLocal()
    {
        _loadFromServer = true;

        LoadFromTELNELIN(null);
        SaveQuestList();

        for (int index = 0; index < manager.allQuests.Count; index++)
        {
            var quest = manager.allQuests[index];

            string status = "inactive";
            if (manager.activeQuests.Contains(quest.questKey))
            {
                status = "active";
            }
            else if (manager.completedQuests.Contains(quest.questKey))
            {
                status = "completed";
            }

            // forceSave bypasses the saveValid check, so every quest with a uuid gets written,
            // including ones never marked valid.
            SaveQuest(quest, status, forceSave: true);
        }

        // Restored so later loads read from local save again.
        _loadFromServer = false;
    }

    /// <summary>
    /// Gives each pushed quest a new GUID, so a repeated quest gets a new save entry. The creation
    /// message is queued, so QuestCreated writes the first save later.
    /// </summary>
    private static void StartQuest(Quest q)
    {
        // "write" either goes to server OR separate save data
        if (WriteToServer)
        {
            TELNELINGateway.instance.StartQuest(q.questKey);
        }
        else
        {
            q.uuid = System.Guid.NewGuid().ToString();

            Message msg = new Message("Descendants_CreateQuest");
            msg.AddParameter("uuid", q.uuid);
            msg.AddParameter("key", q.questKey);

            MessageCenter.QueueMessage(msg);
        }
    }

    /// <summary>
    /// Copies the uuid from the message back onto the matching quest and saves it with the status
    /// QuestManager currently gives it, preferring active over completed.
    /// </summary>
    private static void QuestCreated(Message m)
    {
        string questKey = m.GetParameter<string>("key");
        string uuid = m.GetParameter<string>("uuid");

        Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, questKey, System.StringComparison.InvariantCultureIgnoreCase));
        if (q != null)
        {
            q.uuid = uuid;
            string status = "inactive";
            if (manager.activeQuests.Contains(q.questKey))
            {
                status = "active";
            }
            else if (manager.completedQuests.Contains(q.questKey))
            {
                status = "completed";
            }

            SaveQuest(q, status);
        }
    }

    /// <summary>
    /// Returns without saving when the quest is null, has no uuid, or is not save-valid and not
    /// forced.
    /// </summary>
    public static void SaveQuest(Quest q, string status, bool forceSave = false)
    {
        if (q == null || (!q.saveValid && !forceSave) || string.IsNullOrEmpty(q.uuid))
            return;

        Dictionary<string, object> d = q.SerializeQuest();
        // The status travels inside the quest's own record and is what LoadFromTELNELIN applies on
        // the next load.
        d.Add("questStatus", status);

        if (WriteToServer)
        {
            // Async so...no need to post messages or handle reply
            TELNELINGateway.instance.UpdateQuest(q.uuid, d);
        }
        else
        {
            // Actual quest data...
            SaveManager.Save(string.Format(kQuestSaveKey, q.uuid), d, kQuestSaveFile);

            // List of quests to load...
            List<string> questUUIDList = SaveManager.LoadOrGetDefault<List<string>>(kQuestUUIDListSave, new List<string>(), kQuestSaveFile);
            // This keeps the uuid list free of duplicates. The list is what LoadFromTELNELIN walks to
            // find every saved quest.
            if (!questUUIDList.Contains(q.uuid))
            {
                questUUIDList.Add(q.uuid);
            }

            // Override data is written only when there is at least one entry.
            if (q.OverrideData != null && q.OverrideData.Count > 0)
            {
                string key = string.Format(kQuestOverrideSave, q.uuid);
                SaveManager.Save(key, q.OverrideData, kQuestSaveFile);
            }

            SaveManager.Save(kQuestUUIDListSave, questUUIDList, kQuestSaveFile);
        }

        // Every successful quest save also rewrites the five-slot list.
        SaveQuestList();
    }

    /// <summary>
    /// Writes slot i under the i-th name. An empty slot is written as an empty string, which
    /// GetLoadedQuest reads back as no quest.
    /// </summary>
    public static void SaveQuestList()
    {
        string[] questNames = new string[] { "questOne", "questTwo", "questThree", "questFour", "questFive" };
        Dictionary<string, object> d = new Dictionary<string, object>();
        for (int i = 0; i != questNames.Length; ++i)
        {
            d.Add(questNames[i], activeQuests[i] != null ? activeQuests[i].uuid : string.Empty);
        }

        if (!WriteToServer)
        {
            SaveManager.Save(kQuestListSave, d, GameQuestManager.kQuestSaveFile);
        }
        else
        {
            TELNELINGateway.instance.UpdateQuestList(d);
        }
    }

    /// <summary>
    /// Returns the quest with this uuid, matched without regard to case, but only if QuestManager
    /// still lists it as active. Empty uuids and quests no longer active give null.
    /// </summary>
    private static Quest GetLoadedQuest(string questUUID)
    {
        if (string.IsNullOrEmpty(questUUID))
            return null;

        Quest q = manager.allQuests.Find(x => string.Equals(x.uuid, questUUID, System.StringComparison.InvariantCultureIgnoreCase));

        // In the newest save format, the quest list contains uuids which may or may not be active, as
        // we repurpose QuestList to be a "last-loaded-quests" cache. Thus, verify it's in the activeQuests list first!
        if (q != null && manager.activeQuests.Contains(q.questKey) == true)
        {
            return q;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the keys QuestManager marks active that are not held in any slot. For example,
    /// active {A, B, C} with A and C in slots gives [B].
    /// </summary>
    private static List<string> GetExtraLoadedQuests()
    {
       List<string> activeQuestKeys = new List<string>(manager.activeQuests);

        for (int index = 0; index < activeQuests.Length; ++index)
        {
            if (activeQuests[index] != null)
            {
                activeQuestKeys.Remove(activeQuests[index].questKey);
            }
        }

        return activeQuestKeys;
    }

    private static void GetQuestListFromTELNELIN()
    {
        TELNELIN.Model.QuestList list;

        if (LoadFromServer)
        {
            list = TELNELINGateway.instance.GetCurrentQuestList();
        }
        else
        {
            list = (TELNELIN.Model.QuestList)SaveManager.LoadOrGetDefault<Dictionary<string, object>>(kQuestListSave, new Dictionary<string, object>(), kQuestSaveFile);
        }

        // Slots are restored by fixed index from the saved list. Active quests left without a slot
        // then fill the empty slots in order, and every slot quest is finally marked active.
        if (list != null)
        {
            // Load all preset quest slots
            activeQuests[0] = GetLoadedQuest(list.questOne);
            activeQuests[1] = GetLoadedQuest(list.questTwo);
            activeQuests[2] = GetLoadedQuest(list.questThree);
            activeQuests[3] = GetLoadedQuest(list.questFour);
            activeQuests[4] = GetLoadedQuest(list.questFive);

            List<string> extraQuests = GetExtraLoadedQuests();
            int extraIndex = 0;

            // As far as my tests have demontrated, this will never trigger (ie: all is able to load OK). But I'll leave it in here because
            // if a user fails to save a quest for some reason, it can only mean we didn't show them a quest they still need. This is
            // a considerably better alternative.
            for (int index = 0; index < activeQuests.Length && extraIndex < extraQuests.Count; ++index)
            {
                if (activeQuests[index] == null)
                {
                    // Each extra key fills the next empty slot. Extras beyond the number of empty
                    // slots are left out.
                    activeQuests[index] = manager.allQuests.Find(x => string.Equals(x.questKey, extraQuests[extraIndex], System.StringComparison.InvariantCultureIgnoreCase));
                    extraIndex++;
                }
            }

            // Set up quests now that we have the correct quests
            for (int i = 0; i != activeQuests.Length; ++i)
            {
                if (activeQuests[i] != null)
                    manager.SetQuestActive(activeQuests[i].questKey);
            }
        }
    }

    /// <summary>
    /// Applies each saved quest record to its definition, then restores the slots and starts the
    /// arc and social managers. The message argument is not used, so it can be called directly with
    /// null.
    /// </summary>
    private static void LoadFromTELNELIN(Message m)
    {
        List<TELNELIN.Model.Quest> questList;

        if (LoadFromServer)
        {
            questList = TELNELINGateway.instance.GetCompleteQuestList();
        }
        else
        {
            // Get all quest uuids from the uuid list
            questList = new List<TELNELIN.Model.Quest>();
            List<string> uuidList = SaveManager.LoadOrGetDefault<List<string>>(kQuestUUIDListSave, new List<string>(), kQuestSaveFile);
            for (int i = 0; i < uuidList.Count; ++i)
            {
                string questSave = string.Format(kQuestSaveKey, uuidList[i]);
                // uuids in the list that have no saved record are logged and skipped.
                if (SaveManager.HasData(questSave, kQuestSaveFile))
                {
                    var d = SaveManager.Load<Dictionary<string, object>>(questSave, kQuestSaveFile);

                    questList.Add((TELNELIN.Model.Quest)(d));
                }
                else
                {
                    UnityEngine.Debug.LogError("unable to load a quest which we think we saved! Key: " + questSave);
                }
            }
        }

        // These early returns skip GetQuestListFromTELNELIN and leave the "Descendants_QuestInfoLoaded"
        // listener registered, so a later message retries the load.
        if (questList == null)
            return;

        if (manager == null || manager.allQuests == null || manager.allQuests.Count == 0)
            return;


        foreach (TELNELIN.Model.Quest q in questList)
        {
            // Records with no key, or with a key no longer in the quest list, are skipped.
            if (string.IsNullOrEmpty(q.questKey))
                continue;

            Quest quest = manager.allQuests.Find(x => string.Equals(x.questKey, q.questKey, System.StringComparison.InvariantCultureIgnoreCase));
            if (quest == null)
            {
                continue;
            }

            // The record is applied by serializing it and handing the dictionary to the quest.
            // This also sets the quest's uuid, which the override lookup below relies on.
            quest.DeserializeQuest(q.Serialize());

            string overrideKey = string.Format(kQuestOverrideSave, quest.uuid);
            if (SaveManager.HasData(overrideKey, kQuestSaveFile))
            {
                quest.OverrideData = SaveManager.Load<List<Quest.QuestData>>(overrideKey, kQuestSaveFile);
            }

            // A quest that already sits in a slot with the same uuid is forced active. Any other
            // quest gets the status stored in its record.
            int activeQuestIndex = Array.FindIndex(activeQuests, x => x != null && string.Equals(x.uuid, q.uuid, System.StringComparison.InvariantCultureIgnoreCase));
            if (activeQuestIndex >= 0)
            {
                ApplyQuestStatus("active", q.questKey);
            }
            else
            {
                ApplyQuestStatus(q.questStatus, q.questKey);
            }
        }

        // The slots are restored only after every status is applied, because GetLoadedQuest keeps
        // only quests QuestManager marks active.
        GetQuestListFromTELNELIN();

        //after we load all the quests, check for room instances
        MessageCenter.AddListener(MessageList.kArcManagerInitialized, OnArcManagerInitialization);

        //remove previous messages
        MessageCenter.RemoveListener("Descendants_QuestInfoLoaded", LoadFromTELNELIN);

        // Manually call this so it's set up...
        arcManager.Initialize(manager);

        //initialize social quest manager - this creates the upcoming and rest stop quest pools based off of the active rooms
        SocialQuestManager.Initialize();
    }

    /// <summary>
    /// One-shot handler: it removes itself first, then sets isReady now or after the generator's
    /// OnReady event.
    /// </summary>
    private static void OnArcManagerInitialization(Message m)
    {
        MessageCenter.RemoveListener(MessageList.kArcManagerInitialized, OnArcManagerInitialization);

        // Init quest generator here so we can pick quests from the separate procedural lists, but first
        // be sure the quest generator's available quest queue is loaded (this is usually the case unless it screwed something up).
        if (proceduralGenerator.initialized == true)
        {
            isReady = true;
        }
        else
        {
            // It's better to wait until the quest generator notifies us it's ready to run,
            // otherwise we occasionally pick up the same procedural quest twice, which corrupts our UUIDs.
            proceduralGenerator.OnReady += () =>
            {
                isReady = true;
            };
        }
    }

    /// <summary>
    /// Any status other than "active", "inactive" or "completed" leaves the quest unchanged.
    /// </summary>
    private static void ApplyQuestStatus(string status, string questKey)
    {
        switch (status)
        {
            case "active":
                manager.SetQuestActive(questKey);
                break;
            case "inactive":
                manager.SetQuestInactive(questKey);
                break;
            case "completed":
                manager.CompleteQuest(questKey);
                break;
        }
    }

    // ------------------------------------------------------------
    // debug operations
    // ------------------------------------------------------------

    private static void Reset(Message m)
    {
        // Empties all slots and the waiting stack, resets the helper controllers, and rebuilds the
        // procedural generator and arc manager on the reset QuestManager.
        for (int i = 0; i != kTaskQueueLength; ++i)
            activeQuests[i] = null;

        waitingQuests.Clear();

        manager.Reset();
        timerController.Reset();
        environmentController.Reset();
        proceduralGenerator = new ProceduralQuestGenerator();
        proceduralGenerator.Init(manager);
        arcManager.Initialize(manager);

        CharacterSpawnPoints.Reset();
        CharacterDialog.Reset();
        ActionSequenceController.Reset();
    }

    /// <summary>
    /// "Unlocked by Level" "12" gives 12. An empty value gives 0, and a non-numeric one also gives
    /// 0 because TryParse leaves level at 0.
    /// </summary>
    private static int GetQuestLevelRequirement(Quest a)
    {
        string unlockLevel = a["Unlocked by Level"];

        if (string.IsNullOrEmpty(unlockLevel))
            return 0;

        int level = 0;
        int.TryParse(unlockLevel, out level);

        return level;
    }

    public static string GetProceduralQuest(List<string> activeProceduralArcs)
    {
        // Picks a spirit quest key from the given procedural arcs. RunProcedural pushes it.
        string newQuest = proceduralGenerator.GetRandomSpiritQuest(activeProceduralArcs);
        return newQuest;
    }

    /// <summary>
    /// Resets the quest and force-saves it as inactive before pushing it, so earlier progress is
    /// not carried into the new run. An empty key does nothing.
    /// </summary>
    public static void RunProcedural(string newQuest)
    {
        if (!string.IsNullOrEmpty(newQuest))
        {
            Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, newQuest, System.StringComparison.InvariantCultureIgnoreCase));

            Debug.Log("[GameQuestManager] pushing procedural quest: " + q); 

            q.Reset();
            SaveQuest(q, "inactive", true);
            Push(q);
        }
    }

    /// <summary>
    /// Same steps as RunProcedural, for a social quest key.
    /// </summary>
    public static void RunSocial(string newQuest)
    {
        if (!string.IsNullOrEmpty(newQuest))
        {
            Quest q = manager.allQuests.Find(x => string.Equals(x.questKey, newQuest, System.StringComparison.InvariantCultureIgnoreCase));

			Debug.Log("[GameQuestManager] pushing social quest: " + q);

			q.Reset();
			SaveQuest(q, "inactive", true);
			Push(q);
		}
    }

    // Return a version of the provided conversation with all [QUEST DURATION] tags replaced by a formatted string.
    private static ConversationList.Conversation ReplaceDurationInConversation(ConversationList.Conversation inConversation,
                                                                                string needle, TimeSpan duration, out string timeString)
    {
        // timeString stays empty unless some Dialog node contains the formatted text.
        timeString = string.Empty;
        if (inConversation == null)
        {
            UnityEngine.Debug.LogError("Null conversation or duration!");
            return inConversation;
        }

        string strHours = string.Empty;
        // More than 1 hour uses the hours form (for example 2 h 45 min shows as 2 hours). Exactly
        // 1 hour shows minutes too if there are any. Under an hour it uses minutes, singular or
        // plural, and under a minute it uses seconds. A zero duration gives an empty string.
        if (duration.Hours > 1)
            strHours = string.Format(Localizer.GetLocalizedString("$quest_info_time_hours"), duration.Hours);
        else if (duration.Hours > 0)
        {
            if (duration.Minutes > 0)
                strHours = string.Format(Localizer.GetLocalizedString("$quest_info_time_hours_minutes"), duration.Hours, duration.Minutes);
            else
                strHours = string.Format(Localizer.GetLocalizedString("$quest_info_time_hour_single"), duration.Hours);
        }
        else if (duration.Minutes > 0)
        {
            if (duration.Minutes > 1)
                strHours = string.Format(Localizer.GetLocalizedString("$quest_info_time_minutes"), duration.Minutes);
            else
                strHours = string.Format(Localizer.GetLocalizedString("$quest_info_time_minute"), duration.Minutes);
        }
        else if (duration.Seconds > 0)
            strHours = string.Format(Localizer.GetLocalizedString("$quest_info_time_seconds"), duration.Seconds);

        // Runs even when the string is empty, in which case the tag is replaced with nothing.
        inConversation.Replace(needle, strHours);
        // find the dates first
        if (!string.IsNullOrEmpty(strHours))
        {
            for (int index = 0; index < inConversation.conversationNodes.Count; ++index)
            {
                if (inConversation.conversationNodes[index]["Dialog"].Contains(strHours))
                {
                    timeString = strHours;
                    break;
                }
            }
        }

        return inConversation;
    }

    public static TimeSpan GetTimeForTask(string taskUUID)
    {
        return timerController.GetTimeForTask(taskUUID);
    }

    /// <summary>
    /// Finds the task by uuid in the occupied slots. If it is not done, it stops the task, marks it
    /// forced in the timer and adds it to readyTasks only if it is not already there.
    /// </summary>
    public static void ForceAddReadyTask(string taskUUID)
    {
        //retrieve the task
        Task task = null;
        for (int i = 0; i < activeQuests.Length; ++i)
        {
            if (activeQuests[i] != null)
            {
                task = activeQuests[i].taskList.Find(t => t.uuid == taskUUID);
                if (task != null)
                    break;
            }
        }

        if (task != null && !task.isDone)
        {
            task.Stop();
            timerController.ForceTask(taskUUID);

            if (timerController.readyTasks.Find(x => x.uuid == task.uuid) == null)
                timerController.readyTasks.Add(task);
        }
    }
    
    /// <summary>
    /// Forces the task in the timer, then copies its start time to the slot holding its quest and
    /// saves that quest as active.
    /// </summary>
    public static void ForceReadyTask(string taskUUID)
    {
        timerController.ForceTask(taskUUID);

        Task readyTask = timerController.readyTasks.Find(x => x.uuid == taskUUID);
        for (int i = 0; i < activeQuests.Length; ++i)
        {
            if (activeQuests[i] != null && activeQuests[i].questKey == readyTask.questID)
            {
                activeQuests[i].SetTaskStartTime(readyTask.taskStartTime);
                SaveQuest(activeQuests[i], "active");
            }
        }
    }

    public static void StartReadyTask(string taskUUID)
    {
        timerController.StartReadyTask(taskUUID);
    }

    public static HashSet<string> GetEnvironmentVariationsForQuest(string questID)
    {
        return environmentController.GetEnvironmentVariationsForQuest(questID);
    }

    /// <summary>
    /// Matches keys exactly, including case, unlike the case-insensitive lookups used when pushing
    /// quests.
    /// </summary>
    public static Quest GetQuest(string questID)
    {
        return manager.allQuests.Find(quest => quest.questKey == questID);
    }

    public static List<Quest> GetAllQuests()
    {
        return manager.allQuests;
    }

    public static QuestArcData GetArcData()
    {
        return arcManager.ArcData;
    }

    public static bool IsQuestArcActive(string arc)
    {
        return arcManager.IsArcActive(arc);
    }

    /// <summary>
    /// Matches against the completed key list as given.
    /// </summary>
    public static bool IsQuestComplete(string questID)
    {
        return manager.completedQuests.Contains(questID);
    }

    public static Quest GetNextQuestFromArcManager()
    {
        return arcManager.GetNextQuest();
    }

    public static Quest Get2QuestsAheadFromArcManager()
    {
        return arcManager.Get2QuestsAhead();
    }

    /// <summary>
    /// Both outputs are empty strings when no slot holds a Social quest.
    /// </summary>
    public static void GetSocialQuestCharacterAndLocation(out string character, out string location)
    {
        Quest q = GetActiveSocialQuest();

        if (q != null)
        {
			character = q["Characters"];
            location = q["Location"];
        }
        else
        {
            character = string.Empty;
			location = string.Empty;
		}
    }

	/// <summary>
	/// Returns the first slot, in index order, whose quest has Category "Social".
	/// </summary>
	public static Quest GetActiveSocialQuest()
	{
		for (int i = 0; i < activeQuests.Length; ++i)
		{
			if (activeQuests[i] != null && activeQuests[i]["Category"] == "Social")
			{
				return activeQuests[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Aborts the social quest, points the current quest room at "social" if that quest owned it,
	/// and sends "Descendants_UpdateQuest" so the view refreshes.
	/// </summary>
	public static void AbortSocialQuest()
	{
		Quest q = GetActiveSocialQuest();
		if (q == null)
			return;

		AbortQuest(q);

		//set current quest room to social, so when user reenters thier space, a new room loads
		if(RoomInstanceManager.CurrentQuestRoom == q.questKey)
			RoomInstanceManager.CurrentQuestRoom = "social";
		
		//update view
		Message message = new Message("Descendants_UpdateQuest");
		message.AddParameter("Quest", q);
		MessageCenter.PushMessage(message);
	}

	/// <summary>
	/// Undoes every task before resetting the quest, so the undo still sees the task results. Slots
	/// are cleared by reference, and the quest is saved as inactive.
	/// </summary>
	private static void AbortQuest(Quest q)
	{
		//undo tasks (set torchbearer as unavailable)
		for (int i = 0; i < q.taskList.Count; ++i)
		{
			UndoTask(q.taskList[i]);
		}

		//reset tasks (so they don't run into weird issues again)
		q.Reset();

		//remove the quest from active quests
		for (int i = 0; i < activeQuests.Length; ++i)
		{
			if (activeQuests[i] == q)
				activeQuests[i] = null;
		}

		//save back to inactive
		SaveQuest(q, "inactive");
	}

	/// <summary>
	/// Only "Complete Dialog" tasks pop their dialog here. The result pass below only disables
	/// characters that an "Enable Character" result in the same task placed.
	/// </summary>
	private static void UndoTask(Task t)
	{
		//switch for dialog
		switch(t.taskKey)
		{
			case "Complete Dialog":
			{
				PopQuestDialog(t.questID, t.taskValue);
			}
			break;
		}

		//switch for results
		string lastCharacterOperation = string.Empty;
		// These locals hide the static fields of the same names, so undoing a task never changes
		// the shared character state used by TaskResult.
		string lastCharacterDetails = string.Empty;
		bool queueSpawnChange = false;

		for (int i = 0; i < t.results.Count; ++i)
		{
			switch(t.results[i].resultKey)
			{
			case "Enable Character":
				queueSpawnChange = false;
				lastCharacterOperation = t.results[i].resultKey;
				lastCharacterDetails = t.results[i].resultValue;
				break;

			case "Set NPC Position":
				// Always false, and queueSpawnChange stays false, so each position recorded after
				// an enable becomes an immediate disable.
				bool enabled = false;
				if(!string.IsNullOrEmpty(lastCharacterDetails) && !string.IsNullOrEmpty(lastCharacterOperation))
					SetCharacterPosition(lastCharacterDetails, t.results[i].resultValue, t.questID, enabled, queueSpawnChange);
				break;
			}
		}

	}
}
}
