/*
 * Keeps the player's experience, cash, gems, energy and spirit, saves them under "savefile",
 * pushes changes to the server gateway and raises events for UI listeners. InitializeWallet loads
 * saved values and then waits for both the level table and the spirit ranks asset. Whichever
 * arrives last runs Initialize, which sets the rank, marks the wallet initialized and credits
 * energy earned while away. Until then Save does nothing and Level reads 0. Energy regenerates one
 * point per five minutes through Tick, and through CheckTimeDuringPause after pauses or server
 * downloads. Level-up and rank-up rewards are queued and reach the balances only when
 * AddQueuedRewards runs.
 */
using System;
using UnityEngine;

using TELNELIN;

public class Wallet : UniqueAndPersistent {
    /// <summary>
    /// Set by the first Wallet to wake and cleared when that one is destroyed; reward queuing goes
    /// through it rather than through this.
    /// </summary>
    public static Wallet instance;
    /// <summary>
    /// Receives the current level and the progress toward the next one after every experience
    /// change.
    /// </summary>
    public Action<int, float>   OnExperienceUpdate;
    public Action<int>          OnCashUpdate;
    public Action<int>          OnGemsUpdate;
    /// <summary>
    /// Receives the current energy and MaxEnergy.
    /// </summary>
    public Action<int, int>     OnEnergyUpdate;
    public Action<int>          OnSpiritUpdate;
    public Action<int>          OnLevelUpdate;
    /// <summary>
    /// Increase and decrease fire only from UpdateSpiritRank with the newly matched rank;
    /// OnStatusUpdate fires on every match, even when the rank is unchanged.
    /// </summary>
    public Action<SpiritRank>   OnStatusUpdate;
    public Action<SpiritRank>   OnStatusIncrease;
    public Action<SpiritRank>   OnStatusDecrease;

    public Action               OnWalletInitialized;
    
    /// <summary>
    /// DateTime ticks at which the next regenerated energy point is due; saved as "NextEnergy" and
    /// replaced from the server's nextEnergyAt in InitializeFromModel.
    /// </summary>
    private long nextEnergyTime;

    private const int       START_ENERGY                    = 15;
    private const int       START_CASH                      = 0;
    private const int       START_GEMS                      = 0;
    private const int       START_SPIRIT                    = 0;
    private const int       START_XP                        = 0;
    private const int       SPIRIT_CAP                      = 2147483647;
    private const int       START_CLOTHING_SPIRIT           = 0;
    private const int       START_CLOTHING_SOCIAL           = 0;
    private const SpiritRank START_SPIRIT_RANK              = SpiritRank.Unlabelled;
    private const string    SPIRIT_RANKS_ASSET              = "SpiritRanks";
    /// <summary>
    /// Five minutes per point; TICKS_PER_ENERGY is the same span in 100-nanosecond ticks (5 × 60 ×
    /// 10,000,000 = 3,000,000,000).
    /// </summary>
    public const long      MINUTES_PER_ENERGY               = 5;
    private const long      TICKS_PER_ENERGY                = 3000000000L;
    /// <summary>
    /// 30,000,000 ticks is three seconds, which AwardEnergyTimeCredit takes off the wait on each
    /// call.
    /// </summary>
    private const long      TICKS_PER_ENERGY_TIME_CREDIT    = 30000000L;        //Credit as a fraction of a minute.

    #region Fields
    /// <summary>
    /// Overwritten by Load with the saved rank, or with Unlabelled when nothing is saved.
    /// </summary>
    private SpiritRank      _spiritRank                     = SpiritRank.NewKid;
    #endregion

    #region Properties
    public SpiritRank spiritRank {
        get {
            return _spiritRank;
        }
    }
    /// <summary>
    /// UpdateSpiritRank only ever raises this, and it grants rank rewards only when the matched
    /// rank passes it, so losing and regaining a rank does not pay twice.
    /// </summary>
    private SpiritRank _highestSpiritRankAchieved = SpiritRank.Unlabelled;
    public SpiritRank highestSpiritRankAchieved {
        get {
            return _highestSpiritRankAchieved;
        }
    }
    public Sprite spiritRankIcon {
        get;
        private set;
    }

    /// <summary>
    /// Becomes true once both assets are loaded; it gates Save, Level, LevelProgress, Tick and
    /// spirit-up analytics.
    /// </summary>
    public bool initialized {
        get;
        private set;
    }

    private int _experience = 0;
    public int Experience {
        get {
            return _experience;
        }
        // Level is read before and after the change so that a level crossing can be detected; a
        // crossing runs TriggerLevel and a server save, while any other change saves locally only.
        set {
            int oldLevel = Level;
            _experience = value;

            if (OnExperienceUpdate != null) OnExperienceUpdate(Level, LevelProgress);
            if (oldLevel != Level) {
                TriggerLevel();
                Save(true);
            } else {
                Save(false);
            }
        }
    }

    private int _cash = 0;
    public int Cash {
        get {
            return _cash;
        }
        set {
            // The event fires even when the value is unchanged, which InitializeFromModel uses to
            // announce downloaded values; in that case the save is skipped. Cash saves locally
            // only.
            if (OnCashUpdate != null) OnCashUpdate(value);

            if (_cash == value)
                return;
            
            _cash = value;
            Save(false);
        }
    }

    private int _gems = 0;
    public int Gems {
        get {
            return _gems;
        }
        set {
            if (OnGemsUpdate != null) OnGemsUpdate(value);

            if (_gems == value)
                return;

            _gems = value;            
            // Gems changes are also pushed to the server.
            Save(true);
        }
    }

    private int _energy = 0;
    public int Energy {
        get {
            return _energy;
        }
        set {
            // The ceiling is MaxEnergy or the current energy, whichever is larger, so purchased
            // surplus is never trimmed but cannot grow here. Example: with MaxEnergy 18 and energy
            // 30, setting 31 gives 30 and setting 25 gives 25.
            int maxEnergy = Mathf.Max(MaxEnergy, _energy);
            int energyToSet = Mathf.Min(maxEnergy, value);
            _energy = energyToSet;

            // Any set that lands on exactly 0 is logged, including repeated sets at 0.
            if (_energy == 0) {
                AnalyticsLogger.LogOutOfEnergy();
            }
            
            if (OnEnergyUpdate != null) OnEnergyUpdate(_energy, MaxEnergy);

            Save();
        }
    }

    /// <summary>
    /// Adds straight to the backing field, so the setter's ceiling does not apply. Amounts of zero
    /// or less do nothing; positive amounts save to the server and push a dialog message that
    /// carries the amount.
    /// </summary>
    public void AddPurchasedEnergy(int additionalEnergy) {
        if (additionalEnergy > 0) {
            _energy += additionalEnergy;
            
            if (OnEnergyUpdate != null) OnEnergyUpdate(_energy, MaxEnergy);

            Save(true);

            Message energyPurchased = new Message("Energy_Shop_Plus_Dialog");
            energyPurchased.AddParameter("Energy", additionalEnergy);
            MessageCenter.PushMessage(energyPurchased);
        }
    }

    private int _spirit = 0;
    public int Spirit {
        get {
            return _spirit;
        }
        set {
            // The rank is recomputed before OnSpiritUpdate fires, so its handlers see the matching
            // rank.
            _spirit = Mathf.Clamp(value, 0, SPIRIT_CAP);
            UpdateSpiritRank();

            if (OnSpiritUpdate != null) OnSpiritUpdate(_spirit);
            Save(true);
        }
    }

    private int _clothingSpirit = 0;
    /// <summary>
    /// Both clothing getters return 0 whatever value is loaded or saved in the backing fields.
    /// </summary>
    public int ClothingSocial {
        get {
            return 0;
        }
    }

    private int _clothingSocial = 0;
    public int ClothingSpirit {
        get {
            return 0;
        }
    }

    /// <summary>
    /// Level 0 (before initialization) gives 14; level 4 gives 18.
    /// </summary>
    public int MaxEnergy {
        get { return 14 + Level; }
    }

    /// <summary>
    /// Reads 0 until Initialize has run, so MaxEnergy is 14 at startup.
    /// </summary>
    public int Level {
        get { return initialized && levellingTable != null ? levellingTable.GetLevel( Experience ) : 0; }
    }

    public float LevelProgress {
        get { return initialized && levellingTable != null ? levellingTable.GetLevelProgress( Experience ) : 0; }
    }

    #endregion

    /// <summary>
    /// Declaration order matters: ranks are compared with &lt; and &gt; and used as indexes into
    /// m_spiritRanks, and Count bounds the loops.
    /// </summary>
    public enum SpiritRank {
        Unlabelled,
        NewKid,
        Memorable,
        Extraordinary,
        Champion,
        Legendary,
        Count,
    }
    
    /// <summary>
    /// Expected to hold at least one entry per rank in rank order, with m_minSpiritRequired rising
    /// from one entry to the next.
    /// </summary>
    private SpiritRanksAsset spiritRanks;
    private bool spiritRanksLoaded;
    private bool levelTableLoaded;

    /// <summary>
    /// Load runs first so that balances are in place before any asset callback. The level table and
    /// the ranks asset load independently, and each calls Initialize, which goes ahead only once
    /// both flags are set. A null ranks asset leaves the wallet uninitialized.
    /// </summary>
    public void InitializeWallet() {
        Load();

        levellingTable = new LevelTable();
        levellingTable.OnLevelTableLoaded += OnLevelTableLoaded;
        levellingTable.Initialize();
        
        AssetManager.GetObjectAsync<SpiritRanksAsset>(SPIRIT_RANKS_ASSET, delegate(SpiritRanksAsset ranks) {
            if (ranks != null) {
                spiritRanks = ranks;
                spiritRanksLoaded = true;
                // Runs before initialized is set, so rank events can fire but no analytics are
                // logged.
                UpdateSpiritRank();
                Initialize();
            }
        });
    }

    protected override void Awake() {
        base.Awake();

        // Only the first instance registers listeners, so any later duplicate receives neither
        // downloads nor tick registration.
        if (instance == null) {
            instance = this;
            MessageCenter.AddListener("Wallet Downloaded", InitializeFromModel);
            MessageCenter.AddListener("TimeManager_Initialized", OnTimeManagerInitialized);
        }
    }

    private void OnTimeManagerInitialized(Message m) {
        // Tick starts only after the time manager announces itself, because Tick reads
        // TimeManager.Now.
        TimeManager.RegisterTickAction(Tick);
    }

    void OnLevelWasLoaded(int level) {
    }

    private void OnLevelTableLoaded() {
        levellingTable.OnLevelTableLoaded -= OnLevelTableLoaded;
        levelTableLoaded = true;
        Initialize();
    }

    public int GetExperienceToLevel() {
        return levellingTable.GetExperienceToLevel(Experience);
    }

    /// <summary>
    /// The rank is set without events before initialized becomes true. The energy credit runs after
    /// the flag is set, because Save would skip it otherwise.
    /// </summary>
    private void Initialize() {
        if (spiritRanksLoaded && levelTableLoaded) {
            InitializeLegendStatus();
            initialized = true;

            if (OnWalletInitialized != null) OnWalletInitialized();

            CheckTimeDuringPause();
        }
    }

    private void OnEnable() {
    }

    private void OnDisable() {
    }

    private void InitializeLegendStatus() {
        // Takes the first entry whose range [min of entry i, min of entry i+1) holds Spirit; the
        // last entry is used only when no earlier one matched. Example: minimums 0, 100, 500 and
        // spirit 250 pick entry 1.
        for (int i = 0; i < (int)SpiritRank.Count; i++) {
            if (i != (int)SpiritRank.Count - 1) {
                if (Spirit >= spiritRanks.m_spiritRanks[i].m_minSpiritRequired && Spirit < spiritRanks.m_spiritRanks[i+1].m_minSpiritRequired) {
                    _spiritRank = spiritRanks.m_spiritRanks[i].m_spiritRank;
                    spiritRankIcon = spiritRanks.m_spiritRanks[i].m_spiritRankIcon;
                    break;
                }
            }
            else {
                _spiritRank = spiritRanks.m_spiritRanks[i].m_spiritRank;
                spiritRankIcon = spiritRanks.m_spiritRanks[i].m_spiritRankIcon;
            }
        }
    }

    /// <summary>
    /// Resuming credits energy for the time away once the wallet is initialized; pausing clears the
    /// current room's rewards and saves to the server unless saving is suspended.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (!pause && initialized) {
            CheckTimeDuringPause();
        }

        if (pause) {
            if (World.instance != null && World.instance.currentRoom != null && World.instance.currentRoom.rewards != null) {
                World.instance.currentRoom.rewards.Cleanup();
            }

            if(!suspendSave) Save(true);
        }
    }

    /// <summary>
    /// Queued rewards are applied before the final save so that they are persisted on exit.
    /// </summary>
    void OnApplicationQuit() {
        if (World.instance != null && World.instance.currentRoom != null && World.instance.currentRoom.rewards != null) {
            World.instance.currentRoom.rewards.Cleanup();
        }

        AddQueuedRewards();
        MessageCenter.PushMessage( new Message("Reset_Dialog_Currency") );
        if (!suspendSave) Save(true);
    }

    private void CheckTimeDuringPause() {
        // Any positive gap earns one point plus one more for each full five minutes. Example: 7
        // minutes late is 4,200,000,000 ticks, which gives 1 + 1 = 2 points with 1,200,000,000
        // ticks (2 minutes) left over, so the next point is due in 3 minutes.
        long deltaTicksSinceCheck = TimeManager.Now.Ticks - nextEnergyTime;
        int energyForTimePassed = 0;
        if (deltaTicksSinceCheck > 0) {
            // It's been at least the tick needed for the first accumulated energy
            energyForTimePassed += 1;
        } else {
            return;
        }

        energyForTimePassed += (int)(deltaTicksSinceCheck / TICKS_PER_ENERGY);
        long leftover = deltaTicksSinceCheck % TICKS_PER_ENERGY;
        // Subtracting the leftover keeps the five-minute rhythm instead of restarting it at now.
        nextEnergyTime = TimeManager.Now.Ticks + TICKS_PER_ENERGY - leftover;
        // Goes through the setter, so the gain is capped at MaxEnergy, or at the current energy if
        // that is higher.
        Energy += energyForTimePassed;

        Debug.Log("Noticed startup/resume from pause. Was gone for " + deltaTicksSinceCheck + " ticks, which resulted in a gain of " + energyForTimePassed + " accumulated energy, and saved " + leftover + " ticks off the next energy.");
    }

    /// <summary>
    /// Returns zero once the next point is overdue, rather than a negative span.
    /// </summary>
    public TimeSpan GetTimeUntilEnergy() {
        long deltaTime = nextEnergyTime - TimeManager.Now.Ticks;
        if (deltaTime < 0) { deltaTime = 0; }
        return new TimeSpan(deltaTime);
    }

    public DateTime GetTimeOfNextEnergy() {
        return new DateTime(nextEnergyTime);
    }

    /// <summary>
    /// Grants at most one point per call and schedules the next one a full five minutes from now,
    /// so lateness is not carried over. The disk write happens even while saving is suspended.
    /// </summary>
    private void Tick(TimeSpan timeSpan) {
        // Check for new energy
        if(initialized) {
            if(TimeManager.Now.Ticks >= nextEnergyTime) {
                nextEnergyTime = TimeManager.Now.Ticks + TICKS_PER_ENERGY;
                Energy += 1;
                MessageCenter.PushMessage("Energy_Tick_Plus_One");

                if(!suspendSave) Save(true);
                SaveManager.WriteToDisk();
            }
        }
    }

    /// <summary>
    /// Moves the next point three seconds closer, never below tick 0.
    /// </summary>
    public void AwardEnergyTimeCredit() {
        nextEnergyTime -= TICKS_PER_ENERGY_TIME_CREDIT;
        if (nextEnergyTime < 0) {
            nextEnergyTime = 0;
        }
    }

    /// <summary>
    /// Reads into the backing fields, so no events fire. Experience, spirit and the ranks are
    /// replaced, while cash, gems and energy are added to what the fields already hold. With no
    /// save present, energy is 15 and the other balances are 0.
    /// </summary>
    private void Load() {
        _experience = SaveManager.LoadOrGetDefault<int>("Experience", START_XP, "savefile");
        _cash += SaveManager.LoadOrGetDefault<int>("Cash", START_CASH, "savefile");
        _gems += SaveManager.LoadOrGetDefault<int>("Gems", START_GEMS, "savefile");
        Debug.Log("[Wallet] Loading gems: " + _gems);
        _energy += SaveManager.LoadOrGetDefault<int>("Energy", START_ENERGY, "savefile");
        _spirit = SaveManager.LoadOrGetDefault<int>("Spirit", START_SPIRIT, "savefile");

        _spiritRank = (SpiritRank)SaveManager.LoadOrGetDefault<int>("SpiritRank", (int)START_SPIRIT_RANK, "savefile");
        _highestSpiritRankAchieved = (SpiritRank)SaveManager.LoadOrGetDefault<int>("HighestSpiritRank", (int)START_SPIRIT_RANK, "savefile");

        nextEnergyTime = SaveManager.LoadOrGetDefault<long>("NextEnergy", 0, "savefile");
        _clothingSpirit = SaveManager.LoadOrGetDefault<int>("ClothingSpirit", START_CLOTHING_SPIRIT, "savefile");
        _clothingSocial = SaveManager.LoadOrGetDefault<int>("ClothingSocial", START_CLOTHING_SOCIAL, "savefile");
    }

    /// <summary>
    /// Does nothing before initialization, so startup values are not written over the save. With
    /// updateServer set, the wallet is pushed only when the gateway exists, is not disabled and has
    /// player wallet info; the local keys are written either way.
    /// </summary>
    public void Save(bool updateServer = false) {
        if (!initialized) {
            return;
        }

        if(TELNELINGateway.instance != null && updateServer && TELNELINGateway.instance.apiHost != TELNELINGateway.Host.Disabled && TELNELINGateway.instance != null && TELNELINGateway.instance.playerInfo != null && TELNELINGateway.instance.playerInfo.walletInfo != null) { 
            TELNELINGateway.instance.playerInfo.walletInfo.PushUpdatedWallet();
        }

        SaveManager.Save("NextEnergy", nextEnergyTime, "savefile");
        SaveManager.Save("Experience", Experience, "savefile");
        SaveManager.Save("Cash", Cash, "savefile");
        SaveManager.Save("Gems", Gems, "savefile");
        SaveManager.Save("Energy", Energy, "savefile");
        SaveManager.Save("Spirit", Spirit, "savefile");
        SaveManager.Save("SpiritRank", (int)_spiritRank, "savefile");
        SaveManager.Save("HighestSpiritRank", (int)_highestSpiritRankAchieved, "savefile");
        SaveManager.Save("ClothingSpirit", _clothingSpirit, "savefile");
        SaveManager.Save("ClothingSocial", _clothingSocial, "savefile");
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Only the registered singleton clears the static and removes the listeners that Awake
        // added.
        if (instance == this) {
            instance = null;

            MessageCenter.RemoveListener("Wallet Downloaded", InitializeFromModel);
            MessageCenter.RemoveListener("TimeManager_Initialized", OnTimeManagerInitialized);
        }
    }

    /// <summary>
    /// Fires on any level change, up or down. Level 1 gets no rewards and no menu. Other levels
    /// queue the table's cash and gems plus energy equal to the new MaxEnergy (18 at level 4).
    /// </summary>
    private void TriggerLevel() {
        if (OnLevelUpdate != null) OnLevelUpdate(Level);
        AnalyticsLogger.LogLevelUp();
        AnalyticsLogger.LogPlayerInfo(null);
        // We don't want the Post Game dialog to show up on level one because it's the first time the player is seeing it
        if (Level != 1) {
            int cashReward = levellingTable.GetCashRewards(Level);
            int gemReward = levellingTable.GetGemRewards(Level);
            int energyReward = MaxEnergy;

            instance.AdjustQueuedRewards(0, cashReward, energyReward, gemReward, 0);

            MainUI.instance.TriggerLevelUpMenu(Level, cashReward, energyReward, gemReward);
        }
        MessageCenter.PushMessageParams("Player Level Changed", "Level", Level);
    }

    /// <summary>
    /// Fraction of the way from the current rank's threshold to the next one. Example: thresholds
    /// 100 and 500 with spirit 300 give 200 / 400 = 0.5. Legendary and above return 1.
    /// </summary>
    public float SpiritRequirementRatio() {
        float a = 0;
        float b = 0;
        if ((int)_spiritRank < (int)SpiritRank.Legendary) {
            a = Spirit - spiritRanks.m_spiritRanks[((int)_spiritRank)].m_minSpiritRequired;
            b = spiritRanks.m_spiritRanks[((int)_spiritRank) + 1].m_minSpiritRequired - spiritRanks.m_spiritRanks[((int)_spiritRank)].m_minSpiritRequired;
        } else {
            a = 1;
            b = 1;
        }
        return a / b;
    }

    /// <summary>
    /// Same range search as InitializeLegendStatus, but it compares the matched entry's rank with
    /// the current one to raise increase or decrease events before replacing it.
    /// </summary>
    private void UpdateSpiritRank() {
        if (spiritRanks == null) {
            Debug.LogError("Wallet has not loaded the SpiritRanksAsset! Unable to Update Spirit Rank!");
            return;
        }
        for (int i = 0; i < (int)SpiritRank.Count; i++) {
            bool matchFound = false;
            if (i != (int)SpiritRank.Count - 1) {
                if (Spirit >= spiritRanks.m_spiritRanks[i].m_minSpiritRequired && Spirit < spiritRanks.m_spiritRanks[i+1].m_minSpiritRequired) {
                    matchFound = true;
                }
            } else {
                matchFound = true;
            }
            if (matchFound) {
                SpiritRank prevRank = spiritRanks.m_spiritRanks[i].m_spiritRank;
                if (prevRank < _spiritRank && OnStatusDecrease != null) {
                    OnStatusDecrease(prevRank);
                } else if (prevRank > _spiritRank && OnStatusIncrease != null) {
                    OnStatusIncrease(prevRank);
                }
                _spiritRank = spiritRanks.m_spiritRanks[i].m_spiritRank;
                spiritRankIcon = spiritRanks.m_spiritRanks[i].m_spiritRankIcon;
                // Rewards are queued and the menu is shown only when MainUI exists; without it the
                // highest rank still advances, with no reward.
                if(_highestSpiritRankAchieved < _spiritRank) {
                    _highestSpiritRankAchieved = _spiritRank;
                    if(MainUI.instance != null) {
                        // Queue the Spirit Rank Rwards into the Wallet, and then display the page.
                        instance.AdjustQueuedRewards(0, spiritRanks.m_spiritRanks[i].m_cashReward, spiritRanks.m_spiritRanks[i].m_energyReward, spiritRanks.m_spiritRanks[i].m_gemsReward, 0);
                        MainUI.instance.TriggerSpiritUpMenu(spiritRanks.m_spiritRanks[i].m_spiritRank, spiritRanks.m_spiritRanks[i].m_cashReward, spiritRanks.m_spiritRanks[i].m_energyReward, spiritRanks.m_spiritRanks[i].m_gemsReward);
                     }
                }

                if(initialized) {
                    AnalyticsLogger.LogSpiritUp();
                }
                if (OnStatusUpdate != null) OnStatusUpdate(_spiritRank);
                break;
            }
        }
    }

    /// <summary>
    /// Checks energy, then cash, then gems; the first shortfall opens that currency's shop page and
    /// returns false with nothing spent. Amounts of zero or less skip their check. Each deduction
    /// goes through its setter, so each one raises its event and saves.
    /// </summary>
    public bool TrySpendCurrency(int cashAmount, int gemAmount, int energyAmount) {
        if (energyAmount > 0 && energyAmount > Energy) {
            AnalyticsLogger.LogOutOfEnergy();
            MainUI.instance.ShowBuyEnergyPage(false);
            return false;
        }
        if (cashAmount > 0 && cashAmount > Cash) {
            MainUI.instance.ShowBuyCashPage(false);
            return false;
        }
        if (gemAmount > 0 && gemAmount > Gems) {
            MainUI.instance.ShowBuyGemsPage(false);
            return false;
        }

        Cash -= cashAmount;
        Gems -= gemAmount;
        Energy -= energyAmount;

        return true;
    }

    /// <summary>
    /// Handles "Wallet Downloaded" by replacing balances in the backing fields without events and
    /// converting the server's next-energy time to UTC ticks.
    /// </summary>
    public void InitializeFromModel(Message m) {
        TELNELIN.Model.Wallet wallet = m.parameters["wallet"] as TELNELIN.Model.Wallet;
        if (wallet == null) {
            return;
        }

        _experience = wallet.experience;
        _cash = wallet.softCurrency;
        _gems = wallet.hardCurrency;
        _clothingSocial = wallet.clothingSocial;
        _clothingSpirit = wallet.clothingSpirit;
        _energy = wallet.energy;
        var nextEnergyAtUTC = TimeManager.GetUTCTimeFromLocal(wallet.nextEnergyAt);
        Debug.Log("Wallet::InitializeFromModel - Time of Next Energy is " + nextEnergyAtUTC.ToString());
        nextEnergyTime = nextEnergyAtUTC.Ticks;
        // Credits energy owed since the server's next-energy time, before spirit is replaced.
        CheckTimeDuringPause();
        _spirit = wallet.spirit;
        _highestSpiritRankAchieved = (SpiritRank)wallet.highestSpiritRankAchieved;

        // A refreshed download reassigns gems, cash and energy through their setters so that
        // listeners hear the new values; Gems and Cash are unchanged, so only their events fire,
        // while Energy also saves.
        if (m.parameters.ContainsKey("refreshed")) {
            Gems = _gems;
            Cash = _cash;
            Energy = _energy;
        }

        // The rank is derived from the downloaded spirit rather than read from the model.
        UpdateSpiritRank();

        if (OnSpiritUpdate != null) OnSpiritUpdate(_spirit);
    }

    private bool suspendSave;
    /// <summary>
    /// Turning suspension on first saves to the server. Only the pause, quit and Tick paths check
    /// the flag; the property setters keep saving.
    /// </summary>
    public void SuspendSave(bool suspend) {
        suspendSave = suspend;
        if (suspend) Save(true);
    }

    /// <summary>
    /// Spirit still needed to reach table entry spiritLevel; the result is negative once that entry
    /// is passed. Example: threshold 500 with spirit 320 gives 180.
    /// </summary>
    public int GetSpiritToLevel(int spiritLevel) {
        if (spiritLevel < 0 || spiritLevel >= spiritRanks.m_spiritRanks.Length) {
            Debug.LogError("Tried to get spirit required to hit an invalid level! Level attempted: " + spiritLevel);
        }
        return spiritRanks.m_spiritRanks[spiritLevel].m_minSpiritRequired - Spirit;
    }

    /// <summary>
    /// Uses the setters, so events, level and rank updates and saves all fire.
    /// highestSpiritRankAchieved is kept, so rank rewards are not granted again. A zero
    /// nextEnergyTime makes the next Tick grant a point at once.
    /// </summary>
    public void ResetToStart() {
        Experience = START_XP;
        Cash = START_CASH;
        Gems = START_GEMS;
        Energy = START_ENERGY;
        Spirit = START_SPIRIT;
        nextEnergyTime = 0;
    }

    // ---- State Management Helpers ----
    public int experienceDropped;
    public int experienceCollected = 0;

    private bool onTickRegistered;
    
    private LevelTable levellingTable;
    
    #region Queued Currency Functions

    /// <summary>
    /// Rewards wait here until AddQueuedRewards moves them into the balances.
    /// </summary>
    private int queuedXP;
    private int queuedCash;
    private int queuedEnergy;
    private int queuedGems;
    private int queuedSpirit;

    /// <summary>
    /// Only adds to the pending totals; nothing is saved or announced.
    /// </summary>
    public void AdjustQueuedRewards(int experience, int cash, int energy, int gems, int spirit) {
        queuedXP += experience;
        queuedCash += cash;
        queuedEnergy += energy;
        queuedGems += gems;
        queuedSpirit += spirit;
    }
    
    /// <summary>
    /// Each total is cleared before it is applied. XP and spirit go first, so level-up and rank-up
    /// rewards they queue are picked up by the energy, cash and gems steps of the same call. Energy
    /// still meets the setter cap: with energy 5, MaxEnergy 18 and 18 queued, the result is 18.
    /// </summary>
    public void AddQueuedRewards() {
        int xp = queuedXP;
        queuedXP = 0;
        Experience += xp;
        int spirit = queuedSpirit;
        queuedSpirit = 0;
        Spirit += spirit;
        int energy = queuedEnergy;
        queuedEnergy = 0;
        Energy += energy;
        int cash = queuedCash;
        queuedCash = 0;
        Cash += cash;
        int gems = queuedGems;
        queuedGems = 0;
        Gems += gems;
    }
    #endregion
}
