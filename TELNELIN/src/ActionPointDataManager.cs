using System;
using UnityEngine;

/// <summary>
/// Table of action point data (cost, rewards, decal, icon) and the standard rewards by energy
/// cost. The "ActionPointData" asset is loaded once by World's mandatory load.
/// </summary>
public class ActionPointDataManager : AssetData
{
    public const string kAssetName = "ActionPointData";

    public ExternalQuestData.ActionData[] m_actions = new ExternalQuestData.ActionData[0];
    public ExternalQuestData.ActionRewardData[] m_standardRewards = new ExternalQuestData.ActionRewardData[0];

    private static ActionPointDataManager m_data;

    public static bool isLoaded
    {
        get { return m_data != null; }
    }

    public static void Load()
    {
        AssetManager.GetObjectAsync<ActionPointDataManager>(kAssetName, data =>
        {
            if (data == null)
            {
                Debug.LogError("[ActionPointDataManager] " + kAssetName + " could not be loaded!");
            }
            m_data = data;
        });
    }

    /// <summary>
    /// Null when the id is not in the table; ActionPoint then falls back to default data.
    /// </summary>
    public static ExternalQuestData.ActionData GetActionData(string actionPointID)
    {
        if (m_data == null)
        {
            return null;
        }
        return Array.Find(m_data.m_actions, a => string.Equals(a.m_actionID, actionPointID, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// The row for the highest listed cost not above energyCost, or the cheapest row when every
    /// listed cost is higher.
    /// </summary>
    public static ExternalQuestData.ActionRewardData GetStandardActionRewardData(int energyCost)
    {
        ExternalQuestData.ActionRewardData best = null;
        ExternalQuestData.ActionRewardData cheapest = null;
        if (m_data != null)
        {
            foreach (ExternalQuestData.ActionRewardData row in m_data.m_standardRewards)
            {
                if (row.m_energyCost <= energyCost && (best == null || row.m_energyCost > best.m_energyCost))
                {
                    best = row;
                }
                if (cheapest == null || row.m_energyCost < cheapest.m_energyCost)
                {
                    cheapest = row;
                }
            }
        }
        return best != null ? best : cheapest;
    }
}
