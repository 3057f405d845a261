using UnityEngine;

/// <summary>
/// One layer of a clothing item for the character composite: a primary and a highlight texture
/// drawn into targetRect of the 2048 atlas, tinted by the outfit colour of tintType. The textures
/// load on first use and Release drops them once they have been drawn.
/// </summary>
public class CustomizationTexture : AssetData
{
	/// <summary>
	/// Also the index into OutfitData.clothingColors, so the values must run from 0 without gaps.
	/// </summary>
	public enum TintType
	{
		NONE,
		Skin,
		Eyes,
		Mouth,
		Hair,
	}

	public TintType tintType;
	public Rect targetRect;
	public string primaryTexture;
	public string highlightTexture;

	private Texture2D m_Primary;
	private Texture2D m_Highlight;

	public Texture2D GetPrimaryTexture()
	{
		if (m_Primary == null)
		{
			m_Primary = Resources.Load<Texture2D>(primaryTexture);
		}
		return m_Primary;
	}

	public Texture2D GetHighlightTexture()
	{
		if (m_Highlight == null)
		{
			m_Highlight = Resources.Load<Texture2D>(highlightTexture);
		}
		return m_Highlight;
	}

	public void Release()
	{
		m_Primary = null;
		m_Highlight = null;
	}
}
