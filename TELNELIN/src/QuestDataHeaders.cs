using System;

/// <summary>
/// This class lists all the headers and column names we can currently parse from the google sheet.
/// These objects are used to get index values using ProCore's Excel reader. If the computed index is -1,
/// then the column is missing from the spreadsheet and we can't get data from it. This usually happens
/// if the column header name has been changed without being updated here, or isn't there (too many columns?).
/// </summary>
public static class QuestDataHeaders
{

    public const string kHeaderQuestID = "Quest ID";
    public const string kHeaderCategory = "Category";
    public const string kHeaderType = "Type";
    public const string kHeaderArc = "Arc / Procedural Type";
    public const string kHeaderName = "Name";
    public const string kHeaderTask1 = "Task 1";
    public const string kHeaderTask2 = "Task 2";
    public const string kHeaderTask3 = "Task 3";
    public const string kHeaderDescription = "Description";
    public const string kHeaderLocation = "Location";
    public const string kHeaderCharacters = "Characters";
    public const string kHeaderUnlockedQuest = "Unlocked By Quest";
    public const string kHeaderUnlockedByLevel = "Unlocked by Level";
    public const string kHeaderQuestCurrencyBonusThreshold = "Quest Currency Bonus Threshold";
    public const string kHeaderSoftCurrencyCost = "Soft Currency Cost";
    public const string kHeaderQuestDelayHours = "Quest Delay (hours)";
    public const string kHeaderQuestDurationHours = "Quest Duration (hours)";
    public const string kHeaderResultsDelayHours = "Results Delay (hours)";
    public const string kHeaderUseStandardValues = "Use Standard Values";
    public const string kHeaderEnergyCost = "Energy Cost (est)";
    public const string kHeaderQuestCurrencyRequired = "Quest Currency Required";
    public const string kHeaderFixedSoftCurrencyReward = "Fixed Soft Currency Reward";
    public const string kHeaderFixedXPReward = "Fixed XP Reward";
    public const string kHeaderVariableXPReward = "Variable XP Reward";
    public const string kHeaderVariableLegendReward = "Variable Legend Reward";
    public const string kHeaderVariableSoftCurrencyReward = "Variable Soft Currency Reward";
    public const string kHeaderTotalXPReward = "Total XP Reward (est)";
    public const string kHeaderHardCurrencyReward = "Hard Currency Reward";

    public const string kHeaderVariableSocial = "Variable Social Points Reward";
    /// <summary>
    /// Static rather than const, but used as fixed column keys for social reward overrides.
    /// </summary>
    public static string kHeader_REWARD_1_SHIELD_PERCENT = "Percent for 1 Shield";
    public static string kHeader_REWARD_2_SHIELD_PERCENT = "Percent for 2 Shield";
    public static string kHeader_REWARD_3_SHIELD_PERCENT = "Percent for 3 Shield";
    public static string kHeader_REWARD_4_SHIELD_PERCENT = "Percent for 4 Shield";
    public static string kHeader_REWARD_5_SHIELD_PERCENT = "Percent for 5 Shield";
    /// <summary>
    /// Columns covered by the "Use Standard Values" option; each text must match its kHeader
    /// constant.
    /// </summary>
    public static readonly string[] QuestStandardHeaderOverride = { "Energy Cost (est)", "Quest Currency Required", "Fixed Soft Currency Reward", "Fixed XP Reward", 
                                                                     "Variable XP Reward", "Variable Legend Reward", "Variable Soft Currency Reward" };

    /// <summary>
    /// This is the list of headers that we will compare against our spreadsheet coordinates.
    /// The order is important. Any new headers needed should be added to the END of this list.
    /// </summary>
    public static readonly string[] QuestDataHeaderList =
    {
        "Category",
        "Type",
        "Arc / Procedural Type",
        "Name",
        
        "Task 1",
        "Task 2",
        "Task 3",

        "Description",
        "Location",
        "Characters",
        "Unlocked by Level",

        "Quest Currency Bonus Threshold",
        "Soft Currency Cost",
        "Quest Delay (hours)",
        "Quest Duration (hours)",
        "Results Delay (hours)",
        
        "Energy Cost (est)",
        "Quest Currency Required",
        "Fixed Soft Currency Reward",
        "Fixed XP Reward",
        "Variable XP Reward",
        "Variable Legend Reward",
        "Variable Soft Currency Reward",
        "Total XP Reward (est)",
        "Hard Currency Reward",
    };
}
