/*
 * A static registry of dialog trees per speaker, keyed case-insensitively. Pushing replaces any
 * tree with the same conversation id and appends the new one, so each list is in push order.
 * Popping removes by conversation id. A push always sends "Dialog Changed", while a pop sends it
 * only when something was removed. Lookups score every enabled tree with Match and keep the best.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The conversations each character (by speaker id) currently offers. Changes send "Dialog Changed".
/// </summary>
public static class CharacterDialog
{
    /// <summary>
    /// Speaker ids are compared ignoring case, so "Bob" and "BOB" share one list.
    /// </summary>
    private static Dictionary<string, List<DialogTree>> m_dialogs = new Dictionary<string, List<DialogTree>>(StringComparer.InvariantCultureIgnoreCase);

    /// <summary>
    /// The enabled dialog whose requirements the parameters meet, preferring the most specific and
    /// then the latest pushed; null if none.
    /// </summary>
    public static DialogTree GetBestDialogMatch(string dialogId, Dictionary<string, string> parameters)
    {
        List<DialogTree> dialogs;
        // A null id returns null rather than reaching TryGetValue, which would throw on a null
        // key.
        if (dialogId == null || !m_dialogs.TryGetValue(dialogId, out dialogs))
            return null;

        DialogTree best = null;
        int bestScore = -1;
        foreach (DialogTree dialog in dialogs)
        {
            // Disabled trees score -1 and so are never chosen; a negative score from Match also
            // means no match.
            int score = dialog.enabled ? dialog.Match(parameters) : -1;
            // Ties go to the later tree: with scores 1, 3, 3 the third is returned.
            if (score >= 0 && score >= bestScore)
            {
                best = dialog;
                bestScore = score;
            }
        }
        return best;
    }

    public static void PushCharacterDialog(string speaker, DialogTree newDialog)
    {
        List<DialogTree> dialogs;
        if (!m_dialogs.TryGetValue(speaker, out dialogs))
        {
            dialogs = new List<DialogTree>();
            m_dialogs.Add(speaker, dialogs);
        }
        // Drops any older copy of the conversation, so each id appears at most once and a re-push
        // moves it to the end.
        dialogs.RemoveAll(x => string.Equals(x.conversationID, newDialog.conversationID, StringComparison.InvariantCultureIgnoreCase));
        dialogs.Add(newDialog);

        MessageCenter.PushMessage("Dialog Changed");
    }

    public static void PopCharacterDialog(string speaker, string conversationID)
    {
        List<DialogTree> dialogs;
        // An unknown speaker, or an id not in the list, sends no message.
        if (m_dialogs.TryGetValue(speaker, out dialogs) &&
            dialogs.RemoveAll(x => string.Equals(x.conversationID, conversationID, StringComparison.InvariantCultureIgnoreCase)) > 0)
        {
            MessageCenter.PushMessage("Dialog Changed");
        }
    }

    public static void Reset()
    {
        // Clears everything without sending "Dialog Changed".
        m_dialogs.Clear();
    }
}
