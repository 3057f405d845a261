using System;
using UnityEngine;

/// <summary>
/// Base of the named asset records AssetManager loads (a ScriptableObject read from Resources).
/// </summary>
public class AssetData : ScriptableObject
{
}

public class PrefabAsset : AssetData
{
    public GameObject prefab;
}

/// <summary>
/// A text file as an asset; without a record of its own the text file of the same name is used.
/// </summary>
public class TextAssetAsset : AssetData
{
    public TextAsset sourceFile;
}

public class AudioClipAsset : AssetData
{
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
}

public class MusicClipAsset : AssetData
{
    public AudioClip clip;
    public float volume = 1f;
}
