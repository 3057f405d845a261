using UnityEngine;

/// <summary>
/// A dropped pickup worth `quantity` of its type. It pays out once: when it has lain for its
/// lifetime, or when the room's rewards are cleaned up (pause, quit, shop).
/// </summary>
public class Reward : EntityBase
{
    public RewardType type = RewardType.Cash;
    public int quantity;
    public float lifetime = 1.5f;

    private float m_age;
    private bool m_collected;

    private void OnEnable()
    {
        // Pooled pickups are reused, so each spawn starts uncollected.
        m_age = 0f;
        m_collected = false;
    }

    private void Update()
    {
        m_age += Time.deltaTime;
        if (m_age >= lifetime)
        {
            Collect();
        }
    }

    public void Cleanup()
    {
        Collect();
    }

    private void Collect()
    {
        if (m_collected)
        {
            return;
        }
        m_collected = true;

        Room room = World.instance.currentRoom;
        switch (type)
        {
            case RewardType.Cash:
                Wallet.instance.Cash += quantity;
                break;
            case RewardType.Gems:
                Wallet.instance.Gems += quantity;
                break;
            case RewardType.Energy:
                Wallet.instance.Energy += quantity;
                break;
            case RewardType.Experience:
                Wallet.instance.experienceCollected += quantity;
                Wallet.instance.Experience += quantity;
                break;
            case RewardType.EventCredit:
            case RewardType.SocialEventCredit:
                // The credit was counted as floating when it dropped; AddCredit confirms it.
                if (room != null && room.eventManager != null && room.eventManager.currentEvent != null)
                {
                    room.eventManager.currentEvent.AddCredit(quantity);
                }
                break;
        }

        FireInteractionEvents();

        if (room != null && room.rewards != null)
        {
            room.rewards.CollectReward(gameObject);
            room.rewards.ReturnReward(gameObject);
        }
        else
        {
            World.instance.poolSpawner.ReturnObject(gameObject);
        }
    }
}
