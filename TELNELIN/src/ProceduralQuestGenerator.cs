using System;
using System.Collections.Generic;
using elveNex;

/// <summary>
/// Groups the repeatable quests by their "Arc / Procedural Type": "Procedural" quests form spirit
/// blocks, which are picked from once activated (activation is saved), and "Social" quests form
/// social blocks.
/// </summary>
public class ProceduralQuestGenerator
{
    private const string kActiveBlocksSave = "ProceduralQuestGenerator_ActiveBlocks";

    private QuestManager m_manager;
    private Dictionary<string, List<string>> m_spiritArcs = new Dictionary<string, List<string>>();

    public Dictionary<string, List<string>> socialQuestBlock { get; private set; }
    public Dictionary<string, List<string>> spiritQuestBlock { get; private set; }
    public bool initialized { get; private set; }

    public event Action OnReady;

    public ProceduralQuestGenerator()
    {
        socialQuestBlock = new Dictionary<string, List<string>>();
        spiritQuestBlock = new Dictionary<string, List<string>>();
    }

    public void Init(QuestManager manager)
    {
        m_manager = manager;
        foreach (Quest q in manager.allQuests)
        {
            if (q[QuestDataHeaders.kHeaderCategory] == "Procedural")
                AddToBlock(m_spiritArcs, q[QuestDataHeaders.kHeaderArc], q.questKey);
            else if (q[QuestDataHeaders.kHeaderCategory] == "Social")
                AddToBlock(socialQuestBlock, q[QuestDataHeaders.kHeaderArc], q.questKey);
        }

        foreach (string arc in SaveManager.LoadOrGetDefault<List<string>>(kActiveBlocksSave, new List<string>(), "savefile"))
            AddSpiritQuestBlock(arc);

        initialized = true;
        if (OnReady != null)
            OnReady();
    }

    public void AddSpiritQuestBlock(string arc)
    {
        List<string> quests;
        if (spiritQuestBlock.ContainsKey(arc) || !m_spiritArcs.TryGetValue(arc, out quests))
            return;

        spiritQuestBlock.Add(arc, quests);
        SaveManager.Save(kActiveBlocksSave, new List<string>(spiritQuestBlock.Keys), "savefile");
    }

    /// <summary>
    /// A random quest from the active spirit blocks, skipping the given arcs and quests already
    /// active; null when there is none.
    /// </summary>
    public string GetRandomSpiritQuest(List<string> activeProceduralArcs)
    {
        List<string> choices = new List<string>();
        foreach (KeyValuePair<string, List<string>> block in spiritQuestBlock)
        {
            if (activeProceduralArcs.Contains(block.Key))
                continue;

            choices.AddRange(block.Value.FindAll(x => !m_manager.activeQuests.Contains(x)));
        }

        return choices.Count > 0 ? choices[UnityEngine.Random.Range(0, choices.Count)] : null;
    }

    /// <summary>
    /// The spirit block of a procedural quest, or an empty string.
    /// </summary>
    public string GetArcForQuest(string questKey)
    {
        foreach (KeyValuePair<string, List<string>> block in m_spiritArcs)
        {
            if (block.Value.Exists(x => string.Equals(x, questKey, StringComparison.InvariantCultureIgnoreCase)))
                return block.Key;
        }
        return string.Empty;
    }

    private static void AddToBlock(Dictionary<string, List<string>> blocks, string arc, string questKey)
    {
        List<string> quests;
        if (!blocks.TryGetValue(arc, out quests))
        {
            quests = new List<string>();
            blocks.Add(arc, quests);
        }
        quests.Add(questKey);
    }
}
