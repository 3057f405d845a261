/*
 * A serialized table of rooms, each holding an ID, a localization key, spawn points, action point
 * sets and hub and social flags, which every lookup scans linearly. IsRoomHub and IsRoomSocial
 * return false for rooms that are not listed and log an error unless the ID is "$prev" or empty.
 * The reverse lookups return the first room that contains a given action set or spawn point, or
 * null if none does.
 */
using System;
using UnityEngine;

public class RoomManifest : AssetData
{
    [Serializable]
    public class RoomData
    {
        public string roomID;
        public string locKey;
        public string[] spawnPoints;
        public string[] actionPointSets;
        public bool isHub;
        public bool isSocial;
    }

    public RoomData[] roomData;

    public bool IsRoomHub(string room)
    {
        for(int i = 0; i < roomData.Length; i++)
        {
            if(roomData[i].roomID == room)
            {
                return roomData[i].isHub;
            }
        }
        if (room != "$prev" && !string.IsNullOrEmpty(room))
        {
            Debug.LogError("Tried to get hub status of room not in the manifest!");
        }
        return false;
    }

    public bool IsRoomSocial(string roomID)
    {
        for(int i = 0; i < roomData.Length; i++)
        {
            if (roomData[i].roomID == roomID)
            {
                return roomData[i].isSocial;
            }
        }
        if (roomID != "$prev" && !string.IsNullOrEmpty(roomID))
        {
            Debug.LogError("Tried to get social status of room not in the manifest!");
        }
        return false;
    }

    /// <summary>
    /// The first match wins, so an action set listed under two rooms resolves to the earlier entry
    /// in roomData.
    /// </summary>
    public string GetRoomForActionSet(string setName)
    {
        for(int i = 0; i < roomData.Length; i++)
        {
            for(int k = 0; k < roomData[i].actionPointSets.Length; k++)
            {
                if(roomData[i].actionPointSets [k] == setName)
                {
                    return roomData[i].roomID;
                }
            }
        }
        
        return null;
    }

    public string GetRoomForCharacterSpawn(string spawnID)
    {
        for (int i = 0; i < roomData.Length; i++)
        {
            for (int k = 0; k < roomData[i].spawnPoints.Length; k++)
            {
                if (roomData[i].spawnPoints[k] == spawnID)
                {
                    return roomData[i].roomID;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the room's own array reference rather than a copy, or null for an unknown room.
    /// </summary>
    public string[] GetSpawnsForRoom(string roomID)
    {
        for(int i = 0; i < roomData.Length; i++)
        {
            if(roomData[i].roomID == roomID)
            {
                return roomData[i].spawnPoints;
            }
        }
        return null;
    }
}
