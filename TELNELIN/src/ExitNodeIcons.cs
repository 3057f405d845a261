/*
 * Maps each exit-node type to a serialized sprite. OnEnable builds the lookup dictionary from the
 * sprite fields. GetIcon reads that dictionary and falls back to the roomExit sprite for any type
 * without an entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Explicit int backing, so the values run 0 for roomExit through 11 for purpleBG, in declaration
/// order.
/// </summary>
public enum ExitNodeTypes : int
{
  roomExit,
  roomEnter,
  socialRoom,
  directory,
  auradon,
  museum,
  cathedral,
  travel,
  locked,
  quests,
  blueBG,
  purpleBG
}

public class ExitNodeIcons : AssetData
{
  public const string ExitNodeIconsName = "ExitNodeIconsAsset";

  [SerializeField]
  private Sprite m_icon_roomEnter;
  [SerializeField]
  private Sprite m_icon_roomExit;
  [SerializeField]
  private Sprite m_icon_roomSocial;
  [SerializeField]
  private Sprite m_icon_directory;
  [SerializeField]
  private Sprite m_icon_auradonPrep;
  [SerializeField]
  private Sprite m_icon_museum;
  [SerializeField]
  private Sprite m_icon_cathedral;
  [SerializeField]
  private Sprite m_icon_travel;
  [SerializeField]
  private Sprite m_icon_locked;
  [SerializeField]
  private Sprite m_icon_blueBG;
  [SerializeField]
  private Sprite m_icon_purpleBG;

  Dictionary<ExitNodeTypes, Sprite> m_iconLookup;

  //---------------------------------------------------------------------------
  public void OnEnable()
  {
    // Rebuilt on each OnEnable. A sprite field left unassigned still gets an entry, so GetIcon
    // returns null for it without logging.
    m_iconLookup = new Dictionary<ExitNodeTypes, Sprite> ()
    {
      {ExitNodeTypes.roomExit, m_icon_roomExit},
      {ExitNodeTypes.socialRoom, m_icon_roomSocial},
      {ExitNodeTypes.roomEnter, m_icon_roomEnter},
      {ExitNodeTypes.directory, m_icon_directory},
      {ExitNodeTypes.auradon, m_icon_auradonPrep},
      {ExitNodeTypes.cathedral, m_icon_cathedral},
      {ExitNodeTypes.museum, m_icon_museum},
      {ExitNodeTypes.travel, m_icon_travel},
      {ExitNodeTypes.locked, m_icon_locked},
      {ExitNodeTypes.blueBG, m_icon_blueBG},
      {ExitNodeTypes.purpleBG, m_icon_purpleBG},
    };
  }

  //---------------------------------------------------------------------------
  public Sprite GetIcon(ExitNodeTypes type)
  {
    //  lookup the type in the map and return its sprite
    if (m_iconLookup.ContainsKey(type))
    {
      return m_iconLookup[type]; 
    }
    else
    {
      // quests has no dictionary entry, so it always takes this branch and gets the roomExit
      // sprite.
      Debug.LogError("A door needs it's type updated!");
      //  return the defualt sprite assigned
      return m_iconLookup[ExitNodeTypes.roomExit];
    }
  }
}
