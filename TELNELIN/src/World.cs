using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using elveNex;
using TELNELIN;

/// <summary>
/// Root of the game: holds the managers (clothing, conversation, reward pool, mini games), the
/// current room and the player's progress flags, and moves the player between rooms.
/// Boot: Start runs the mandatory load (rooms manifest, action point data, quests, wallet) and
/// then sends "MandatoryLoadFinished", which starts the gateway; once the gateway sends
/// "Descendants_ServerInitialized" the quests are resumed and the first room is entered.
/// </summary>
public class World : MonoBehaviour
{
    public const string kSaveFile = "savefile";
    public const string kRoomSaveKey = "Room";
    private const string kFTUECompleteKey = "FTUE Complete";
    private const string kHotspotsKey = "Hotspots Enabled";
    private const string kSocialQuestsKey = "Social Quests Enabled";
    private const string kUserMadePurchaseKey = "User Made Purchase";
    private const string kPlayerDorm = "Player_Dorm";

    public static World instance { get; private set; }

    // Room a new player starts in.
    public string firstRoom = "TitleScreen";
    public TravelAnimationScreen travelScreen;

    public ClothingManager clothingManager { get; private set; }
    public DialogConversation conversation { get; private set; }
    public PoolSpawner poolSpawner { get; private set; }
    public MiniGameManager minigameManager { get; private set; }

    public Room currentRoom { get; private set; }
    public bool isReady { get; set; }

    public bool FTUEComplete { get; private set; }
    public bool SocialQuestsEnabled { get; private set; }
    public bool doorsAreVisible { get; private set; }

    public bool IsLastSavedRoomThePlayerDorm
    {
        get { return SaveManager.LoadOrGetDefault<string>(kRoomSaveKey, string.Empty, kSaveFile) == kPlayerDorm; }
    }

    private string m_previousRoom;
    private bool m_transitioning;
    private bool m_gameEntered;
    private HashSet<string> m_activeSwipePopups = new HashSet<string>();

    private Action onSpawnDoorUI;
    private Action onDespawnDoorUI;
    private Action onRoomAccessChange;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        clothingManager = GetComponentInChildren<ClothingManager>();
        if (clothingManager == null)
        {
            clothingManager = gameObject.AddComponent<ClothingManager>();
        }
        poolSpawner = GetComponentInChildren<PoolSpawner>();
        if (poolSpawner == null)
        {
            poolSpawner = gameObject.AddComponent<PoolSpawner>();
        }
        minigameManager = GetComponentInChildren<MiniGameManager>();
        conversation = new DialogConversation();

        LoadFlags();

        MessageCenter.AddListener("Descendants_ServerInitialized", OnServerInitialized);
    }

    private void Start()
    {
        StartCoroutine(MandatoryLoad());
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            MessageCenter.RemoveListener("Descendants_ServerInitialized", OnServerInitialized);
            instance = null;
        }
    }

    private void LoadFlags()
    {
        FTUEComplete = SaveManager.LoadOrGetDefault<bool>(kFTUECompleteKey, false, kSaveFile);
        doorsAreVisible = SaveManager.LoadOrGetDefault<bool>(kHotspotsKey, false, kSaveFile);
        SocialQuestsEnabled = SaveManager.LoadOrGetDefault<bool>(kSocialQuestsKey, false, kSaveFile);
    }

    /// <summary>
    /// What must be loaded before the gateway's state machine starts: the room manifest, the
    /// action point data, the quest list, the clothing database and the wallet (whose level and
    /// spirit-rank tables the gateway waits for).
    /// </summary>
    private IEnumerator MandatoryLoad()
    {
        Wallet.instance.InitializeWallet();
        RoomInstanceManager.Initialize();
        PreRoomLoadArrowMessenger.Init();
        ActionPointDataManager.Load();
        GameQuestManager.Init();

        while (!RoomInstanceManager.initialized || !ActionPointDataManager.isLoaded || !clothingManager.IsReady || !Wallet.instance.initialized)
        {
            yield return null;
        }

        Debug.Log("[World] Mandatory load finished");
        MessageCenter.PushMessage("MandatoryLoadFinished");
    }

    /// <summary>
    /// The gateway is idle (after boot or after a reset): resume the quests and enter the room
    /// the player left, or the first room.
    /// </summary>
    private void OnServerInitialized(Message m)
    {
        if (!m_gameEntered)
        {
            m_gameEntered = true;
            StartCoroutine(EnterGame());
        }
    }

    private IEnumerator EnterGame()
    {
        while (!GameQuestManager.isReady)
        {
            yield return null;
        }
        GameQuestManager.InitQuest();

        string room = SaveManager.LoadOrGetDefault<string>(kRoomSaveKey, string.Empty, kSaveFile);
        TransitionRooms(string.IsNullOrEmpty(room) ? firstRoom : room);
    }

    #region Rooms

    /// <summary>
    /// Leaves the current room and loads nextRoom ("$prev" is the room left last).
    /// </summary>
    public void TransitionRooms(string nextRoom)
    {
        if (nextRoom == "$prev")
        {
            nextRoom = m_previousRoom;
        }
        if (string.IsNullOrEmpty(nextRoom) || m_transitioning)
        {
            return;
        }
        StartCoroutine(Transition(nextRoom));
    }

    private IEnumerator Transition(string nextRoom)
    {
        m_transitioning = true;
        isReady = false;

        RoomAsset asset = null;
        bool loaded = false;
        AssetManager.GetObjectAsync<RoomAsset>(nextRoom, a => { asset = a; loaded = true; });
        while (!loaded)
        {
            yield return null;
        }
        if (asset == null || asset.prefab == null)
        {
            Debug.LogError("[World] Room " + nextRoom + " could not be loaded!");
            m_transitioning = false;
            isReady = currentRoom != null;
            yield break;
        }

        if (currentRoom != null)
        {
            LeaveRoom(currentRoom);
        }

        // Characters queued by quests move while no room is shown.
        CharacterSpawnPoints.PushCharacterQueues();

        GameObject roomObject = (GameObject)Instantiate(asset.prefab);
        roomObject.name = nextRoom;
        roomObject.SetActive(true);
        currentRoom = roomObject.GetComponent<Room>();
        SaveManager.Save(kRoomSaveKey, nextRoom, kSaveFile);
        TELNELINGateway.instance.UpdateCurrentLocation(nextRoom);
        Debug.Log("[World] Entering room " + nextRoom);

        currentRoom.PreLoad();
        Message preload = new Message("Descendants_OnRoomPreload");
        preload.AddParameter("name", currentRoom.GetLocalizedName());
        preload.AddParameter("hub", RoomInstanceManager.IsRoomHub(nextRoom));
        MessageCenter.PushMessage(preload);

        // One frame for the room's characters to load; a character may enter the room sooner.
        yield return null;
        m_transitioning = false;
        if (currentRoom != null)
        {
            currentRoom.Enter(null);
        }
    }

    private void LeaveRoom(Room room)
    {
        foreach (string messageName in new string[] { "Descendants_OnRoomExit", "Room Exit" })
        {
            Message exit = new Message(messageName);
            exit.AddParameter("name", room.GetLocalizedName());
            exit.AddParameter("room", room.gameObject);
            MessageCenter.PushMessage(exit);
        }

        room.Exit();
        room.Cleanup();
        m_previousRoom = room.name;
        Destroy(room.gameObject);
        AssetManager.ReleaseAsset<RoomAsset>(room.name);
        currentRoom = null;
    }

    /// <summary>
    /// Called by the room once it is entered.
    /// </summary>
    internal void OnRoomEntered(Room room)
    {
        if (room == currentRoom)
        {
            isReady = true;
            if (GameCamera.instance != null)
            {
                GameCamera.instance.CalculateSpeed();
            }
            if (MainUI.instance != null)
            {
                MainUI.instance.OnCallPrioritizedActionsWithQueuedDialogs();
            }
        }
    }

    /// <summary>
    /// Plays the travel animation, which loads nextRoom when it ends; without a travel screen
    /// the room changes at once.
    /// </summary>
    public void SetUpTravelScreen(ExitNodeTypes travelFromDoor, ExitNodeTypes travelToDoor, string travelFromString, string travelToString, string nextRoom)
    {
        if (travelScreen == null)
        {
            TransitionRooms(nextRoom);
            return;
        }
        travelScreen.ResetTravelAnimationState();
        travelScreen.SetRoomToLoad(nextRoom);
        travelScreen.CallTransition(travelFromDoor, travelToDoor, travelFromString, travelToString);
        travelScreen.SetTravelAnimationCanvasEnabled(true);
    }

    public bool RoomIsValid(string nextRoom)
    {
        return !string.IsNullOrEmpty(nextRoom) && LockedRoomManager.IsRoomUnlocked(nextRoom);
    }

    public void LockRoom(string roomID)
    {
        SetRoomLocked(roomID, true);
    }

    public void UnlockRoom(string roomID)
    {
        SetRoomLocked(roomID, false);
    }

    private void SetRoomLocked(string roomID, bool locked)
    {
        if (locked)
        {
            LockedRoomManager.LockRoom(roomID);
        }
        else
        {
            LockedRoomManager.UnlockRoom(roomID);
        }
        TELNELINGateway.instance.PushLockedRoom(roomID, locked);

        if (onRoomAccessChange != null)
        {
            onRoomAccessChange();
        }
    }

    public void RegisterForRoomAccessChange(Action validate) { onRoomAccessChange += validate; }
    public void DeregisterForRoomAccessChange(Action validate) { onRoomAccessChange -= validate; }
    public void RegisterForSpawnDoorUI(Action spawnExitUI) { onSpawnDoorUI += spawnExitUI; }
    public void DeregisterForSpawnDoorUI(Action spawnExitUI) { onSpawnDoorUI -= spawnExitUI; }
    public void RegisterForDespawnDoorUI(Action despawnExitUI) { onDespawnDoorUI += despawnExitUI; }
    public void DeregisterForDespawnDoorUI(Action despawnExitUI) { onDespawnDoorUI -= despawnExitUI; }

    #endregion

    #region Progress flags

    /// <summary>
    /// Hotspots are the room doors; they show from the quest that enables them on.
    /// </summary>
    public void MarkHotspotsEnabled()
    {
        doorsAreVisible = true;
        SaveManager.Save(kHotspotsKey, true, kSaveFile);
        if (onSpawnDoorUI != null)
        {
            onSpawnDoorUI();
        }
    }

    public void MarkFTUECompleted()
    {
        FTUEComplete = true;
        SaveManager.Save(kFTUECompleteKey, true, kSaveFile);
    }

    public void MarkSocialQuestsEnabled()
    {
        SocialQuestsEnabled = true;
        SaveManager.Save(kSocialQuestsKey, true, kSaveFile);
    }

    public void MarkUserMadePurchase()
    {
        SaveManager.Save(kUserMadePurchaseKey, true, kSaveFile);
    }

    public void AddActiveSwipePopupName(string name)
    {
        m_activeSwipePopups.Add(name);
    }

    public bool CheckActiveSwipePopupName(string name)
    {
        return m_activeSwipePopups.Contains(name);
    }

    public void RemoveActiveSwipePopupName(string name)
    {
        m_activeSwipePopups.Remove(name);
    }

    /// <summary>
    /// Starts the game over: the saves are wiped, the wallet and flags return to their start
    /// values and "Descendants_Reset" restarts the quests and the gateway, whose
    /// "Descendants_ServerInitialized" then takes the player to the first room.
    /// </summary>
    public void Reset()
    {
        isReady = false;
        SaveManager.Clear(kSaveFile);
        SaveManager.Clear(GameQuestManager.kQuestSaveFile);
        Wallet.instance.ResetToStart();
        LockedRoomManager.SetUnlockedRooms(new List<string>());

        LoadFlags();
        m_activeSwipePopups.Clear();
        m_previousRoom = null;
        if (onDespawnDoorUI != null)
        {
            onDespawnDoorUI();
        }

        m_gameEntered = false;
        MessageCenter.PushMessage("Descendants_Reset");
    }

    #endregion
}
