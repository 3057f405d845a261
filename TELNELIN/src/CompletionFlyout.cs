/*
 * Shows a fly-in panel announcing a completed quest, achievement tier or social rank, and pays out
 * the reward when the player collects. Each Show method sets the title text, plays the open
 * animation and sound, and records what is pending. A quest fills a QuestRewards struct parsed
 * from its fields; achievement and relationship rewards are looked up at collection time.
 * CollectClicked pays a valid quest reward first; otherwise it pays from the pending achievement
 * and relationship. It then hides the flyout and notifies the VALNEBEXManager instance. HideFlyout
 * clears the pending state so the next collection starts fresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CompletionFlyout : MonoBehaviour
{
	public Text completionName;

	/// <summary>
	/// valid marks an unclaimed quest reward and is cleared after payout; CreateReward never sets
	/// totalEnergy, so quest energy stays zero.
	/// </summary>
	public struct QuestRewards
    {
        public bool valid;
        public int totalCash;
        public int totalGems;
        public int totalExperience;
        public int totalEnergy;
    }
	private QuestRewards reward;
	private Achievement achievement;
	private NPCRelationship relationship;
	/// <summary>
	/// Zero-based social tier used for the reward lookup; set to kNoSocialRewardRank when no
	/// relationship is pending.
	/// </summary>
	private int relationshipTierNumber;

    [SerializeField]
    private GenericFlyin m_flyinController;

	/// <summary>
	/// Guard checked at the start of CollectClicked to ignore presses.
	/// </summary>
	private bool flyingOut;

	[DBValue(typeof(AudioClipAsset), "", true)]
	public string questCompleteSound;

    public bool isDisplaying 
    { 
        get;
		private set;
    }

    // Use this for initialization
    void Awake()
    {
        isDisplaying = false;
    }

    public void OnResetToStart()
    {
		m_flyinController.PlayClose();
		achievement = null;
		relationship = null;
		relationshipTierNumber = ProgressFlyout.kNoSocialRewardRank;
    }

    private void SetupInfo(Achievement completedAchievement)
    {
        // Repeatable achievements append currentTier - 1 to the localized name, so currentTier 3
        // shows as "<name> 2"; one-off achievements append nothing after the space.
        var completedAchievementName = Localizer.GetLocalizedString("$" + completedAchievement.achievementAsset.m_achievementKey + "_name") + " " + (!completedAchievement.achievementAsset.m_isOneOff ? (completedAchievement.currentTier - 1).ToString() : string.Empty);
        completionName.text = MainUI.FindReplaceSpecialTags(completedAchievementName);
    }
    
    private void SetupInfo(NPCRelationship relationship, int socialRewardTier)
    {
        // Substitutes the localized NPC name, looked up as "$npc_" plus the upper-cased name, into
        // [CHARACTER], and the tier plus one into [RANK], so tier 0 reads as rank 1.
        var completedSocialRankName = Localizer.GetLocalizedString(ProgressFlyout.kVALNEBEXTierCompletionKey).Replace("[CHARACTER]", Localizer.GetLocalizedString("$npc_" + relationship.relationshipAsset.m_NPCName.ToUpper()));
        completedSocialRankName = completedSocialRankName.Replace("[RANK]", (socialRewardTier + 1).ToString());
        completionName.text = MainUI.FindReplaceSpecialTags(completedSocialRankName);
    }

    public void ShowQuestCompletionFlyout(elveNex.Quest completedQuest)
    {
        // Doubled quotes in the localized name collapse to single ones; if the text spans several
        // lines, only the second line, trimmed, is shown.
        completionName.text = Localizer.GetLocalizedString("$" + completedQuest.questKey + "_name").Replace("\"\"", "\"");

        string[] temp = completionName.text.Split('\n');
        if (temp.Length > 1)
        {
            completionName.text = temp[1].Trim();
        }

        PlayFlyin();
        flyingOut = false;
        achievement = null;
        relationship = null;
        relationshipTierNumber = ProgressFlyout.kNoSocialRewardRank;
        isDisplaying = true;

        reward = CreateReward(completedQuest);
    }

    private QuestRewards CreateReward(elveNex.Quest quest)
    {
        QuestRewards toReturn;
        toReturn = new QuestRewards();

        // Reward values are read by field name from the quest; TryParse leaves a field at zero
        // when its text is missing or not a number.
        var softCurrencyKeys = quest["Fixed Soft Currency Reward"];
        var hardCurrencyKeys = quest["Hard Currency Reward"];
        var experienceKeys = quest["Fixed XP Reward"];

        int.TryParse(softCurrencyKeys, out toReturn.totalCash);
        int.TryParse(hardCurrencyKeys, out toReturn.totalGems);
        int.TryParse(experienceKeys, out toReturn.totalExperience);

        // Marked valid even when every amount is zero, so CollectClicked still takes the quest
        // path and spawns nothing.
        toReturn.valid = true;
        return toReturn;
    }
	
	public void ShowAchievement(Achievement completedAchievement)
    {
        SetupInfo(completedAchievement);

		PlayFlyin();
		flyingOut = false;
		achievement = completedAchievement;
    }

	public void ShowSocialTierUp(NPCRelationship relationshipToTierUp, int socialRewardTier)
	{
		SetupInfo(relationshipToTierUp, socialRewardTier);

		PlayFlyin();
		flyingOut = false;
		relationship = relationshipToTierUp;
		relationshipTierNumber = socialRewardTier;
	}
	
	private void PlayFlyin()
	{
        m_flyinController.PlayOpen();

		// Plays the AudioSource attached to this object when there is one.
		if(audio)
			this.audio.Play();
	}
	
	public void CollectClicked()
    {
		if (flyingOut == true)
			return;
        
        // A pending quest reward takes precedence over any achievement or relationship state.
        if (reward.valid)
        {
            var totalCash = reward.totalCash;
            var totalXP = reward.totalExperience;
            var totalHC = reward.totalGems;
			var totalEnergy = reward.totalEnergy;

            if (totalCash > 0)
                SpawnAndSetReward(RewardType.Cash, totalCash);

            if (totalXP > 0)
                SpawnAndSetReward(RewardType.Experience, totalXP);

            if (totalHC > 0)
                SpawnAndSetReward(RewardType.Gems, totalHC);

			if (totalEnergy > 0)
				SpawnAndSetReward(RewardType.Energy, totalEnergy);
            
            HideFlyout();

            VALNEBEXManager.instance.OnAcceptedCompletion();

            // Cleared after payout so that the next collection goes through the achievement and
            // relationship path.
            reward.valid = false;
        }
		else
		{
			var cash = 0;
			var experience = 0;
			var hardCurrency = 0;
			var energy = 0;
			var spirit = 0;

			if (achievement != null)
			{
				// Reward tiers are indexed from zero, so a currentTier of 0 gives index -1 and
				// logs an error without paying cash or experience.
				var rewardArrayIndex = achievement.currentTier - 1;
				if (rewardArrayIndex >= 0)
				{
					var rewardTier = AchievementManager.instance.GetRewardAtTier(rewardArrayIndex);
					if (rewardTier != null)
					{
						cash = rewardTier.m_cashReward;
						experience = rewardTier.m_experienceReward;
						hardCurrency = rewardTier.m_gemReward;
						energy = rewardTier.m_energyReward;
					}
					else
					{
						Debug.LogError("CompletionFlyout::CollectClicked - Can't find Reward Tier for Achievement \"" + achievement.achievementID + "\"!  Expected Reward Tier " + rewardArrayIndex + "!");
					}
				}
				else
				{
					Debug.LogError("CompletionFlyout::CollectClicked - Can't find Reward Tier for Achievement \"" + achievement.achievementID + "\"!  Expected Reward Tier " + rewardArrayIndex + "!");
				}
			}
			
			// When both are pending, the relationship's gem and energy values replace the
			// achievement's; spirit goes straight into the wallet rather than being spawned.
			if (relationship != null)
			{
				var rewardTier = SocialQuestManager.GetRewardTier(relationshipTierNumber);
				hardCurrency = rewardTier.hardCurrencyReward;
				energy = rewardTier.energyReward;
				spirit = rewardTier.spiritReward;

				// Also grants the clothing tied to this relationship tier.
				SocialQuestManager.RewardClothing(relationship.NPCName, rewardTier.tier);
			}

			if (cash > 0)
			{
				SpawnAndSetReward(RewardType.Cash, cash);
			}
			
			if (experience > 0)
			{
				SpawnAndSetReward(RewardType.Experience, experience);
			}

			if (hardCurrency > 0)
			{
				SpawnAndSetReward(RewardType.Gems, hardCurrency);
			}
			
			if (energy > 0)
			{
				SpawnAndSetReward(RewardType.Energy, energy);
			}
			
			if (spirit > 0)
			{
				Wallet.instance.Spirit += spirit;
			}
			
			HideFlyout();

			VALNEBEXManager.instance.OnAcceptedCompletion();
		}
	}

	public void HideFlyout()
	{
		achievement = null;
		relationship = null;
		relationshipTierNumber = ProgressFlyout.kNoSocialRewardRank;
		flyingOut = false;
		isDisplaying = false;

		m_flyinController.PlayClose();
		return;
	}

    private void SpawnAndSetReward(RewardType rewardType, int rewardAmount)
    {
        // Reward effects start at the title text's position, converted with
        // Camera.main.ScreenToWorldPoint.
        MainUI.instance.SpawnReward(rewardType, rewardAmount, Camera.main.ScreenToWorldPoint(completionName.transform.position), string.Empty);
    }
}
