using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One furniture piece or overlay in the dorm menu: its icon, and its price while it is locked.
/// </summary>
public class DormGridItem : MonoBehaviour
{
	[SerializeField]
	private RawImage m_Icon;
	[SerializeField]
	private GameObject m_PricePanel;
	[SerializeField]
	private Image m_GemsIcon;
	[SerializeField]
	private Image m_CoinsIcon;
	[SerializeField]
	private Text m_PriceText;

	public void Initialize(ShopItemInfo _purchaseInfo, bool _isLocked)
	{
		AssetManager.GetObjectAsync<IconTexture>(_purchaseInfo.iconTexture, (IconTexture _icon) =>
		{
			if (this && _icon != null)
			{
				m_Icon.texture = _icon.icon;
			}
		});

		m_GemsIcon.gameObject.SetActive(_purchaseInfo.costGems > 0);
		m_CoinsIcon.gameObject.SetActive(_purchaseInfo.costCoins > 0);
		// As on the colour swatches, a price in both currencies shows the gems amount.
		m_PriceText.text = _purchaseInfo.costGems > 0 ? _purchaseInfo.costGems.ToString() : _purchaseInfo.costCoins.ToString();
		m_PricePanel.SetActive(_isLocked);
	}

	public void Unlock()
	{
		m_PricePanel.SetActive(false);
	}
}
