using System;
using UnityEngine;

/// <summary>
/// The names of every asset of one type (see AssetManager.GetDatabase).
/// </summary>
public class EntityDatabase : AssetData
{
    public string[] entityList = new string[0];

    public bool Contains(string entityName)
    {
        return Array.IndexOf(entityList, entityName) >= 0;
    }
}
