// Stand-in for the word-filter plugin: a text is clean unless one of its words (case-insensitive, whole words)
// is on the list read from the data folder's "languageFilter" text (one word a line). No list: everything is clean.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class LanguageFilter : MonoBehaviour
{
    public const string kWordListName = "languageFilter";

    HashSet<string> m_words;

    public bool IsTextStringClean(string text)
    {
        if (m_words == null)
        {
            m_words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            TextAsset list = Resources.Load<TextAsset>(kWordListName);
            if (list != null)
                foreach (string line in list.text.Split('\n'))
                    if (line.Trim().Length > 0) m_words.Add(line.Trim());
        }
        foreach (Match word in Regex.Matches(text ?? string.Empty, @"\w+"))
            if (m_words.Contains(word.Value)) return false;
        return true;
    }
}
