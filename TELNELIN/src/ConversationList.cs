/*
 * Parses the asset's CSV text on first lookup. The first line gives the headers; each later line
 * becomes a dictionary from header to cell, and rows are grouped by the conversation-id column in
 * file order. The groups stay cached in m_byID. Replace edits those cached rows in place, so later
 * lookups and loads see the change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// All conversations of the quest scripts. m_conversations is a sheet with the columns of
/// QuestScriptHeaders.ConversationHeaderList; its rows are grouped into conversations by "Conv".
/// </summary>
public class ConversationList : AssetData
{
    public class Conversation
    {
        public string conversationID;
        // One entry per script row, keyed by column header ("Speaker", "Dialog", "Location", ...).
        public List<Dictionary<string, string>> conversationNodes = new List<Dictionary<string, string>>();

        /// <summary>
        /// Replaces text in every node's "Dialog" cell.
        /// </summary>
        public void Replace(string oldValue, string newValue)
        {
            // string.Replace throws on an empty search value, so empty or null text changes
            // nothing.
            if (string.IsNullOrEmpty(oldValue))
                return;

            foreach (Dictionary<string, string> node in conversationNodes)
            {
                string dialog;
                if (node.TryGetValue(QuestScriptHeaders.kHeaderTextValue, out dialog) && dialog != null)
                    node[QuestScriptHeaders.kHeaderTextValue] = dialog.Replace(oldValue, newValue);
            }
        }
    }

    public TextAsset m_conversations;

    /// <summary>
    /// Null until the first lookup; it is never rebuilt, even if m_conversations changes
    /// afterwards.
    /// </summary>
    private Dictionary<string, Conversation> m_byID;

    public Conversation GetConversationByID(string conversationID)
    {
        if (m_byID == null)
            Parse();

        Conversation c;
        // A null id gives null because TryGetValue would throw on a null key.
        return conversationID != null && m_byID.TryGetValue(conversationID, out c) ? c : null;
    }

    private void Parse()
    {
        m_byID = new Dictionary<string, Conversation>(StringComparer.InvariantCultureIgnoreCase);

        CSV splitter = new CSV();
        using (StringReader reader = new StringReader(m_conversations.text))
        {
            // Only the first line is read as headers; an asset with no further lines yields no
            // conversations.
            string[] headers = splitter.SplitCSVLine(reader.ReadLine() ?? string.Empty);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] cells = splitter.SplitCSVLine(line);
                Dictionary<string, string> node = new Dictionary<string, string>();
                for (int i = 0; i < headers.Length; ++i)
                {
                    // Blank headers are skipped, and short rows are padded with empty strings:
                    // headers Conv,Speaker,Dialog with row "C1,BOB" give Dialog "". Extra cells
                    // beyond the headers are dropped.
                    if (!string.IsNullOrEmpty(headers[i]))
                        node[headers[i]] = i < cells.Length ? cells[i] : string.Empty;
                }

                string id;
                // Rows without a conversation id, such as blank lines, belong to no conversation.
                if (!node.TryGetValue(QuestScriptHeaders.kHeaderConversationID, out id) || string.IsNullOrEmpty(id))
                    continue;

                Conversation c;
                // Grouping ignores case, so "c1" rows join "C1"; the id stored is the spelling
                // seen first.
                if (!m_byID.TryGetValue(id, out c))
                {
                    c = new Conversation();
                    c.conversationID = id;
                    m_byID.Add(id, c);
                }
                c.conversationNodes.Add(node);
            }
        }
    }
}
