/*
 * Represents one entry in the newsfeed list. Initialize stores the data and asset, then fills the
 * header with the source NPC's localized name and the body with the localized, tag-replaced
 * newsfeed text. It also sets a colored spirit-reward line and then loads the portrait. The panel
 * reads DataHandle to find an entry and AssetHandle to sort entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsfeedItem : MonoBehaviour {

    #region Definitions
    public const string kDefaultIcon = "portrait_generic";
    public const string kSpiritEarned = "$valnebex_newsfeed_spirit_plus";
    public const string kSpiritLost = "$valnebex_newsfeed_spirit_minus";
    #endregion

    #region References
    private NewsfeedData m_Data = null;
    private Newsfeed m_Asset = null;

    private NewsfeedPanel m_Panel = null;
    #endregion

    #region Added UI Fields
    //Reference Icon
    public RawImage m_SourceIcon;

    // Text
    public Text m_Header;
    public Text m_Body;
    public Text m_SpiritText;

    //Colors (default to pos and neg)
    public Color m_PositiveSpiritColor = Color.green;
    public Color m_NegativeSpiritColor = Color.red;
    #endregion

    #region Getters
    public NewsfeedData DataHandle { get {return m_Data;} }
    public Newsfeed AssetHandle { get {return m_Asset;} }
    #endregion

    /// <summary>
    /// Tries three portraits in turn, each inside the previous load's callback: the lowercase id,
    /// the uppercase id, then kDefaultIcon; e.g. a source "Mia" tries "portrait_mia", then
    /// "portrait_MIA". A rival source, with or without brackets, is replaced by one of two fixed
    /// ids chosen by the player's gender.
    /// </summary>
    private void LoadIcon(string _sourceID)
    {
        string basePortraitPrefix = "portrait_";
        string lowercaseSourceID = _sourceID.ToLower();
        if(_sourceID == "RIVAL" || _sourceID == "[RIVAL]"){
            if(TELNELIN.TELNELINGateway.instance.IsPlayerMale()){
                lowercaseSourceID = "carter";
            }else{
                lowercaseSourceID = "scarlet";
            }
        }
        string lowercaseIconName =  basePortraitPrefix + lowercaseSourceID;
        string iconNameUpper = basePortraitPrefix + lowercaseSourceID.ToUpper();
        AssetManager.GetObjectAsync<IconTexture>(lowercaseIconName, (IconTexture _icon) => {
            if(_icon != null){
                m_SourceIcon.texture = _icon.icon;
            }else{
                AssetManager.GetObjectAsync<IconTexture>(iconNameUpper, (IconTexture _upperIcon) => {
                    if(_upperIcon != null){
                        m_SourceIcon.texture = _upperIcon.icon;
                    }else{
                        AssetManager.GetObjectAsync<IconTexture>(kDefaultIcon, (IconTexture _defaultIcon) => {
                            if(_defaultIcon != null){
                                m_SourceIcon.texture = _defaultIcon.icon;
                            }
                        });
                    }
                });
            }
        });
    }

    public void Initialize(NewsfeedPanel _panel, NewsfeedData _data, Newsfeed _asset){
        //Store Reference
        m_Panel = _panel;
        m_Data = _data;
        m_Asset = _asset;

        //Fill in Header with the localized source name
        m_Header.text = MainUI.GetLocalizedNPCName(m_Data.m_SourceID);

        //Fill in Body with the localized newsfeed text
        m_Body.text = MainUI.FindReplaceSpecialTags(Localizer.GetLocalizedString("$" + m_Data.m_NewsfeedID));
        // Non-negative rewards use the earned string with a "+" prefix; negative ones use the lost
        // string with the minus that ToString already gives, so 5 becomes "+5" and -3 becomes
        // "-3".
        m_SpiritText.text = string.Format( (m_Asset.m_SpiritReward >= 0) ? Localizer.GetLocalizedString(kSpiritEarned) : Localizer.GetLocalizedString(kSpiritLost), ((m_Asset.m_SpiritReward >= 0) ? "+" : string.Empty) + m_Asset.m_SpiritReward.ToString());
        m_SpiritText.color = (m_Asset.m_SpiritReward >= 0) ? m_PositiveSpiritColor : m_NegativeSpiritColor;
        // A zero reward is still formatted above, but its line is hidden.
        m_SpiritText.gameObject.SetActive( !(m_Asset.m_SpiritReward == 0) );

        //Fill in portrait
        LoadIcon(m_Data.m_SourceID);
    }
}
