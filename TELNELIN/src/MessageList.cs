/// <summary>
/// Names of messages sent and listened for in more than one place.
/// </summary>
public static class MessageList
{
    public const string kItemInitialized = "Descendants_Networking_ItemInitialized";
    public const string kSaveCurrLocationUUID = "Descendants_SaveCurrLocationUUID";
    public const string kLocationInfoInitError = "Descendants_LocationInfoInitError";
    public const string kLockedRoomsDataReady = "Descendants_LockedRoomsDataReady";
    public const string kLockedRoomsInitError = "Descendants_LockedRoomsInitError";
    public const string kNameFiltered = "Descendants_NameFiltered";
    public const string kArcManagerInitialized = "Descendants_ArcManagerInitialized";
}
