/// <summary>
/// Remembers which one-time (durable) store products the player owns, by product ID, in the save
/// file.
/// </summary>
public static class DurableItemTracker
{
	private const string kSaveKey = "Durable Item Owned {0}";
	private const string kSaveFile = "savefile";

	public static bool IsOwned(string itemId)
	{
		return SaveManager.Load<bool>(string.Format(kSaveKey, itemId), kSaveFile);
	}

	public static void SetOwned(string itemId)
	{
		SaveManager.Save(string.Format(kSaveKey, itemId), true, kSaveFile);
	}
}
