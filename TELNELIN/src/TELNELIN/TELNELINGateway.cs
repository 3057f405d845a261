namespace TELNELIN
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    using TELNELIN.Api;
    using TELNELIN.Model;
    using MiniJSON;
    using UnityEngine;
    using wfHttps;
    using elveNex;
    using AOT;

    public class TELNELINGateway : MonoBehaviour
    {
        /// <summary>
        /// Host provider to communicate to server.
        /// </summary>
        public enum Host { Disabled, Local, Live }

        /// <summary>
        /// State of the gateway class.
        /// </summary>
        public enum State : byte
        {
            Error = 255,
            UnInitialized = 0,
            Initialization = 1,
            Authentication = 2,
            Authenticated = 3,
            LoadingSaveGame = 4,
            LoadingPurchasableItems = 5,

            Idle = 0x7F
        }

        /// <summary>
        /// Location of the url to communicate with locally.
        /// </summary>
        private const string kDEV = "http://dev-server.example/api";
        private const string kALPHA = "https://live-server.example/api";
        private const string kLOCLAHOST = "http://localhost:8080/api";

        private const string kDevPath = kDEV;
        private const string kLocalPath = kLOCLAHOST;
        private const string kQAPath = kDEV;
        private const string kReleasePath = kALPHA;

        public const string kAlreadyExistsError = "400";
        public const string kDoesNotExistError = "404";

        public const string kGenericNetworkError        = "Cannot connect to the network.  Press 'OK' to try again.";
        public const string kGenericNetworkErrorBtn     = "OK";

        public readonly string kSaveGameKey = "des";        // save game filename, must match exactly the file for iCloud to pick it up
        public const string kUseLocalSaveKey = "UseLocalSave";
        public const string kPlayerGenderKey = "PlayerGender";

        /// <summary>
        /// Websites requires a string version, not an enum version.
        /// </summary>
        private readonly Dictionary<Host, string> kURLLookup = new Dictionary<Host, string>()
        {
            { Host.Disabled, string.Empty },
            { Host.Local, kLocalPath },
            { Host.Live, kReleasePath }
        };

        // indicates verification was not available but we can still
        // show that the cielent purchase was valid
        private const string kValid = "Valid";
        private const string kInValid = "Invalid";
        private const string kAlreadyProcessed = "InvalidAlreadyProcessed";

        // Make the user wait 5 seconds before flagging server as unavailalbe 
        private const double kIAPTimeoutInSeconds = 5;

        // Asset version
        private static string _assetVersion;

        // The broad spectrum of APIs.
        public ServerApi serverAPI { get; private set; }
        public FacebooktokenApi FBFriendsApi { get; private set; }
        public DevicesApi devicesAPI { get; private set; }
        public Oauth2Api oauth2Api { get; private set; }
        public PlayersApi playersApi { get; private set; }
        public WalletsApi walletApi { get; private set; }
        public CurrentoutfitsApi outfitApi { get; private set; }
        public LockedroomsApi lockedRoomsApi { get; private set; }
        public QuestsApi questsApi { get; private set; }
        public QuestlistsApi questListApi { get; private set; }
        public CurrentlocationsApi currentLocationApi { get; private set; }
        public CurrenteventsApi currenetEventApi { get; private set; }
        public AdcolonyApi adColonyApi { get; private set; }
        public AnalyticsApi analyticsApi { get; private set; }
        public PurchasevalidationflagApi purchaseValidationFlagApi { get; private set; }

        // Download manager that deals with content that is version dependant
        public AssetDeliveryManager assetDeliveryManager = new AssetDeliveryManager();

        /// <summary>
        /// Write out state to the logs if we haven't successfully gotten the server status.
        /// </summary>
        public bool showState = false;
        public bool showTokenInfo = false;
        public bool showPlayerInfo = false;

        private static string _gameVersion = null;

        /// <summary>
        /// Versioning of the game client.
        /// </summary>
        public static string GameVersion
        {
            get { return _gameVersion; }
        }

        /// <summary>
        /// Asset version of the game client.
        /// </summary>
        public static string AssetVersion
        {
            get { return _assetVersion; }
        }

        /// <summary>
        /// Information about the player.
        /// </summary>
        public PlayerInfo playerInfo;

        // Reward ad settings.
        private AdColonyData adColonyData;

        // Toggles to indicate whether or not to push locked rooms or not.
        private bool m_pushLockedRooms = false;

        // Toggle if item catalog should be updated.
        private bool m_purchasableItemsLoading = false;
        private bool m_purchasableItemsLoaded = false;

        private bool m_migrateToLocalSave = false;

        // Use local saves (for when players choose to not use the server, ala auto-logout)
        private static bool m_useLocalSave = false;

        // callback for when IAP catalog is loaded
        private System.Action<EntityDatabase> m_purchasableItemLoaded = null;

        // Indicates that purchases were restored from laste install        
        private bool m_purchasedRestored = false;

        // Time at which waiting for the IAP catalog started.
        private DateTime m_iapStartWaitTime;

        // Purchasable items by platform purchase id.
        private Dictionary<string, PurchasableItemAsset> m_purchasableItems = new Dictionary<string, PurchasableItemAsset>();

        // The type of host environment to communicate to.
        public Host apiHost = Host.Live;

        /// <summary>
        /// Base adapter that other systems wrap around.
        /// </summary>
        public static TELNELINGateway instance { get; private set; }

        /// <summary>
        /// Whether or not the network has finished initializing.
        /// </summary>
        public bool isInitialized
        {
            get { return (byte)state >= (byte)State.Authenticated; }
        }

        public bool isReady
        {
            get { return state == State.Idle; }
        }

        /// <summary>
        /// Status for who whether or not the world should progress with a network backing.
        /// It is predicated that the world and its backing are ready.
        /// </summary>
        public static bool UseLocalSave
        {
            get { return m_useLocalSave; }
        }

        /// <summary>
        /// State of the initialization of the network.
        /// </summary>
        private State state = State.UnInitialized;
        [Header("Debug Toggles")]
        public bool cleanSave = false;
        private WebProxy ourWebProxy;

        /// <summary>
        /// Initialize a new instance of the TELNELINGateway class.
        /// </summary>
        void Awake()
        {
            MessageCenter.Initialize();
#if !(UNITY_EDITOR || UNITY_WSA || UNITY_WP8 || UNITY_IOS)
            using (var pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    string proxyString = activity.Call<string>("GetProxyString");

                    if (proxyString != null && proxyString.Length > 0)
                    {
                        ourWebProxy = new WebProxy(proxyString, true);

                        WebRequest.DefaultWebProxy = ourWebProxy;
                    }
                }
            }
#endif
            wfHttpsRequest.SetDefaultTimeout(5000);

            // if there is already a version of the network active, kill this one
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            if(cleanSave == true)
            {
                SaveManager.Clear(kSaveGameKey);
            }

            // mark thread on android to allow debug assets load (streaming assets).
            // iOS applies only to the main thread for some reason (does not need this call).
            DebugUtils.SetMainThread(Thread.CurrentThread);

            // initialize the network instance and apis.
            instance = this;
            DontDestroyOnLoad(gameObject);
            gameObject.name = "Network";

            var path = kURLLookup.ContainsKey(apiHost) ? kURLLookup[apiHost] : kURLLookup[Host.Disabled];

            serverAPI       = CreateApi<ServerApi>(path);
            oauth2Api       = CreateApi<Oauth2Api>(path);
            playersApi      = CreateApi<PlayersApi>(path);
            walletApi       = CreateApi<WalletsApi>(path);
            outfitApi       = CreateApi<CurrentoutfitsApi>(path);
            lockedRoomsApi  = CreateApi<LockedroomsApi>(path);
            questsApi       = CreateApi<QuestsApi>(path);
            questListApi    = CreateApi<QuestlistsApi>(path);
            currentLocationApi = CreateApi<CurrentlocationsApi>(path);
            currenetEventApi = CreateApi<CurrenteventsApi>(path);
            FBFriendsApi    = CreateApi<FacebooktokenApi>(path);
            devicesAPI      = CreateApi<DevicesApi>(path);
            adColonyApi     = CreateApi<AdcolonyApi>(path);
            analyticsApi    = CreateApi<AnalyticsApi>(path);
            purchaseValidationFlagApi = CreateApi<PurchasevalidationflagApi>(path);

            MessageCenter.AddListener("Descendants_Networking_ItemInitialized", CheckInitializationState);
            // OnResetCompleted is the event triggered for restart when a player decides to start the game over
            MessageCenter.AddListener("Descendants_Reset", TriggeredReset);
            MessageCenter.AddListener("MandatoryLoadFinished", OnMandatoryLoad);
            MessageCenter.AddListener("Descendants_ServerInfoDownloaded", Initialization);

            // purchase restore notifications
            MessageCenter.AddListener("OnPurchaseRestore", OnPurchaseRestoredComplete);

            if(!SaveManager.HasData(kUseLocalSaveKey, kSaveGameKey))
            {
                var playerUUID = PlayerInfo.GetPlayerUUIDFromSave();
                if (string.IsNullOrEmpty(playerUUID))
                {
                    SaveManager.Save<bool>(kUseLocalSaveKey, true, kSaveGameKey);                    // default for returning players (fresh install)
                }
                else
                {
                    m_migrateToLocalSave = true;                                                     // migrate to local save
                    playerInfo       = new PlayerInfo();
                }
            }

            if (SaveManager.HasData("kLastActiveAt", kSaveGameKey))
            {
                LastActiveAt = SaveManager.Load<DateTime>("kLastActiveAt", kSaveGameKey);
            }

            m_useLocalSave   = !m_migrateToLocalSave;

            LoadVersionData();
            LoadAssetVersionData();
            CheckServerValidity();

            // initialize lock toggles
            m_pushLockedRooms = false;
            m_purchasableItemsLoading = false;
            m_purchasableItemsLoaded = false;

            wfAnalyticsLogger.Initialize();
            wfAnalyticsLogger.RequestCountryId(name, "ReceiveCountryCode");
            wfAnalyticsLogger.CheckIsJailbroken(name, "ReceiveIsJailbroken");

            adColonyData = new AdColonyData();
            adColonyData.Initialize();

            Disney.DI.InAppPurchase.Init(gameObject.name);
            Disney.DI.InAppPurchase.EnableDebugLogging = false;
        }

        /// <summary>
        /// Process locally saved assets to determine version.
        /// </summary>
        private void LoadVersionData()
        {
            TextAsset versionInfo = Resources.Load<TextAsset>("versionInfo");
            if(versionInfo != null)
            {
                string verinfo = string.Empty;

                using (StringReader reader = new StringReader(versionInfo.text))
                {
                    verinfo = reader.ReadLine();
                }

                _gameVersion = verinfo;
            }
            else
            {
                _gameVersion = "UNKNOWN";
            }
        }

        public void LoadAssetVersionData()
        {
            AssetManager.GetObjectAsync<TextAssetAsset>("AssetVersion",
            (versionInfo) =>
                {
                    if (versionInfo != null)
                    {
                        string verinfo = string.Empty;

                        using (StringReader reader = new StringReader(versionInfo.sourceFile.text))
                        {
                            // first line is Debug or Release
                            verinfo = reader.ReadLine();

                            // next line is version numbers
                            verinfo = reader.ReadLine();
                        }

                        _assetVersion = verinfo;
                    }
                    else
                    {
                        _assetVersion = "UNKNOWN";
                    }
                }
            );
        }

        /// <summary>
        /// Test for time duration of shutdown
        /// Also handles locked room final post.
        /// </summary>
        private void LateUpdate()
        {
            if (playerInfo != null && m_pushLockedRooms)
            {
                playerInfo.roomInfo.PushLockedRooms();
                m_pushLockedRooms = false;
            }

            if (playerInfo != null && playerInfo.questInfo != null)
            {
                playerInfo.questInfo.PushUpdates();
            }

            if (m_networkConnectionTimeout)
            {
                SaveManager.WriteToDisk();
                Application.Quit();
            }
        }

        /// <summary>
        /// Completion for network initialization.
        /// </summary>
        /// <param name="obj">
        /// Does not contain useful information.
        /// </param>
        void Initialization(Message obj)
        {
            MessageCenter.RemoveListener("Descendants_ServerInfoDownloaded", Initialization);

            ServerInfo info = obj.GetParameter<ServerInfo>("info");
            if (!VersionCheck(info))
            {
                string txt = "Your client is too far out of date. Please update to enjoy the new features.";
                string buttonTxt = "Ok";

                if (Localizer.IsReady())
                {
                    txt = Localizer.GetLocalizedString("$server_client_out_of_date");
                    buttonTxt = Localizer.GetLocalizedString("$generic_popup_ok");
                }

                GenericMessagePopup.instance.DisplayMessage(txt, buttonTxt, Application.Quit);
                return;
            }

#if UNITY_ANDROID
            assetDeliveryManager.Init();
#endif

            TimeManager.Initialize(info.time);
        }

        /// <summary>
        /// Check if the local version of the game satisfies what needs to be accomplished
        /// by the server.
        /// </summary>
        private static bool VersionCheck(ServerInfo info)
        {
            TextAsset versionInfo = Resources.Load<TextAsset>("versionInfo");
            if(versionInfo != null)
            {
                using (StringReader reader = new StringReader(versionInfo.text))
                {
                    string verinfo = reader.ReadLine();
                    int version = 0;
                    int module = 0;
                    int submodule = 0;

                    int reqVersion = 0;
                    int reqModule = 0;
                    int reqSubmodule = 0;

                    int dotIdx1 = verinfo.IndexOf(".");
                    int dotIdx2 = verinfo.LastIndexOf(".");
                    int.TryParse(verinfo.Substring(0, dotIdx1), out version);
                    int.TryParse(verinfo.Substring(dotIdx1 + 1, dotIdx2 - dotIdx1 - 1), out module);
                    int.TryParse(verinfo.Substring(dotIdx2 + 1, verinfo.Length - dotIdx2 - 1), out submodule);

                    verinfo = info.minimumClientVersion;
                    dotIdx1 = verinfo.IndexOf(".");
                    dotIdx2 = verinfo.LastIndexOf(".");
                    int.TryParse(verinfo.Substring(0, dotIdx1), out reqVersion);
                    int.TryParse(verinfo.Substring(dotIdx1 + 1, dotIdx2 - dotIdx1 - 1), out reqModule);
                    int.TryParse(verinfo.Substring(dotIdx2 + 1, verinfo.Length - dotIdx2 - 1), out reqSubmodule);

                    if (version > reqVersion)
                    {
                        return true;
                    }

                    if (version == reqVersion && module > reqModule)
                    {
                        return true;
                    }

                    if (version == reqVersion && module == reqModule && submodule >= reqSubmodule)
                    {
                        return true;
                    }
                    // client is below required version, dialog error ... prompt to install update from app store
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// When the general information is retrieved about the current server.
        /// </summary>
        /// <param name="info">
        /// Information about the server is there.
        /// </param>
        private void OnServerInfo(ServerInfo info)
        {
            Message serverInfoMessage = new Message("Descendants_ServerInfoDownloaded");
            serverInfoMessage.AddParameter("info", info);
            MessageCenter.QueueMessage(serverInfoMessage);
        }

        private void CheckServerValidity()
        {
            if(serverAPI != null)
            {
                serverAPI.getServerInfo("self", OnServerInfo, OnServerError);
            }
        }

        /// <summary>
        /// Catch this error in a more generic way to let the player know we can't connect to the server.
        /// </summary>
        /// <param name="e">
        /// The exception which is thrown, ignore this.
        /// </param>
        private void OnServerError(wfHttpsException e)
        {
            string txt = "The server could not be reached. Please try again later.";
            string buttonTxt = "Ok";

            if (Localizer.IsReady())
            {
                txt = Localizer.GetLocalizedString("$server_notreached");
                buttonTxt = Localizer.GetLocalizedString("$generic_popup_ok");
            }
           
            GenericMessagePopup.instance.QueueMessage(txt, buttonTxt, CheckServerValidity);
        }

        /// <summary>
        /// Catch this error in a more generic way to let the player know we can't connect to the server.
        /// </summary>
        /// <param name="callback"></param>
        public static void GenericServerErrorPrompt(System.Action callback)
        {
            string txt = "The server could not be reached. Please try again later.";
            string buttonTxt = "Ok";

            if (Localizer.IsReady())
            {
                txt = Localizer.GetLocalizedString("$server_notreached");
                buttonTxt = Localizer.GetLocalizedString("$generic_popup_ok");
            }

            GenericMessagePopup.instance.QueueMessage(txt, buttonTxt, callback);
        }

        private void OnMandatoryLoad(Message m)
        {
            Initialize();
        }

        /// <summary>
        /// Create an api with reflection.
        /// </summary>
        /// <typeparam name="T">
        /// The type of api to create.
        /// </typeparam>
        /// <param name="args">
        /// The arguments to pass in.
        /// </param>
        /// <returns>
        /// The constructed api instance.
        /// </returns>
        private T CreateApi<T>(params object[] args)
        {
            return (T)System.Activator.CreateInstance(typeof(T), args);
        }

        /// <summary>
        /// callback for IDC receiving a member amount of items 
        /// </summary>
        /// <param name="m">
        /// </param>
        void CheckInitializationState(Message m)
        {
            if (playerInfo != null && playerInfo.isReady)
            {
                MessageCenter.RemoveListener("Descendants_Networking_ItemInitialized", CheckInitializationState);
                SetState(State.LoadingPurchasableItems);         
            }
        }

        /// <summary>
        /// Initialize the network module.
        /// </summary>
        public void Initialize()
        {
            SetState(State.UnInitialized);

            // bypass initialization if local.
            if (apiHost == Host.Disabled)
            {
                if (playerInfo != null)
                {
                    playerInfo.Initialize();
                }

                PlayerSaveData.Initialize();
                SetState(State.Idle);
            }
            else
            {
                SetState(State.Initialization);
            }
        }

        /// <summary>
        /// Set the state of the network.
        /// </summary>
        /// <param name="newState">
        /// New state to move this instance into.
        /// </param>
        private void SetState(State newState)
        {
            ExitState();
            state = newState;
            EnterState();
        }

        /// <summary>
        /// State enter the state.
        /// </summary>
        private void EnterState()
        {
            switch (state)
            {
                case State.Idle:
                    MessageCenter.PushMessage("Descendants_ServerInitialized");
                    break;

                case State.UnInitialized: break;
                case State.Initialization: SetState(State.Authentication); break;
                case State.Authentication: break;

                case State.Authenticated:
                    if (playerInfo != null && m_migrateToLocalSave)
                    {
                        playerInfo.Initialize();
                    }
                    PurchaseValidationFlag.Initialize();
                    break;

                case State.LoadingPurchasableItems:
                    m_iapStartWaitTime = System.DateTime.UtcNow;
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// state exit (clean up)
        /// </summary>
        private void ExitState()
        {
            switch (state)
            {
                case State.Idle: break;
                case State.UnInitialized: break;
                case State.Initialization: break;
                case State.Authentication: break;
                case State.Error: break;
                case State.Authenticated:
                    if (m_migrateToLocalSave)
                    {
                        CompleteMigrationToLocalSave();
                    }
                    else
                    {
                        PlayerSaveData.Initialize();
                    }
                    break;

                case State.LoadingPurchasableItems:
                    m_purchasableItemsLoading = false;
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Update the state.
        /// </summary>
        void Update()
        {
            if (playerInfo != null)
            {
                playerInfo.Update();
            }

            switch (state)
            {
                case State.Idle: break;
                case State.UnInitialized: break;
                case State.Initialization: break;
                case State.Error: break;

                case State.Authentication:
                    // Do not wait for save game, it'll get loaded after the initial load of the game.
                    SetState(State.Authenticated);
                    break;

                case State.Authenticated:
                    if (global::Wallet.instance != null && global::Wallet.instance.initialized && PurchaseValidationFlag.m_isReady && !m_migrateToLocalSave)
                    {
                        SetState(State.LoadingPurchasableItems);
                    }
                    break;

                case State.LoadingPurchasableItems:
                    if (!m_purchasableItemsLoading && global::Wallet.instance != null)
                    {
                        LoadPurchasableItemAssets();
                    }

                    // wait until IAP is loaded to hide splash or kIAPTimeoutInSeconds seconds
                    DateTime now = DateTime.UtcNow;
                    System.TimeSpan ts = now.Subtract(m_iapStartWaitTime);
                    double fSeconds = ts.TotalSeconds;

                    if (m_purchasableItemsLoaded && (IAPBilling.IsReady() || !IAPBilling.IsAvailable() || fSeconds > kIAPTimeoutInSeconds))
                    {
                        SetState(State.Idle);
                    }
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Trigger saves for network items.
        /// </summary>
        /// <param name="paused">
        /// Whether or not the device is paused.
        /// </param>
        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                if (playerInfo != null)
                {
                    playerInfo.Save();
                }
                AnalyticsLogger.SaveContext();

                SaveManager.WriteToDisk();
#if UNITY_ANDROID
                wfAnalyticsLogger.PushAnalytics();
#endif
            }
            else
            {
                if (state == State.Authenticated)
                {
                    CheckServerValidity();
                }
            }
        }

        /// <summary>
        /// Trigger exit hooks for network.
        /// </summary>
        void OnApplicationQuit()
        {
            if(playerInfo != null)
            {
                playerInfo.Save();
            }

            LastActiveAt = TimeManager.GetServerTime(DateTime.Now);
            SaveManager.Save<DateTime>("kLastActiveAt", LastActiveAt, kSaveGameKey);
            AnalyticsLogger.SaveContext();

            SaveManager.WriteToDisk();
#if UNITY_ANDROID
            wfAnalyticsLogger.PushAnalytics();
#endif
        }

        /// <summary>
        /// Catch when a reset is triggered.
        /// </summary>
        /// <param name="m">
        /// Nothing...
        /// </param>
        public void TriggeredReset(Message m)
        {
            MessageCenter.RemoveListener("Descendants_Networking_ItemInitialized", CheckInitializationState);
            MessageCenter.AddListener("Descendants_Networking_ItemInitialized", CheckInitializationState);
            SaveManager.Clear(kSaveGameKey);
            if(!m_useLocalSave && playerInfo != null)
            { 
                playerInfo = new PlayerInfo();
            }
            Initialize();
        }

        /// <summary>
        /// Pass along whether or not the player is male or not.
        /// </summary>
        /// <returns>
        /// The status as to whether or not the player is male or not.
        /// </returns>
        public bool IsPlayerMale()
        {
            if(m_useLocalSave)
            {
                return PlayerSaveData.IsPlayerMale();
            }
            else
            {
                if (playerInfo != null && playerInfo.player != null)
                {
                    return playerInfo.isMale;
                }
            }
            return true;
        }

        /// <summary>
        /// Set whether the player is male or not.
        /// </summary>
        /// <param name="isMale">
        /// The status of the player.
        /// </param>
        public void SetPlayerIsMale(bool isMale)
        {
            if(m_useLocalSave)
            {
                PlayerSaveData.SetPlayerGender(isMale);
            }
            else
            {
                if (playerInfo != null)
                {
                    playerInfo.isMale = isMale;
                }              
            }
        }

        public int PlayerAge 
        {
            get
            {
                if (m_useLocalSave)
                {
                    return PlayerSaveData.Age;
                }
                else
                {
                    if (playerInfo != null)
                    {
                        return playerInfo.Age;
                    }
                }
                return 0;
            }
            set
            {
                if (m_useLocalSave)
                {
                    PlayerSaveData.Age = value;
                }
                else
                {
                    if (playerInfo != null)
                    {
                        playerInfo.Age = value;
                    }             
                }
            }
        }

        public string PlayerName
        {
            get
            {
                if (m_useLocalSave)
                {
                    return PlayerSaveData.Name;
                }
                else
                {
                    if (playerInfo != null)
                    {
                        return playerInfo.PlayerName;
                    }             
                }
                return string.Empty;
            }
            set
            {
                if (m_useLocalSave)
                {
                    PlayerSaveData.Name = value;
                }
                else
                {
                    if (playerInfo != null)
                    {
                        playerInfo.SetPlayerName(value);
                    }             
                }
            }
        }

        /// <summary>
        /// Time at which the player was last active.
        /// </summary>
        public DateTime LastActiveAt
        {
            get { return PlayerSaveData.LastActiveAt; }
            set { PlayerSaveData.LastActiveAt = value; }
        }

        /// <summary>
        /// Set an item the player owns to be locked.
        /// </summary>
        /// <param name="index">
        /// The item to look up by index.
        /// </param>
        /// <param name="locked">
        /// The lock status of the item.
        /// </param>
        public void SetItemLock(int index, bool locked)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.itemInfo.SetLocked(index, locked);
            }
        }

        /// <summary>
        /// Set the current player's outfit.
        /// </summary>
        /// <param name="data">
        /// The data to replace what we currently have.
        /// </param>
        public void SetOutfitDate(ref OutfitData data)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.outfitInfo.SetOutfitData(ref data);
            }
        }

        /// <summary>
        /// Explicitly post the player's outfit.
        /// </summary>
        /// <param name="data">
        /// The data which we want to server to hold.
        /// </param>
        public void PushOutfitData(OutfitData data)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.outfitInfo.PushData(data);
            }
        }

        /// <summary>
        /// Explicit post of the player's locked door status.
        /// </summary>
        /// <param name="name">
        /// The name associated with the locked unlocked room.
        /// </param>
        /// <param name="locked">
        /// The lock status of the door.
        /// </param>
        public void PushLockedRoom(string name, bool locked)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled && !m_pushLockedRooms)
            {
                m_pushLockedRooms = playerInfo.roomInfo.LockedRoomsStatusChanged(name, locked);
            }
        }

        /// <summary>
        /// Start questing...
        /// </summary>
        /// <param name="questKey">
        /// The name of the quest which is being started up.
        /// </param>
        public void StartQuest(string questKey)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.questInfo.StartQuest(questKey);
            }
        }

        /// <summary>
        /// Update the quest...
        /// </summary>
        /// <param name="uuid">
        /// The uuid of the quest being updated.
        /// </param>
        /// <param name="questData">
        /// The quest's desires for saving off post.
        /// </param>
        public void UpdateQuest(string uuid, Dictionary<string, object> questData)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.questInfo.UpdateQuest(uuid, questData);
            }
        }

        public QuestList GetCurrentQuestList()
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                return playerInfo.questInfo.GetCurrentQuestList();
            }
            return null;
        }

        /// <summary>
        /// Update the quest's grouping.
        /// </summary>
        /// <param name="qlData">
        /// The desired settings for the quest list to save off post.
        /// </param>
        public void UpdateQuestList(Dictionary<string, object> qlData)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.questInfo.UpdateQuestList(qlData);
            }
        }

        public List<TELNELIN.Model.Quest> GetCompleteQuestList()
        {
            if (TELNELINGateway.instance.apiHost != Host.Disabled && playerInfo != null && playerInfo.questInfo != null)
            {
                return playerInfo.questInfo.GetCompleteQuestList();
            }
            return null;
        }

        public string GetCurrentLocation()
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                return playerInfo.locationInfo.GetCurrentLocation();
            }
            return string.Empty;
        }

        public void RegisterDevice(Action<Device> success, Action<wfHttpsException> failure)
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            Dictionary<string, object> sub = new Dictionary<string, object>();
            sub.Add("uuid", PlayerInfo.GetPlayerUUIDFromSave());
            json.Add("player", sub);
        }

        public void UpdateCurrentLocation(string location)
        {
            if (playerInfo != null && playerInfo.locationInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.locationInfo.UpdateCurrLocation(location);
            }
        }

        public void UpdateEvent(string key, int credit, float progress, int numActionPoints)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.eventInfo.UpdateEvent(key, credit, progress, numActionPoints);
            }
            else if (m_useLocalSave)
            {
                PlayerSaveData.UpdateEvent(key, credit, progress, numActionPoints);
            }
        }

        public void SetEventCompleted(string key)
        {
            if (playerInfo != null && TELNELINGateway.instance.apiHost != Host.Disabled)
            {
                playerInfo.eventInfo.CompleteEvent(key);
            }
            else if (m_useLocalSave)
            {
                PlayerSaveData.SetEventCompleted(key);
            }
        }

        public CurrentEvent GetEvent(string key)
        {
            return PlayerSaveData.GetEventForKey(key);
        }

        public bool IsRewardAdLocked()
        {
            return !adColonyData.IsRewardEnabled;
        }

        public void GetRewardTypeAndAmount(out PurchasableItemCategory type, out int amount)
        {
            adColonyData.SetRewardTypeAndAmount(out type, out amount);
        }

        public int GetRewardAdCap()
        {
            return adColonyData.AdVideoCap;
        }

        public void GetFriends(System.Action<PlayerList> onFriendsRecieved, System.Action<wfHttpsException> onFriendsError)
        {
            if (playerInfo != null)
            {
                playersApi.getPlayerFriends(playerInfo.UUID, onFriendsRecieved, onFriendsError, null, TELNELINGateway.instance.GetHeader());
            }
        }

        public void GetFriendOutfit(string uuid, System.Action<CurrentOutFit> onOutfitRecieved, System.Action<wfHttpsException> onOutfitError)
        {
            playersApi.getPlayerCurrentOutFit(uuid, onOutfitRecieved, onOutfitError, null, TELNELINGateway.instance.GetHeader());
        }

        public void GetFriendWallet(string uuid, System.Action<TELNELIN.Model.Wallet> onOutfitRecieved, System.Action<wfHttpsException> onOutfitError)
        {
            playersApi.getPlayerWallet(uuid, onOutfitRecieved, onOutfitError, null, TELNELINGateway.instance.GetHeader());
        }

        public Dictionary<string, string> GetHeader()
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("VERSION", TELNELINGateway.GameVersion);
            string platform = "?";
#if UNITY_EDITOR
            platform = "Editor";
#elif UNITY_ANDROID            
            platform = "Android";
#elif UNITY_IOS
            platform = "iOS";
#endif
            headers.Add("PLATFORM", platform);
            return headers;
        }

        public void ServerError()
        {
            state = State.Error;
        }

#if !(UNITY_EDITOR || UNITY_WSA || UNITY_WP8 || UNITY_IOS)
        public void Receive(string responseFromLibrary)
        {
            Debug.Log("IAP - String response: " + responseFromLibrary);

            Dictionary<string, object> response = MiniJSON.Json.Deserialize(responseFromLibrary) as Dictionary<string, object>;

            // get the code
            object code = null;

            // name for debug
            int responseCode = -1;
            string responseName = string.Empty;
            string responseMessage = string.Empty;
            if (response.TryGetValue("code", out code))
            {
                responseCode = response.Get<int>("code");
            }

            if (response.TryGetValue("name", out code))
            {
                responseName = response.Get<string>("name");
            }

            if (response.TryGetValue("message", out code))
            {
                responseMessage = response.Get<string>("message");
            }

            CompleteDIReceiptValidation(itemId, transactionId, responseCode == 0, responseCode, responseName, responseMessage);
        }
#endif

        string itemId;
        string transactionId;
        string restored;

        void DoDIRecieptValidation(Message m)
        {
            itemId = m.GetParameter<string>("ID");
            transactionId = m.GetParameter<string>("TransactionId");
            restored = m.GetParameter<string>("Restored");

            if (Debug.isDebugBuild)
            {
                Debug.Log("DoDIRecieptValidation " + itemId);
            }

            if (!m_purchasableItems.ContainsKey(itemId))
            {
                Debug.LogError("[" + itemId + "] is not a purchasable item");
                return;
            }

            PurchasableItemAsset item = m_purchasableItems[itemId];
            if (item == null)
            {
                return;
            }

            // already have this item
            if (!string.IsNullOrEmpty(restored))
            {
                if (DurableItemTracker.IsOwned(itemId))
                {
                    // consumidate and bail
                    IAPBilling.CompleteTransaction(transactionId);
                    // proceed the the normal complete process
                    Message message = new Message("Descendants_ReceiptValidationComplete");
                    MessageCenter.QueueMessage(message);
                    return;
                }

                DurableItemTracker.SetOwned(itemId);
                m_purchasedRestored = true;
            }

            string receipt = m.GetParameter<string>("Receipt");

            // find the signedData string
            int pStart = receipt.IndexOf("\"purchaseData\":") + "\"purchaseData\":".Length;
            int pEnd = receipt.IndexOf("\"signature\":") - 1;
            string signedData = receipt.Substring(pStart, pEnd - pStart);

            Debug.Log("DoDIRecieptValidation data length: " + signedData.Length);

            // find the signature string
            pStart = receipt.IndexOf("\"signature\":") + "\"signature\":".Length;
            pEnd = receipt.Length - 1;
            string signature = receipt.Substring(pStart, pEnd - pStart);

            Debug.Log("DoDIRecieptValidation signature: " + signature);

            Dictionary<string, object> purchaseData = MiniJSON.Json.Deserialize(signedData) as Dictionary<string, object>;

            Debug.Log("DoDIRecieptValidation packageName: " + purchaseData["packageName"].ToString());

            Disney.DI.InAppPurchase.VerifyPurchase(new Dictionary<string, object> {   // your platform's purchase validation info from IAPBilling.RequestProductPurchased
                                                    { "platform", "googlePlayV3" },
                                                    { "appId", purchaseData["packageName"] },
                                                    { "signedData", signedData },
                                                    { "signature", signature }
                                                });
        }


        void CompleteDIReceiptValidation(string itemId, string transactionId, bool success, int code, string name, string message)
        {
            Debug.Log("CompleteDIReceiptValidation");

            if (Debug.isDebugBuild)
            {
                Debug.Log("CompleteDIReceiptValidation " + itemId);
            }

            PurchasableItemAsset item = m_purchasableItems[itemId];

            // grant the purchased item
            string currencyType = string.Empty;

            // Handle Bundle item bonuses

            bool consumable = item.m_purchaseCategory != PurchasableItemCategory.Bundle;

            if (item != null &&
                (success ||
                (!consumable && code == 923) ||
                (code == 999) ||
                (code == 922)
                )
               )
            {

                switch (item.m_purchaseCategory)
                {
                    case PurchasableItemCategory.HardCurrency:
                        global::Wallet.instance.Gems += item.m_amountToAdd;

                        currencyType = "hard_currency";
                        break;
                    case PurchasableItemCategory.SoftCurrency:
                        global::Wallet.instance.Cash += item.m_amountToAdd;
                        currencyType = "soft_currency";
                        break;
                    case PurchasableItemCategory.Energy:
                        global::Wallet.instance.AddPurchasedEnergy(item.m_amountToAdd);
                        currencyType = "energy";
                        break;
                    case PurchasableItemCategory.Bundle:
                        global::Wallet.instance.Gems += item.m_HardCurrencyReward;
                        global::Wallet.instance.Cash += item.m_SoftCurrencyReward;
                        global::Wallet.instance.AddPurchasedEnergy(item.m_EnergyReward);

                        foreach (var clothing in item.m_femaleClothingIDs)
                        {
                            World.instance.clothingManager.SetLocked(clothing, false);
                        }

                        foreach (var clothing in item.m_maleClothingIDs)
                        {
                            World.instance.clothingManager.SetLocked(clothing, false);
                        }

                        // mark item as owned
                        DurableItemTracker.SetOwned(itemId);
                        break;
                }

                if (!string.IsNullOrEmpty(currencyType))
                {
                    AnalyticsLogger.LogSoftCurrencyBuy(item.m_amountToAdd, currencyType, item.m_amountToAdd);
                }

                if (consumable == false)
                {
                    if (code == 923 || code == 922)
                    {
                        AnalyticsLogger.LogDurableRestore(item.GetPlatformPurchaseID());
                    }
                    else
                    {
                        AnalyticsLogger.LogPurchasedConsumable(LocaleInfo.getCurrency(), LocaleInfo.getLocale(), IAPBilling.GetPurchasePrice(item.GetPlatformPurchaseID()), item.GetPlatformPurchaseID(), item.m_amountToAdd, consumable ? "consumable" : "durable");
                    }
                }
                else
                {
                    AnalyticsLogger.LogPurchasedConsumable(LocaleInfo.getCurrency(), LocaleInfo.getLocale(), IAPBilling.GetPurchasePrice(item.GetPlatformPurchaseID()), item.GetPlatformPurchaseID(), item.m_amountToAdd, consumable ? "consumable" : "durable");
                }
            }
            else
            {
                GenericMessagePopup.instance.DisplayMessage(Localizer.GetLocalizedString("$purchase_purchase_confirmation_fail"), Localizer.GetLocalizedString("$generic_popup_ok"), null);
                AnalyticsLogger.LogFailedReceiptValidation(itemId, string.Format("{0} {1} {2}", code, name, message));
            }

            // Mark that the user made a purchase for items other than addons
            if (itemId.IndexOf("ascp", System.StringComparison.OrdinalIgnoreCase) < 0)
            {
                if (World.instance != null)
                {
                    World.instance.MarkUserMadePurchase();
                }
                else
                {
                    SaveManager.Save<bool>("User Made Purchase", true, "savefile");
                }
            }

            IAPBilling.CompleteTransaction(transactionId);
            Message m = new Message("Descendants_ReceiptValidationComplete");
            MessageCenter.QueueMessage(m);
        }

        void OnPurchaseRestoredComplete(Message m)
        {
            Message message = new Message("Descendants_ReceiptValidationComplete");
            MessageCenter.QueueMessage(message);

            // fwd the worst result we saw
            IAPListener.PurchaseRestoreStatus status = IAPListener.PurchaseRestoreStatus.PRS_complete;
            string result = m.GetParameter<string>("status");

            // convert to a result
            if (string.Compare(result, "error") == 0)
            {
                status = IAPListener.PurchaseRestoreStatus.PRS_failed;
            }
            else if (!m_purchasedRestored)
            {
                status = IAPListener.PurchaseRestoreStatus.PRS_nothingRestored;
            }

            message = new Message("PurchaseRestoreComplete");
            message.AddParameter("status", status);
            MessageCenter.QueueMessage(message);

            // reset the status
            m_purchasedRestored = false;
        }

        public void LoadPurchasableItemAssets(System.Action<EntityDatabase> callback)
        {
            m_purchasableItemLoaded = callback;
            LoadPurchasableItemAssets();
        }

        private void LoadPurchasableItemAssets()
        {
            if (!m_purchasableItemsLoading)
            {
                m_purchasableItemsLoading = true;
                AssetManager.GetObjectAsync<EntityDatabase>("PurchasableItemAssetDB", PurchasableItemsLoaded);
            }
        }

        private void PurchasableItemsLoaded(EntityDatabase purchasableDatabase)
        {
            if (!IAPBilling.IsReady())
            {
                InitializeBilling(purchasableDatabase, 0, new List<string>());
            }
            else if(m_purchasableItemLoaded != null)
            {
                m_purchasableItemLoaded(purchasableDatabase);
                m_purchasableItemLoaded = null;
            }

            if(IAPBilling.IsFailed())
            {
                InitBilling();
            }

            MessageCenter.RemoveListener("Purchase Successful", DoDIRecieptValidation);
            MessageCenter.AddListener("Purchase Successful", DoDIRecieptValidation);
        }

        private void InitializeBilling(EntityDatabase purchasableDatabase, int itemIndex, List<string> purchaseIDs)
        {
            if (itemIndex >= purchasableDatabase.entityList.Length)
            {
                InitBilling();
                m_purchasableItemsLoaded = true;
            }
            else
            {
                AssetManager.GetObjectAsync<PurchasableItemAsset>(purchasableDatabase.entityList[itemIndex],
                    (item) =>
                    {
                        if (item != null && item.m_purchaseType == PurchasableItemPurchaseType.InAppPurchase)
                        {
                            purchaseIDs.Add(item.GetPlatformPurchaseID());

                            if (!m_purchasableItems.ContainsKey(item.GetPlatformPurchaseID()))
                            {
                                m_purchasableItems.Add(item.GetPlatformPurchaseID(), item);
                            }

                        }

                        // initialize next item in the database
                        InitializeBilling(purchasableDatabase, ++itemIndex, purchaseIDs);
                    }
                );
            }
        }

        private void InitBilling()
        {
#if !(UNITY_WSA || UNITY_WP8 || UNITY_IOS)
            string[] ids = new string[m_purchasableItems.Keys.Count];
            string[] amts = new string[m_purchasableItems.Keys.Count];
            List<string> bundles = new List<string>();

            int idx = 0;
            foreach (string itemId in m_purchasableItems.Keys)
            {
                ids[idx] = itemId;
                string iapvars = string.Empty;

                iapvars += (m_purchasableItems[itemId].m_purchaseCategory == PurchasableItemCategory.SoftCurrency ? m_purchasableItems[itemId].m_amountToAdd : 0);
                iapvars += "|" + (m_purchasableItems[itemId].m_purchaseCategory == PurchasableItemCategory.HardCurrency ? m_purchasableItems[itemId].m_amountToAdd : 0);
                iapvars += "|" + (m_purchasableItems[itemId].m_purchaseCategory == PurchasableItemCategory.Energy ? m_purchasableItems[itemId].m_amountToAdd : 0);
                amts[idx++] = iapvars;

                if (m_purchasableItems[itemId].m_purchaseCategory == PurchasableItemCategory.Bundle)
                {
                    bundles.Add(itemId);
                }
            }
            // setup std params
            IAPBilling.InitWithCurrency(ids, bundles.ToArray(), amts, GetApiPath(), PurchaseValidationFlag.UsePurchaseValidation);
#endif
        }
    
        public string GetApiPath()
        {
            return kURLLookup.ContainsKey(apiHost) ? kURLLookup[apiHost] : kURLLookup[Host.Disabled];
        }
        private void CompleteMigrationToLocalSave()
        {
            SaveManager.Save<bool>(kUseLocalSaveKey, true, kSaveGameKey);
            SaveManager.Save<string>("playerUUID", string.Empty, kSaveGameKey);
            m_migrateToLocalSave = false;
            m_useLocalSave = true;

            PlayerSaveData.Name = playerInfo.PlayerName;
            PlayerSaveData.SetPlayerGender(playerInfo.isMale);
            PlayerSaveData.Age = playerInfo.Age;
            PlayerSaveData.InitializeCurrentEvents(playerInfo.eventInfo.GetCurrentEventsDictionary());
            PlayerSaveData.LastActiveAt = playerInfo.LastActiveAt;

            GameQuestManager.UpgradeServerSaveToLocal();
            playerInfo = null;

            SaveManager.WriteToDisk();
        }

        private bool m_networkConnectionTimeout = false;

        public void OnNetworkDisconnectionTimeout(string message)
        {
            m_networkConnectionTimeout = true;
        }

        void ReceiveCountryCode(string code)
        {
            wfAnalyticsLogger.m_countryCode = code;
        }

        void ReceiveIsJailbroken(string isJailbroken)
        {
            wfAnalyticsLogger.m_isJailBroken = isJailbroken;
        }
    }
}
