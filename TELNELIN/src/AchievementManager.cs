/*
 * Tracks achievement progress for the single, lazily created manager, whose constructor requests
 * the "AchievementDatabase" asset. Until the load callback runs, achievements is empty and every
 * lookup returns null. On load, each asset becomes an Achievement whose tier and progress are
 * restored from two saved maps keyed by id. IncrementAchievementAction counts one action and
 * advances the tier when the goal is met. It saves both maps, then notifies VALNEBEXManager of a
 * finished tier and the registered listeners of the changed id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset "AchievementDatabase": the achievements and the reward for completing each tier
/// (m_rewardTiers[tier]).
/// </summary>
public class AchievementDatabase : AssetData
{
    public List<Achievement.AchievementAsset> m_achievements = new List<Achievement.AchievementAsset>();
    public List<AchievementManager.RewardTier> m_rewardTiers = new List<AchievementManager.RewardTier>();
}

/// <summary>
/// Counts achievement actions; finishing a tier moves to the next one and shows the completion.
/// Tiers and progress are saved.
/// </summary>
public class AchievementManager
{
    /// <summary>
    /// Serializable so the database asset can store the reward list.
    /// </summary>
    [Serializable]
    public class RewardTier
    {
        public int m_cashReward;
        public int m_experienceReward;
        public int m_gemReward;
        public int m_energyReward;
    }

    /// <summary>
    /// Both maps go into the file "savefile" under these keys, tiers and progress separately.
    /// </summary>
    private const string kTierSave = "AchievementManager_Tiers";
    private const string kProgressSave = "AchievementManager_Progress";

    private static AchievementManager _instance;
    public static AchievementManager instance
    {
        get
        {
            // The first access creates the manager, which also starts the asynchronous database
            // load.
            if (_instance == null)
                _instance = new AchievementManager();
            return _instance;
        }
    }

    public Achievement[] achievements { get; private set; }

    private List<RewardTier> m_rewardTiers = new List<RewardTier>();
    private Action<string> onAchievementUpdate;

    private AchievementManager()
    {
        // Starts empty so lookups and Save find nothing instead of failing before the database
        // arrives.
        achievements = new Achievement[0];
        AssetManager.GetObjectAsync<AchievementDatabase>("AchievementDatabase", OnDatabaseLoaded);
    }

    private void OnDatabaseLoaded(AchievementDatabase database)
    {
        if (database == null)
        {
            Debug.LogError("[AchievementManager] AchievementDatabase is missing!");
            return;
        }

        // Missing saves give empty maps, so a new player starts every achievement at tier 1 with
        // progress 0.
        Dictionary<string, int> tiers = SaveManager.LoadOrGetDefault<Dictionary<string, int>>(kTierSave, new Dictionary<string, int>(), "savefile");
        Dictionary<string, int> progress = SaveManager.LoadOrGetDefault<Dictionary<string, int>>(kProgressSave, new Dictionary<string, int>(), "savefile");

        achievements = new Achievement[database.m_achievements.Count];
        for (int i = 0; i < achievements.Length; ++i)
        {
            Achievement achievement = new Achievement(database.m_achievements[i]);
            // TryGetValue writes 0 into currentTier when the id has no saved tier.
            tiers.TryGetValue(achievement.achievementID, out achievement.currentTier);
            // Tiers count from 1: a missing entry (0) becomes 1, while a saved 3 stays 3.
            achievement.currentTier = Math.Max(1, achievement.currentTier);
            // An id with no saved progress gets 0.
            progress.TryGetValue(achievement.achievementID, out achievement.progress);
            achievements[i] = achievement;
        }
        // Uses the asset's list itself, not a copy.
        m_rewardTiers = database.m_rewardTiers;
    }

    public Achievement this[string achievementID]
    {
        // Matches ids case-insensitively and returns the first match, or null if none is found or
        // the database has not loaded yet.
        get { return Array.Find(achievements, x => string.Equals(x.achievementID, achievementID, StringComparison.InvariantCultureIgnoreCase)); }
    }

    public void IncrementAchievementAction(string achievementID)
    {
        Achievement achievement = this[achievementID];
        // Unknown ids and achievements reporting complete change nothing and are not saved.
        if (achievement == null || achievement.complete)
            return;

        achievement.progress++;
        // The goal index is currentTier - 1. Example: with goals [5, 10] at tier 1 and progress 4,
        // this action makes progress 5 ≥ 5, so progress resets to 0 and the tier becomes 2, whose
        // goal is 10.
        bool tierDone = achievement.progress >= achievement.achievementAsset.m_tierGoals[achievement.currentTier - 1];
        if (tierDone)
        {
            achievement.progress = 0;
            achievement.currentTier++;
        }
        // Saved before any notification, so listeners already see the new tier stored.
        Save();

        if (tierDone)
            VALNEBEXManager.instance.PushAchievementCompletion(achievement);
        if (onAchievementUpdate != null)
            onAchievementUpdate(achievement.achievementID);
    }

    /// <summary>
    /// The reward for completing the given tier, or null.
    /// </summary>
    public RewardTier GetRewardAtTier(int tier)
    {
        // With three reward entries, tiers 0 to 2 return a reward and 3 or -1 return null.
        return tier >= 0 && tier < m_rewardTiers.Count ? m_rewardTiers[tier] : null;
    }

    public void RegisterForOnAchievementUpdate(Action<string> callback)
    {
        // Delegates combine, so registering the same callback twice makes it run twice per update.
        onAchievementUpdate += callback;
    }

    public void DeregisterForOnAchievementUpdate(Action<string> callback)
    {
        onAchievementUpdate -= callback;
    }

    private void Save()
    {
        // Rebuilt from scratch each time, so ids absent from the loaded database drop out of the
        // save.
        Dictionary<string, int> tiers = new Dictionary<string, int>();
        Dictionary<string, int> progress = new Dictionary<string, int>();
        foreach (Achievement achievement in achievements)
        {
            tiers[achievement.achievementID] = achievement.currentTier;
            progress[achievement.achievementID] = achievement.progress;
        }
        SaveManager.Save(kTierSave, tiers, "savefile");
        SaveManager.Save(kProgressSave, progress, "savefile");
    }
}
