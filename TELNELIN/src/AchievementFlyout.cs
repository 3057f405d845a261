using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement entry of the quest panel: name, tier reached and progress, with an attention mark.
/// </summary>
public class AchievementFlyout : MonoBehaviour
{
    [SerializeField]
    private Text m_name;
    [SerializeField]
    private Text m_tier;
    [SerializeField]
    private Slider m_progress;
    [SerializeField]
    private GameObject m_attention;

    // Null when the entry has no achievement data; the panel then drops it.
    public Achievement achievement { get; private set; }

    public bool HasAttention
    {
        get { return m_attention != null && m_attention.activeSelf; }
        set { if (m_attention != null) m_attention.SetActive(value); }
    }

    public void Initialize(Achievement achievement)
    {
        if (achievement == null || achievement.achievementAsset == null || achievement.achievementAsset.m_tierGoals.Length == 0)
            return;

        this.achievement = achievement;
        Achievement.AchievementAsset asset = achievement.achievementAsset;
        int tier = Mathf.Min(achievement.currentTier, asset.m_tierGoals.Length);
        m_name.text = Localizer.GetLocalizedString("$" + asset.m_achievementKey + "_name");
        m_tier.text = asset.m_isOneOff ? string.Empty : (achievement.currentTier - 1).ToString() + "/" + asset.m_tierGoals.Length;
        m_progress.value = achievement.complete ? 1f : (float)achievement.progress / asset.m_tierGoals[tier - 1];
    }
}
