/*
 * Holds the column header names of the quest script spreadsheet, as string constants for single
 * lookups and as one array naming the columns of the conversation table. The values are plain text
 * compared against the sheet's header row, so a header renamed in the sheet needs the same change
 * here or that column can no longer be found.
 */
using System;

public static class QuestScriptHeaders
{
    public const string kHeaderQuestID = "Quest ID";
    public const string kHeaderLocation = "Location";
    public const string kHeaderTasks = "Tasks";
    public const string kHeaderResults = "Results";
    public const string kHeaderNotes = "NOTES";
    public const string kHeaderBubbleType = "Bubble Type";
    public const string kHeaderDialogType = "Type";
    public const string kHeaderConversationID = "Conv";
    public const string kHeaderLineID = "Line";
    public const string kHeaderOptionID = "Opt";
    public const string kHeaderGenderId = "Gen";
    public const string kHeaderSpeakerID = "Speaker";
    public const string kHeaderTextID = "TextID";
    public const string kHeaderTextValue = "Dialog";
    public const string kHeaderDialogNext = "Next";
    public const string kHeaderDialogEnergyCost = "Energy Cost";
    public const string kHeaderDialogCoinsCost = "Coins Cost";
    public const string kHeaderDialogGemsCost = "Gems Cost";
    public const string kHeaderDialogEnergyReward = "Energy Reward";
    public const string kHeaderDialogCoinsReward = "Coins Reward";
    public const string kHeaderDialogGemsReward = "Gems Reward";
    public const string kHeaderDialogXPReward = "XP Reward";
    public const string kHeaderCharacterImpact = "Char Impact";
    public const string kHeaderPlayerImpact = "Player Impact";
    public const string kHeaderAnimationDuration = "Animation Duration";
    public const string kHeaderAnimation = "Animation";
    public const string kHeaderVoice = "VO Audio";

    /// <summary>
    /// Written as literals rather than through the constants above, so changing a constant does not
    /// change this list. It holds the dialog columns and ends with Location; Quest ID, Tasks,
    /// Results and NOTES are not part of it.
    /// </summary>
    public static readonly string[] ConversationHeaderList =
    {
        "Bubble Type",
        "Type",
        "Conv",
        "Line",
        "Opt",
        "Gen",
        "Speaker",
        "TextID",
        "Dialog",
        "Next",
        "Energy Cost",
        "Coins Cost",
        "Gems Cost",
        "Energy Reward",
        "Coins Reward",
        "Gems Reward",
        "XP Reward",
        "Char Impact",
        "Player Impact",
        "Animation Duration",
        "Animation",
        "VO Audio",
        "Location"
    };
}
