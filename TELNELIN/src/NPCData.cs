/*
 * Extends PrefabAsset with a generic flag and string outfit and icon fields, each tagged with
 * DBValue and a type.
 */
using UnityEngine;

public class NPCData : PrefabAsset
{
    public bool genericCharacter;
    
    [DBValue(typeof(OutfitData))]
    public string outfit;
    
    [DBValue(typeof(IconTexture))]
    public string m_iconTexture;
}
