/*
 * Asset data that refers by name to an icon texture, a room asset and overlay layers, plus
 * purchase info.
 */
using System.Collections.Generic;

public class OverlaySet : AssetData
{
	[DBValue(typeof(IconTexture), "What Icon does this use?", true)]	public string					m_IconTexture;
	[DBValue(typeof(RoomAsset))]										public string					m_EffectedRoom				= "<not set>";
	[DBValue(typeof(OverlayLayer))]										public List<string>				m_LayerAssetNames;
	
	public ShopItemInfo												m_PurchaseInfo;
}
