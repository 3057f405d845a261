/// <summary>
/// Kinds of pickups a reward drop spawns; the names are also the keys of the reward pools.
/// </summary>
public enum RewardType
{
    Cash,
    Energy,
    Experience,
    SocialEventCredit,
    EventCredit,
    Gems
}
