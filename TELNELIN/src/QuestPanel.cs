using elveNex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class QuestPanel : UIPanel, IUIResetListener
{
    private const PanelState kStartState = PanelState.Quest;

    public enum QuestFlyoutState
    {
        INACTIVE,
        ACTIVE,
        COMPLETE
    }

    // A list of all the quest flyouts and achievement flyouts in the quests panel
    private List<QuestFlyout> flyouts = new List<QuestFlyout>();
    private List<AchievementFlyout> achievements = new List<AchievementFlyout>();

    private enum PanelState
    {
        Closed,
        Quest,
        Achievement
    }

    private PanelState currentState;

    private ColorBlock plannerColors;

    //List of all quests
    private List<Quest> m_AllQuestsReference = null;
    //Reference to arc data
    private QuestArcData m_ArcData = null;

    //For instantiating quests flyouts
    public GameObject questPanelPrefab;
    public GameObject questPanelRoot;
    public GameObject achievementPanelRoot;
    public GameObject achievementPrefab;
    public GameObject questPane;
    public GameObject achievementsPane;
    public GameObject plannerAttention;
    public GameObject achievementAttention;
    public Button plannerButton;
    public Button achievementsButton;

    public bool HasAttention
    {
        get { return PlannerHasAttention || AchievementHasAttention; }
    }
    public bool PlannerHasAttention
    {
        get { return plannerAttention != null && plannerAttention.activeSelf; }
        set
        {
            if (plannerAttention == null) return;
            // The message is sent only when the mark actually flips, so setting the same value
            // repeatedly sends nothing. It carries the combined HasAttention, not only this tab's
            // value.
            bool old = PlannerHasAttention;
            plannerAttention.SetActive(value);
            if (old != PlannerHasAttention) SendAttentionChangeMessage(HasAttention);
        }
    }
    public bool AchievementHasAttention
    {
        get { return achievementAttention != null && achievementAttention.activeSelf; }
        set
        {
            // Without an achievementAttention object the setter does nothing and the getter always
            // reports false.
            if (achievementAttention == null) return;
            bool old = AchievementHasAttention;
            achievementAttention.SetActive(value);
            if (old != AchievementHasAttention) SendAttentionChangeMessage(HasAttention);
        }
    }

    private void Awake()
    {
        // Fetch all the achievements and instantiate flyouts for them
        Achievement[] allAchievements = AchievementManager.instance.achievements;
        
        if (allAchievements != null)
        {
            for (int i = 0; i < allAchievements.Length; i++)
            {
                // Create a new achievement flyout and let it initialize itself
                AchievementFlyout flyoutClass = RequestAchievementFlyout();
                flyoutClass.Initialize(allAchievements[i]);

                // If the achievement doesn't have a reference to an achievement
                // it is an invalid achievement and the flyout should be destroyed
                if (flyoutClass.achievement == null)
                {
                    // Initialize may leave achievement null; such entries are pulled from the list
                    // here because the name sort below dereferences achievement on every entry.
                    achievements.Remove(flyoutClass);
                    Destroy(flyoutClass.gameObject);
                }

            }
        }

        // Sort achievement flyout list alphabetically and set parent for arrangement in UI
        achievements.Sort((a, b) =>
        {
            string nameA = a.achievement.achievementAsset.m_achievementName;
            string nameB = b.achievement.achievementAsset.m_achievementName;
            // The list is sorted in place with string.CompareTo, which uses the current culture.
            // An entry whose name is null throws.
            return nameA.CompareTo(nameB);
        });

        for (int i = 0; i < achievements.Count; i++)
        {
            // Achievement entries are parented only after sorting, so their order under the root
            // follows the sorted list.
            achievements[i].gameObject.transform.SetParent(achievementPanelRoot.transform);
            achievements[i].gameObject.transform.localScale = Vector3.one;
        }

        //Cache the list of all quests and arc data
        m_AllQuestsReference = GameQuestManager.GetAllQuests();
        m_ArcData            = GameQuestManager.GetArcData();

        UpdateQuestPanelEntries(initialSetUp: true, sortQuestEntries: true);

        MessageCenter.AddListener("Quest Began", OnQuestBegan);
        MessageCenter.AddListener("Quest Resumed", OnQuestResumed);
        MessageCenter.AddListener("Quest Complete", OnQuestCompleted);
        MessageCenter.AddListener("Quest Arc Ended", OnArcEnded);

    }

    /// <summary>
    /// Update Quest Panel Entries
    /// </summary>
    private void UpdateQuestPanelEntries(bool initialSetUp = false, bool sortQuestEntries = false)
    {
        if (initialSetUp)
        {
            LoadInQuests();
        }

        // An entry shows once its quest has begun: while it is active and after it is complete.
        foreach (QuestFlyout flyout in flyouts)
        {
            flyout.gameObject.SetActive(GetQuestFlyoutState(flyout.questAssetID) != QuestFlyoutState.INACTIVE);
        }

        if (sortQuestEntries)
        {
            // Sorted in the order of the quest list and parented in that order, as the achievements are.
            flyouts.Sort((a, b) => GetQuestIndex(a.questAssetID).CompareTo(GetQuestIndex(b.questAssetID)));
            for (int i = 0; i < flyouts.Count; i++)
            {
                flyouts[i].transform.SetParent(null);
                flyouts[i].transform.SetParent(questPanelRoot.transform);
                flyouts[i].transform.localScale = Vector3.one;
            }
        }
    }

    private QuestFlyoutState GetQuestFlyoutState(string questID)
    {
        if (GameQuestManager.IsQuestComplete(questID))
        {
            return QuestFlyoutState.COMPLETE;
        }
        return System.Array.Exists(GameQuestManager.activeQuests, x => x != null && x.questKey == questID) ? QuestFlyoutState.ACTIVE : QuestFlyoutState.INACTIVE;
    }

    private int GetQuestIndex(string questID)
    {
        return m_AllQuestsReference.FindIndex(x => x.questKey == questID);
    }

    /// <summary>
    /// Instantiate all Quest Panel Entries
    /// </summary>
    private void LoadInQuests()
    {
        // Build up Quest Panel Entries
        foreach (Quest quest in m_AllQuestsReference)
        {
            if (quest == null)
            {
                continue;
            }

            // Instantiate a new flyout prefab and attached to it, the quest reference and then positions it
            // in the quest panel accordingly
            if (!m_ArcData.DoesArcExist(GetQuestArc(quest)))
            {
                continue;
            }

            QuestFlyout newFlyout = RequestFlyout();
            newFlyout.Initialize(quest);

        }

    }

    /// <summary>
    /// Retrieve arc for a quest
    /// </summary>
    string GetQuestArc(Quest quest)
    {
        // The arc is read from the quest's "Arc / Procedural Type" field.
        return quest["Arc / Procedural Type"];
    }

    void OnDestroy()
    {
        // This removes the registration made in Initialize; the listeners added in Awake are
        // removed below.
        AchievementManager.instance.DeregisterForOnAchievementUpdate(OnAchievementUpdateCallback);

        MessageCenter.RemoveListener("Quest Began", OnQuestBegan);
        MessageCenter.RemoveListener("Quest Resumed", OnQuestResumed);
        MessageCenter.RemoveListener("Quest Complete", OnQuestCompleted);
        MessageCenter.RemoveListener("Quest Arc Ended", OnArcEnded);
    }

    private void OnEnable()
    {
        // kStartState is Quest; because OnDisable set the state to Closed, this always counts as a
        // change and runs the quest-tab entry steps.
        ChangeState(kStartState);
        OnOpened();

        // plannerColors is copied from plannerButton in Initialize, then its normal and
        // highlighted colors are overwritten with the achievements button's pressed color, so the
        // quest tab opens looking selected.
        plannerColors.normalColor = achievementsButton.colors.pressedColor;
        plannerColors.highlightedColor = achievementsButton.colors.pressedColor;

        plannerButton.colors = plannerColors;
    }

    private void OnDisable()
    {
        ChangeState(PanelState.Closed);
    }

    // Message Center delegates
    private void OnTaskBegan(Message m)
    {
        var task = m.GetParameter<Task>("Task");
        string questID = task.questID;

        // Quest IDs are compared without regard to case, so an ID that differs only in case from
        // an existing entry is not added a second time.
        if (flyouts.Find(x => string.Equals(x.questAssetID, questID, System.StringComparison.InvariantCultureIgnoreCase)))
        {
            return;
        }

        if (!task.CheckFlags(Task.TaskFlags.AnyTask) )
        {
            return;
        }

        for (int i = 0; i < GameQuestManager.activeQuests.Length; i++)
        {
            if (GameQuestManager.activeQuests[i] != null && GameQuestManager.activeQuests[i].questKey == questID)
            {
                AddQuest(GameQuestManager.activeQuests[i]);
                return;
            }
        }
    }
    private void OnQuestComplete(Message m)
    {
        var quest = m.GetParameter<Quest>("Quest");
        RemoveQuest(quest);
    }

    public void AddQuestEntry(string questID)
    {
        if (flyouts.Find(x => string.Equals(x.questAssetID, questID, System.StringComparison.InvariantCultureIgnoreCase)))
        {
            return;
        }

        for (int i = 0; i < GameQuestManager.activeQuests.Length; i++)
        {
            if (GameQuestManager.activeQuests[i] != null && GameQuestManager.activeQuests[i].questKey == questID)
            {
                AddQuest(GameQuestManager.activeQuests[i]);
                return;
            }
        }
    }

    public void RemoveQuestEntry(Quest quest)
    {
        RemoveQuest(quest);
    }

    private void AddQuest(Quest quest)
    {
        QuestFlyout flyout = RequestFlyout();
        flyout.Initialize(quest);

        // the panel has attention if there are flyouts
        PlannerHasAttention = flyouts.Count > 0;
    }

    private void RemoveQuest(Quest quest)
    {
        // find and dismiss the correct flyout
        DismissFlyout(quest);

        // the panel has attention if there are flyouts
        PlannerHasAttention = flyouts.Count > 0;
    }

    private QuestFlyout RequestFlyout()
    {
        QuestFlyout flyout = CreateNewFlyout();
        return flyout;
    }

    /// <summary>
    /// Instantiate a new achievement flyout
    /// </summary>
    /// <returns></returns>
    private AchievementFlyout RequestAchievementFlyout()
    {
        AchievementFlyout flyout = CreateNewAchievementFlyout();
        return flyout;
    }

    private void DismissFlyout(Quest quest)
    {
        for (int i = 0; i < flyouts.Count; i++)
        {
            // The comparison here is an exact, case-sensitive match, unlike the duplicate checks.
            // Only the first matching entry is removed.
            if (flyouts[i].questAssetID == quest.questKey)
            {
                Destroy(flyouts[i].gameObject);
                flyouts.RemoveAt(i);
                return;
            }
        }
    }

    private QuestFlyout CreateNewFlyout()
    {
        GameObject flyoutGO = (GameObject)Instantiate(questPanelPrefab);
        // The prefab is created without a parent and then attached, so its local scale is reset to
        // one after it is parented.
        flyoutGO.transform.SetParent(questPanelRoot.transform);
        flyoutGO.transform.localScale = Vector3.one;
        QuestFlyout flyoutClass = flyoutGO.GetComponent<QuestFlyout>();
        flyouts.Add(flyoutClass);
        return flyoutClass;
    }

    private AchievementFlyout CreateNewAchievementFlyout()
    {
        // Achievement entries are not parented here; Awake attaches them to achievementPanelRoot
        // after sorting.
        GameObject flyoutGO = Instantiate(achievementPrefab) as GameObject;
        AchievementFlyout flyoutClass = flyoutGO.GetComponent<AchievementFlyout>();
        achievements.Add(flyoutClass);
        return flyoutClass;
    }
    
    // Quest detail panel manipulation
    private void ShowQuests()
    {
        // Both buttons must be present. The same ColorBlock is applied to one button with clear
        // colors and then to the other with white colors.
        if (plannerButton && achievementsButton)
        {
            plannerColors.normalColor = Color.clear;
            plannerColors.highlightedColor = Color.clear;
            plannerButton.colors = plannerColors;
            plannerColors.normalColor = Color.white;
            plannerColors.highlightedColor = Color.white;
            achievementsButton.colors = plannerColors;
        }

        // show quest pane
        if (questPane != null)
        {
            questPane.SetActive(true);
        }

        if (achievementsPane != null)
        {
            achievementsPane.SetActive(false);
        }
    }

    private void ShowAchievements()
    {
        if (plannerButton && achievementsButton)
        {
            plannerColors.normalColor = Color.white;
            plannerColors.highlightedColor = Color.white;
            plannerButton.colors = plannerColors;
            plannerColors.normalColor = Color.clear;
            plannerColors.highlightedColor = Color.clear;
            achievementsButton.colors = plannerColors;
        }

        // show achievement pane
        if (questPane != null)
        {
            questPane.SetActive(false);
        }

        if (achievementsPane != null)
        {
            achievementsPane.SetActive(true);
        }
    }

    private void ChangeState(PanelState _newState)
    {
        ProcessStateChange(_newState);
    }

    private void ProcessStateChange(PanelState _newState)
    {
        // state updated since last state
        if (currentState != _newState)
        {
            // if the state just exited was the quest state, we need to remove all the planner attention
            if (currentState == PanelState.Quest) RemoveAllPlannerAttention();
            // if the state just exited was the achievement state, we need to remove all the achievement attention
            if (currentState == PanelState.Achievement) RemoveAllAchievementAttention();

            // if the new state is closed, remove all attention
            if (_newState == PanelState.Closed)
            {
                RemoveAllPlannerAttention();
                RemoveAllAchievementAttention();
            }

            // do things with the new state
            switch (_newState)
            {
                case PanelState.Achievement:
                    AchievementHasAttention = false;
                    ShowAchievements();
                    break;
                case PanelState.Quest:
                    PlannerHasAttention = false;                    
                    ShowQuests();

                    break;
            }
        }

        // currentState is assigned even when unchanged, so ChangeState with the current state
        // performs no exit or entry work and attention stays as it is.
        currentState = _newState;
    }
    public void Initialize()
    {
        // Achievement updates only raise attention after Initialize registers this callback; Awake
        // does not register it.
        AchievementManager.instance.RegisterForOnAchievementUpdate(OnAchievementUpdateCallback);

        if (plannerButton)
        {
            // This captures the button's existing color set, which later tab changes edit and
            // reapply.
            plannerColors = plannerButton.colors;
        }
    }

    public void SwitchToQuests()
    {
        ChangeState(PanelState.Quest);
    }

    public void SwitchToAchievements()
    {
        ChangeState(PanelState.Achievement);
    }

    private void RemoveAllPlannerAttention()
    {
        PlannerHasAttention = false;
        foreach (QuestFlyout q in flyouts)
        {
            q.HasAttention = false;
        }
    }

    private void RemoveAllAchievementAttention()
    {
        AchievementHasAttention = false;
        foreach (AchievementFlyout a in achievements)
        {
            a.HasAttention = false;
        }
    }

    // Clears all flyout data
    public void OnResetToStart()
    {
        // Only quest entries are destroyed. Achievement entries and the current attention marks
        // are left as they are.
        foreach (QuestFlyout q in flyouts)
        {
            Destroy(q.gameObject);
        }

        flyouts.Clear();
    }

    #region Message Center Responses
    private void OnQuestBegan(Message m)
    {
        UpdateQuestPanelEntries();
    }

    private void OnQuestResumed(Message m)
    {
        UpdateQuestPanelEntries();
    }

    private void OnQuestCompleted(Message m)
    {
        UpdateQuestPanelEntries();
    }

    private void OnArcEnded(Message m)
    {
        UpdateQuestPanelEntries();
    }

    /// <summary>
    /// Update the achievement panel when an achievement has updated
    /// </summary>
    /// <param name="_achievement"></param>
    private void OnAchievementUpdateCallback(string _achievement)
    {
        // Any update raises the achievement mark, whichever achievement changed.
        AchievementHasAttention = true;
    }
    #endregion

    #region Attention Related Logic

    /// <summary>
    /// Sends a message to wake the notification icon when the quest panel has attention changes
    /// </summary>
    /// <param name="_hasAttention"></param>
    public static void SendAttentionChangeMessage(bool _hasAttention)
    {
        // Listeners receive the combined attention state in the "attention" parameter.
        Message m = new Message("Quest Panel Attention Change");
        m.AddParameter("attention", _hasAttention);
        MessageCenter.PushMessage(m);
    }
    #endregion
}
