using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Display strings from the string table "StringTable", read with CSV: the first column holds the
/// key, then one column per language named as SystemLanguage ("English", "German", ...). The
/// system language is used, then English; a key with no text comes back as given.
/// </summary>
public static class Localizer
{
    private const string kStringTable = "StringTable";
    private const string kFallbackLanguage = "English";

    private static CSV m_table;

    public static bool IsReady()
    {
        return Table != null;
    }

    public static string GetLocalizedString(string key)
    {
        if (string.IsNullOrEmpty(key) || Table == null)
            return key;

        string text;
        foreach (string language in new[] { Application.systemLanguage.ToString(), kFallbackLanguage })
        {
            Dictionary<string, string> column = m_table.GetDictionary(language);
            if (column != null && column.TryGetValue(key, out text) && !string.IsNullOrEmpty(text))
                return text;
        }
        return key;
    }

    /// <summary>
    /// The fonts of a language, from the asset "{language}LanguageData"; null if there is none.
    /// </summary>
    public static LanguageData GetLanguage(string languageName)
    {
        return AssetManager.GetObject<LanguageData>(languageName + "LanguageData");
    }

    private static CSV Table
    {
        get
        {
            if (m_table == null)
            {
                TextAssetAsset asset = AssetManager.GetObject<TextAssetAsset>(kStringTable);
                if (asset != null && asset.sourceFile != null)
                    m_table = new CSV(asset.sourceFile.text);
            }
            return m_table;
        }
    }
}
