/*
 * Shows one friend in the contacts grid. SetUpProfile fills in the name, converts the friend's
 * outfit for the character spawner and loads the rank icon asynchronously. A click reported
 * through OnFriendSelected is passed to every registered callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TELNELIN;
using System;

public class FriendEntry : MonoBehaviour
{
	public TELNELIN.FriendInfo			 UserInfo           { get; private set; }
	private OutfitData				 m_outfitData;
	public OutfitData				 Outfit				{ get { return m_outfitData; } }
	[SerializeField] private Image   m_rankIcon         = null;
    [SerializeField] private RawImage m_thumbnail       = null;
    [SerializeField] private Text    m_contactName      = null;
	[SerializeField][DBValue(typeof(SpriteAsset), "", true)] private string[]  m_rankIcons = null;
	private Action<FriendEntry>		 onFriendSelected;

	public void SetUpProfile( TELNELIN.FriendInfo _userInfo )
	{
		UserInfo = _userInfo;
		m_outfitData = OutfitData.FromTELNELINData( UserInfo.outfit );
		m_contactName.text = UserInfo.player.name;

		// Spirit rank
		int socialStatus = UserInfo.wallet.spiritRank;
		// spiritRank indexes m_rankIcons directly, so it must lie within the array.
		AssetManager.GetObjectAsync<SpriteAsset>(m_rankIcons[socialStatus], delegate (SpriteAsset spriteAsset) {
			// The entry may have been destroyed, for example by ClearContacts, before the icon
			// loads; the Unity null check on this skips that case.
			if (this && m_rankIcon != null)
			{
				if (spriteAsset != null)
				{
					m_rankIcon.sprite = spriteAsset.icon;
				}
				else
				{
					Debug.LogError("ContactsEntry::SetUpProfile - Could not load Rank Icon \"" + m_rankIcons[socialStatus] + "\"!");
				}
			}
		});
	}

	public void OnFriendSelected()
	{
		if( onFriendSelected != null )
		{
			// The entry passes itself, which lets the panel read its UserInfo and Outfit.
			onFriendSelected( this );
		}
	}

	public void RegisterForOnFriendSelected( Action<FriendEntry> callback )
	{
		onFriendSelected += callback;
	}

	public void DeregisterForOnFriendSelected( Action<FriendEntry> callback )
	{
		onFriendSelected -= callback;
	}
}
