using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One colour category in the closet (skin, eyes, mouth, hair): a button that opens its swatch
/// panel. The closet fills Swatches with one toggle per colour.
/// </summary>
public class ColorSelector : MonoBehaviour
{
	public GameObject Swatches;
	public GameObject SelectorButton;

	[SerializeField]
	private Text m_Label;

	public void SetTintType(CustomizationTexture.TintType _tintType)
	{
		m_Label.text = Localizer.GetLocalizedString("$dressup_color_" + _tintType.ToString().ToLower());
	}
}
