using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flies in to show progress in an achievement or in a relationship's social tier.
/// </summary>
public class ProgressFlyout : MonoBehaviour
{
    // The tier value meaning no social tier reward is pending.
    public const int kNoSocialRewardRank = -1;
    // Text of a completed social tier; [CHARACTER] and [RANK] are filled in.
    public const string kVALNEBEXTierCompletionKey = "$valnebex_relationship_tier_complete";

    private const string kTierProgressKey = "$valnebex_relationship_tier_progress";

    [SerializeField]
    private GenericFlyin m_flyinController;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private Slider m_progress;

    public void ShowProgressIndicator(Achievement achievement)
    {
        int tier = Mathf.Clamp(achievement.currentTier - 1, 0, achievement.achievementAsset.m_tierGoals.Length - 1);
        m_text.text = Localizer.GetLocalizedString("$" + achievement.achievementID + "_name");
        m_progress.value = achievement.achievementAsset.m_tierGoals.Length > 0 ? (float)achievement.progress / achievement.achievementAsset.m_tierGoals[tier] : 1f;
        m_flyinController.PlayOpen();
    }

    // tier: the relationship's tier when the progress was made (shown from one).
    public void ShowProgressIndicator(NPCRelationship relationship, int tier)
    {
        m_text.text = Localizer.GetLocalizedString(kTierProgressKey)
            .Replace("[CHARACTER]", Localizer.GetLocalizedString("$npc_" + relationship.NPCName.ToUpper()))
            .Replace("[RANK]", (tier + 1).ToString());
        m_flyinController.PlayOpen();
    }

    public void HideFlyout()
    {
        m_flyinController.PlayClose();
    }

    // The flyout's click: the progress is accepted, so the next message can show.
    public void OnProgressIndicatorClicked()
    {
        HideFlyout();
        VALNEBEXManager.instance.OnAcceptedProgress();
    }
}
