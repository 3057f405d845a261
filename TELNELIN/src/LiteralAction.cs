/*
 * Hides an interactable when it is completed and shows it again when it is not, and can pay out a
 * reward of 100 of the chosen type at the object's position. Objects set to start from an event
 * begin inactive in Awake, and EnterCompletedState sets the active state and the completion flag
 * together.
 */
using UnityEngine;

public class LiteralAction : Descendents_InteractableBase
{
    public enum Reward
    {
        kNone,
        kCash,
        kGems,
        kExperience
    };

    public Reward m_rewardType = Reward.kNone;
    protected bool m_complete = false;
    protected bool m_started = false;
    public bool m_startsFromEvent = false;

    protected Transform m_rewardSpawnLocation = null;

    protected override void Awake()
    {
        base.Awake();

        if (m_startsFromEvent)
        {
            // The object is deactivated here, but the rest of Awake still runs, so the reward
            // spawn point is cached either way.
            gameObject.SetActive(false);
        }

        // Store the transform to the reward spawn point
        m_rewardSpawnLocation = this.transform;
    }

    //-------------------------------------------------------------------
    public bool IsComplete()
    {
        return m_complete;
    }

    //-------------------------------------------------------------------
    public virtual void EnterCompletedState(bool completed, bool andSpawnReward = false)
    {
        gameObject.SetActive(!completed);
        // The flag is set before any reward is handled, so it is set even when no reward is
        // spawned.
        m_complete = completed;

        if (andSpawnReward)
        {
            // Tally the reward
            RewardType rewardType = RewardType.Cash;

            switch (m_rewardType)
            {
                case Reward.kNone:
                    // This return skips the spawn, so kNone gives no reward even when
                    // andSpawnReward is true.
                    return;
                case Reward.kCash:
                    rewardType = RewardType.Cash;
                    break;
                case Reward.kGems:
                    rewardType = RewardType.Gems;
                    break;
                case Reward.kExperience:
                    rewardType = RewardType.Experience;
                    break;
            }

            MainUI.instance.SpawnReward(rewardType, 100, m_rewardSpawnLocation.position, string.Empty);
        }
    }
};
