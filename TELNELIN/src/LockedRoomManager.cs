/*
 * Holds the set of unlocked room names, read lazily from the save file under one key (an empty
 * list if nothing is stored) and written back whole after each change; reads and changes work on
 * one shared list.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the unlocked room names, saved in the save file and loaded on first access by any public method.
/// </summary>
public static class LockedRoomManager
{
	private const string saveKey = "Descendants_LockedRoomList";

	private static List<string> unlockedRooms;

	public static void SetUnlockedRooms(List<string> nameList)
	{
		// Stores the caller's list itself, so later edits to that list also change this state.
		unlockedRooms = nameList;

		SaveRooms();
	}

	public static List<string> GetUnlockedRooms()
	{
		if(unlockedRooms == null)
			LoadRooms();

		return unlockedRooms;
	}

	public static void LockRoom(string roomName)
	{
		if(unlockedRooms == null)
			LoadRooms();
		
		unlockedRooms.Remove(roomName);

		SaveRooms();
	}
	
	public static void UnlockRoom(string roomName)
	{
		if(unlockedRooms == null)
			LoadRooms();
	
		// Skips both the add and the save when the name is present, keeping names unique.
		if(unlockedRooms.Contains(roomName))
			return;

		unlockedRooms.Add(roomName);

		SaveRooms();
	}

	public static bool IsRoomUnlocked(string room)
	{
		if(unlockedRooms == null)
			LoadRooms();

		return unlockedRooms.Contains(room);
	}

	private static void LoadRooms()
	{
		unlockedRooms = SaveManager.LoadOrGetDefault<List<string>>(saveKey, new List<string>(), World.kSaveFile);
	}

	private static void SaveRooms()
	{
		SaveManager.Save(saveKey, unlockedRooms, World.kSaveFile);
	}
}
