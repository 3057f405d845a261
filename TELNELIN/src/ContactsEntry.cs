using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One NPC row in the contacts panel: the NPC's portrait and name. Clicking it reports the
/// relationship and the row's button to the panel.
/// </summary>
public class ContactsEntry : MonoBehaviour
{
	[SerializeField]
	private RawImage m_thumbnail;
	[SerializeField]
	private Text m_contactName;
	[SerializeField]
	private Color m_grayedOutColor = Color.gray;

	private NPCRelationship m_relationship;
	private Action<NPCRelationship, Button> onContactSelected;

	// The NPC's name as the relationship knows it (not localised), for matching entries.
	public string ContactName { get; private set; }

	public void SetUpProfile(NPCRelationship _relationship)
	{
		m_relationship = _relationship;
		ContactName = _relationship.NPCName;
		m_contactName.text = MainUI.GetLocalizedNPCName(_relationship.NPCName);
		LoadPortrait(_relationship.relationshipAsset.m_VALNEBEXTextAvatar);
	}

	// A missing portrait falls back to the generic one.
	void LoadPortrait(string _iconName)
	{
		AssetManager.GetObjectAsync<IconTexture>(_iconName, (IconTexture _icon) =>
		{
			if (!this)
			{
				return;
			}

			if (_icon != null)
			{
				m_thumbnail.texture = _icon.icon;
			}
			else if (_iconName != NewFriendFlyout.kDefaultIcon)
			{
				LoadPortrait(NewFriendFlyout.kDefaultIcon);
			}
		});
	}

	public void OnContactSelected()
	{
		if (onContactSelected != null)
		{
			onContactSelected(m_relationship, GetComponent<Button>());
		}
	}

	// Shown gray when the NPC takes no part in the current social quest.
	public void GrayOutElements(bool _grayOut)
	{
		Color color = _grayOut ? m_grayedOutColor : Color.white;
		m_thumbnail.color = color;
		m_contactName.color = color;
	}

	public void RegisterForOnContactSelected(Action<NPCRelationship, Button> callback)
	{
		onContactSelected += callback;
	}

	public void DeregisterForOnContactSelected(Action<NPCRelationship, Button> callback)
	{
		onContactSelected -= callback;
	}
}
