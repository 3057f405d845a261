/*
 * Singleton MonoBehaviour that keeps game start, session start, last session end and total played
 * time as static tick counts, saved through SaveManager in the "savefile" slot. Awake loads or
 * creates the saved times, records today as a day played, starts a repeating one-second Tick and
 * half-second HalfTick broadcast, and queues an initialized message. Pausing cancels the repeats
 * and saves the times; resuming restarts the session and the repeats. Update fires one-shot
 * timers, keyed by their callback, once TotalTime passes their deadline. OFFSET moves the local
 * clock toward a server time given to Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
	public static TimeManager instance = null;

	public static bool initialized;

	/// <summary>
	/// Ticks of the local clock at the moment this save was first created.
	/// </summary>
	private static long GAME_START;

	private static long SESSION_START;

	private static long LAST_SESSION_END;

	/// <summary>
	/// Local-clock tick up to which TOTAL_PLAYED has been counted.
	/// </summary>
	private static long LAST_TICK;

	private static long TOTAL_PLAYED;

	/// <summary>
	/// Server ticks minus local ticks. It stays zero until Initialize is called.
	/// </summary>
	private static long OFFSET;

	/// <summary>
	/// Maps each callback to its deadline in TotalTime seconds, so a callback can have only one
	/// pending deadline.
	/// </summary>
	private Dictionary<Action, double> runningTimers;

	private Action<TimeSpan> Tick;

	private Action HalfTick;

	/// <summary>
	/// Distinct dates played, oldest first, limited to the last 30 days.
	/// </summary>
	private Queue m_pDaysPlayedQueue;

	public static void Initialize(DateTime time)
	{
		// For example, if the server reads 10:05 while the device reads 10:00, OFFSET is plus five
		// minutes in ticks. GetServerTime adds it and GetLocalTime subtracts it.
		OFFSET = time.Ticks - DateTime.Now.Ticks;
	}

	private static void GetCurrentTime(ref DateTime outTime)
	{
		outTime = DateTime.Now.AddTicks(OFFSET).ToLocalTime();
	}

	public static DateTime GetServerTime(DateTime localTime)
	{
		return localTime.AddTicks(OFFSET);
	}

	public static DateTime GetLocalTime(DateTime serverTime)
	{
		return serverTime.AddTicks(0 - OFFSET);
	}

	public static DateTime GetFromUTCTime(DateTime time)
	{
		DateTime dateTime = new DateTime(time.Ticks);
		DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
		return dateTime.ToLocalTime();
	}

	public static DateTime GetUTCTimeFromLocal(DateTime time)
	{
		DateTime dateTime = new DateTime(time.Ticks);
		DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
		return dateTime.ToUniversalTime();
	}

	/// <summary>
	/// Measured on the local clock without OFFSET, counted from GAME_START.
	/// </summary>
	public static TimeSpan TotalTime => new TimeSpan(DateTime.Now.Ticks - GAME_START);

	public static TimeSpan SessionTime => new TimeSpan(DateTime.Now.Ticks - SESSION_START);

	public static TimeSpan LastTime => new TimeSpan(LAST_SESSION_END - GAME_START);

	/// <summary>
	/// Time between the end of the last session and the start of this one.
	/// </summary>
	public static TimeSpan GetTimeElapsedInPause()
	{
		return new TimeSpan(SESSION_START - LAST_SESSION_END);
	}

	public static TimeSpan TimePlayed => new TimeSpan(TOTAL_PLAYED);

	public int NumberOfDaysPlayedInLastThirtyDays => m_pDaysPlayedQueue.Count;

	public static DateTime Now
	{
		get
		{
			// GetCurrentTime replaces this starting value, so Now is the local clock plus OFFSET.
			DateTime outTime = DateTime.UtcNow;
			GetCurrentTime(ref outTime);
			return outTime;
		}
	}

	public static void RegisterTickAction(Action<TimeSpan> action)
	{
		// Unity's bool conversion is false when there is no instance or it was destroyed, and in
		// that case the action is silently dropped.
		if ((bool)instance)
		{
			instance.Tick = (Action<TimeSpan>)Delegate.Combine(instance.Tick, action);
		}
	}

	public static void UnregisterTickAction(Action<TimeSpan> action)
	{
		if ((bool)instance)
		{
			instance.Tick = (Action<TimeSpan>)Delegate.Remove(instance.Tick, action);
		}
	}

	public static void RegisterHalfTickAction(Action action)
	{
		if ((bool)instance)
		{
			instance.HalfTick = (Action)Delegate.Combine(instance.HalfTick, action);
		}
	}

	public static void UnregisterHalfTickAction(Action action)
	{
		if ((bool)instance)
		{
			instance.HalfTick = (Action)Delegate.Remove(instance.HalfTick, action);
		}
	}

	/// <summary>
	/// Needs a live instance. Calling it again with the same callback moves that callback's
	/// deadline instead of adding a second one.
	/// </summary>
	public static void SetTimer(float timer, Action callback)
	{
		instance.AddTimer(timer, callback);
	}

	public static void StopTimer(Action callback)
	{
		instance.CancelTimer(callback);
	}

	private void Awake()
	{
		Application.runInBackground = false;
		Application.targetFrameRate = 60;
		Tick = null;
		HalfTick = null;
		// The instance must be set before Init, because Init starts the repeating calls on it. The
		// queue must exist before RegisterCurrentDayPlayed, which falls back to it when nothing is
		// saved.
		runningTimers = new Dictionary<Action, double>();
		instance = this;
		Init();
		m_pDaysPlayedQueue = new Queue();
		Debug.Log("Time Manager: Awake called");
		RegisterCurrentDayPlayed();
		// Each second, Tick passes a positive TotalTime, so this adds the time since LAST_TICK to
		// TOTAL_PLAYED. The zero-span call below only sets the starting LAST_TICK.
		RegisterTickAction(UpdatePlayedTime);
		UpdatePlayedTime(new TimeSpan(0L));
		TickNext();
		MessageCenter.QueueMessage(new Message("TimeManager_Initialized"));
	}

	private IEnumerator Start()
	{
		yield return null;
		Resources.UnloadUnusedAssets();
	}

	private void OnApplicationQuit()
	{
		SaveTime();
		SaveManager.WriteToDisk();
	}

	private void OnDestroy()
	{
		instance = null;
	}

	private static void Init()
	{
		// The static flag means saved times load once per process, even if another TimeManager
		// awakes later. The repeating calls are started on every call.
		if (!initialized)
		{
			if (SaveManager.HasData("StartTime", "savefile"))
			{
				GAME_START = SaveManager.Load<long>("StartTime", "savefile");
				LAST_SESSION_END = SaveManager.Load<long>("Time", "savefile");
				TOTAL_PLAYED = SaveManager.Load<long>("TotalTime", "savefile");
				SESSION_START = DateTime.Now.Ticks;
			}
			else
			{
				SetupInitialTime();
			}
			initialized = true;
		}
		instance.InvokeRepeating("TickNext", 1f, 1f);
		instance.InvokeRepeating("HalfTickNext", 0.5f, 0.5f);
	}

	private static void SetupInitialTime()
	{
		GAME_START = DateTime.Now.Ticks;
		SaveManager.Save("StartTime", GAME_START, "savefile");
		LAST_SESSION_END = (SESSION_START = GAME_START);
		TOTAL_PLAYED = 0L;
	}

	private static void OnSave()
	{
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			CancelInvoke("HalfTickNext");
			CancelInvoke("TickNext");
			// SaveTime counts played time up to the pause. On resume, the zero-span call moves
			// LAST_TICK to now, so the paused period is not counted.
			SaveTime();
		}
		else
		{
			SetTimers();
			UpdatePlayedTime(new TimeSpan(0L));
		}
	}

	private void RegisterCurrentDayPlayed()
	{
		Debug.Log("Time Manager: Start of Register Current Day");
		// A saved queue replaces the empty one created in Awake.
		Queue queue = SaveManager.Load<Queue>("DaysPlayed", "savefile");
		if (queue != null)
		{
			m_pDaysPlayedQueue = queue;
		}
		if (!m_pDaysPlayedQueue.Contains(DateTime.Now.Date))
		{
			m_pDaysPlayedQueue.Enqueue(DateTime.Now.Date);
			// Drops dates more than 30 days before today. For example, on March 31 an entry for
			// February 28 is 31 days old and is removed, while March 1 is 30 days old and is kept.
			// Today's entry is 0 days old, so the loop stops before the queue empties.
			TimeSpan timeSpan = DateTime.Now.Date.Subtract((DateTime)m_pDaysPlayedQueue.Peek());
			while (m_pDaysPlayedQueue.Count > 0 && timeSpan.Days > 30)
			{
				m_pDaysPlayedQueue.Dequeue();
				timeSpan = DateTime.Now.Date.Subtract((DateTime)m_pDaysPlayedQueue.Peek());
			}
			SaveManager.Save("DaysPlayed", m_pDaysPlayedQueue, "savefile");
		}
		Debug.Log("Time Manager: End of Register Current Day");
	}

	public void SaveTime()
	{
		LAST_SESSION_END = DateTime.Now.Ticks;
		SaveManager.Save("Time", LAST_SESSION_END, "savefile");
		// Only the sign of the span matters here. Any positive value makes UpdatePlayedTime add
		// time instead of resetting LAST_TICK.
		UpdatePlayedTime(new TimeSpan(DateTime.Now.Ticks));
		SaveManager.Save("TotalTime", TOTAL_PLAYED, "savefile");
	}

	public static void ResetToStart()
	{
		SetupInitialTime();
	}

	private static void SetTimers()
	{
		// Does nothing until Init has run. Reloading LAST_SESSION_END and restarting SESSION_START
		// lets GetTimeElapsedInPause measure the pause that just ended.
		if (initialized)
		{
			if (SaveManager.HasData("Time", "savefile"))
			{
				LAST_SESSION_END = SaveManager.Load<long>("Time", "savefile");
			}
			SESSION_START = DateTime.Now.Ticks;
			if (instance != null)
			{
				instance.InvokeRepeating("TickNext", 1f, 1f);
				instance.InvokeRepeating("HalfTickNext", 0.5f, 0.5f);
			}
		}
	}

	public void HalfTickNext()
	{
		if (HalfTick != null)
		{
			HalfTick();
		}
	}

	public void TickNext()
	{
		if (Tick != null)
		{
			TimeSpan totalTime = TotalTime;
			Tick(totalTime);
		}
	}

	private void UpdatePlayedTime(TimeSpan newTick)
	{
		// The span's value is used only to choose between resetting the mark (zero or negative)
		// and adding the elapsed time.
		if (newTick.Ticks < 1)
		{
			LAST_TICK = DateTime.Now.Ticks;
		}
		else
		{
			TOTAL_PLAYED += DateTime.Now.Ticks - LAST_TICK;
			LAST_TICK = DateTime.Now.Ticks;
		}
	}

	private void Update()
	{
		// Expired callbacks are collected first and handled afterwards, because removing entries
		// while enumerating the dictionary would throw.
		List<Action> list = new List<Action>();
		foreach (KeyValuePair<Action, double> runningTimer in runningTimers)
		{
			// The deadline must be strictly passed, not just reached.
			if (runningTimer.Value < TotalTime.TotalSeconds)
			{
				list.Add(runningTimer.Key);
			}
		}
		CleanupTimers(ref list);
	}

	private void AddTimer(float timer, Action callback)
	{
		if (runningTimers.ContainsKey(callback))
		{
			runningTimers[callback] = TotalTime.TotalSeconds + (double)timer;
		}
		else
		{
			runningTimers.Add(callback, TotalTime.TotalSeconds + (double)timer);
		}
	}

	private void CancelTimer(Action callback)
	{
		if (runningTimers.ContainsKey(callback))
		{
			runningTimers.Remove(callback);
		}
	}

	private void CleanupTimers(ref List<Action> keys)
	{
		foreach (Action key in keys)
		{
			runningTimers.Remove(key);
			// The entry is removed before the callback runs, so the callback can set a fresh timer
			// for itself.
			key();
		}
	}

	public static bool IsHolidayMonth()
	{
		// Uses the device's local month and ignores OFFSET.
		switch ((Months)DateTime.Now.Month)
		{
		case Months.December:
		case Months.January:
		case Months.February:
		case Months.April:
		case Months.July:
		case Months.October:
			return true;
		default:
			return false;
		}
	}

	public static Months GetMonth()
	{
		return (Months)DateTime.Now.Month;
	}

	public static int GetYear()
	{
		return DateTime.Now.Year;
	}
}
