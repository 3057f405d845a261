/// <summary>
/// A trigger whose Fire never runs Callback. A one-shot trigger marks itself finished, and a
/// repeating one resets each of its conditions.
/// </summary>
[System.Serializable]
public class NewsfeedTrigger : Trigger
{
	public string EventID;

	public override void Fire()
	{
		if (!base.IsRepeating)
		{
			base.IsFinished = true;
			return;
		}
		for (int i = 0; i < base.Conditions.Count; i++)
		{
			Conditional conditional = base.Conditions[i];
			conditional.Reset();
		}
	}
}
