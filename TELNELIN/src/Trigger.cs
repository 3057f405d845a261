/*
 * A named set of conditions with a callback. Try fires only when every condition passes, which
 * includes an empty list. Fire runs the callback, then either marks a one-shot trigger finished or
 * resets each condition so a repeating trigger waits again.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Trigger
{
	[UnityEngine.SerializeField]
	public string Name;

	[UnityEngine.SerializeField]
	public Action Callback;

	[UnityEngine.SerializeField]
	public bool IsRepeating;

	[UnityEngine.SerializeField]
	public bool IsFinished;

	[UnityEngine.SerializeField]
	public List<Conditional> Conditions = new List<Conditional>();

	public virtual void Try()
	{
		// Counts down once per passing condition, and every condition's Compare is called even
		// after one has failed.
		int num = Conditions.Count;
		foreach (Conditional condition in Conditions)
		{
			if (condition.Compare())
			{
				num--;
			}
		}
		if (num == 0)
		{
			Fire();
		}
	}

	public virtual void Fire()
	{
		if (Callback != null)
		{
			Callback();
		}
		if (!IsRepeating)
		{
			IsFinished = true;
			return;
		}
		foreach (Conditional condition in Conditions)
		{
			condition.Reset();
		}
	}

	public void AddConditional(Conditional _condition)
	{
		Conditions.Add(_condition);
	}
}
