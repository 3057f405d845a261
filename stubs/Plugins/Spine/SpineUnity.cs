// Stand-in for the skeletal-animation runtime's engine components (renderer, animation player, atlas asset):
// plain data holders, nothing is drawn or animated.
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class AtlasAsset : ScriptableObject
{
    Atlas m_atlas;

    public Atlas GetAtlas()
    {
        if (m_atlas == null) m_atlas = new Atlas();
        return m_atlas;
    }
}

public class SkeletonRenderer : MonoBehaviour
{
    public Skeleton skeleton;
    // Material name -> texture that replaces its main texture when drawn.
    public readonly Dictionary<string, Texture> overrideTextures = new Dictionary<string, Texture>();

    public void SetOverrideMaterialTex(string[] materialNames, RenderTexture outputTexture)
    {
        foreach (string materialName in materialNames) overrideTextures[materialName] = outputTexture;
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    // Name of the animation being played; null plays none.
    public string AnimationName { get; set; }
}
