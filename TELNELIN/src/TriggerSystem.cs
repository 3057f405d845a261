/*
 * Singleton that holds triggers by name, tries each one every frame and drops finished ones. On an
 * existing name, the single-condition RegisterTrigger only swaps the callback and keeps the old
 * conditions. The array overloads replace all conditions. The single-condition
 * RegisterNewsfeedTrigger adds its condition to those already there. _isRepeating takes effect
 * only when a trigger is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggerSystem : MonoBehaviour
{
	public static TriggerSystem instance = null;

	private List<Trigger> Triggers = new List<Trigger>();

	public List<Trigger> triggers => Triggers;

	private void Awake()
	{
		instance = this;
	}

	public void Remove(string _name)
	{
		Trigger trigger = FindTrigger(_name);
		if (trigger != null)
		{
			Triggers.Remove(trigger);
		}
	}

	public void Clear()
	{
		Triggers.Clear();
	}

	public Trigger RegisterTrigger(string _name, Action _action, Conditional _condition, bool _isRepeating = false)
	{
		// A name that is already registered keeps its original conditions and repeat flag, and
		// only the callback changes.
		Trigger trigger = FindTrigger(_name);
		if (trigger != null)
		{
			Debug.LogWarning("TRIGGER_SYSTEM: " + _name + " already exists! GG user... GG...");
			trigger.Callback = _action;
			return trigger;
		}
		trigger = CreateTrigger<Trigger>(_name, _action, _isRepeating);
		trigger.AddConditional(_condition);
		Triggers.Add(trigger);
		return trigger;
	}

	public Trigger RegisterNewsfeedTrigger(string _name, Conditional _condition, bool _isRepeating = false)
	{
		// The name must not belong to a plain Trigger, or this cast throws InvalidCastException.
		NewsfeedTrigger newsfeedTrigger = (NewsfeedTrigger)FindTrigger(_name);
		if (newsfeedTrigger == null)
		{
			newsfeedTrigger = CreateTrigger<NewsfeedTrigger>(_name, null, _isRepeating);
			// Only a new trigger is added; a found one is in the list already, so it is tried once
			// per frame.
			Triggers.Add(newsfeedTrigger);
		}
		newsfeedTrigger.EventID = _name;
		newsfeedTrigger.AddConditional(_condition);
		return newsfeedTrigger;
	}

	public Trigger RegisterTrigger(string _name, Action _action, Conditional[] _conditions, bool _isRepeating = false)
	{
		Trigger trigger = FindTrigger(_name);
		if (trigger == null)
		{
			trigger = CreateTrigger<Trigger>(_name, _action, _isRepeating);
			Triggers.Add(trigger);
		}
		else
		{
			trigger.Callback = _action;
		}
		// Existing conditions are cleared before the new set is added, so re-registering replaces
		// them, and a callback swapped in above keeps the old IsRepeating.
		trigger.Conditions.Clear();
		Conditional[] array = _conditions;
		foreach (Conditional conditional in array)
		{
			trigger.AddConditional(conditional);
		}
		return trigger;
	}

	public void RegisterNewsfeedTrigger(string _name, Conditional[] _conditions, bool _isRepeating = false)
	{
		NewsfeedTrigger newsfeedTrigger = (NewsfeedTrigger)FindTrigger(_name);
		if (newsfeedTrigger == null)
		{
			newsfeedTrigger = CreateTrigger<NewsfeedTrigger>(_name, null, _isRepeating);
			Triggers.Add(newsfeedTrigger);
		}
		newsfeedTrigger.EventID = _name;
		newsfeedTrigger.Conditions.Clear();
		Conditional[] array = _conditions;
		foreach (Conditional conditional in array)
		{
			newsfeedTrigger.AddConditional(conditional);
		}
	}

	public Trigger FindTrigger(string _name)
	{
		// Returns the first trigger with that name, or null if there is none.
		return Triggers.Find((Trigger x) => x.Name == _name);
	}

	private T CreateTrigger<T>(string _name, Action _action, bool _isRepeating) where T : Trigger
	{
		// Works because both trigger types have an implicit public parameterless constructor.
		T val = (T)Activator.CreateInstance(typeof(T));
		val.Name = _name;
		val.Callback = _action;
		val.IsRepeating = _isRepeating;
		return val;
	}

	public void Update()
	{
		if (Triggers != null)
		{
			// If a trigger's callback changes Triggers during the loop, enumeration throws. The
			// remaining triggers are skipped this frame.
			try
			{
				foreach (Trigger trigger in Triggers)
				{
					trigger.Try();
				}
			}
			catch (InvalidOperationException)
			{
				Debug.LogWarning("TriggerSystem::Update - Something changed in Triggers!  We're getting out of here!");
			}
			// Runs after the loop, even after the exception, so finished triggers are removed
			// without changing the list mid-enumeration.
			Triggers.RemoveAll((Trigger x) => x.IsFinished);
		}
	}
}
