/// <summary>
/// Prefab asset holding a replace-all flag and a parallax set parent name.
/// </summary>
public class OverlayLayer : PrefabAsset
{
	public bool 					m_ReplaceAll						= false;
	public string					m_ParallaxSetParentName				= "<not set>";
}
