/*
 * A condition that passes once RequiredSpan has gone by on the local clock since DateStarted.
 * Reset restarts the wait, which a repeating trigger does after firing.
 */
using System;

[Serializable]
public class TimedCondition : Conditional
{
	[UnityEngine.SerializeField]
	public DateTime DateStarted;

	public TimeSpan RequiredSpan;

	public TimedCondition(int _seconds = 0, int _minutes = 0, int _hours = 0, int _days = 0)
	{
		DateStarted = DateTime.Now;
		// TimeSpan takes days, hours, minutes and seconds, the reverse of the parameter order. For
		// example, (30, 0, 1) gives one hour and 30 seconds.
		RequiredSpan = new TimeSpan(_days, _hours, _minutes, _seconds);
	}

	/// <summary>
	/// True once RequiredSpan has passed since DateStarted.
	/// </summary>
	public override bool Compare()
	{
		return GetElapsedTime() >= RequiredSpan;
	}

	public override void Reset()
	{
		DateStarted = DateTime.Now;
	}

	public TimeSpan GetElapsedTime()
	{
		return DateTime.Now.Subtract(DateStarted);
	}
}
