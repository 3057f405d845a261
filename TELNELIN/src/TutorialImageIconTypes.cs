/// <summary>
/// Holds the string keys for tutorial icons: one public static field per icon, plus a
/// Tutorial_Not_Set key. The fields are plain statics, not const or readonly, so any code can
/// reassign one at runtime and every later reader sees the new key. Some values differ from their
/// field names; for example, tutorialIconActionHotSpot holds Tutorial_Hotspot and
/// tutorialIconSocialDoor holds Tutorial_Social_Door_Button.
/// </summary>
public class TutorialImageIconTypes {
  public static string tutorialIconNotSet = "Tutorial_Not_Set";
  public static string tutorialIconApple = "Tutorial_Apple";
  public static string tutorialIconCoin = "Tutorial_Coin";
  public static string tutorialIconGem = "Tutorial_Gem";
  public static string tutorialIconGemStack = "Tutorial_Gem_Stack";
  public static string tutorialIconContacts = "Tutorial_Contacts";
  public static string tutorialIconCloset = "Tutorial_Closet";
  public static string tutorialIconDorm = "Tutorial_Dorm";
  public static string tutorialIconPlayerDorm = "Tutorial_PlayerDorm";
  public static string tutorialIconNewsfeed = "Tutorial_Newsfeed";
  public static string tutorialIconLegendMeter = "Tutorial_Legend_Meter";
  public static string tutorialIconScooter = "Tutorial_Scooter";
  public static string tutorialIconPlusButton = "Tutorial_Plus_Button";
  public static string tutorialIconActionPoint = "Tutorial_Action_Point";
  public static string tutorialIconActionReward = "Tutorial_Action_Reward";
  public static string tutorialIconActionHotSpot = "Tutorial_Hotspot";
  public static string tutorialIconXpHat = "Tutorial_Xp_Hat";
  public static string tutorialIconSpiritShield = "Tutorial_Spirit_Shield";
  public static string tutorialIconSocialShield = "Tutorial_Social_Shield";
  public static string tutorialIconHangoutButton = "Tutorial_Hangout_Button";
  public static string tutorialIconSocialDoor = "Tutorial_Social_Door_Button";
}
