/*
 * Fills a character's social-quest reward panel with one row per tier, using the reward database
 * and the contact's current social tier, then shows it. Initialize sets each row's checkmark,
 * reward images, amounts and tint, then activates the object. Activation runs OnEnable, which
 * raises the display flag and plays the open sound; OnClosePressed clears the flag and hides the
 * panel. Clothing icons load asynchronously, so column 0 of a row can change after Initialize
 * returns.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using TELNELIN;

public class SocialQuestCharacterInfoPanel : MonoBehaviour
{
	/// <summary>
	/// Index into the per-tier clothing-reward array: slot 0 is used for male players and slot 1
	/// for female players.
	/// </summary>
	public const int M_CLOTHING_INDEX = 0;
	public const int F_CLOTHING_INDEX = 1;

	[Serializable]
	public struct SocialTierUserInterfaceRow
	{
		public Image      m_TierIcon;
		public Image      m_CheckmarkIcon;

		public RawImage[] m_RewardImageColumns;
		public Image[]    m_RewardTimesImageColumns;
		public Text[]     m_RewardTextColumns;
	}
	[SerializeField]
	private SocialTierUserInterfaceRow[] m_RewardTierRows;
	[SerializeField]
	private Text   m_HeaderName;
	[SerializeField]
	private Sprite m_CheckmarkTierComplete;
	[SerializeField]
	private Sprite m_CheckmarkTierIncomplete;
	[SerializeField]
	private Texture2D[] m_RewardImagesPerColumn;

	private bool m_IsDisplaying = false;

	public bool IsDisplaying
	{
		get { return m_IsDisplaying; }
	}


	public void Initialize( SocialRewardDatabase socialDataBase, string characterName )
	{
		int contactTier = MainUI.instance.CurrentContactSocialTier;
		for( int iTier = 0; iTier < m_RewardTierRows.Length; ++iTier )
		{
			// A tier counts as complete only when its zero-based index is below contactTier - 1;
			// with contactTier 3, rows 0 and 1 are complete and rows 2 onward are incomplete.
			Sprite checkmarkSprite = (iTier < contactTier - 1) ? m_CheckmarkTierComplete : m_CheckmarkTierIncomplete;

			m_HeaderName.text                               = characterName;
			m_RewardTierRows[iTier].m_CheckmarkIcon.sprite  = checkmarkSprite;
			SocialRewardDatabase.SocialTiers tierReward     = SocialQuestManager.RewardDatabase.GetRewardTier(iTier);


			// The database numbers tiers from one, hence iTier + 1; an empty array puts the
			// default texture for column 0 in place instead.
			string[] clothingRewardRows = socialDataBase.GetClothingRewards(characterName, iTier + 1, false);
			if(clothingRewardRows.Length > 0)
			{
				string rewardName = (TELNELINGateway.instance.IsPlayerMale()) ? clothingRewardRows[M_CLOTHING_INDEX] : clothingRewardRows[F_CLOTHING_INDEX];
				GetClothingTextureFromName(rewardName, m_RewardTierRows[iTier].m_RewardImageColumns[0]);
			}
			else
			{
				m_RewardTierRows[iTier].m_RewardImageColumns[0].texture = m_RewardImagesPerColumn[0];
			}

			m_RewardTierRows[iTier].m_RewardImageColumns[1].texture	       = m_RewardImagesPerColumn[1];
			m_RewardTierRows[iTier].m_RewardImageColumns[2].texture	       = m_RewardImagesPerColumn[2];

			// A zero hard-currency reward blanks both the amount text and its multiplier image,
			// while energy and spirit amounts always show, even at zero.
			m_RewardTierRows[iTier].m_RewardTextColumns[0].text	           = (tierReward.hardCurrencyReward > 0) ? tierReward.hardCurrencyReward.ToString() : string.Empty;
			m_RewardTierRows[iTier].m_RewardTimesImageColumns[0].color     = (tierReward.hardCurrencyReward > 0) ? Color.black : Color.clear;
			m_RewardTierRows[iTier].m_RewardTextColumns[1].text	           = tierReward.energyReward.ToString();
			m_RewardTierRows[iTier].m_RewardTextColumns[2].text	           = tierReward.spiritReward.ToString();
			
			// finally update the colors
			if( checkmarkSprite == m_CheckmarkTierIncomplete )
			{
				m_RewardTierRows[iTier].m_TierIcon.color = Color.gray;
				for( int iReward = 0; iReward < m_RewardTierRows[iTier].m_RewardImageColumns.Length; ++iReward )
				{
					m_RewardTierRows[iTier].m_RewardImageColumns[iReward].color = Color.gray;
				}
			}
			else
			{
				m_RewardTierRows[iTier].m_TierIcon.color = Color.white;
				for( int iReward = 0; iReward < m_RewardTierRows[iTier].m_RewardImageColumns.Length; ++iReward )
				{
					m_RewardTierRows[iTier].m_RewardImageColumns[iReward].color = Color.white;
				}
			}
		}

		// Activation is what triggers OnEnable, which sets the display flag.
		gameObject.SetActive(true);
	}

	public void OnClosePressed()
	{
		SoundPlayer.instance.PlaySound("window_fly_down");
		SoundPlayer.instance.PlaySound("menu_button_forward");
		m_IsDisplaying = false;
		gameObject.SetActive(false);
	}

	private void GetClothingTextureFromName(string clothingName, RawImage imageToSet)
	{
		// Looks up "shopIcon_" plus the clothing name in the icon database; a missing entry logs
		// an error and loads "portrait_generic" instead.
		EntityDatabase iconDatabase = AssetManager.GetDatabase<IconTexture>();

		if(ListUtils.Contains(iconDatabase.entityList, "shopIcon_"+clothingName))
		{
			FetchCharacterIcon("shopIcon_"+clothingName, imageToSet);
		}
		else
		{
			Debug.LogError("[SocialQuestCharacterInfoPanel::GetClothingSpriteFromName] - No Icon for \""+clothingName+"\" exists!  Using default icon.");
			FetchCharacterIcon("portrait_generic", imageToSet);
		}
	}

	private void FetchCharacterIcon(string iconName, RawImage imageToSet)
	{
		// The callback runs later, so the image is checked again because it may have been
		// destroyed in the meantime; a null icon starts a second load of "portrait_generic".
		AssetManager.GetObjectAsync<IconTexture>(iconName, delegate( IconTexture icon )
		{
			if(icon != null)
			{
				if(imageToSet)
				{
					imageToSet.texture = icon.icon;
				}
			}
			else
			{
				Debug.LogErrorFormat("[SocialQuestCharacterInfoPanel::FetchCharacterIcon] - \"{0}\" doesn't exist!  Using default icon.", iconName);
				FetchCharacterIcon("portrait_generic", imageToSet);
			}
		});
	}

	void OnEnable()
	{
		m_IsDisplaying = true;

		SoundPlayer.instance.PlaySound("window_fly_up");
	}	      
}
