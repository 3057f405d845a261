/*
 * Shows a fly-in announcing a newly added NPC friend, with the NPC's portrait and a localized line
 * naming them. ShowNewFriendIndicator stores the relationship, opens the fly-in and registers a
 * TriggerSystem timer that calls OnNewFriendIndicatorClicked by itself. Accepting, clicking and
 * the timer each go through DismissNewFriendIndicator and then
 * VALNEBEXManager.OnAcceptedNewFriend. The stored relationship works as the pending flag, so only
 * the first of these paths acts.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class NewFriendFlyout : MonoBehaviour {
    #region Constant Variables
    public const string kDefaultIcon = "portrait_generic";
    /// <summary>
    /// Passed to TimedCondition as the delay before the flyout answers itself.
    /// </summary>
    private const int kAutoAnswerDelay = 2;
    private const string kAutoAnswerTriggerID = "RelationshipAutoAnswerTrigger";
    #endregion

    #region Variables (serialized)
    [SerializeField]
    private GenericFlyin m_flyinController;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private GameObject m_acceptButton;
    [SerializeField]
    private RawImage m_friendIcon;
    #endregion

    #region Variables (private)
    /// <summary>
    /// Non-null only while a friend is being shown; the accept and click handlers do nothing when
    /// it is null.
    /// </summary>
    private NPCRelationship relationship = null;
    #endregion

    #region Accessors
    /// <summary>
    /// True from ShowNewFriendIndicator until DismissNewFriendIndicator.
    /// </summary>
    public bool isDisplaying { get; private set; }
    #endregion

    private void Awake()
    {
        if (m_text == null)
        {
            Debug.LogError("NewFriendFlyout::Awake - Text is null!");
        }

        if (m_acceptButton == null)
        {
            Debug.LogError("NewFriendFlyout::Awake - Accept Button is null!");
        }

        //Set this flag to false
        isDisplaying = false;
    }

    #region Public API
    /// <summary>
    /// Restores the default portrait, closes the fly-in and drops the pending relationship.
    /// </summary>
    public void OnResetToStart()
    {
        LoadIcon(kDefaultIcon);
        m_flyinController.PlayClose();
        relationship = null;
    }

    /// <summary>
    /// Displays the new friend indicator
    /// </summary>
    /// <param name="relationship">Relationship of the new friend</param>
    public void ShowNewFriendIndicator(NPCRelationship relationship)
    {
        if (relationship != null) 
        {
			isDisplaying = true;
			
            this.relationship = relationship;

            //Set head shot
            LoadIcon(relationship.relationshipAsset.m_VALNEBEXTextAvatar);

            // The NPC key is built from the uppercased name, e.g. a name of "Ava" looks up
            // "$npc_AVA", and that text fills the placeholder of the localized new-friend format
            // string.
            m_text.text = string.Format(Localizer.GetLocalizedString("$valnebex_contacts_newfriend"), Localizer.GetLocalizedString("$npc_" + relationship.relationshipAsset.m_NPCName.ToUpper()));

            m_flyinController.PlayOpen();
			
			// Plays the attached AudioSource only when the component has one.
			if(audio)
			{
				audio.Play();
			}

            /*Start a timer that will auto answer*/
            TriggerSystem.instance.RegisterTrigger(kAutoAnswerTriggerID,
                () =>
                {
                    OnNewFriendIndicatorClicked();
                },
                new TimedCondition(kAutoAnswerDelay),
                false
            );
        }
    }

    /// <summary>
    /// Loads asynchronously, so the texture changes in a later callback; a missing icon falls back
    /// to kDefaultIcon, and if that is also missing the current texture stays.
    /// </summary>
    private void LoadIcon(string _sourceID)
    {
        AssetManager.GetObjectAsync<IconTexture>(_sourceID, (IconTexture _icon) => {
            if(_icon != null){
                m_friendIcon.texture = _icon.icon;
            }else{
                AssetManager.GetObjectAsync<IconTexture>(kDefaultIcon, (IconTexture _defaultIcon) => {
                    if(_defaultIcon != null){
                        m_friendIcon.texture = _defaultIcon.icon;
                    }
                });
            }
        });
    }

    public void OnAcceptClicked()
    {
        if (relationship != null)
        {
            DismissNewFriendIndicator();

            //Send the message to attempt to show the AddFriend window
            VALNEBEXManager.instance.OnAcceptedNewFriend();
        }
    }

    public void OnNewFriendIndicatorClicked()
    {
		if(relationship != null)
		{
	        DismissNewFriendIndicator();

	        //Send the message to attempt to show the Introduction window
	        VALNEBEXManager.instance.OnAcceptedNewFriend();
		}
    }

    public void DismissNewFriendIndicator()
    {
        // Removing the timer here keeps it from firing after a manual click; the lookup first
        // avoids removing an id that is not registered.
        if (TriggerSystem.instance.FindTrigger(kAutoAnswerTriggerID) != null)
        {
            TriggerSystem.instance.Remove(kAutoAnswerTriggerID);
        }

        isDisplaying = false;
        
        relationship = null;

        m_flyinController.PlayClose();
    }
    #endregion
}
