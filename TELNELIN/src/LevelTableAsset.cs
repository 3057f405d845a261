/*
 * Serializable level table: experience needed plus cash and gem rewards per level.
 */
using System;

[Serializable]
public class LevelTableAsset : AssetData
{
    public LevelData[] levels;
}

[Serializable]
public class LevelData
{
    public int experienceToLevel;
    public int cashReward;
    public int gemReward;
}
