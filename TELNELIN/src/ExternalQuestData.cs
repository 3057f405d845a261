/*
 * Holds serializable data records for actions and quests, plus a helper that rolls a reward one
 * above, one below or equal to a base value. ActionData.GetDefault fills a new record with fixed
 * starting values. Each of ActionRewardData's three getters passes its own base and two percent
 * chances to one shared roll. QuestRewardData only carries fields and has no behavior.
 */
using System;
using UnityEngine;

public class ExternalQuestData
{
	[Serializable]
	public class ActionData
	{
		public string m_actionID;

		public string m_actionName;

		public ActionPointDecal.Type m_decalType;

		public ActionPointDecal.Persistence m_decalIsPersistence;

		public string m_decalPersistenceTrigger;

		public int m_energyCost;

		public int m_cashCost;

		public bool m_standardReward;

		public bool m_NPCAssisted;

		public int m_cashReward;

		public int m_experienceReward;

		public int m_tokenReward;

		public int m_energyReward;

		public string m_achievement;

		public string m_IconName;

		public string m_spawnSubset;

		/// <summary>
		/// Builds a record with one energy cost and one of each standard reward. m_IconName and
		/// m_spawnSubset are not set here, so they stay null.
		/// </summary>
		public static ActionData GetDefault()
		{
			ActionData actionQuestItem = new ActionData();
			actionQuestItem.m_actionID = string.Empty;
			actionQuestItem.m_actionName = "<Unlabelled>";
			actionQuestItem.m_decalType = ActionPointDecal.Type.Change;
			actionQuestItem.m_decalIsPersistence = ActionPointDecal.Persistence.None;
			actionQuestItem.m_decalPersistenceTrigger = string.Empty;
			actionQuestItem.m_energyCost = 1;
			actionQuestItem.m_cashCost = 0;
			actionQuestItem.m_standardReward = true;
			actionQuestItem.m_NPCAssisted = false;
			actionQuestItem.m_cashReward = 1;
			actionQuestItem.m_experienceReward = 1;
			actionQuestItem.m_tokenReward = 1;
			actionQuestItem.m_energyReward = 0;
			actionQuestItem.m_achievement = string.Empty;
			return actionQuestItem;
		}
	}

	[Serializable]
	public class ActionRewardData
	{
		public int m_energyCost;

		public int m_cashRewardBase;

		public int m_cashRewardPlusOnePercent;

		public int m_cashRewardMinusOnePercent;

		public int m_experienceRewardBase;

		public int m_experienceRewardPlusOnePercent;

		public int m_experienceRewardMinusOnePercent;

		public int m_tokenRewardBase;

		public int m_tokenRewardPlusOnePercent;

		public int m_tokenRewardMinusOnePercent;

		public int GetCashReward()
		{
			return GetReward(m_cashRewardBase, m_cashRewardPlusOnePercent, m_cashRewardMinusOnePercent);
		}

		public int GetXpReward()
		{
			return GetReward(m_experienceRewardBase, m_experienceRewardPlusOnePercent, m_experienceRewardMinusOnePercent);
		}

		public int GetTokenReward()
		{
			return GetReward(m_tokenRewardBase, m_tokenRewardPlusOnePercent, m_tokenRewardMinusOnePercent);
		}

		/// <summary>
		/// The roll picks a whole number from 0 to 99, because the int overload of Random.Range
		/// excludes its maximum. The up band comes first and the down band follows it. For example,
		/// with chanceUp 10 and chanceDown 5, rolls 0 to 9 give base+1, rolls 10 to 14 give base-1,
		/// and rolls 15 to 99 give base.
		/// </summary>
		private int GetReward(int baseValue, int chanceUp, int chanceDown)
		{
			// If the two bands together reach 100, the code only logs a warning, and the roll
			// still runs.
			if (chanceUp + chanceDown >= 100)
			{
				Debug.LogWarning("Impossible to return base value... intended?");
			}
			int num = UnityEngine.Random.Range(0, 100);
			if (num < chanceUp)
			{
				return baseValue + 1;
			}
			// This check comes after the chanceUp check, so the two bands touch and do not
			// overlap.
			if (num < chanceUp + chanceDown)
			{
				return baseValue - 1;
			}
			return baseValue;
		}
	}

	public class QuestRewardData
	{
		public int m_questDurationInHours;

		public int m_questTokensRequired;

		public int m_fixedCashReward;

		public int m_fixedExperienceReward;

		public int m_variableCashReward;

		public int m_variableExperienceReward;

		public int m_variableSpiritReward;
	}
}
