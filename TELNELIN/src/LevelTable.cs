using System;
using UnityEngine;

/// <summary>
/// The player levels, read from the LevelTableAsset "LevelTable": row i is level i + 1, its
/// experienceToLevel the total experience that reaches it (0 for level 1) and its rewards those
/// paid on reaching it.
/// </summary>
public class LevelTable
{
    private const string kLevelTableAsset = "LevelTable";

    private LevelData[] m_levels = new LevelData[0];

    public event Action OnLevelTableLoaded;

    public void Initialize()
    {
        AssetManager.GetObjectAsync<LevelTableAsset>(kLevelTableAsset, delegate (LevelTableAsset asset)
        {
            if (asset == null || asset.levels == null)
            {
                Debug.LogError("LevelTable::Initialize - level table asset is missing: " + kLevelTableAsset);
                return;
            }
            m_levels = asset.levels;
            if (OnLevelTableLoaded != null)
                OnLevelTableLoaded();
        });
    }

    public int GetLevel(int experience)
    {
        int level = 1;
        while (level < m_levels.Length && experience >= m_levels[level].experienceToLevel)
            ++level;
        return level;
    }

    /// <summary>
    /// How far the experience is from this level to the next, 0..1 (1 at the last level).
    /// </summary>
    public float GetLevelProgress(int experience)
    {
        int level = GetLevel(experience);
        if (level >= m_levels.Length)
            return 1f;
        int from = m_levels[level - 1].experienceToLevel;
        int to = m_levels[level].experienceToLevel;
        return to > from ? Mathf.Clamp01((float)(experience - from) / (to - from)) : 1f;
    }

    /// <summary>
    /// The experience still needed for the next level (0 at the last level).
    /// </summary>
    public int GetExperienceToLevel(int experience)
    {
        int level = GetLevel(experience);
        return level < m_levels.Length ? m_levels[level].experienceToLevel - experience : 0;
    }

    public int GetCashRewards(int level)
    {
        return level >= 1 && level <= m_levels.Length ? m_levels[level - 1].cashReward : 0;
    }

    public int GetGemRewards(int level)
    {
        return level >= 1 && level <= m_levels.Length ? m_levels[level - 1].gemReward : 0;
    }
}
