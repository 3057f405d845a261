/*
 * Loads the social reward database asynchronously, then starts, prices and rewards social quests
 * from it. Initialize starts the load, and OnDatabaseLoaded stores the database, initializes it
 * and only then sets initialized, so methods that read rewardDatabase belong after that flag is
 * true. StartSocialQuest ends any running social quest, picks the mission for the NPC and room
 * pair, looks up the NPC's relationship tier, turns it into a duration and a reward set, writes
 * those onto the quest as overrides and then runs it.
 */
using System;
using UnityEngine;

public static class SocialQuestManager
{
    private static SocialRewardDatabase rewardDatabase;
    public static bool initialized = false;

    public static SocialRewardDatabase RewardDatabase
    {
        get { return rewardDatabase; }
    }

    public static void Initialize()
    {
        AssetManager.GetObjectAsync<SocialRewardDatabase>("SocialRewardDatabase", OnDatabaseLoaded);
    }

    private static void OnDatabaseLoaded(SocialRewardDatabase obj)
    {
        rewardDatabase = obj;
        rewardDatabase.Initialize();
        initialized = true;
    }

    /// <summary>
    /// The overrides are written before RunSocial, so the quest starts with the tier-based duration
    /// and rewards instead of its spreadsheet values; PushActiveQuests comes after the run so the
    /// new quest is included.
    /// </summary>
    public static void StartSocialQuest(string npc, string room)
    {
        AbortSocialQuest();
        string mission = rewardDatabase.GetMissionForNPCRoomPair(npc, room);
        UnityEngine.Debug.Log("Starting social quest - NPC: " + npc + " Room: " + room + " : This results in quest " + mission);
        SocialRewardDatabase.SocialTiers npcTierInfo = GetTierForNPC(npc);
        int duration = GetMissionLength(npcTierInfo.tier);
        SocialRewardDatabase.SocialQuestRewards rewards = rewardDatabase.GetSocialQuestRewards(duration);
        SetQuestRewardOverride(mission, rewards, npcTierInfo);
        RoomInstanceManager.CurrentQuestRoom = mission;
        elveNex.GameQuestManager.RunSocial(mission);
        elveNex.GameQuestManager.PushActiveQuests();
    }

    /// <summary>
    /// Each value is stored as its ToString text under the same header names the spreadsheet
    /// columns use, so the quest reads these in place of the sheet's numbers. Duration, currency
    /// and XP come from the reward set; the five shield percentages come from the tier.
    /// </summary>
    static void SetQuestRewardOverride(string mission, SocialRewardDatabase.SocialQuestRewards rewards, SocialRewardDatabase.SocialTiers tiers)
    {
        var quest = elveNex.GameQuestManager.GetQuest(mission);
        // Overwrite excel data that will reflect the same info
        quest.SetOverrideData(QuestDataHeaders.kHeaderQuestDurationHours, rewards.questDuration.ToString());

        quest.SetOverrideData(QuestDataHeaders.kHeaderQuestCurrencyRequired, rewards.questCurrencyRequired.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeaderFixedSoftCurrencyReward, rewards.fixedSoftCurrencyReward.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeaderFixedXPReward, rewards.fixedXpReward.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeaderVariableSoftCurrencyReward, rewards.variableSoftCurrencyReward.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeaderVariableXPReward, rewards.variableXpReward.ToString());

        quest.SetOverrideData(QuestDataHeaders.kHeaderVariableSocial, rewards.variableSocialPointsReward.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeader_REWARD_1_SHIELD_PERCENT, tiers.reward1ShieldPercent.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeader_REWARD_2_SHIELD_PERCENT, tiers.reward2ShieldPercent.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeader_REWARD_3_SHIELD_PERCENT, tiers.reward3ShieldPercent.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeader_REWARD_4_SHIELD_PERCENT, tiers.reward4ShieldPercent.ToString());
        quest.SetOverrideData(QuestDataHeaders.kHeader_REWARD_5_SHIELD_PERCENT, tiers.reward5ShieldPercent.ToString());
    }

    public static void AbortSocialQuest()
    {
        elveNex.GameQuestManager.AbortSocialQuest();
    }

    public static SocialRewardDatabase.SocialTiers GetRewardTier(int nextTierID)
    {
        // No need to do anything but retrieve the next relevant tier
        return rewardDatabase.GetRewardTier(nextTierID);

    }

    /// <summary>
    /// Unlocks every clothing item the database returns for this NPC and tier; an empty array
    /// unlocks nothing.
    /// </summary>
    public static void RewardClothing(string NPCName, int currentTier)
    {
        var clothes = rewardDatabase.GetClothingRewards(NPCName, currentTier, true);

        for (int i = 0; i < clothes.Length; i++)
        {
            World.instance.clothingManager.SetLocked(clothes[i], false);
        }
    }

    /// <summary>
    /// Logs an error and falls back to a length of 1 when no RelationshipManager instance exists;
    /// otherwise the contact's current tier decides the length.
    /// </summary>
    static int GetMissionLength(string npc)
    {
        if (RelationshipManager.instance == null) 
        {
            UnityEngine.Debug.LogError("Relationship manager is null!");
            return 1;
        }
        NPCRelationship contact = RelationshipManager.instance.GetContact(npc.ToUpperInvariant());
        return GetMissionLength(contact.currentTier);
    }

    /// <summary>
    /// The NPC name is upper-cased before the contact lookup, so callers may pass it in any casing.
    /// </summary>
    static SocialRewardDatabase.SocialTiers GetTierForNPC(string npc)
    {
        NPCRelationship contact = RelationshipManager.instance.GetContact(npc.ToUpperInvariant());
        return rewardDatabase.GetSocialTier(contact.currentTier);
    }

    static int GetMissionLength(int tierLevel)
    {

        return rewardDatabase.GetMissionLength(tierLevel);
}
}
