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
		string key = string.Format(kSaveKey, itemId);
		return SaveManager.HasData(key, kSaveFile) && SaveManager.Load<bool>(key, kSaveFile);
	}

	public static void SetOwned(string itemId)
	{
		SaveManager.Save(string.Format(kSaveKey, itemId), true, kSaveFile);
	}
}
