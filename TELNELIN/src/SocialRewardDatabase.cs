using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using elveNex;

/// <summary>
/// Social trust data: tiers, quest rewards by duration, clothing rewards per NPC and tier.
/// </summary>
public class SocialRewardDatabase : AssetData
{
    [Serializable]
    public class SocialTiers
    {
        public int tier;
        public int socialPointsRequired;
        public int hardCurrencyReward;
        public int energyReward;
        public int spiritReward;

        /// <summary>
        /// Relative weights, not probabilities; GetMissionLength divides by their sum.
        /// </summary>
        public float chance1hr;
        public float chance3hr;
        public float chance8hr;

        public int reward1ShieldPercent;
        public int reward2ShieldPercent;
        public int reward3ShieldPercent;
        public int reward4ShieldPercent;
        public int reward5ShieldPercent;
    }

    [Serializable]
    public class SocialQuestRewards
    {
        public int questDuration;
        public int questCurrencyRequired;
        public int fixedSoftCurrencyReward;
        public int fixedXpReward;
        public int variableSoftCurrencyReward;
        public int variableXpReward;
        public int variableSocialPointsReward;
    }

    [Serializable]
    public class SocialClothingRewards
    {
        public string NPC;
        public int tier;
        public string maleItem;
        public string femaleItem;
    }

    public const string filename = "SocialRewardDatabase";

    private List<string> socialCharacters = new List<string>();
    
    public SocialTiers[] socialTiers;
    public SocialQuestRewards[] socialRewards;
    public SocialClothingRewards[] socialClothingRewards;

    //Quests are filtered by location. Each location should only have 1 quest per NPC. 
    //Location - NPC - QuestID
    private Dictionary<string, Dictionary<string, string>> questSets;

    public bool IsCharacterInDatabase(string npcName)
    {
        return socialCharacters.Contains(npcName);
    }

    public List<string> GetSocialCharacters()
    {
        return socialCharacters;
    }

    /// <summary>
    /// Must run after quests are loaded, since it reads GameQuestManager; questSets stays null
    /// until this is called.
    /// </summary>
    public void Initialize()
    {
        for(int i = 0; i < socialClothingRewards.Length; i++)
        {
            // Keeps socialCharacters free of duplicates when an NPC has several tiers.
            if (!socialCharacters.Contains(socialClothingRewards[i].NPC))
            {
                socialCharacters.Add(socialClothingRewards[i].NPC);
            }
        }

        InitializeSocialQuestDB();
    }

    /// <summary>
    /// Gets all social quests and caches them in the dictionary, for faster usage at runtime.
    /// </summary>
    void InitializeSocialQuestDB()
    {
        questSets = new Dictionary<string, Dictionary<string, string>>();
        List<Quest> allQuests = GameQuestManager.GetAllQuests();
        List<Quest> socialQuests = allQuests.FindAll(x => x["Category"] == "Social");

        // Room dictionaries must exist before the loop below indexes questSets[location].
        InitializeSocialLocations(socialQuests);

        for (int i = 0; i < socialQuests.Count; i++)
        {
            Quest quest = socialQuests[i];
            string location = quest["Location"];
            string npc = quest["Characters"];
            // Dictionary.Add throws if two social quests share the same location and NPC,
            // enforcing one quest per pair.
            questSets[location].Add(npc, quest.questKey);
        }
    }
    /// <summary>
    /// Creates a dictionary for every room that a social quest is in (location field in the csv).
    /// </summary>
    /// <param name="socialQuests"></param>
    void InitializeSocialLocations(List<Quest> socialQuests)
    {
        HashSet<string> locations = new HashSet<string>();
        for (int i = 0; i < socialQuests.Count; i++)
        {
            locations.Add(socialQuests[i]["Location"]);
        }

        foreach (string room in locations)
        {
            questSets.Add(room, new Dictionary<string, string>());
        }
    }

    /// <summary>
    /// Indexes by array position and clamps high ids to the last tier; a negative id throws.
    /// </summary>
    public SocialTiers GetRewardTier(int nextTierID)
    {
        if(nextTierID >= socialTiers.Length)
        {
            nextTierID = socialTiers.Length - 1;
        }
        return socialTiers[nextTierID];
    }
    
    /// <summary>
    /// Returns a string array where index 0 is the male item, and 1 is the female item.
    /// </summary>
    public string[] GetClothingRewards(string NPCName, int currentTier, bool showError = true)
    {
        for(int i = 0; i < socialClothingRewards.Length; i++)
        {
            // NPC names match case-insensitively; tier must match exactly.
            if(socialClothingRewards[i].NPC.ToUpperInvariant() == NPCName.ToUpperInvariant() && socialClothingRewards[i].tier == currentTier)
            {
                return new string[] { socialClothingRewards[i].maleItem, socialClothingRewards[i].femaleItem };
            }
        }

        // An empty array means no reward for this NPC and tier; showError is not used.
        return new string[0];
    }

    /// <summary>
    /// Gets mission length for a quest based on the social trust tier.
    /// </summary>
    public int GetMissionLength(int tierLevel)
    {
        // Only a value exactly equal to Length is clamped; larger values stay as they are.
        if(tierLevel == socialTiers.Length)
        {
            tierLevel = socialTiers.Length - 1;
        }

        // First throws when no tier matches, so the null branch below is never reached.
        SocialTiers rewardTier = socialTiers.First(x => x.tier == tierLevel);

        if(rewardTier == null)
        {
            Debug.LogError("Couldn't get mission lengths for tier " + tierLevel);
            return 1;
        }

        // Example: weights 2, 1, 1 give a total of 4, so 1hr has 0.5, 3hr 0.25 and 8hr the
        // remaining 0.25.
        float total = rewardTier.chance1hr + rewardTier.chance3hr + rewardTier.chance8hr;
        float oneHr = rewardTier.chance1hr / total;
        float threeHr = rewardTier.chance3hr / total;

        float random = UnityEngine.Random.value;

        if(random < oneHr)
        {
            return 1;
        }
        if(random < threeHr + oneHr)
        {
            return 3;
        }


        return 8;
    }

    /// <summary>
    /// Gets the reward for completing a quest based on the mission length. Reward contains fixed and variable rewards.
    /// </summary>
    public SocialQuestRewards GetSocialQuestRewards(int missionLength)
    {
        List<SocialQuestRewards> options = new List<SocialQuestRewards>();

        for (int i = 0; i < socialRewards.Length; i++)
        {
            if (socialRewards[i].questDuration == missionLength)
            {
                options.Add(socialRewards[i]);
            }
        }

        // Picks uniformly among rows of this duration; with no matching row, Range(0,0) returns 0
        // and indexing throws.
        return options[UnityEngine.Random.Range(0, options.Count)];
    }

    /// <summary>
    /// Gets the quest for an NPC at a specific room.
    /// </summary>
    public string GetMissionForNPCRoomPair(string npc, string room)
    {
        if (questSets.ContainsKey(room))
        {
            Dictionary<string, string> room_npc_Proxy = questSets[room];
            if (room_npc_Proxy.ContainsKey(npc))
            {
                return room_npc_Proxy[npc];
            }
        }
        // Null means the room has no social quests or no quest for this NPC.
        return null;
    }
    
    /// <summary>
    /// Returns a social tier for a specific level.
    /// </summary>
    public SocialTiers GetSocialTier(int tierLevel)
    {
        // Only a value exactly equal to Length is clamped; anything larger throws on the index.
        if(tierLevel == socialTiers.Length)
        {
            tierLevel = socialTiers.Length - 1;
        }
        
        SocialTiers rewardTier = socialTiers[tierLevel];

        if(rewardTier == null)
        {
            Debug.LogError("Couldn't get mission lengths for tier " + tierLevel);
            return new SocialTiers();
        }

        return rewardTier;
    }
}
