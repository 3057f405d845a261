using System;

/// <summary>
/// The player's standing in one achievement: the tier being worked on (from 1) and the actions done
/// toward it. It is complete once its last tier is done.
/// </summary>
public class Achievement
{
    /// <summary>
    /// One achievement of the achievement database; m_tierGoals holds the actions each tier needs
    /// (a single tier for a one-off).
    /// </summary>
    [Serializable]
    public class AchievementAsset
    {
        public string m_achievementKey;
        public string m_achievementName;
        public bool m_isOneOff;
        public int[] m_tierGoals = new int[0];
    }

    public AchievementAsset achievementAsset { get; private set; }
    public int currentTier = 1;
    public int progress;

    public string achievementID { get { return achievementAsset.m_achievementKey; } }
    public bool complete { get { return currentTier > achievementAsset.m_tierGoals.Length; } }

    public Achievement(AchievementAsset asset)
    {
        achievementAsset = asset;
    }
}
