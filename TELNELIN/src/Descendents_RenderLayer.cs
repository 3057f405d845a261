using UnityEngine;

/// <summary>
/// Marks a renderer that keeps its own sorting layer and order; ParallaxSet skips it when it
/// layers the renderers of its set.
/// </summary>
public class Descendents_RenderLayer : MonoBehaviour
{
}
