/*
 * A quest runs its tasks one at a time. AddTask wires each task's completion to OnTaskComplete,
 * which marks the task's slot in completedTasks, moves currentTask past it, and then begins the
 * next task or finishes the quest. StartQuest clears progress and begins task 0, while ResumeQuest
 * begins at the deserialized currentTask. Complete forces every remaining task with m_completing
 * set, so the callback only records progress and Finish runs once at the end. Progress is
 * announced through MessageCenter messages that carry the quest itself.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace elveNex
{
    /// <summary>
    /// A quest at run time: its sheet row (read through the indexer), its tasks and its progress.
    /// SerializeQuest writes the fields of the save record TELNELIN.Model.Quest (questStatus is added
    /// by the caller) and DeserializeQuest reads them back.
    /// </summary>
    public class Quest
    {
        [Serializable]
        public class QuestData
        {
            public string key;
            public string value;
        }

        public string questKey;
        public string uuid;
        public List<Task> taskList = new List<Task>();
        /// <summary>
        /// Parallel to taskList: entry i turns true once task i completes, and SerializeQuest
        /// stores the list as a string of '1' and '0' characters.
        /// </summary>
        public List<bool> completedTasks = new List<bool>();
        /// <summary>
        /// Index of the running task; once it reaches taskList.Count, BeginCurrentTask finishes the
        /// quest instead of starting a task.
        /// </summary>
        public int currentTask;
        public bool isDone;
        public bool saveValid;
        public DateTime questStartTime;
        public DateTime questEndTime;
        /// <summary>
        /// SetOverrideData keeps at most one entry per key, and the indexer returns that entry
        /// ahead of the sheet row.
        /// </summary>
        public List<QuestData> OverrideData = new List<QuestData>();

        private Dictionary<string, string> m_data;
        private TimeSpan m_delay;
        /// <summary>
        /// default(DateTime) means no start time is set, so a resumed quest picks a fresh time for
        /// its current task.
        /// </summary>
        private DateTime m_taskStartTime;
        /// <summary>
        /// True only inside Complete's loop, so that OnTaskComplete records each forced task
        /// without beginning the next one.
        /// </summary>
        private bool m_completing;

        public bool autoStart
        {
            // Only the first task's flag counts, and a quest with no tasks never auto-starts.
            get { return taskList.Count > 0 && taskList[0].CheckFlags(Task.TaskFlags.AutoStart); }
        }

        public Quest(string questKey, Dictionary<string, string> data)
        {
            this.questKey = questKey;
            m_data = data;
        }

        /// <summary>
        /// A sheet value; override data wins, and a missing column reads as an empty string.
        /// </summary>
        public string this[string key]
        {
            get
            {
                QuestData o = OverrideData.Find(x => x.key == key);
                if (o != null)
                    return o.value;

                string value;
                // A column that is present but null also reads as an empty string.
                return m_data.TryGetValue(key, out value) && value != null ? value : string.Empty;
            }
        }

        public void AddTask(Task t)
        {
            t.onComplete = OnTaskComplete;
            taskList.Add(t);
            // Keeps completedTasks the same length as taskList, so index i in one matches index i
            // in the other.
            completedTasks.Add(false);
        }

        public void SetOverrideData(string key, string value)
        {
            QuestData o = OverrideData.Find(x => x.key == key);
            if (o == null)
            {
                o = new QuestData();
                o.key = key;
                OverrideData.Add(o);
            }
            o.value = value;
        }

        public void StartQuest()
        {
            StartQuest(TimeSpan.Zero);
        }

        /// <summary>
        /// Runs the quest from its first task; tasks flagged Delay start after delay.
        /// </summary>
        public void StartQuest(TimeSpan delay)
        {
            // Because progress is reset first, calling StartQuest on a finished quest runs it
            // again from task 0.
            Reset();
            m_delay = delay;
            saveValid = true;
            questStartTime = TimeManager.Now;

            PushQuestMessage("Quest Began");
            BeginCurrentTask(false);
        }

        public void ResumeQuest()
        {
            ResumeQuest(TimeSpan.Zero);
        }

        /// <summary>
        /// Continues a loaded quest at currentTask, keeping the saved start time of that task.
        /// </summary>
        public void ResumeQuest(TimeSpan delay)
        {
            m_delay = delay;
            saveValid = true;

            PushQuestMessage("Quest Resumed");
            BeginCurrentTask(true);
        }

        public void SetTaskStartTime(DateTime taskStartTime)
        {
            m_taskStartTime = taskStartTime;
        }

        /// <summary>
        /// Completes the remaining tasks (firing their results) and ends the quest.
        /// </summary>
        public void Complete()
        {
            if (isDone)
                return;

            m_completing = true;
            // Task.Complete skips tasks that are already done. Each completion sets currentTask to
            // index + 1. With 3 tasks and currentTask 1, tasks 1 and 2 complete, currentTask ends
            // at 3, and Finish runs once.
            for (int i = currentTask; i < taskList.Count; ++i)
                taskList[i].Complete();
            m_completing = false;

            Finish();
        }

        /// <summary>
        /// Back to not started; uuid and override data stay.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < taskList.Count; ++i)
            {
                taskList[i].Reset();
                completedTasks[i] = false;
            }
            currentTask = 0;
            isDone = false;
            m_taskStartTime = default(DateTime);
            questStartTime = default(DateTime);
            questEndTime = default(DateTime);
        }

        public Dictionary<string, object> SerializeQuest()
        {
            StringBuilder completion = new StringBuilder();
            // With tasks done, done, not done, the string is "110".
            for (int i = 0; i < completedTasks.Count; ++i)
                completion.Append(completedTasks[i] ? '1' : '0');

            Dictionary<string, object> d = new Dictionary<string, object>();
            d.Add("uuid", uuid);
            d.Add("questKey", questKey);
            d.Add("taskProgress", currentTask);
            d.Add("startedAt", questStartTime);
            d.Add("startedLastTaskAt", m_taskStartTime);
            d.Add("taskCompletion", completion.ToString());
            return d;
        }

        public void DeserializeQuest(Dictionary<string, object> d)
        {
            uuid = d["uuid"] as string;
            currentTask = Convert.ToInt32(d["taskProgress"]);
            questStartTime = (DateTime)d["startedAt"];
            m_taskStartTime = (DateTime)d["startedLastTaskAt"];
            // SerializeQuest never writes questStatus. When the caller supplies "completed", every
            // task below is marked done whatever the completion string says.
            isDone = (d.ContainsKey("questStatus") ? d["questStatus"] as string : null) == "completed";

            string completion = d["taskCompletion"] as string ?? string.Empty;
            for (int i = 0; i < taskList.Count; ++i)
            {
                // A completion string shorter than the task list leaves the extra tasks not done.
                // For example, "10" with 3 tasks gives true, false, false.
                completedTasks[i] = isDone || (i < completion.Length && completion[i] == '1');
                taskList[i].isDone = completedTasks[i];
            }
            saveValid = true;
        }

        private void BeginCurrentTask(bool resume)
        {
            if (currentTask >= taskList.Count)
            {
                Finish();
                return;
            }

            Task t = taskList[currentTask];
            // StartQuest always passes resume as false and gets a fresh time. A task flagged Delay
            // starts at Now + m_delay, for example two hours ahead, and Task.Begin leaves such a
            // future-start task delayed and not listening.
            if (!resume || m_taskStartTime == default(DateTime))
                m_taskStartTime = t.hasDelay ? TimeManager.Now + m_delay : TimeManager.Now;

            t.Begin(m_taskStartTime);
        }

        // Called by a task of this quest once it is complete.
        private void OnTaskComplete(Task t)
        {
            int index = taskList.IndexOf(t);
            completedTasks[index] = true;
            // Progress follows the completed task's own position, not the previous value of
            // currentTask.
            currentTask = index + 1;
            if (m_completing)
                return;

            // Cleared so the next task gets a new start time instead of the old one.
            m_taskStartTime = default(DateTime);
            if (currentTask < taskList.Count)
            {
                BeginCurrentTask(false);
                // Pushed only after the next task has begun, so listeners see the new currentTask.
                PushQuestMessage("Quest Progress");
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// This is also reached from BeginCurrentTask, so a quest with no tasks finishes as soon as
        /// it starts. It sends "Quest Progress", "Quest Complete" and then the message keyed by
        /// questKey, in that order.
        /// </summary>
        private void Finish()
        {
            isDone = true;
            questEndTime = TimeManager.Now;

            PushQuestMessage("Quest Progress");
            PushQuestMessage("Quest Complete");

            Message m = new Message("Quest Complete And Results Fired");
            m.AddParameter("QuestID", questKey);
            MessageCenter.PushMessage(m);
        }

        private void PushQuestMessage(string name)
        {
            Message m = new Message(name);
            m.AddParameter("Quest", this);
            MessageCenter.PushMessage(m);
        }

        public override string ToString()
        {
            return questKey;
        }
    }
}
