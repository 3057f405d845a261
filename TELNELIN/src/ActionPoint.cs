/*
 * Drives one tappable spot on a quest map. Initialize runs once: it looks up this spot's action
 * data by ID, precomputes one reward per tap, builds the UI bubble whose tap callback is
 * TapAndUpdateProgress, and loads its icon asynchronously. InitializeNode or Reset then set
 * progress, remaining energy and the starting achievement tier. Each accepted tap charges the
 * Wallet, advances progress and pays the reward for that tap's index; the last tap defers its
 * payout to OnBubbleCompletion, which runs when the bubble finishes animating and tells the room's
 * event manager the spot is exhausted. A separate subset list lets the spot pick a random disabled
 * action point to bring back.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a placement on a quest map where the player has to tap to perform an action.
/// </summary>
public class ActionPoint : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds between accepted taps. Update counts tapDelayTimer up to this value, and a
    /// successful tap resets the timer to 0.
    /// </summary>
    private const float kTapDelay = 0.5f;

    /// <summary>
    /// Key that Initialize passes to ActionPointDataManager to fetch this spot's ActionData.
    /// </summary>
    [SerializeField]
    private string m_actionPointID = string.Empty;

    public string actionPointID
    {
        get
        {
            return m_actionPointID;
        }
    }

    /// <summary>
    /// Payout for a single tap. tapRewards holds one of these per tap, indexed by how much energy
    /// was already spent before that tap.
    /// </summary>
    [System.Serializable]
    private class TapReward
    {
        public int cash;
        public int xp;
        public int tokens;
        public int energy;
    }

    /// <summary>
    /// Picks whether an intermediate drip tap pays cash or XP.
    /// </summary>
    private enum MiniRewardType
    {
        cash,
        xp
    }

    /// <summary>
    /// Fraction of the energy cost already paid, from 0 to 1; a value of 1 or more means the spot
    /// is finished.
    /// </summary>
    private float progress;

    /// <summary>
    /// Taps still needed. TapAndUpdateProgress decrements it, and the Progress setter and
    /// InitializeNode recompute it.
    /// </summary>
    private int remainingEnergy;

    /// <summary>
    /// Built by CalculateTapRewards with energyCost entries when the cost is at least 1. The last
    /// entry is always the final reward.
    /// </summary>
    private TapReward[] tapRewards;

    private UIActionPoint myUIActionPoint;

    [SerializeField]
    private ActionPointDecal[] m_decals;

    private ExternalQuestData.ActionData m_externalActionData;

    private ExternalQuestData.ActionRewardData m_standardRewardData;

    /// <summary>
    /// Starts at 0 and is set to kTapDelay in Initialize, so taps are ignored before initialization
    /// and the first tap afterwards goes through at once.
    /// </summary>
    private float tapDelayTimer;

    // whether or not this particular action point is for a credit event (e.g. one that awards the player with event credit when completed)
    public bool isCreditEvent { get; set; }
    /// <summary>
    /// Only read when isCreditEvent is true; it then chooses SocialEventCredit over EventCredit for
    /// the token reward.
    /// </summary>
    public bool isSocialEvent { get; set; }

    /// <summary>
    /// Reads the cost from the loaded action data. Before Initialize has run, it logs an error and
    /// reports 1.
    /// </summary>
    public int energyCost
    {
        get
        {
            if (m_externalActionData == null)
            {
                Debug.LogError("Something is requesting energy cost too soon!", gameObject);
                return 1;
            }

            return m_externalActionData.m_energyCost;
        }
    }

    /// <summary>
    /// Setting this recomputes remainingEnergy to match. For example, with progress 0.4 and cost 5,
    /// RoundToInt(0.6 * 5) leaves 3 taps remaining.
    /// </summary>
    public float Progress
    {
        get
        {
            return progress;
        }

        set
        {
            progress = value;
            remainingEnergy = Mathf.RoundToInt((1f - progress) * energyCost);
        }
    }

    /// <summary>
    /// Number of taps already paid for. TapAndUpdateProgress reads it before decrementing and uses
    /// it as the reward index.
    /// </summary>
    public int EnergySpent
    {
        get { return energyCost - remainingEnergy; }
    }

    public ActionPointDecal[] decals { get { return m_decals; } }

    /// <summary>
    /// Becomes true at the end of Initialize, and later calls to Initialize are skipped because of
    /// it.
    /// </summary>
    public bool initialized
    {
        get;
        private set;
    }

    /// <summary>
    /// Used only to label the analytics event sent on the final tap.
    /// </summary>
    private elveNex.Quest m_associatedQuest;

    /////////////////////////////
    // SPAWNABLE SUBSET VARS //
    /////////////////////////////

    private List<ActionPoint> m_ActionPointSubSet = null;

    /// <summary>
    /// Raw subset text copied from the action data. It is exposed through actionPointSubSetValues
    /// and is not parsed here.
    /// </summary>
    private string m_DataStringActionPoints = null;

    public string actionPointSubSetValues
    {
        get
        {
            return m_DataStringActionPoints;
        }
    }

    /// <summary>
    /// The list is created in Initialize, so reading this earlier dereferences null.
    /// </summary>
    public int actionPointSubSetCount
    {
        get
        {
            return m_ActionPointSubSet.Count;
        }
    }

    //////////////////////
    // ACHIEVEMENT VARS //
    //////////////////////

    private const int INVALID_TIER = -1;
    /// <summary>
    /// Both sentinels are -1. The code stores INVALID_TIER, and OnBubbleCompletion compares the
    /// stored value against the achievement's current tier.
    /// </summary>
    private const int INVALID_START_TIER = -1;

    /// <summary>
    /// The achievement tier captured when the node is set up. OnBubbleCompletion pushes progress
    /// only if the tier is still the same at completion.
    /// </summary>
    private int m_achievementTierAtStart = INVALID_START_TIER;

    // Use this for initialization
    public void Initialize(elveNex.Quest associatedQuest)
    {
        // Runs once per instance; repeated calls do nothing.
        if (!initialized)
        {
            m_associatedQuest = associatedQuest;
            m_externalActionData = ActionPointDataManager.GetActionData(m_actionPointID);

            if (m_externalActionData == null)
            {
                Debug.LogError("Action point ID " + actionPointID + " could not be found in the data.", gameObject);
                // Falls back to default data so the rest of setup still has values to read.
                m_externalActionData = ExternalQuestData.ActionData.GetDefault();
            }

            // Standard rewards are looked up by energy cost, so spots with the same cost pay the
            // same amounts.
            m_standardRewardData = ActionPointDataManager.GetStandardActionRewardData(m_externalActionData.m_energyCost);

            // Every serialized decal takes its type and persistence from the data. The array is
            // read without a null check here.
            for (int i = 0; i < m_decals.Length; i++)
            {
                m_decals[i].m_type = m_externalActionData.m_decalType;
                m_decals[i].m_persistence = m_externalActionData.m_decalIsPersistence;
            }

            int cashReward;
            int xpReward;
            int tokenReward;
            int energyReward;

            // Standard rewards never grant energy; only custom data can.
            if (m_externalActionData.m_standardReward)
            {
                cashReward = m_standardRewardData.GetCashReward();
                xpReward = m_standardRewardData.GetXpReward();
                tokenReward = m_standardRewardData.GetTokenReward();
                energyReward = 0;
            }
            else
            {
                cashReward = m_externalActionData.m_cashReward;
                xpReward = m_externalActionData.m_experienceReward;
                tokenReward = m_externalActionData.m_tokenReward;
                energyReward = m_externalActionData.m_energyReward;
            }

            // Must come after m_externalActionData is set, because CalculateTapRewards reads
            // energyCost from it.
            CalculateTapRewards(cashReward, xpReward, tokenReward, energyReward);

            // The UI has to exist before the icon loads, because both load callbacks write to
            // myUIActionPoint.
            SpawnUIElement();

            // SystemInfo.systemMemorySize is in megabytes. Devices below 550 use a single shared
            // sprite asset instead of per-action icons.
            if (SystemInfo.systemMemorySize >= 550)
            {
                EntityDatabase actionPointIconDB = AssetManager.GetDatabase<ActionPointIcon>();
                // An icon name missing from the database falls back to the default icon name
                // before any load is attempted.
                if (actionPointIconDB.entityList.Contains(m_externalActionData.m_IconName))
                {
                    LoadActionPointIcon(m_externalActionData.m_IconName);
                }
                else
                {
                    LoadActionPointIcon(m_DefaultActionIconName);
                }
            }
            else
            {
                LoadDefaultSpriteAssetIcon();
            }

            // The subset methods and actionPointSubSetCount depend on this list existing.
            m_ActionPointSubSet = new List<ActionPoint>();
            m_ActionPointSubSet.Clear();
            m_DataStringActionPoints = m_externalActionData.m_spawnSubset;

            initialized = true;

            // Arms the tap gate so the first tap is accepted without waiting.
            tapDelayTimer = kTapDelay;
        }
    }

    /// <summary>
    /// Fallback icon name. LoadActionPointIcon also uses it to stop its retry.
    /// </summary>
    private static string m_DefaultActionIconName = "ap_Default";

    /// <summary>
    /// The load is asynchronous and the callback decides the result. A loaded icon with a null
    /// sprite is made transparent. A failed non-default name retries once with the default,
    /// compared case-insensitively. A failed default load hides the icon, so the retry cannot loop.
    /// </summary>
    private void LoadActionPointIcon(string iconName)
    {
        AssetManager.GetObjectAsync<ActionPointIcon>(iconName,
            (ActionPointIcon actionPointIcon) =>
            {
                if (actionPointIcon)
                {
                    Sprite spriteIcon = actionPointIcon.icon;
                    myUIActionPoint.actionPointIcon.sprite = spriteIcon;
                    myUIActionPoint.actionPointIcon.color = !spriteIcon ? 
                        Color.clear : myUIActionPoint.actionPointIconSplashColor;
                }
                else if (!iconName.Equals(m_DefaultActionIconName, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    Debug.LogError("[ActionPoint::LoadActionPointIcon] - ERROR: " + iconName + " FAILED TO LOAD!  USE DEFAULT ICON.");
                    LoadActionPointIcon(m_DefaultActionIconName);
                }
                else
                {
                    Debug.LogError("[ActionPoint::LoadActionPointIcon] - ERROR: DEFAULT ICON FAILED TO LOAD OR DOES NOT EXIST!  SHOW AP ICON AS TRANSPARENT.");
                    myUIActionPoint.actionPointIcon.color = Color.clear;
                }
            }
        );
    }

    /// <summary>
    /// Low-memory path: loads the sprite asset named by MainUI. If that fails, the icon becomes
    /// transparent.
    /// </summary>
    private void LoadDefaultSpriteAssetIcon()
    {
        AssetManager.GetObjectAsync<SpriteAsset>(MainUI.instance.defaultActionPointSpriteAssetName,
            (SpriteAsset icon) =>
            {
                if (icon)
                {
                    myUIActionPoint.actionPointIcon.sprite = icon.icon;
                }
                else
                {
                    Debug.LogError("[ActionPoint::Initialize] - ERROR: DEFAULT LOW MEMORY ICON FAILED TO LOAD OR DOES NOT EXIST!  SHOW AP ICON AS TRANSPARENT.");
                    myUIActionPoint.actionPointIcon.color = Color.clear;
                }
            }
        );
    }

    /// <summary>
    /// Null or destroyed components are rejected through Unity's bool conversion, and duplicates
    /// are skipped.
    /// </summary>
    public void AddToSubsetAPs(ActionPoint ap)
    {
        if (ap && !m_ActionPointSubSet.Contains(ap))
        {
            m_ActionPointSubSet.Add(ap);
        }
    }

    public void RemFromSubsetAPs(ActionPoint ap)
    {
        if (ap && m_ActionPointSubSet.Contains(ap))
        {
            m_ActionPointSubSet.Remove(ap);
        }
    }

    /// <summary>
    /// Each entry goes through AddToSubsetAPs, so nulls and duplicates are filtered out. The array
    /// itself must not be null.
    /// </summary>
    public void AddFullSubSet(ActionPoint[] aps)
    {
        foreach (ActionPoint ap in aps)
        {
            AddToSubsetAPs(ap);
        }
    }

    /// <summary>
    /// Returns true if any subset member appears in disabledList, meaning at least one disabled
    /// point can be brought back. It uses the same scan as SpawnRandomSubsetActionPoint.
    /// </summary>
    public bool DoesSpawnableSubsetActionPointExist(ActionPoint[] disabledList)
    {
        List<byte> dummySpawnList = new List<byte>();
        for (byte i = 0; i < m_ActionPointSubSet.Count; ++i)
        {
            if (disabledList.Contains(m_ActionPointSubSet[i]))
            {
                dummySpawnList.Add(i);
            }
        }

        return dummySpawnList.Count > 0;
    }

    // returns null if there are no spawnable subscripbed points left
    public ActionPoint SpawnRandomSubsetActionPoint(ActionPoint[] disabledList)
    {
        // Collects the indexes of subset members that are currently disabled, then picks one
        // uniformly, since Random.Range with ints excludes its upper bound. The chosen point stays
        // in the subset list.
        List<byte> dummySpawnList = new List<byte>();
        ActionPoint apToSpawn = null;

        for (byte i = 0; i < m_ActionPointSubSet.Count; ++i)
        {
            if (disabledList.Contains(m_ActionPointSubSet[i]))
            {
                dummySpawnList.Add(i);
            }
        }

        if (dummySpawnList.Count > 0)
        {
            byte randomSpawnIndex = dummySpawnList[UnityEngine.Random.Range(0, dummySpawnList.Count)];
            apToSpawn = m_ActionPointSubSet[randomSpawnIndex];
        }

        dummySpawnList = null;

        return apToSpawn;
    }

    /// <summary>
    /// Worked example with cost 5, cash 10 and XP 8. The drip pools are floor(7.5) = 7 cash and 6
    /// XP, spread over 4 drip taps. The pool totals 13, 11, 9 and 7 all exceed 4, so each drip pays
    /// 2, giving 8 in total. If 4 of that was cash and 4 was XP, the final tap pays 6 cash and 4 XP
    /// plus all tokens and energy.
    /// </summary>
    private void CalculateTapRewards(int cashReward, int expReward, int tokenReward, int energyReward)
    {
        int energyCost = this.energyCost;
        List<TapReward> tapRewardsList = new List<TapReward>();

        // First, allocate at most 75% of cash and XP in gradual drips (we'll handle the remainder later).
        int remainingCash = Mathf.FloorToInt(0.75f * cashReward);
        int remainingXp = Mathf.FloorToInt(0.75f * expReward);

        // Distribute the rewards over the range of 0 <= x < (energy cost - 1), e.g. 5
        // action points -> 4 rewards spaced out. This is so that we can stick the last 25%
        // of cash/XP into the final reward along with tokens and energy, to make it look
        // more like the user achieved something at the end of it. :)
        int maxGiveawayTapIndex = energyCost - 1;

        int totalGivenXP = 0;
        int totalGivenCash = 0;

        for (int i = 0; i < maxGiveawayTapIndex; i++)
        {
            int maxAllocation = 1;

            int remainingTotalRewards = remainingCash + remainingXp;

            // A drip pays 2 only while the combined pools exceed the drip count and one pool still
            // holds at least 2. Otherwise it pays 1.
            if (remainingTotalRewards > maxGiveawayTapIndex)
            {
                if (remainingCash >= 2 || remainingXp >= 2)
                {
                    maxAllocation = 2;
                }
            }

            TapReward tapReward = new TapReward();

            MiniRewardType type;

            if (Random.value < 0.5)
            {
                type = MiniRewardType.cash;
            }
            else
            {
                type = MiniRewardType.xp;
            }

            // These checks override the coin flip when the chosen pool cannot cover the
            // allocation. When both pools are short, the later check leaves the choice on cash.
            if (maxAllocation > remainingCash)
            {
                type = MiniRewardType.xp;
            }

            if (maxAllocation > remainingXp)
            {
                type = MiniRewardType.cash;
            }

            if (maxAllocation > remainingCash && maxAllocation > remainingXp)
            {
                Debug.LogError("Ran out of goods to distribute!!!!!");
            }

            switch (type)
            {
                case MiniRewardType.cash:
                    tapReward.cash = maxAllocation;
                    remainingCash -= maxAllocation;
                    totalGivenCash += maxAllocation;
                    break;
                case MiniRewardType.xp:
                    tapReward.xp = maxAllocation;
                    remainingXp -= maxAllocation;
                    totalGivenXP += maxAllocation;
                    break;
            }

            tapRewardsList.Add(tapReward);
        }

        // Shuffle runs before the final reward is appended, so the final entry stays at index
        // energyCost - 1.
        tapRewardsList = tapRewardsList.Shuffle();

        // The final reward pays whatever the drips left of the full cash and XP, plus all tokens
        // and energy, with negative amounts clamped to 0.
        TapReward finalReward = new TapReward();
        finalReward.energy = Mathf.Max(0, energyReward);
        finalReward.cash = Mathf.Max(0, cashReward - totalGivenCash);
        finalReward.xp = Mathf.Max(0, expReward - totalGivenXP);
        finalReward.tokens = Mathf.Max(0, tokenReward);

        tapRewardsList.Add(finalReward);
        
        tapRewards = tapRewardsList.ToArray();
    }

    public void SpawnUIElement()
    {
        // Created only once; later calls keep the existing bubble.
        if (myUIActionPoint == null)
        {
            GameObject barPrefab = Resources.Load("Action Point/Action Point") as GameObject;
            GameObject instantiatedBar = Object.Instantiate(barPrefab) as GameObject;
            myUIActionPoint = instantiatedBar.GetComponent<UIActionPoint>();


            instantiatedBar.transform.SetParent(transform);

            var rectTransform = instantiatedBar.transform as RectTransform;
            rectTransform.pivot = Vector2.zero;

            // The size is measured from the prefab's offsets before they are reset. Setting
            // offsetMin to zero and offsetMax to that size keeps the bubble's dimensions relative
            // to its new parent.
            float width = (rectTransform.offsetMax.x - rectTransform.offsetMin.x);
            float height = (rectTransform.offsetMax.y - rectTransform.offsetMin.y);

            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(width, height);

            // Taps on the bubble route to TapAndUpdateProgress. The bubble stays hidden until
            // InitializeNode activates it.
            myUIActionPoint.RegisterForTap(TapAndUpdateProgress);

            HideNode();
        }
    }

    /// <summary>
    /// Same as restoring a progress of 0.
    /// </summary>
    public void Reset() {
        InitializeNode(0f);
    }

    /// <summary>
    /// Starts the spot at full energy and activates the bubble. The label is the localized string
    /// for "$" plus the action ID, with doubled quote marks collapsed into single ones.
    /// </summary>
    public void InitializeNode()
    {
        remainingEnergy = energyCost;

        if (myUIActionPoint != null)
        {
            myUIActionPoint.gameObject.SetActive(true);
            myUIActionPoint.Initialize(Localizer.GetLocalizedString("$" + m_externalActionData.m_actionID).Replace("\"\"", "\""), remainingEnergy, m_externalActionData.m_cashCost);
            myUIActionPoint.SetTransparent = VALNEBEXText.instance.isDisplayingText;
        }

        progress = 0.0f;

        myUIActionPoint.Expanded = false;

        // Stash the achievement's current tier, the tier we're aiming for today (if it increases, we'll push an event)
        if (m_externalActionData != null &&
            !string.IsNullOrEmpty(m_externalActionData.m_achievement))
        {
            var achievement = AchievementManager.instance[m_externalActionData.m_achievement];

            if (achievement != null)
            {
                m_achievementTierAtStart = achievement.currentTier;
            }
            else
            {
                m_achievementTierAtStart = INVALID_TIER;
            }
        }
        else
        {
            m_achievementTierAtStart = INVALID_TIER;
        }
    }

    /// <summary>
    /// Restores saved progress. The parameterless overload runs first, and its energy and progress
    /// values are then overwritten.
    /// </summary>
    public void InitializeNode(float progress)
    {
        InitializeNode();
        this.progress = progress;

        // A spot that is already complete gets its decals changed and its bubble hidden straight
        // away.
        if (progress >= 1.0f)
        {
            UpdateDecals();
            HideNode();
        }

        // Example: progress 0.6 with cost 5 gives RoundToInt(2.0) = 2 taps remaining.
        remainingEnergy = Mathf.RoundToInt((1f - progress) * energyCost);

        if (myUIActionPoint != null)
        {
            // Only untouched spots start collapsed, and the restored progress is shown without
            // animation.
            myUIActionPoint.Expanded = (progress != 0.0f);
            myUIActionPoint.SetProgressImmediate(progress);
            myUIActionPoint.SetEnergyRequired(remainingEnergy);
        }

        // Stash the achievement's current tier, the tier we're aiming for today (if it increases, we'll push an event)
        if (m_externalActionData != null &&
            !string.IsNullOrEmpty(m_externalActionData.m_achievement))
        {
            var achievement = AchievementManager.instance[m_externalActionData.m_achievement];

            if (achievement != null)
            {
                m_achievementTierAtStart = achievement.currentTier;
            }
            else
            {
                m_achievementTierAtStart = INVALID_TIER;
            }
        }
        else
        {
            m_achievementTierAtStart = INVALID_TIER;
        }
    }

    public void ShrinkNode()
    {
        // Only spots that have not been tapped yet shrink.
        if (myUIActionPoint != null && Progress == 0.0f)
        {
            myUIActionPoint.ShrinkNode();
        }
    }

    void Update()
    {
        // The timer stops counting once it reaches kTapDelay, so it never grows without limit.
        if (tapDelayTimer < kTapDelay)
        {
            tapDelayTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Taps are ignored while the delay gate is closed or once progress is full.
    /// </summary>
    public void TapAndUpdateProgress()
    {
        if (tapDelayTimer < kTapDelay)
            return;

        if (progress >= 1.0f)
            return;

        // True once some progress exists, which here means at least one earlier tap was paid for.
        bool isTapAllowed = (progress > 0.0f);
        bool canSpendCurrency = false;

        // If this is the first tap, charge the user for the action point, then
        // continue spending energy with each tap
        if (!isTapAllowed && m_externalActionData.m_cashCost > 0)
        {
            canSpendCurrency = Wallet.instance.TrySpendCurrency(m_externalActionData.m_cashCost, 0, Mathf.Min(energyCost, 1));

            if (canSpendCurrency)
            {
                AnalyticsLogger.LogSoftCurrencyUse(-m_externalActionData.m_cashCost, "hot_spot", 1, "item_used_on");
                AnalyticsLogger.LogEnergyUse(-Mathf.Min(energyCost, 1), "hot_spot", 1);
            }
        }
        else
        {
            canSpendCurrency = Wallet.instance.TrySpendCurrency(0, 0, Mathf.Min(energyCost, 1));

            if (canSpendCurrency)
            {
                AnalyticsLogger.LogEnergyUse(-Mathf.Min(energyCost, 1), "hot_spot", 1);
            }
        }

        // Now, if user can pay for this action point or tap...
        if (canSpendCurrency)
        {
            // Checked before the decrement, so this fires on the tap that finishes the spot.
            if (remainingEnergy == 1)
            {
                myUIActionPoint.TransformEnergyAppleColor();
            }

            tapDelayTimer = 0;

            // Captured before the decrement, so the first tap uses reward index 0.
            int energySpent = EnergySpent;

            remainingEnergy--;
            // Example: with cost 5, the first tap leaves 4 remaining and progress becomes 1/5 =
            // 0.2.
            progress = (float)(energyCost - remainingEnergy) / energyCost;
            if(progress > 0)
                myUIActionPoint.DeactivateMoneyIcon();
            myUIActionPoint.SetProgress(progress);
            myUIActionPoint.SetEnergyRequired(remainingEnergy);

            // On the final tap no reward is paid here. The bubble's finish-animation callback pays
            // it in OnBubbleCompletion.
            if (progress >= 1)
            {
                if (m_associatedQuest != null)
                {
                    AnalyticsLogger.LogActionPoint(tapRewards[tapRewards.Length - 1].tokens, m_associatedQuest["Name"], m_associatedQuest.currentTask, m_associatedQuest.questKey);
                }
                else
                {
                    Debug.LogError("Tapping action points w/ no quest; what's happened?");
                    AnalyticsLogger.LogActionPoint(tapRewards[tapRewards.Length - 1].tokens, string.Empty, 0, "unknown");
                }

                myUIActionPoint.onFinishAnimating = OnBubbleCompletion;
                UpdateDecals();
            }
            else
            {
                // Intermediate taps are saved to the current event and paid out immediately.
                World.instance.currentRoom.eventManager.currentEvent.SaveTap(this);
                SpawnRewards(energySpent);
            }

            isTapAllowed = true;

            // Report to achievements
            // (notifications are reported at whole-achievement level which can have up to N
            // incremental steps)
            if (m_externalActionData != null &&
                !string.IsNullOrEmpty(m_externalActionData.m_achievement))
            {
                AchievementManager.instance.IncrementAchievementAction(m_externalActionData.m_achievement);
            }
        }
		
    }

    public void HideNode()
    {
        // The this check guards against calls after the component has been destroyed.
        if(this && myUIActionPoint != null && myUIActionPoint.gameObject != null)
        {
            myUIActionPoint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pushes to the mailbox only when the achievement is unfinished and still in the tier captured
    /// at setup. It then pays the last reward, hides the bubble and reports the spot as exhausted.
    /// </summary>
    void OnBubbleCompletion()
    {
        // If the action point is complete, check to see if the achievement
        // should push a custom event in VALNEBEX mailbox.
        // Call this before cleaning up the node so we can stash the
        // achievement tier across ActionPoint instances.
        if (m_externalActionData != null &&
            !string.IsNullOrEmpty(m_externalActionData.m_achievement))
        {
            var achievement = AchievementManager.instance[m_externalActionData.m_achievement];
            if (achievement != null &&
                achievement.currentTier == m_achievementTierAtStart && !achievement.complete)
            {
                VALNEBEXManager.instance.PushAchievementProgress(achievement);
            }
        }

        // energyCost - 1 is the index of the final reward built by CalculateTapRewards.
        SpawnRewards(energyCost - 1);
        HideNode();
        World.instance.currentRoom.eventManager.ActionPointExhausted(this);
    }

    /// <summary>
    /// Pays the rewards stored at tapIndex. Cash and energy are always spawned, even when the
    /// amount is 0.
    /// </summary>
    void SpawnRewards(int tapIndex)
    {
        TapReward tapReward = tapRewards[tapIndex];

        int cash = tapReward.cash;
        int xp = tapReward.xp;
        int tokens = tapReward.tokens;
        int energy = tapReward.energy;

        MainUI.instance.SpawnReward(RewardType.Cash, cash, transform.position);
        MainUI.instance.SpawnReward(RewardType.Energy, energy, transform.position);

        // This is either Cash or Experience, depending on whether or not user complete FTUE.
        // Post-FTUE: Experience reward -> cash and XP
        // Pre-FTUE: Experience reward -> cash only, no XP for pre-FTUE users
        if (World.instance.FTUEComplete)
        {
            MainUI.instance.SpawnReward(RewardType.Experience, xp, transform.position);
        }
        else
        {
            MainUI.instance.SpawnReward(RewardType.Cash, xp, transform.position);
        }

        // Tokens are only spawned for credit events.
        if (isCreditEvent)
        {
            if (isSocialEvent)
            {
                MainUI.instance.SpawnReward(RewardType.SocialEventCredit, tokens, transform.position);
            }
            else
            {
                MainUI.instance.SpawnReward(RewardType.EventCredit, tokens, transform.position);
            }
        }
    }

    /// <summary>
    /// Changes each decal in turn and does nothing if the array is null.
    /// </summary>
    void UpdateDecals()
    {
        if (m_decals != null)
        {
            for (int i = 0; i < m_decals.Length; i++)
            {
                m_decals[i].ChangeDecal();
            }
        }
    }

    /// <summary>
    /// Editor-only marker: draws a red sphere of radius 0.5, then restores the previous gizmo
    /// color.
    /// </summary>
    void OnDrawGizmos()
    {
        Color savedColor = Gizmos.color;
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 0.5f);
        Gizmos.color = savedColor;
    }
}
