using System;
using System.Collections.Generic;
using System.Globalization;

namespace elveNex
{
    /// <summary>
    /// One step of a quest: it waits for the quest message (taskKey, taskValue) and then fires its
    /// results. Began, complete and result events go out through MessageCenter.
    /// </summary>
    public class Task
    {
        [Flags]
        public enum TaskFlags
        {
            None = 0,
            AutoStart = 1,
            AnyTask = 2,
            Task1 = 4,
            Task2 = 8,
            Task3 = 16,
            Delay = 32,
            TutorialFakeDelay = 64,
            Hidden = 128
        }

        // Results that only make sense once (popups, arrows, grants, quest triggers); they are not
        // replayed when completed quests rebuild the world state at load.
        private static readonly HashSet<string> kUniqueOrTutorialResults = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
            "Trigger Quest", "Grant Clothing", "UI Alert", "Add Multi UI Alert Text", "Add Multi UI Alert Image", "Add UI Gems",
            "Show Multi UI Alert", "Queue Swipe Popup", "Queue Start Now Popup", "Dequeue Start Now Popup", "Show UI Arrow",
            "UI Arrow Delay", "Hide UI Arrow", "Show UI Swipe", "Hide UI Swipe", "Send Newsfeed"
        };

        public string uuid;
        public string questID;
        public string taskKey;
        public string taskValue;
        public string taskDescription;
        public TaskFlags flags;
        public List<Result> results = new List<Result>();

        public bool isDone;
        public bool isDelayed;
        public bool inProgress;
        public DateTime taskStartTime;
        public DateTime taskEndTime;

        public bool hasDelay { get { return CheckFlags(TaskFlags.Delay); } }

        // Set by the owning quest, which advances when this task completes.
        internal Action<Task> onComplete;
        private bool m_listening;

        public Task(string questID, int index, string taskKey, string taskValue, TaskFlags flags)
        {
            this.questID = questID;
            this.uuid = questID + "_task" + index;
            this.taskKey = taskKey;
            this.taskValue = taskValue;
            this.flags = flags;
        }

        public static bool IsUniqueOrTutorial(string resultKey)
        {
            return kUniqueOrTutorialResults.Contains(resultKey);
        }

        public bool CheckFlags(TaskFlags flag)
        {
            return (flags & flag) == flag;
        }

        /// <summary>
        /// Starts the task at startTime; a start in the future leaves it delayed (not listening) until
        /// the quest timer starts it.
        /// </summary>
        public void Begin(DateTime startTime)
        {
            isDone = false;
            inProgress = true;
            taskStartTime = startTime;
            isDelayed = startTime > TimeManager.Now;

            // A "Wait" task waits its value in hours from its start.
            float hours;
            if (taskKey == "Wait" && float.TryParse(taskValue, NumberStyles.Number, CultureInfo.InvariantCulture, out hours))
                taskEndTime = startTime + new TimeSpan((long)(hours * TimeSpan.TicksPerHour));

            if (!isDelayed)
                Listen(true);

            SendBegan();
        }

        /// <summary>
        /// Starts a task that was delayed or stopped, from now.
        /// </summary>
        public void StartNow()
        {
            isDelayed = false;
            inProgress = true;
            Listen(true);
            SendBegan();
        }

        public void Stop()
        {
            inProgress = false;
            Listen(false);
        }

        public void Complete()
        {
            if (isDone)
                return;

            isDone = true;
            isDelayed = false;
            Stop();

            Message m = new Message("Task Complete");
            m.AddParameter("Task", this);
            m.AddParameter("Quest ID", questID);
            MessageCenter.PushMessage(m);

            for (int i = 0; i < results.Count; ++i)
                results[i].FireResult();

            if (onComplete != null)
                onComplete(this);
        }

        /// <summary>
        /// Clears run state, keeping the definition.
        /// </summary>
        public void Reset()
        {
            Stop();
            isDone = false;
            isDelayed = false;
            taskStartTime = default(DateTime);
            taskEndTime = default(DateTime);
        }

        private void SendBegan()
        {
            Message m = new Message("Task Began");
            m.AddParameter("Task", this);
            m.AddParameter("Quest ID", questID);
            m.AddParameter("Time", taskStartTime);
            MessageCenter.PushMessage(m);
        }

        private void Listen(bool listen)
        {
            if (listen == m_listening)
                return;

            m_listening = listen;
            if (listen)
                MessageCenter.AddListener(QuestMessage.kMessageName, OnQuestMessage);
            else
                MessageCenter.RemoveListener(QuestMessage.kMessageName, OnQuestMessage);
        }

        // An empty task value accepts any value for the key.
        private void OnQuestMessage(Message m)
        {
            if (!inProgress || isDelayed || isDone)
                return;

            if (!string.Equals(m.GetParameter<string>("Key"), taskKey, StringComparison.InvariantCultureIgnoreCase))
                return;

            if (string.IsNullOrEmpty(taskValue) || string.Equals(m.GetParameter<string>("Value"), taskValue, StringComparison.InvariantCultureIgnoreCase))
                Complete();
        }

        public override string ToString()
        {
            return taskKey + ": " + taskValue;
        }
    }
}
