using System;

/// <summary>
/// Which kinds of game entity are paused.
/// </summary>
public static class PauseManager
{
    [Flags]
    public enum EntityMask
    {
        None = 0,
        Time = 1,
    }

    private static EntityMask m_paused = EntityMask.None;

    public static bool IsPaused(EntityMask mask)
    {
        return (m_paused & mask) != 0;
    }
}
