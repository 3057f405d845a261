/*
 * Configures one color swatch's price display from its shop entry. The price panel, icons and text
 * show only when the clothing manager reports the color locked and either cost is above zero;
 * otherwise all four are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorSelectorSwatch : MonoBehaviour {
  [SerializeField]
  private GameObject m_PricePanel;
  [SerializeField]
  private Image m_GemsIcon;
  [SerializeField]
  private Image m_CoinsIcon;
  [SerializeField]
  private Text m_PriceText;

  public void Initialize(ShopItemInfo _purchaseInfo) {
    bool showPrice = World.instance.clothingManager.IsColorLocked(_purchaseInfo.uniqueID)
        && (_purchaseInfo.costCoins > 0 || _purchaseInfo.costGems > 0);

    if (showPrice) {
      m_PricePanel.SetActive(true);
      m_GemsIcon.gameObject.SetActive(_purchaseInfo.costGems > 0);
      m_CoinsIcon.gameObject.SetActive(_purchaseInfo.costCoins > 0);
      m_PriceText.gameObject.SetActive(true);
      // Gems take precedence: with costGems 5 and costCoins 100, both icons show but the text
      // reads 5.
      m_PriceText.text = _purchaseInfo.costGems > 0 ? _purchaseInfo.costGems.ToString() : _purchaseInfo.costCoins.ToString();
    } else {
      m_PricePanel.SetActive(false);
      m_GemsIcon.gameObject.SetActive(false);
      m_CoinsIcon.gameObject.SetActive(false);
      m_PriceText.gameObject.SetActive(false);
    }
  }
}
