/*
 * Keeps the quest list's quests and two lists of quest keys, active and completed, which the
 * methods below keep disjoint and free of duplicates.
 */
using System.Collections.Generic;

namespace elveNex
{
    /// <summary>
    /// Holds every quest of the quest list and which quest keys are active or completed.
    /// </summary>
    public class QuestManager
    {
        public List<Quest> allQuests { get; private set; }
        public List<string> activeQuests { get; private set; }
        public List<string> completedQuests { get; private set; }

        public QuestManager()
        {
            allQuests = new List<Quest>();
            activeQuests = new List<string>();
            completedQuests = new List<string>();
        }

        public void Init(wfQuestList questList)
        {
            // Replaces the quests only; active and completed keys are kept.
            allQuests = questList.CreateQuests();
        }

        public void SetQuestActive(string questKey)
        {
            // Reactivating a completed quest moves its key from completed to active.
            completedQuests.Remove(questKey);
            if (!activeQuests.Contains(questKey))
                activeQuests.Add(questKey);
        }

        public void SetQuestInactive(string questKey)
        {
            activeQuests.Remove(questKey);
            // Removes the key from both lists, so the quest is neither active nor completed.
            completedQuests.Remove(questKey);
        }

        public void CompleteQuest(string questKey)
        {
            activeQuests.Remove(questKey);
            if (!completedQuests.Contains(questKey))
                completedQuests.Add(questKey);
        }

        public void Reset()
        {
            // Clears both key lists and resets every quest, while the quest list itself is kept.
            activeQuests.Clear();
            completedQuests.Clear();
            foreach (Quest q in allQuests)
                q.Reset();
        }
    }
}
