using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fonts used to show one language.
/// </summary>
public class LanguageData : AssetData
{
    public List<Font> fonts = new List<Font>();
}
