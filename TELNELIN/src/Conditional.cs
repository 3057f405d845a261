using System;

/// <summary>
/// One condition of a trigger; the trigger fires when its conditions compare true.
/// </summary>
[Serializable]
public abstract class Conditional
{
    public Comparison HowToCompare = Comparison.Equal;

    public abstract bool Compare();

    // Conditions without state of their own (level, spirit, room) have nothing to restart.
    public virtual void Reset()
    {
    }
}
