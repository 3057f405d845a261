/*
 * Runs the hub's relationship panel, which switches between a contacts list, a friends list and a
 * social pane. Enabling the panel opens the contacts view and disabling it closes the view. Every
 * switch goes through ProcessSubPanelChange, which destroys the old entries and builds the new
 * ones under m_gridPanelRoot. A click on an entry comes back through OnContactSelected or
 * OnFriendSelected, which record the selection and spawn that character through the CharacterSpawn
 * on m_contactsSpawner. The attention marker lights when a newly met NPC adds a contact, which
 * works only after Initialize has registered OnNPCMet, and it is cleared when the contacts view is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TELNELIN;

/// <summary>
/// Displays the relationship panel for the hub area.
/// </summary>
public class ContactsPanel : UIPanel
{
	/// <summary>
	/// Closed has no view of its own, so switching to it only clears the old entries.
	/// </summary>
	private enum SubPanel
	{
		Contacts,
		Friends,
		Social,
		Closed
	}

	// Constants.
	private const SubPanel kStartSubPanel = SubPanel.Contacts;
	/// <summary>
	/// Sound key played by the Facebook and Game Center button handlers.
	/// </summary>
	private const string kSelectSound = "menu_select";

	// Privates.
	private object m_currentlySelectedContact = null;
	/// <summary>
	/// Button tinted with m_currentlySelectedColor for the chosen contact; the field above holds
	/// the chosen item as an object because it can be an NPCRelationship or a FriendEntry.
	/// </summary>
	private Button m_currentlySelectedButton = null;

	// Serialized.
	[SerializeField] private GameObject m_socialAppsButton          = null;
	[SerializeField] private Text m_facebookText                    = null;
	[SerializeField] private GameObject m_contactsRef               = null;
	[SerializeField] private GameObject m_friendsRef                = null;
	[SerializeField] private GameObject m_contactsPaneRoot          = null;
	[SerializeField] private Transform m_gridPanelRoot              = null;
	[SerializeField] private GameObject m_socialPaneRoot            = null;
	[SerializeField] private GameObject m_paperDollRoot             = null;
	[SerializeField] private GameObject m_paperDollSpawner          = null;
	[SerializeField] private GameObject m_contactsSpawner           = null;
	/// <summary>
	/// The marker's active state is the attention flag itself; no separate bool is kept.
	/// </summary>
	[SerializeField] private GameObject m_attentionMarker           = null;
	private List<ContactsEntry> m_npcContacts                       = new List<ContactsEntry>();
	private List<FriendEntry> m_friends                             = new List<FriendEntry>();
	/// <summary>
	/// Starts as Closed, so the first switch from OnEnable counts as a change and builds the
	/// contacts list.
	/// </summary>
	private SubPanel m_currentSubPanel                              = SubPanel.Closed;
	/// <summary>
	/// Defaults to a light grey (0.7 on each channel).
	/// </summary>
	[SerializeField] private Color m_currentlySelectedColor 		= new Color( 0.7f, 0.7f, 0.7f );

	/// <summary>
	/// Does the relationship panel have attention?
	/// </summary>
	public bool HasAttention
	{
		// Panel attention only mirrors contact attention.
		get { return ContactHasAttention; }
	}

	/// <summary>
	/// Indicates if the contact has actions to show.
	/// </summary>
	public bool ContactHasAttention
	{
		get 
		{ 
			if( m_attentionMarker == null )
			{
				return false;
			}
			return m_attentionMarker.activeSelf; 
		}
		set 
		{
			if ( m_attentionMarker == null )
			{
				return;
			}
			m_attentionMarker.SetActive( value );
			// The message carries the marker state just set; with no marker, nothing is sent.
			SendAttentionChangeMessage( HasAttention );
		}
	}

	/// <summary>
	/// Due to the enumerator of contacts, it's entirely possible that we can unlock a new contact directly after (or during).
	/// So this is a validation method we call a tad bit before we finally open the menu.
	/// </summary>
	public void CheckForContactEntryRepopulation()
	{
		// ClearContacts also clears the selection, so the repopulated list selects its first entry
		// again.
		if ( m_currentSubPanel == SubPanel.Contacts )
		{
			ClearContacts( );
			PopulateContactsList( );
		}
	}

	protected void OnDestroy()
	{
		// Pairs with the registration in Initialize.
		RelationshipManager.instance.DeregisterForNPCMetCallback( OnNPCMet );
	}

	protected void OnEnable()
	{
		m_socialAppsButton.SetActive( false );
		// The friend template is hidden so it is not shown itself; each clone is activated in
		// PopulateFriendsList.
		m_friendsRef.SetActive( false );
		SwitchSubPanel( SubPanel.Contacts );
		m_paperDollRoot.SetActive( true );
		// The paper doll spawner and the contacts spawner are swapped while the panel is open and
		// swapped back in OnDisable.
		m_paperDollSpawner.SetActive( false );
		m_contactsSpawner.SetActive( true );
		OnOpened();
	}

	protected void OnDisable()
	{
		// Leaving Contacts clears attention, destroys all entries and despawns the shown
		// character.
		SwitchSubPanel( SubPanel.Closed );
		m_paperDollRoot.SetActive( false );
		m_paperDollSpawner.SetActive( true );
		m_contactsSpawner.SetActive( false );
	}

	private void SetupFacebookText()
	{
		if( m_facebookText != null )
		{
		}
		
	}

	private void PopulateContactsList()
	{
		if( RelationshipManager.instance != null )
		{
			List<NPCRelationship> Contacts = RelationshipManager.instance.GetContacts();
			for( int index = 0; index < Contacts.Count; ++index )
			{
				// SocialQuest filter.
				if ( MainUI.instance.IsSocialButtonPressed && false == SocialQuestManager.RewardDatabase.IsCharacterInDatabase(Contacts[index].NPCName) )
				{
					continue;
				}

				// SetParent keeps the world transform by default, so localScale is reset to one
				// after parenting to undo the scale adjustment under the grid.
				GameObject NewContact = (GameObject) Instantiate( m_contactsRef, Vector3.zero, Quaternion.identity );
				ContactsEntry NewContactEntry = NewContact.GetComponent<ContactsEntry>();
				NewContactEntry.SetUpProfile( Contacts[ index ] );
				NewContact.transform.SetParent( m_gridPanelRoot );
				NewContact.transform.localScale = Vector3.one;
				// Clicks on the entry come back to OnContactSelected here, and ClearContacts
				// removes this callback.
				NewContactEntry.RegisterForOnContactSelected( OnContactSelected );
				m_npcContacts.Add( NewContactEntry );
			}

			// We don't actually have to think about reselecting our glorious friend since our choices are stored as object inside
			// the menu as soon as you've made a choice.
			// ALSO : Make sure that our contact isn't showing anything at this point!
			if( m_npcContacts.Count > 0 && m_currentlySelectedContact == null )
			{
				// Auto-selection happens only when nothing is selected.
				m_npcContacts[ 0 ].OnContactSelected();
			}
		}
	}

	/// <summary>
	/// Asks the gateway for the player's friends, then for each friend's outfit and wallet; a friend is
	/// listed, as the contacts are, once both have come.
	/// </summary>
	private void PopulateFriendsList()
	{
		// The requests are chained, and an entry is created only when its wallet reply arrives.
		// The list therefore follows reply order, and a friend whose outfit or wallet reply never
		// comes gets no entry. info is declared inside the loop, so each friend's callbacks fill
		// their own FriendInfo.
		TELNELINGateway.instance.GetFriends( delegate( TELNELIN.Model.PlayerList _friends )
		{
			foreach( TELNELIN.Model.Player player in _friends.players )
			{
				FriendInfo info = new FriendInfo();
				info.player = player;
				TELNELINGateway.instance.GetFriendOutfit( player.uuid, delegate( TELNELIN.Model.CurrentOutFit _outfit )
				{
					info.outfit = _outfit;
					TELNELINGateway.instance.GetFriendWallet( player.uuid, delegate( TELNELIN.Model.Wallet _wallet )
					{
						info.wallet = _wallet;
						GameObject NewFriend = (GameObject) Instantiate( m_friendsRef, Vector3.zero, Quaternion.identity );
						// A clone of the hidden template starts inactive, so it is activated here.
						NewFriend.SetActive( true );
						FriendEntry NewFriendEntry = NewFriend.GetComponent<FriendEntry>();
						NewFriendEntry.SetUpProfile( info );
						NewFriend.transform.SetParent( m_gridPanelRoot );
						NewFriend.transform.localScale = Vector3.one;
						NewFriendEntry.RegisterForOnFriendSelected( OnFriendSelected );
						m_friends.Add( NewFriendEntry );
					}, null );
				}, null );
			}
		}, null );
	}

	/// <summary>
	/// Both lists are cleared whichever view is open, so a single call empties the grid before any
	/// switch.
	/// </summary>
	private void ClearContacts()
	{
		for( int index = 0; index < m_npcContacts.Count; ++index )
		{
			m_npcContacts[ index ].DeregisterForOnContactSelected( OnContactSelected );
			Destroy( m_npcContacts[ index ].gameObject );
		}

		m_npcContacts.Clear();

		for( int index = 0; index < m_friends.Count; ++index )
		{
			m_friends[ index ].DeregisterForOnFriendSelected( OnFriendSelected );
			Destroy( m_friends[ index ].gameObject );
		}

		m_friends.Clear();
		m_currentlySelectedContact = null;
		// The selection was reset above, so no character stays on show.
		m_contactsSpawner.GetComponent<CharacterSpawn>().DespawnCharacter();
	}

	private void ShowContacts()
	{
		// Showing the list counts as seeing the new contacts, so the marker is cleared.
		ContactHasAttention = false;
		m_contactsPaneRoot.SetActive( true );
		m_socialPaneRoot.SetActive( false );
		PopulateContactsList();
	}

	private void ShowFriends()
	{
		m_contactsPaneRoot.SetActive( true );
		m_socialPaneRoot.SetActive( false );
		PopulateFriendsList();
	}

	private void ShowSocial()
	{
		// The social view hides the grid pane rather than filling it.
		m_contactsPaneRoot.SetActive( false );
		m_socialPaneRoot.SetActive( true );
		SetupFacebookText();
	}

	private void SwitchSubPanel( SubPanel _newSubPanel )
	{
		ProcessSubPanelChange( _newSubPanel );
	}

	/// <summary>
	/// For example, enabling from Closed to Contacts clears the grid, clears attention and
	/// populates the list. Disabling from Contacts to Closed clears attention and the grid and
	/// shows nothing. Reselecting Contacts while already on it only clears attention and keeps the
	/// entries.
	/// </summary>
	private void ProcessSubPanelChange( SubPanel _newSubPanel )
	{
		if( m_currentSubPanel == _newSubPanel )
		{
			if( m_currentSubPanel == SubPanel.Contacts )
			{
				ContactHasAttention = false;
			}
		}
		else if( m_currentSubPanel != _newSubPanel )
		{
			if( m_currentSubPanel == SubPanel.Contacts )
			{
				// RemoveAllNPCAttention reads m_currentSubPanel, which still holds the old panel
				// at this point.
				RemoveAllNPCAttention();
			}
			else if( m_currentSubPanel == SubPanel.Closed )
			{
				RemoveAllNPCAttention();
			}

			ClearContacts();
			switch( _newSubPanel )
			{
				case SubPanel.Contacts:
					ShowContacts();
					break;
				case SubPanel.Friends:
					ShowFriends();
					break;
				case SubPanel.Social:
					ShowSocial();
					break;
			}
		}

		// The new panel is recorded only after the Show call, so during that call
		// m_currentSubPanel still holds the old panel.
		m_currentSubPanel = _newSubPanel;
	}

	private void RemoveAllNPCAttention()
	{
		if( m_currentSubPanel == SubPanel.Contacts )
		{
			ContactHasAttention = false;
		}
	}

	private void OnNPCMet( NPCRelationship _npcRelationship )
	{
		// Only relationships whose asset sets addContact light the marker.
		if( _npcRelationship.relationshipAsset.addContact )
		{
			ContactHasAttention = true;
		}
	}

	/// <summary>
	/// Must be called for OnNPCMet to receive anything.
	/// </summary>
	public void Initialize()
	{
		RelationshipManager.instance.RegisterForNPCMetCallback( OnNPCMet );
	}

	public void OnContactsPressed()
	{
		SwitchSubPanel( SubPanel.Contacts );
	}

	public void OnFriendsPressed()
	{
		SwitchSubPanel( SubPanel.Friends );
	}

	public void OnSocialPressed()
	{
		SwitchSubPanel( SubPanel.Social );
	}

	public void OnFacebookSelected()
	{
		SoundPlayer.instance.PlayModalSound( kSelectSound, 1f, 1f );
	}

	public void OnGameCenterSelected()
	{
		SocialInitializer.instance.AuthenticateGameCenter();

		SoundPlayer.instance.PlayModalSound( kSelectSound, 1f, 1f );
	}

	public void OnFacebookLogin( bool _isLoggedIn )
	{
		SetupFacebookText();
	}

	public string GetCurrentContact()
	{
		if( m_currentlySelectedContact != null )
		{
			// Expects the selection to be an NPCRelationship, as stored by OnContactSelected.
			NPCRelationship CallingCharacter = ( NPCRelationship ) m_currentlySelectedContact;
			return CallingCharacter.NPCName;
		}

		return string.Empty;
	}

	public int GetCurrentContactTier()
	{
		if ( m_currentlySelectedContact != null )
		{
			NPCRelationship CallingCharacter = (NPCRelationship)m_currentlySelectedContact;
			return CallingCharacter.currentTier;
		}

		// Returns tier 1 when nothing is selected.
		return 1;
	}

	private void OnContactSelected( NPCRelationship relationship, Button selectedButton )
	{
		// This is a reference comparison against the stored object, so clicking the current
		// contact again does nothing.
		if( relationship != m_currentlySelectedContact )
		{
			ColorBlock Colors;
			if ( m_currentlySelectedButton )
			{
				Colors = m_currentlySelectedButton.colors;
				Colors.normalColor = Color.white;
				Colors.highlightedColor = Color.white;
				m_currentlySelectedButton.colors = Colors;
			}

			m_currentlySelectedButton = selectedButton;

			if ( m_currentlySelectedButton )
			{
				Colors = m_currentlySelectedButton.colors;
				Colors.normalColor = m_currentlySelectedColor;
				Colors.highlightedColor = m_currentlySelectedColor;
				m_currentlySelectedButton.colors = Colors;
			}

			// Tint the previously selected Contact entry back to normal.
			if (m_currentlySelectedContact != null) 
			{
				NPCRelationship currentRelation = (NPCRelationship)m_currentlySelectedContact;
				// The entry is matched by NPC name, ignoring case.
				ContactsEntry lastSelectedContactGO = m_npcContacts.Find(x => currentRelation.NPCName.Equals(x.ContactName, StringComparison.InvariantCultureIgnoreCase));
				lastSelectedContactGO.GrayOutElements(false);
			}

			// Set Color to gray if This character is not a part of the current social quest.
			if (MainUI.instance.IsSocialButtonPressed)
			{
				ContactsEntry selectedContactGO = m_npcContacts.Find(x => relationship.NPCName.Equals(x.ContactName, StringComparison.InvariantCultureIgnoreCase));
				selectedContactGO.GrayOutElements(!SocialQuestManager.RewardDatabase.IsCharacterInDatabase(selectedContactGO.ContactName));
			}

			m_currentlySelectedContact = relationship;
			// The character is spawned by NPCDataID with no outfit, unlike friends, which pass
			// their own outfit.
			m_contactsSpawner.GetComponent<CharacterSpawn>().ForceSpawnSpecificCharacter( relationship.NPCDataID, null );
		}
	}



	private void OnFriendSelected( FriendEntry friend )
	{
		if( friend != m_currentlySelectedContact )
		{
			m_currentlySelectedContact = friend;

			// A friend with no outfit is still recorded as selected, but the character already
			// shown stays.
			if( friend.Outfit != null )
			{
				// Only the exact string "Male" picks the male model; any other value picks the
				// female one.
				if( friend.UserInfo.player.gender == "Male" )
				{
					m_contactsSpawner.GetComponent<CharacterSpawn>().ForceSpawnSpecificCharacter( "FRIEND_MALE", friend.Outfit );
				}
				else
				{
					m_contactsSpawner.GetComponent<CharacterSpawn>().ForceSpawnSpecificCharacter( "FRIEND_FEMALE", friend.Outfit );
				}
			}
		}
	}

	/// <summary>
	/// Static, so it can push the message without an instance.
	/// </summary>
	public static void SendAttentionChangeMessage( bool _hasAttention )
	{
		Message ContactsPanelChange = new Message( "Contacts Panel Attention Change" );
		ContactsPanelChange.AddParameter( "attention", _hasAttention );
		MessageCenter.PushMessage( ContactsPanelChange );
	}
}
