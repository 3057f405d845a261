/*
 * Runs delayed callbacks and shared per-frame callbacks. CreateTimer puts a Timer on its own
 * GameObject, counts t down in Update and, once it reaches zero, runs the callback and destroys
 * the object. A purge message can flush or stop all such timers at once. AttachToUpdate and
 * AttachToLateUpdate instead add delegates to one hidden updater object, which is exempt from
 * purges.
 */
using System;
using UnityEngine;

public class Timer : MonoBehaviour
{
    public const string kPurgeAllTimers = "PurgeTimers";

    private static Timer _updater { get; set; }
    /// <summary>
    /// Created on first use; HideAndDontSave keeps it out of the hierarchy and out of saved scenes.
    /// </summary>
    private static Timer updater { get { if (!_updater) _updater = new GameObject("Updater") { hideFlags = HideFlags.HideAndDontSave }.AddComponent<Timer>(); return _updater; } }
    public Action onUpdate = null;
    public Action onLateUpdate = null;

    private bool pauseOnTime;
    private Func<bool> specialPauseConditions;

    public bool flushOnPurge = true;

    private float t = 0;
    private Action callback = null;

    public static Timer CreateTimer(float time, Action callback)
    {
        GameObject holder = new GameObject("Timer");
        Timer t = holder.AddComponent<Timer>();
        t.pauseOnTime = true;
        t.StartTimer(time, callback);
        return t;
    }

    /// <summary>
    /// Creates a timer that ignores the global time pause.
    /// </summary>
    public static Timer CreateModalTimer(float time, Action callback)
    {
        Timer t = CreateTimer(time, callback);
        t.pauseOnTime = false;
        return t;
    }

    public static Timer AttachToUpdate(Action callback)
    {
        updater.onUpdate += callback;
        return updater;
    }

    public static void UnAttach(Action callback)
    {
        // Removes the callback from both lists, so the caller need not say which one it was added
        // to.
        updater.onUpdate -= callback;
        updater.onLateUpdate -= callback;
    }

    public static Timer AttachToLateUpdate(Action callback)
    {
        updater.onLateUpdate += callback;
        return updater;
    }

    public void Start()
    {
        MessageCenter.AddListener(kPurgeAllTimers, PurgeTimer);
    }

    /// <summary>
    /// Destroys this timer without running the callback.
    /// Appropriate for onUpdate and onLateUpdate timers as well.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }

    void OnDisable()
    {
        onUpdate = null;
        onLateUpdate = null;
        MessageCenter.RemoveListener(kPurgeAllTimers, PurgeTimer);
    }

    private void PurgeTimer(Message m)
    {
        // The shared updater and timers with flushOnPurge false ignore purges. Other timers run
        // their callback when the message's Flush parameter is true, and are destroyed either way.
        if(this != _updater && flushOnPurge)
        {
            bool flush = m.GetParameter<bool>("Flush");
            if(flush)
            {
                FlushTimer();
            }
            else
            {
                StopTimer();
            }
        }
    }

    private void Update()
    {
        // While paused nothing advances, onUpdate delegates included; modal timers skip the global
        // time check.
        if ((pauseOnTime && PauseManager.IsPaused(PauseManager.EntityMask.Time))
            || (specialPauseConditions != null && specialPauseConditions()))
        {
            return;
        }

        if (onUpdate != null)
            onUpdate();

        if (callback != null)
        {
            // The check comes before the subtraction, so the callback runs one Update after t
            // reaches zero. A 0.05 timer at 0.02 per frame goes 0.05, 0.03, 0.01 and -0.01, then
            // fires on the next frame; a time of 0 fires on the first Update.
            if (t <= 0)
            {
                FlushTimer();
                return;
            }

            t -= Time.deltaTime;
        }
    }

    private void LateUpdate()
    {
        if (onLateUpdate != null)
            onLateUpdate();
    }

    /// <summary>
    /// Gets the current remaining timer.
    /// </summary>
    public float GetTimer()
    {
        return t;
    }

    public void FlushTimer()
    {
        if (callback != null)
            callback();

        StopTimer();
    }

    public void StopTimer()
    {
        // The callback is cleared first so an Update before destruction cannot run it again.
        callback = null;
        Destroy(gameObject);
    }

    private void StartTimer(float time, Action call)
    {
        callback = call;
        t = time;
    }

    /// <summary>
    /// For timers that should pause under certain pause conditions.
    /// </summary>
    public void AddSpecialPauseCondition(Func<bool> callback)
    {
        // Delegates are combined; with several, only the last one's result decides the pause, as
        // with any multicast Func.
        specialPauseConditions += callback;
    }
}
