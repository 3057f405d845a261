/*
 * Drives the game's economy code through scenes built in code and frames run by TestGame. Each
 * test resets or boots the game and builds the wallet, HUD panels, store or main UI it needs. It
 * then changes balances, purchases or experience, runs frames until the game reacts, and checks
 * the shown text, saved values and balances. The helpers that write data files depend on the data
 * folder that the last reset or boot chose, so tests call them after that step. Tests that boot
 * keep the server in a field so Dispose can stop it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TELNELIN;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // The economy: the wallet's balances, energy over time, levels, spirit ranks, the HUD, the store and purchases.
    public class EconomyTests : IDisposable
    {
        // Level 2 from 100 experience, paying 50 cash and 2 gems.
        const string kLevelTable = "{\"levels\":[{\"experienceToLevel\":0},{\"experienceToLevel\":100,\"cashReward\":50,\"gemReward\":2},{\"experienceToLevel\":300}]}";

        /// <summary>
        /// Only the tests that boot set this. xUnit makes a new instance for each test and disposes
        /// it afterwards, so each test's server is stopped when that test ends.
        /// </summary>
        ServerStandIn server;

        public void Dispose()
        {
            // Null in the tests that only reset, since they start no server.
            server?.Stop();
        }

        // The wallet as World's mandatory load starts it, on the test's level table and the shipped spirit ranks.
        static Wallet StartWallet()
        {
            // Written into the data folder the last reset chose. A restart keeps that folder, so
            // the second wallet's files are rewritten in the same place.
            TestGame.Write("LevelTable.json", kLevelTable);
            TestGame.Write("SpiritRanks.json", File.ReadAllText(Path.Combine(TestGame.ShippedData, "SpiritRanks.json")));
            Wallet wallet = new GameObject("Wallet").AddComponent<Wallet>();
            wallet.InitializeWallet();
            // Initialization finishes over frames, so the caller gets a wallet that has already
            // loaded. RunUntil fails the test after 15 seconds.
            TestGame.RunUntil(() => wallet.initialized);
            return wallet;
        }

        // The sound player and the message popup as the boot scene holds them.
        static void StartPopup()
        {
            new GameObject("SoundPlayer", typeof(SoundPlayer));
            // CreatePopup is private and static on Boot, so it is reached by reflection and called
            // with no arguments.
            typeof(global::Boot).GetMethod("CreatePopup", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        // The boot scene on a copy of the shipped data, to which the test adds its string table and, if asked, two gem
        // packs in the store's item records (the larger listed first).
        void BootOnCopy(string strings = "", bool gemPacks = false)
        {
            // Tests that write data files get their own copy, so the shipped folder is left
            // untouched.
            string data = TestGame.CopyOfShippedData();
            server = TestGame.Boot(data: data);
            // Written after the boot, because the boot's reset points the data folder at the copy.
            // With no strings given, only the header row is written.
            TestGame.Write("StringTable.csv", "Key,English\n" + strings);
            if (!gemPacks) return;
            // The store test expects the smaller pack to be shown first, so the shown order does
            // not follow this listing order.
            TestGame.Write("PurchasableItemAssetDB.json", "{\"entityList\":[\"GemsLarge\",\"GemsSmall\"]}");
            TestGame.Write("GemsLarge.json", "{\"m_purchaseID\":\"gems_large\",\"m_purchaseCategory\":\"HardCurrency\",\"m_purchaseType\":\"InAppPurchase\",\"m_amountToAdd\":500}");
            TestGame.Write("GemsSmall.json", "{\"m_purchaseID\":\"gems_small\",\"m_purchaseCategory\":\"HardCurrency\",\"m_purchaseType\":\"InAppPurchase\",\"m_amountToAdd\":100}");
        }

        // The main UI as its scene holds it: the panels its Awake joins, the closet and level-up dialog, the in-game
        // store; and the message panels whose state it reads.
        static MainUI StartMainUI()
        {
            new GameObject("VALNEBEX", typeof(VALNEBEXManager));
            TestGame.Make<NewsfeedWindow>();
            GameObject root = new GameObject("MainUI");
            // Kept inactive while its fields are set, so MainUI's Awake runs on activation at the
            // end with every panel already in place.
            root.SetActive(false);
            MainUI ui = root.AddComponent<MainUI>();
            ui.starterPackPanel = TestGame.Make<BundlePackPanel>(active: false, parent: root.transform);
            ui.socialQuestInfoPanel = TestGame.Make<SocialQuestCharacterInfoPanel>(active: false, parent: root.transform);
            ui.inGameStoreRoot = TestGame.Make<InGameShopPanel>(active: false, parent: root.transform).gameObject;
            ui.dressUpRoot = TestGame.Make<DressupScreen>(active: false, parent: root.transform).gameObject;
            // Made active under the inactive root, so it wakes together with MainUI.
            ui.levelUpDialog = TestGame.Make<LevelUpDialog>(parent: root.transform);
            // Make fills only the dialog's own fields, not the fields of the components it
            // creates. The flyin controller's animator is therefore supplied here, from the
            // dialog's own object.
            TestGame.Set(TestGame.Get<GenericFlyin>(ui.levelUpDialog, "m_flyinController"), "m_animator", ui.levelUpDialog.gameObject.AddComponent<Animator>());
            root.SetActive(true);
            return ui;
        }

        // A room prefab with its playfield and dropped rewards, handed to the game as the asset World loads by that name,
        // and the reward pickups the pool spawns for each size of cash, gems and energy.
        static void RoomWithPickups(string name)
        {
            GameObject room = new GameObject(name, typeof(Room), typeof(Playfield), typeof(RewardTracker));
            // Inactive, so the room and its components act as a template and do not run as scene
            // objects.
            room.SetActive(false);
            RoomAsset asset = ScriptableObject.CreateInstance<RoomAsset>();
            asset.prefab = room;
            Resources.prefabs[name] = asset;
            var pools = new List<PoolSpawner.Pool>();
            foreach (RewardType type in new[] { RewardType.Cash, RewardType.Gems, RewardType.Energy })
                foreach (string size in new[] { "small", "medium", "large" })
                {
                    // Named size then type, for example "smallCash" or "largeEnergy". The same
                    // name is the pool key, giving nine pools in all.
                    GameObject pickup = new GameObject(size + type, typeof(Rigidbody2D));
                    pickup.SetActive(false);
                    pickup.AddComponent<Reward>().type = type;
                    pools.Add(new PoolSpawner.Pool { key = pickup.name, prefab = pickup });
                }
            // Replaces World's pools, so World.instance must already exist. The level-up test
            // calls this after booting.
            World.instance.poolSpawner.pools = pools.ToArray();
        }



        [Fact]
        public void WalletBalancesComeBackAfterARestart()
        {
            // New empty data and save folders, so the balances start from nothing.
            TestGame.Reset();
            Wallet wallet = StartWallet();
            wallet.Cash = 120;
            wallet.Gems = 7;
            wallet.Experience = 40;

            // A restart keeps the save and data folders, so the second wallet loads what the first
            // one saved.
            TestGame.Reset(restart: true);
            wallet = StartWallet();

            Assert.Equal(new[] { 120, 7, 40 }, new[] { wallet.Cash, wallet.Gems, wallet.Experience });
        }

        [Fact]
        public void EnergyComesBackOverTimeAndDuringAPause()
        {
            TestGame.Reset();
            Wallet wallet = StartWallet();
            new GameObject("TimeManager").AddComponent<TimeManager>();
            wallet.Energy = 5;
            // Set to one tick before now, so the next frame finds the next energy unit already
            // due.
            TestGame.Set(wallet, "nextEnergyTime", TimeManager.Now.Ticks - 1);

            TestGame.RunUntil(() => wallet.Energy != 5);
            // The grant is saved at once: 5 plus one unit reads back as 6.
            Assert.Equal(6, SaveManager.Load<int>("Energy", "savefile"));

            Engine.SendToAll("OnApplicationPause", true);
            // The clock jumps twelve minutes ahead during the pause, and on resume the wallet
            // makes up the missed units. The numbers fit one unit every five minutes: units at 5
            // and 10 minutes give 8, and the next is due at 15, 3 minutes after the jump. The
            // lower bound of 2.9 allows for frames run since.
            TimeManager.Initialize(DateTime.Now.AddMinutes(12));
            Engine.SendToAll("OnApplicationPause", false);

            Assert.Equal(8, SaveManager.Load<int>("Energy", "savefile"));
            Assert.InRange(wallet.GetTimeUntilEnergy().TotalMinutes, 2.9, 3);
        }

        [Fact]
        public void SpiritRankUpRestartsTheLegendGauge()
        {
            TestGame.Reset();
            // The popup and sound player exist before the wallet starts, as in the boot scene.
            StartPopup();
            Wallet wallet = StartWallet();
            wallet.Spirit = 30;
            LegendStatusPanel panel = TestGame.Make<LegendStatusPanel>();
            panel.spiritFill.gameObject.AddComponent<Animator>();
            TestGame.Frames(1);
            // Half full at 30 spirit, which fits a first rank reached at 60, the value set below.
            Assert.Equal(0.5f, panel.spiritFill.fillAmount);
            // Count is not a real rank, so it marks that no rank-up event has arrived.
            Wallet.SpiritRank raised = Wallet.SpiritRank.Count;
            wallet.OnStatusIncrease += rank => raised = rank;

            // Reaching 60 raises the rank to Memorable, and the gauge restarts from empty for the
            // next rank.
            wallet.Spirit = 60;
            TestGame.Frames(1);

            Assert.Equal(Wallet.SpiritRank.Memorable, raised);
            Assert.Equal(Wallet.SpiritRank.Memorable, wallet.spiritRank);
            Assert.Equal(0f, panel.spiritFill.fillAmount);
        }

        [Fact]
        public void HudShowsTheWalletAndTicksASpend()
        {
            // Boots on the shipped data, so the wallet starts at level 1 and the HUD shows "1".
            server = TestGame.Boot();
            Wallet wallet = Wallet.instance;
            TestGame.RunUntil(() => wallet.initialized);
            wallet.Cash = 250;
            wallet.Gems = 12;
            wallet.Energy = 4;
            WalletPanel panel = TestGame.Make<WalletPanel>();
            DressupScreen screen = TestGame.Make<DressupScreen>(active: false);
            // The screen is prepared before activation: its grid is turned off, both banners get
            // text, and the tab list is emptied.
            screen.transform.Find("m_Grid").gameObject.SetActive(false);
            screen.SpiritBanner.AddComponent<Text>();
            screen.SocialBanner.AddComponent<Text>();
            screen.m_Tabs = new DressupTab[0];
            screen.gameObject.SetActive(true);
            TestGame.Frames(1);
            Assert.Equal(new[] { "250", "12", "4", "1" }, new[] { panel.cashText.text, panel.gemText.text, panel.energyText.text, panel.levelText.text });
            Assert.True(panel.energyTimeText.gameObject.activeSelf);
            // With energy below full, the panel shows a countdown in minutes and seconds, under
            // five minutes.
            Assert.Matches("^[0-4]:[0-5][0-9]$", panel.energyTimeText.text);

            // 250 minus 100 leaves 150. Two frames later the coin box shows a value in between as
            // it counts down, and after 60 more frames it shows 150.
            Assert.True(wallet.TrySpendCurrency(100, 0, 0));
            TestGame.Frames(2);
            Assert.InRange(int.Parse(screen.CoinsCurrencyBox.GetComponent<Text>().text), 151, 249);
            TestGame.Frames(60);
            Assert.Equal("150", screen.CoinsCurrencyBox.GetComponent<Text>().text);
        }

        [Fact]
        public void ShortOfGemsThePromptOpensTheGemsTab()
        {
            // A fresh boot leaves the wallet with no gems, so asking for 5 fails and shows the
            // prompt.
            BootOnCopy("$popup_buy_more_gems,You need more gems\n");
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
            MainUI ui = StartMainUI();

            Assert.False(Wallet.instance.TrySpendCurrency(0, 5, 0));
            Assert.True(GenericMessagePopup.instance.isDisplayingMessage);
            Assert.Equal("You need more gems", TestGame.Find<Text>("Message").text);
            // Accepting opens the in-game store on the gems tab; the selected tab's button is the
            // one that is not interactable.
            TestGame.Click("Accept");

            InGameShopPanel shop = ui.inGameStoreRoot.GetComponent<InGameShopPanel>();
            Assert.True(InGameShopPanel.isOpen);
            Assert.False(TestGame.Get<Button>(shop, "m_diamondsButton").interactable);
            Assert.True(TestGame.Get<Button>(shop, "m_coinsButton").interactable);
        }

        [Fact]
        public void StoreListsGemPacksSellsOneAndRestoresNothing()
        {
            BootOnCopy("$restore_no_purchases,Nothing to restore\n", gemPacks: true);
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
            // The item prefab is set while the shop is inactive, so the shop has it when it wakes
            // and loads.
            InGameShopPanel shop = TestGame.Make<InGameShopPanel>(active: false);
            TestGame.Set(shop, "m_purchasableItemPrefab", TestGame.Make<PurchasableItemObject>(active: false).gameObject);
            shop.gameObject.SetActive(true);
            TestGame.RunUntil(() => !shop.loading);

            PurchasableItemObject[] items = TestGame.Get<Transform>(shop, "m_scrollContents").Cast<Transform>().Select(t => t.GetComponent<PurchasableItemObject>()).ToArray();
            // The 100 pack comes first even though it is listed second, and only the 500 pack
            // carries the best-value banner.
            Assert.Equal(new[] { "+100", "+500" }, items.Select(i => TestGame.Get<Text>(i, "m_itemAmount").text));
            Assert.Equal(new[] { false, true }, items.Select(i => TestGame.Get<GameObject>(i, "m_bestValueBanner").activeSelf));

            // Buying records the pending purchase. The gems arrive when the purchase is delivered
            // with a verified result.
            items[1].OnBuyPressed();
            Assert.Equal("gems_large", IAPBilling.pendingPurchase);
            Disney.DI.InAppPurchase.resultCode = Disney.DI.InAppPurchase.kVerified;
            IAPListener.DeliverPurchase("gems_large", "order-1");
            TestGame.RunUntil(() => Wallet.instance.Gems == 500);

            // Restore finds nothing, shows its message and leaves the 500 gems as they were.
            shop.OnRestorePurchasesSelected();
            TestGame.RunUntil(() => GenericMessagePopup.instance.isDisplayingMessage);
            Assert.Equal("Nothing to restore", TestGame.Find<Text>("Message").text);
            Assert.Equal(500, Wallet.instance.Gems);
        }

        [Fact]
        public void ReceiptsAreGrantedOnlyWhenVerifiedAndOnce()
        {
            BootOnCopy("$purchase_purchase_confirmation_fail,The purchase could not be confirmed\n", gemPacks: true);
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);

            // Delivered before the result code is set to verified, so the receipt is refused, the
            // failure message shows and no gems are granted.
            IAPListener.DeliverPurchase("gems_small", "order-1");
            TestGame.RunUntil(() => GenericMessagePopup.instance.isDisplayingMessage);
            Assert.Equal("The purchase could not be confirmed", TestGame.Find<Text>("Message").text);
            Assert.Equal(0, Wallet.instance.Gems);
            TestGame.Click("Accept");

            // A start over boots the gateway again before the next purchase.
            World.instance.Reset();
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
            Disney.DI.InAppPurchase.resultCode = Disney.DI.InAppPurchase.kVerified;
            // A second order of the same pack, now verified, brings the total to 100 gems, so the
            // refused first order adds nothing later.
            IAPListener.DeliverPurchase("gems_small", "order-2");
            TestGame.RunUntil(() => Wallet.instance.Gems != 0);
            Assert.Equal(100, Wallet.instance.Gems);
        }

        [Fact]
        public void LevelUpShowsTheDialogThatPaysItsRewardsOnce()
        {
            BootOnCopy();
            // Written after the boot, which replaces the copy's level table before World is ready.
            TestGame.Write("LevelTable.json", kLevelTable);
            // The first room must be available as an asset, with pools for dropped rewards, before
            // World finishes loading.
            RoomWithPickups(World.instance.firstRoom);
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady && World.instance.isReady);
            MainUI ui = StartMainUI();
            new GameObject("Main Camera", typeof(Camera));
            int level = 0;
            MessageCenter.AddListener("Player Level Changed", m => level = m.GetParameter<int>("Level"));
            Wallet wallet = Wallet.instance;

            // 120 passes the 100 needed for level 2 but not the 300 needed for level 3.
            wallet.Experience = 120;

            Assert.Equal(new[] { 2, 2 }, new[] { wallet.Level, level });
            Assert.True(ui.IsDialogShowingXUP);
            // The dialog shows the level 2 row's rewards, 50 cash and 2 gems, before they are
            // paid.
            Assert.Equal(new[] { "+50", "+2" }, new[] { ui.levelUpDialog.cashAmount.text, ui.levelUpDialog.gemAmount.text });
            ui.levelUpDialog.CloseButtonPressed();
            // Closing the dialog pays the rewards over the following frames.
            TestGame.RunUntil(() => wallet.Cash == 50 && wallet.Gems == 2);
            // After quitting, the balances match those after the close, so the rewards were not
            // paid a second time.
            Engine.SendToAll("OnApplicationQuit");
            Assert.Equal(new[] { 50, 2, 16 }, new[] { wallet.Cash, wallet.Gems, wallet.Energy });
        }
    }
}
