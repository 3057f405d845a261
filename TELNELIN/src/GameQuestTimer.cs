using System;
using System.Collections.Generic;
using elveNex;

/// <summary>
/// Times the quest tasks that wait: a delayed task becomes ready at its start time (and is then
/// started on demand), a "Wait" task completes at its end time. Driven by the TimeManager tick.
/// </summary>
public class GameQuestTimer
{
    private List<Task> m_waitingTasks = new List<Task>();
    private bool m_ticking;

    public List<Task> readyTasks { get; private set; }

    public GameQuestTimer()
    {
        readyTasks = new List<Task>();
    }

    public void WaitForTask(Task t, DateTime taskStartTime)
    {
        if (!m_waitingTasks.Contains(t))
            m_waitingTasks.Add(t);

        StartTicking();
        Tick(TimeSpan.Zero);
    }

    /// <summary>
    /// Time left before the task is ready (or, for a "Wait" task, done); zero when not waiting.
    /// </summary>
    public TimeSpan GetTimeForTask(string taskUUID)
    {
        StartTicking();
        Task t = m_waitingTasks.Find(x => x.uuid == taskUUID);
        if (t == null)
            return TimeSpan.Zero;

        TimeSpan left = DueTime(t) - TimeManager.Now;
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    /// <summary>
    /// Makes a waiting task ready now.
    /// </summary>
    public void ForceTask(string taskUUID)
    {
        Task t = m_waitingTasks.Find(x => x.uuid == taskUUID);
        if (t == null)
            return;

        m_waitingTasks.Remove(t);
        t.taskStartTime = TimeManager.Now;
        if (!readyTasks.Contains(t))
            readyTasks.Add(t);
    }

    public void StartReadyTask(string taskUUID)
    {
        Task t = readyTasks.Find(x => x.uuid == taskUUID);
        if (t == null)
            return;

        readyTasks.Remove(t);
        t.StartNow();
    }

    public void Reset()
    {
        m_waitingTasks.Clear();
        readyTasks.Clear();
    }

    private static DateTime DueTime(Task t)
    {
        return t.isDelayed ? t.taskStartTime : t.taskEndTime;
    }

    private void StartTicking()
    {
        if (!m_ticking && TimeManager.instance)
        {
            TimeManager.RegisterTickAction(Tick);
            m_ticking = true;
        }
    }

    private void Tick(TimeSpan totalTime)
    {
        DateTime now = TimeManager.Now;
        List<Task> due = m_waitingTasks.FindAll(x => DueTime(x) <= now);
        foreach (Task t in due)
        {
            // A task stopped meanwhile (its quest reset or aborted) is dropped.
            m_waitingTasks.Remove(t);
            if (!t.inProgress)
                continue;
            if (t.isDelayed)
                readyTasks.Add(t);
            else
                t.Complete();
        }
    }
}
