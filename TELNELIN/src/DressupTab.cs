/*
 * Drives one tab of the dress-up screen. The tab wraps a required Toggle and lets callers read or
 * set its on-state and its attention icon. Initialize shows the male or female icon. Static
 * helpers map a customization slot to its tab and list the tint types each tab offers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Toggle))]
public class DressupTab : MonoBehaviour
{
  /// <summary>
  /// Start and Face share 0, so Hair is 1, Shirts 2, Bottoms 3, Shoes 4, Other 5 and None 6; Outfit
  /// is another name for Shirts, value 2.
  /// </summary>
  public enum TabType
  {
    Start = 0,
    Face = 0,
    Hair,
    Shirts,
    Bottoms,
    Shoes,
    Other,
    None,
    // The tutorial's outfit step is done on the shirts tab.
    Outfit = Shirts,
  }

  [SerializeField]
  private TabType m_TabType = TabType.None;
  [SerializeField]
  private GameObject m_AttentionIcon;
  [SerializeField]
  private GameObject m_MaleIcon;
  [SerializeField]
  private GameObject m_FemaleIcon;

  /// <summary>
  /// Cached in Awake, so IsToggleOn needs Awake to have run first.
  /// </summary>
  private Toggle m_Toggle;

  public bool HasAttention
  {
    get
    {
      return m_AttentionIcon.activeSelf;
    }
    set
    {
      m_AttentionIcon.SetActive(value);
    }
  }

  public bool IsToggleOn
  {
    get
    {
      return m_Toggle.isOn;
    }
    set
    {
      m_Toggle.isOn = value;
    }
  }

  void Awake()
  {
    m_Toggle = GetComponent<Toggle>();
  }

  public void Initialize(bool _isMale)
  {
    m_MaleIcon.SetActive(_isMale);
    m_FemaleIcon.SetActive(!_isMale);
  }

  /// <summary>
  /// Any slot not listed maps to None.
  /// </summary>
  public static TabType GetItemTab(ItemData.CustomizationSlot _slot)
  {
    switch (_slot)
    {
      case ItemData.CustomizationSlot.Head:
      case ItemData.CustomizationSlot.Eyebrows:
      case ItemData.CustomizationSlot.Eyes:
      case ItemData.CustomizationSlot.EyeShadow:
      case ItemData.CustomizationSlot.EyeOutline:
      case ItemData.CustomizationSlot.Nose:
      case ItemData.CustomizationSlot.Mouth:
        return TabType.Face;
      case ItemData.CustomizationSlot.Hair:
        return TabType.Hair;
      case ItemData.CustomizationSlot.Jacket:
      case ItemData.CustomizationSlot.Shirt:
        return TabType.Shirts;
      case ItemData.CustomizationSlot.Pants:
      case ItemData.CustomizationSlot.Skirt:
        return TabType.Bottoms;
      case ItemData.CustomizationSlot.Shoes:
        return TabType.Shoes;
      case ItemData.CustomizationSlot.HairAccessory:
      case ItemData.CustomizationSlot.StockingAccessory:
      case ItemData.CustomizationSlot.Bracelet:
      case ItemData.CustomizationSlot.Earring:
      case ItemData.CustomizationSlot.Ring:
      case ItemData.CustomizationSlot.Purse:
      case ItemData.CustomizationSlot.Glasses:
      case ItemData.CustomizationSlot.NeckAccessory:
        return TabType.Other;
    }
    return TabType.None;
  }

  /// <summary>
  /// Returns a new list on each call. Only Face and Hair add entries: Face gives Skin and Eyes,
  /// plus Mouth when not male, so three tints for a female player. Any other tab returns an empty
  /// list.
  /// </summary>
  public static List<CustomizationTexture.TintType> GetTabTints(TabType _tab, bool _isMale)
  {
    List<CustomizationTexture.TintType> tints = new List<CustomizationTexture.TintType>();
    switch (_tab)
    {
      case TabType.Face:
        tints.Add(CustomizationTexture.TintType.Skin);
        tints.Add(CustomizationTexture.TintType.Eyes);
        if (!_isMale)
        {
          tints.Add(CustomizationTexture.TintType.Mouth);
        }
        break;
      case TabType.Hair:
        tints.Add(CustomizationTexture.TintType.Hair);
        break;
    }
    return tints;
  }
}
