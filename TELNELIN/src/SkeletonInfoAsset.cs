using System.Collections.Generic;
using Spine;
using UnityEngine;

/// <summary>
/// A skeleton dumped to an asset: its animation names, plus further dumps whose animations are
/// added after the main load (secondary animations).
/// </summary>
public class SkeletonInfoAsset : ScriptableObject
{
    public string[] animationNames = new string[0];
    public SkeletonInfoAsset[] secondaryAnimations = new SkeletonInfoAsset[0];

    /// <summary>
    /// Builds the skeleton data. Uses no engine calls, so it may run on a worker thread (threaded).
    /// </summary>
    public SkeletonData Convert(bool threaded)
    {
        SkeletonData skeletonData = new SkeletonData();
        foreach (string animationName in animationNames)
            skeletonData.Animations.Add(new Spine.Animation { Name = animationName });
        return skeletonData;
    }

    public void LoadSecondaryAnimations(ref SkeletonData skeletonData)
    {
        foreach (SkeletonInfoAsset secondary in secondaryAnimations)
        {
            if (secondary != null)
                skeletonData.Animations.AddRange(secondary.Convert(false).Animations);
        }
    }
}
