/*
 * Serialized asset holding tutorial sprites, looked up by the string keys in
 * TutorialImageIconTypes. OnEnable builds the key-to-sprite dictionary from the serialized fields,
 * so GetIcon works only after it has run. Any key not in the table falls back to the not-set
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialImageIcons : AssetData {

    public const string TutorialImageIconsName = "TutorialImageIconsAsset";

    /// <summary>
    /// Fallback sprite that GetIcon returns for keys it does not know.
    /// </summary>
    [SerializeField] private Sprite m_icon_Not_Set;
    [SerializeField] private Sprite m_icon_Apple;
    [SerializeField] private Sprite m_icon_Coin;
    [SerializeField] private Sprite m_icon_Gem;
    [SerializeField] private Sprite m_icon_Gem_Stack;
    [SerializeField] private Sprite m_icon_Contacts;
    [SerializeField] private Sprite m_icon_Closet;
    [SerializeField] private Sprite m_icon_Newsfeed;
    [SerializeField] private Sprite m_icon_Dorm;
    [SerializeField] private Sprite m_icon_PlayerDorm;
    [SerializeField] private Sprite m_icon_Scooter;
    [SerializeField] private Sprite m_icon_Plus_Button;
    [SerializeField] private Sprite m_icon_Action_Point;
    [SerializeField] private Sprite m_icon_Xp_Hat;
    [SerializeField] private Sprite m_icon_Spirit_Shield;
    [SerializeField] private Sprite m_icon_HangoutButton;
    [SerializeField] private Sprite m_icon_SocialDoor;

    private Dictionary<string, Sprite> m_iconLookup;

    public void OnEnable()
    {
        // Every key must be distinct, since the collection initializer calls Add and a duplicate
        // throws. A sprite field left unassigned maps its key to null rather than to the fallback.
        m_iconLookup = new Dictionary<string, Sprite>()
        {
            {TutorialImageIconTypes.tutorialIconNotSet, m_icon_Not_Set},
            {TutorialImageIconTypes.tutorialIconApple, m_icon_Apple},
            {TutorialImageIconTypes.tutorialIconCoin, m_icon_Coin},
            {TutorialImageIconTypes.tutorialIconGem, m_icon_Gem},
            {TutorialImageIconTypes.tutorialIconGemStack, m_icon_Gem_Stack},
            {TutorialImageIconTypes.tutorialIconContacts, m_icon_Contacts},
            {TutorialImageIconTypes.tutorialIconCloset, m_icon_Closet},
            {TutorialImageIconTypes.tutorialIconNewsfeed, m_icon_Newsfeed},
            {TutorialImageIconTypes.tutorialIconDorm, m_icon_Dorm},
            {TutorialImageIconTypes.tutorialIconPlayerDorm, m_icon_PlayerDorm},
            {TutorialImageIconTypes.tutorialIconScooter, m_icon_Scooter},
            {TutorialImageIconTypes.tutorialIconPlusButton, m_icon_Plus_Button},
            {TutorialImageIconTypes.tutorialIconActionPoint, m_icon_Action_Point},
            {TutorialImageIconTypes.tutorialIconXpHat, m_icon_Xp_Hat},
            {TutorialImageIconTypes.tutorialIconSpiritShield, m_icon_Spirit_Shield},
            {TutorialImageIconTypes.tutorialIconHangoutButton, m_icon_HangoutButton},
            {TutorialImageIconTypes.tutorialIconSocialDoor, m_icon_SocialDoor},
        };
    }

    //GET Sprite
    public Sprite GetIcon(string type)
    {
		// For example, GetIcon("unknown") returns m_icon_Not_Set. A null type makes ContainsKey
		// throw instead of falling back.
		if(m_iconLookup.ContainsKey(type))
		{
			return m_iconLookup[type];
		}
		return m_iconLookup[TutorialImageIconTypes.tutorialIconNotSet];
    }
}
