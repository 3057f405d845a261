using System;
using System.IO;
using Spine;
using UnityEngine;

/// <summary>
/// A skeleton in binary form: an int32 animation count, then each animation name as a
/// BinaryWriter string.
/// </summary>
[Serializable]
public class SpineSkeletonBinary
{
    public TextAsset file;

    public SkeletonData Convert()
    {
        SkeletonData skeletonData = new SkeletonData();
        using (BinaryReader reader = new BinaryReader(new MemoryStream(file.bytes)))
        {
            for (int count = reader.ReadInt32(); count > 0; --count)
                skeletonData.Animations.Add(new Spine.Animation { Name = reader.ReadString() });
        }
        return skeletonData;
    }
}
