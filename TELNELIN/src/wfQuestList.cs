/*
 * Builds the quest list from two CSV text assets: each row of the data sheet becomes a Quest
 * holding its cells by column header, then the script sheet is read line by line to attach tasks
 * and their results to those quests. CreateQuests fills a case-insensitive lookup by quest key and
 * only then calls ReadScripts, so script rows can reach every quest read from the data sheet.
 * ParseTask, SplitKeyValue and Cell are stateless helpers that turn one cell into a task, a key
 * and value, or an empty string for a missing column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using elveNex;

/// <summary>
/// The quest sheets. m_questData: one row per quest, keyed by "Quest ID", columns as in
/// QuestDataHeaders. m_questScripts: rows of "Quest ID", "Tasks", "Results"; a row with a task
/// ("Key: Value [Flag; Flag]") starts a new task of that quest, and its "Results" cell
/// ("Key: Value") adds a result to the quest's last task, as does a row with only a result. An
/// empty "Quest ID" continues the quest above.
/// </summary>
public class wfQuestList : AssetData
{
    public TextAsset m_questData;
    public TextAsset m_questScripts;

    public List<Quest> CreateQuests()
    {
        List<Quest> quests = new List<Quest>();
        // Case-insensitive, so a script row naming "q1" finds the quest keyed "Q1"; if a key came
        // twice, the later Quest would replace the earlier here while both stay in the returned
        // list.
        Dictionary<string, Quest> byKey = new Dictionary<string, Quest>(StringComparer.InvariantCultureIgnoreCase);

        CSV data = new CSV(m_questData.text);
        foreach (string questKey in data.GetRowKeys())
        {
            Dictionary<string, string> row = new Dictionary<string, string>();
            // The key goes in first, under the quest ID header; a sheet column of that same name
            // would overwrite it through the indexer below.
            row.Add(QuestDataHeaders.kHeaderQuestID, questKey);
            foreach (string column in data.GetKeys())
            {
                string value;
                // A cell missing for this quest is left out of the row rather than stored as
                // empty.
                if (data.GetDictionary(column).TryGetValue(questKey, out value))
                    row[column] = value;
            }

            Quest q = new Quest(questKey, row);
            quests.Add(q);
            byKey[questKey] = q;
        }

        // Runs after every quest is in byKey, so a script row can name any quest of the data
        // sheet.
        ReadScripts(byKey);
        return quests;
    }

    private void ReadScripts(Dictionary<string, Quest> byKey)
    {
        CSV splitter = new CSV();
        using (StringReader reader = new StringReader(m_questScripts.text))
        {
            // An empty script asset gives an empty header array, and the loop below then reads
            // nothing.
            string[] headers = splitter.SplitCSVLine(reader.ReadLine() ?? string.Empty);
            // A missing header leaves its index at -1, which Cell treats as an empty cell on every
            // row.
            int idColumn = Array.IndexOf(headers, QuestScriptHeaders.kHeaderQuestID);
            int taskColumn = Array.IndexOf(headers, QuestScriptHeaders.kHeaderTasks);
            int resultColumn = Array.IndexOf(headers, QuestScriptHeaders.kHeaderResults);

            // Carried over between rows, so a row with an empty id continues the last named quest;
            // an unknown id sets this to null through TryGetValue's out value, skipping rows until
            // a known id appears.
            Quest quest = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] cells = splitter.SplitCSVLine(line);
                string id = Cell(cells, idColumn);
                if (!string.IsNullOrEmpty(id))
                {
                    if (!byKey.TryGetValue(id, out quest))
                        Debug.LogError("[wfQuestList] Script rows for unknown quest " + id);
                }
                if (quest == null)
                    continue;

                string task = Cell(cells, taskColumn);
                if (!string.IsNullOrEmpty(task))
                    quest.AddTask(ParseTask(quest, task));

                string result = Cell(cells, resultColumn);
                // A result before the quest's first task has nothing to join and is dropped;
                // otherwise rows "Q1,Wait: 1,Give: A" then ",,Give: B" put both results on task 0.
                if (!string.IsNullOrEmpty(result) && quest.taskList.Count > 0)
                {
                    string key, value;
                    SplitKeyValue(result, out key, out value);
                    quest.taskList[quest.taskList.Count - 1].results.Add(new Result(quest.questKey, key, value));
                }
            }
        }
    }

    private static Task ParseTask(Quest quest, string text)
    {
        Task.TaskFlags flags = Task.TaskFlags.None;
        // A bracketed tail lists flags split on commas or semicolons and parsed
        // case-insensitively: "Wait: 1 [Task1; Task2]" gives Task1|Task2 and leaves the text
        // "Wait: 1 ". An unknown name makes Enum.Parse throw.
        int open = text.IndexOf('[');
        if (open >= 0)
        {
            string[] names = text.Substring(open + 1).TrimEnd(']').Split(',', ';');
            foreach (string name in names)
            {
                if (name.Trim().Length > 0)
                    flags |= (Task.TaskFlags)Enum.Parse(typeof(Task.TaskFlags), name.Trim(), true);
            }
            text = text.Substring(0, open);
        }

        string key, value;
        SplitKeyValue(text, out key, out value);
        // The index is the task count before AddTask, so tasks are numbered 0, 1, 2 in script
        // order.
        Task t = new Task(quest.questKey, quest.taskList.Count, key, value, flags);

        // Tasks flagged as a numbered step show that step's text from the quest row.
        if (t.CheckFlags(Task.TaskFlags.Task1))
            t.taskDescription = quest[QuestDataHeaders.kHeaderTask1];
        else if (t.CheckFlags(Task.TaskFlags.Task2))
            t.taskDescription = quest[QuestDataHeaders.kHeaderTask2];
        else if (t.CheckFlags(Task.TaskFlags.Task3))
            t.taskDescription = quest[QuestDataHeaders.kHeaderTask3];
        return t;
    }

    private static void SplitKeyValue(string text, out string key, out string value)
    {
        // Only the first colon splits: "Talk: A: B" gives key "Talk" and value "A: B"; with no
        // colon the trimmed text is the key and the value is empty.
        int colon = text.IndexOf(':');
        key = (colon >= 0 ? text.Substring(0, colon) : text).Trim();
        value = colon >= 0 ? text.Substring(colon + 1).Trim() : string.Empty;
    }

    private static string Cell(string[] cells, int column)
    {
        // A column index of -1 or past the end of a short row both give an empty cell.
        return column >= 0 && column < cells.Length ? cells[column] : string.Empty;
    }
}
