/*
 * VideoFreeItemAsset is a data record describing a free item offered for a video.
 * VideoFreeItemObject fills its icon, amount and cost labels from such a record. It keeps the
 * category, the numeric amount and the location, then logs an analytics event. On click it logs
 * again and asks the advertisement interface manager to show an offer built from those stored
 * values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class VideoFreeItemAsset : AssetData
{
	public PurchasableItemCategory m_Category;

	[DBValue(typeof(SpriteAsset), "", true)]
	public string m_itemIcon;

	public string m_ItemAmount = string.Empty;

	public string m_ItemCost = string.Empty;
}
public class VideoFreeItemObject : MonoBehaviour
{
	[SerializeField]
	private Image m_itemIcon;

	[SerializeField]
	private Text m_itemAmount;

	[SerializeField]
	private Text m_itemCost;

	[SerializeField]
	private PurchasableItemCategory m_AdCategory;

	private RewardAdUnitManager.AdRewardAdLocations m_AdLocation = RewardAdUnitManager.AdRewardAdLocations.Store;

	private int m_CurrencyToReward;

	public void Initialize(VideoFreeItemAsset videoItemAsset, RewardAdUnitManager.AdRewardAdLocations location = RewardAdUnitManager.AdRewardAdLocations.Store)
	{
		if (m_itemIcon)
		{
			// The icon loads asynchronously, and the sprite changes only if the asset is found.
			AssetManager.GetObjectAsync<SpriteAsset>(videoItemAsset.m_itemIcon, delegate (SpriteAsset iconAsset)
			{
				if (iconAsset != null)
				{
					m_itemIcon.sprite = iconAsset.icon;
					m_itemIcon.SetAllDirty();
				}
			});
		}
		if ((bool)m_itemAmount)
		{
			// The amount is shown with a plus sign, so "50" becomes "+50".
			m_itemAmount.text = $"+{videoItemAsset.m_ItemAmount}";
		}
		if ((bool)m_itemCost)
		{
			m_itemCost.text = Localizer.GetLocalizedString(videoItemAsset.m_ItemCost);
		}
		// Ignore set in the inspector means the asset's category is used, while any other
		// inspector value wins over the asset.
		if (m_AdCategory == PurchasableItemCategory.Ignore)
		{
			m_AdCategory = videoItemAsset.m_Category;
		}
		// A non-numeric amount leaves the reward at 0, because TryParse writes 0 when it fails.
		int.TryParse(videoItemAsset.m_ItemAmount, out m_CurrencyToReward);
		m_AdLocation = location;
		AnalyticsLogger.LogAdAction_TriggerAchieved(m_AdLocation.ToString(), "completed_tutorial");
	}

	public void OnClicked()
	{
		AnalyticsLogger.LogAdAction_OfferExtended(m_AdLocation.ToString());
		AdvertismentUserInterfaceManager.instance.CreateOfferMessage(m_AdCategory, m_AdLocation, m_CurrencyToReward);
	}
}
