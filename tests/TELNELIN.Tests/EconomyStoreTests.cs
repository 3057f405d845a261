/*
 * Tests the store and economy code against the booted game. Each test boots on a copy of the
 * shipped data with its own JSON or CSV files written over it, or resets the data folder for tests
 * that need no server. It builds only the UI objects the code under test reads, drives them with
 * direct calls and TestGame.Click, and advances frames before checking Wallet balances, lock
 * states and SaveManager values. Hub builds a partial main UI; Closet reuses
 * DressupTests.ClosetParts, registers a Player prefab and waits until the closet is ready. Dispose
 * stops the server field when a test booted one.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using TELNELIN;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // The economy: store offers, purchases, the lucky chance, reward tables, triggers and time.
    public class EconomyStoreTests : IDisposable
    {
        ServerStandIn server;

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        // The boot scene on the shipped data with the test's own files written over it, run until the server handshake is done.
        void Boot(params (string file, string text)[] files)
        {
            // The test's files are written over the copy of the shipped data before the game boots
            // on it.
            server = TestGame.Boot(data: TestGame.CopyOfShippedData(files));
            // Wallet, save and store data are usable only after the handshake.
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
        }

        [Fact]
        public void StarterPackIsGrantedOnlyAfterAVerifiedReceipt()
        {
            // The bundle grants 20 hard currency, 300 soft currency and 5 energy, and unlocks
            // StarShirt (uniqueID 7) for the female player.
            Boot(("PurchasableItemAssetDB.json", @"{""entityList"":[""StarterPack""]}"),
                ("StarterPack.json", @"{""m_purchaseID"":""starterpack"",""m_purchaseCategory"":""Bundle"",""m_HardCurrencyReward"":20,
                    ""m_SoftCurrencyReward"":300,""m_EnergyReward"":5,""m_femaleClothingIDs"":[""StarShirt""]}"),
                ("ItemDataDB.json", @"{""entityList"":[""StarShirt""]}"), ("StarShirt.json", @"{""uniqueID"":7,""softCurrencyCost"":100}"));
            // The offer holds a Buy_Now_Button with a Text child, named as in the panel's prefab.
            Transform offer = new GameObject("Offer").transform;
            GameObject buyButton = new GameObject("Buy_Now_Button");
            buyButton.transform.SetParent(offer);
            new GameObject("Text", typeof(Text)).transform.SetParent(buyButton.transform);
            BundlePackPanel panel = TestGame.Make<BundlePackPanel>(active: false, parent: offer);
            // Empty image and banner arrays, so the panel has nothing of those to fill.
            TestGame.Set(panel, "m_BundleImages", new Image[0]);
            TestGame.Set(panel, "m_BundleBannerTexts", new Text[0]);
            MainUI ui = Hub(panel);
            ui.starterPackAssetName = "StarterPack";
            // The balances before purchase; the first delivery must leave them unchanged.
            int gems = Wallet.instance.Gems, cash = Wallet.instance.Cash, energy = Wallet.instance.Energy;

            // Unlocking shows the chest button; pressing buy starts a purchase that
            // DeliverPurchase then completes with a receipt.
            ui.UnlockStarterPack();
            TestGame.Frames(1);
            panel.OnBuyPressed();
            IAPListener.DeliverPurchase("starterpack", "first");
            TestGame.Frames(5);

            // The first receipt is not verified, so nothing is granted or saved, and the chest
            // button stays.
            Assert.False(SaveManager.Load<bool>(MainUI.kIsStarterPackPurchasedSaveKey, "savefile"));
            Assert.True(ui.StarterPackButtonRoot.activeSelf);
            Assert.Equal((gems, cash, energy), (Wallet.instance.Gems, Wallet.instance.Cash, Wallet.instance.Energy));
            // The store's result code is set to verified for the next receipt.
            Disney.DI.InAppPurchase.resultCode = Disney.DI.InAppPurchase.kVerified;
            ui.StarterPackPanelOpen();
            TestGame.Frames(1);
            Assert.True(panel.IsDisplaying);
            panel.OnBuyPressed();
            // A second receipt for the same product is delivered, this time verified.
            IAPListener.DeliverPurchase("starterpack", "second");
            TestGame.Frames(5);

            // Gems gain the hard reward of 20, cash the soft reward of 300 and energy 5.
            Assert.Equal((gems + 20, cash + 300, energy + 5), (Wallet.instance.Gems, Wallet.instance.Cash, Wallet.instance.Energy));
            Assert.False(World.instance.clothingManager.IsLocked(7));
            Assert.True(SaveManager.Load<bool>(MainUI.kIsStarterPackPurchasedSaveKey, "savefile"));
            // After the purchase the offer is gone: the chest button is hidden and the panel is
            // closed.
            Assert.False(ui.StarterPackButtonRoot.activeSelf || panel.IsDisplaying);
            Wallet.instance.AwardEnergyTimeCredit();
            Engine.SendToAll("OnApplicationPause", true);
            // Pausing the app saves the next energy time as ticks under "NextEnergy".
            Assert.Equal(Wallet.instance.GetTimeOfNextEnergy().Ticks, SaveManager.Load<long>("NextEnergy", "savefile"));
        }

        // The hub's main UI with the offer panel, the chest button and the closet, and the hub windows the message popup checks
        // (the main UI's Start, which wires the rest of the hub, is not run).
        static MainUI Hub(BundlePackPanel offer)
        {
            // The UI is built inactive until its fields are set, and stays disabled so its Start
            // does not run.
            GameObject go = new GameObject("MainUI");
            go.SetActive(false);
            MainUI ui = go.AddComponent<MainUI>();
            ui.enabled = false;
            ui.starterPackPanel = offer;
            ui.StarterPackButtonRoot = new GameObject("Chest");
            ui.dressUpRoot = new GameObject("Closet");
            // The closet root starts hidden; tests check whether the update panel's closet button
            // shows it.
            ui.dressUpRoot.SetActive(false);
            ui.socialQuestInfoPanel = new GameObject("SocialInfo").AddComponent<SocialQuestCharacterInfoPanel>();
            go.SetActive(true);
            new GameObject("NewsfeedWindow", typeof(NewsfeedWindow));
            // The manager exists because the popup checks for it, but it is disabled so it does
            // not run.
            new GameObject("VALNEBEX", typeof(VALNEBEXManager)).GetComponent<VALNEBEXManager>().enabled = false;
            return ui;
        }

        [Fact]
        public void ClosetBuysAnItemForCashAndAColourForGemsAndPromptsWhenShort()
        {
            // The default female outfit is Tee and Jeans, with every other slot NONE.
            string[] outfit = Enumerable.Repeat("\"NONE\"", Enum.GetNames(typeof(ItemData.CustomizationSlot)).Length).ToArray();
            outfit[(int)ItemData.CustomizationSlot.Shirt] = "\"Tee\"";
            outfit[(int)ItemData.CustomizationSlot.Pants] = "\"Jeans\"";
            // The string table supplies the "$purchase_coins" text that is checked when cash runs
            // short.
            Boot(("StringTable.csv", "Key,English\n$purchase_coins,You need more coins\n"),
                ("ItemDataDB.json", @"{""entityList"":[""Tee"",""Jeans"",""Star"",""Gold""]}"),
                ("Jeans.json", @"{""uniqueID"":4,""itemSlot"":""Pants"",""itemSlots"":[""Pants""]}"),
                ("Tee.json", @"{""uniqueID"":1,""itemSlot"":""Shirt"",""itemSlots"":[""Shirt""]}"),
                ("Star.json", @"{""uniqueID"":2,""itemSlot"":""Shirt"",""itemSlots"":[""Shirt""],""softCurrencyCost"":100}"),
                ("Gold.json", @"{""uniqueID"":3,""itemSlot"":""Shirt"",""itemSlots"":[""Shirt""],""softCurrencyCost"":200}"),
                ("ItemColorSetDB.json", @"{""entityList"":[""HairColors""]}"),
                ("HairColors.json", @"{""tintType"":""Hair"",""Colors"":[{""PurchaseInfo"":{""uniqueID"":2,""costGems"":5},""Tint"":{""b"":1,""a"":1}}]}"),
                ("Default_Female.json", @"{""clothingIDs"":[" + string.Join(",", outfit) + @"],""clothingColors"":[{},{},{},{},{}]}"),
                ("Player_Female.json", @"{""genericCharacter"":true,""outfit"":""Default_Female"",""prefab"":""Player""}"));
            DressupScreen closet = Closet();
            // Cash 150 covers Star at 100 but, after that, not Gold at 200. Gems 8 cover the
            // colour at 5.
            Wallet.instance.Cash = 150;
            Wallet.instance.Gems = 8;

            closet.SelectTabExternal((int)DressupTab.TabType.Shirts);
            TestGame.Frames(1);
            // The first tap tries Star on; after the frames, a second tap on the worn item opens
            // its purchase prompt, which "Utility" confirms.
            Tile(closet, "Star").onClick.Invoke();
            TestGame.Frames(5);
            Tile(closet, "Star").onClick.Invoke();
            TestGame.Click("Utility");
            closet.SelectTabExternal((int)DressupTab.TabType.Hair);
            // Selecting the unowned colour opens a gem prompt, which "Utility" confirms.
            closet.colorItemRoot.GetComponentsInChildren<Toggle>().First(t => t.GetComponent<ColorSelectorSwatch>()).isOn = true;
            TestGame.Click("Utility");

            // 150 - 100 = 50 cash and 8 - 5 = 3 gems.
            Assert.Equal((50, 3), (Wallet.instance.Cash, Wallet.instance.Gems));
            Assert.False(World.instance.clothingManager.IsLocked(2));
            Assert.False(World.instance.clothingManager.IsColorLocked(2));
            closet.SelectTabExternal((int)DressupTab.TabType.Shirts);
            TestGame.Frames(1);
            // Gold costs 200 and only 50 cash is left, so the second tap shows the short-of-coins
            // message and Gold stays locked.
            Tile(closet, "Gold").onClick.Invoke();
            TestGame.Frames(5);
            Tile(closet, "Gold").onClick.Invoke();
            Assert.Equal("You need more coins", TestGame.Find<Text>("Message").text);
            Assert.True(World.instance.clothingManager.IsLocked(3));
        }

        // The closet as the scene holds it, opened: the paper doll spawns the player's prefab; its tabs, item tiles, colour
        // selectors and buy panel are the prefabs' parts.
        static DressupScreen Closet()
        {
            // The closet is created inactive, so its parts and the Player prefab exist before it
            // wakes; activating it spawns the doll.
            DressupScreen closet = TestGame.Make<DressupScreen>(active: false);
            DressupTests.ClosetParts(closet);
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            GameObject player = new GameObject("Player");
            player.transform.SetParent(prefabs.transform);
            // This Player prefab has no CharacterBase, unlike the one StartGame registers.
            foreach (Type part in new[] { typeof(CharacterObject), typeof(CharacterComposite), typeof(CharacterAnimator) }) player.AddComponent(part);
            player.GetComponent<CharacterComposite>().blitMat = new Material();
            Resources.prefabs["Player"] = player;
            closet.gameObject.SetActive(true);
            TestGame.RunUntil(() => TestGame.Get<bool>(closet, "m_IsReady"));
            return closet;
        }

        /// <summary>
        /// The button of the first grid tile whose item has that name; First throws when the
        /// current tab does not show it.
        /// </summary>
        static Button Tile(DressupScreen closet, string item)
        {
            return closet.m_Grid.GetComponentsInChildren<ShopGridItem>().First(t => t.itemData.name == item).GetComponent<Button>();
        }

        [Fact]
        public void DormPurchaseAcceptChargesAndUnlocksRejectLeavesTheWallet()
        {
            Boot();
            Wallet.instance.Cash = 500;
            Wallet.instance.Gems = 10;
            DormPurchasePrompt prompt = new GameObject("DormPurchasePrompt").AddComponent<DormPurchasePrompt>();
            // The bed costs both currencies, 200 coins and 4 gems; the rug costs 100 coins only.
            ShopItemInfo bed = new ShopItemInfo { uniqueID = 3, costCoins = 200, costGems = 4 }, rug = new ShopItemInfo { uniqueID = 4, costCoins = 100 };
            var answers = new System.Collections.Generic.List<bool>();

            // The callback records each answer: true for Accept, false for Reject.
            prompt.Initialize(bed, answers.Add, "Bed_Blue", "Dorm_Furniture");
            TestGame.Click("Accept");
            // The frames let the accepted purchase finish before the second prompt opens.
            TestGame.Frames(30);
            prompt.Initialize(rug, answers.Add, "Rug_Red", "Dorm_Furniture");
            TestGame.Click("Reject");

            Assert.Equal(new[] { true, false }, answers);
            // Only the bed was paid for: 500 - 200 = 300 cash and 10 - 4 = 6 gems. The cash
            // balance is saved as well.
            Assert.Equal((300, 6), (Wallet.instance.Cash, Wallet.instance.Gems));
            Assert.Equal(300, SaveManager.Load<int>("Cash", "savefile"));
            Assert.False(bed.IsLocked());
            Assert.True(rug.IsLocked());
        }

        [Fact]
        public void UpdatePanelShowsAndClosesWithTheCloset()
        {
            // The panels asset names the prefab the update popup is made from.
            Boot(("UpdatePanelsAsset.json", @"{""m_MainUpdatePanel"":""UpdatePanel""}"));
            SaveManager.Save(MainUI.kIsUpdateMotDUnlockedKey, true, "savefile");
            // With the MotD unlocked and the last update time two days back, CheckForUpdate shows
            // the panel.
            SaveManager.Save(MainUI.kUpdateTimePassedKey, TimeManager.Now.AddDays(-2), "savefile");
            MainUI ui = Hub(TestGame.Make<BundlePackPanel>(active: false));
            GameObject prefab = new GameObject("UpdatePanel");
            prefab.SetActive(false);
            prefab.AddComponent<UpdateDialogMotdPanel>();
            Resources.prefabs["UpdatePanel"] = prefab;
            int closed = 0;
            // Counts "MotD_Closed" messages to check when the panel reports that it closed.
            MessageCenter.AddListener("MotD_Closed", m => closed++);

            ui.CheckForUpdate();
            TestGame.Frames(2);

            UpdateDialogMotdPanel panel = TestGame.Get<UpdateDialogMotdPanel>(ui, "m_UpdateMotDPanel");
            Assert.True(panel.IsDisplaying && panel.gameObject.activeInHierarchy && ui.IsAnUpdateOrMotDPanelActive);
            // The panel's closet button hides the panel and opens the closet. It reports closing
            // only once "Closet_Closed" arrives.
            panel.OnClosetButtonPress();
            Assert.True(ui.dressUpRoot.activeSelf);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(0, closed);
            MessageCenter.PushMessage("Closet_Closed");
            Assert.Equal(1, closed);
            Assert.False(ui.IsAnUpdateOrMotDPanelActive);

            // A later start checks again against the revision the first check saved.
            string data = Engine.resourcesPath;
            // The new boot reuses the same data folder and save data.
            server.Stop();
            server = TestGame.Boot(data: data, restart: true);
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
            Hub(TestGame.Make<BundlePackPanel>(active: false)).CheckForUpdate();
            // The saved revision must equal the second line of the shipped AssetVersion.txt.
            Assert.Equal(File.ReadAllLines(Path.Combine(TestGame.ShippedData, "AssetVersion.txt"))[1], SaveManager.Load<string>(MainUI.kServerUpdateRevisionKey, "savefile"));

            // A panel asset that fails to load holds no popup back.
            File.Delete(Path.Combine(data, "UpdatePanelsAsset.json"));
            // The last update time is moved back again, so the check runs instead of being skipped
            // as recent.
            SaveManager.Save(MainUI.kUpdateTimePassedKey, TimeManager.Now.AddDays(-2), "savefile");
            MainUI.instance.CheckForUpdate();
            TestGame.Frames(2);
            Assert.False(MainUI.instance.IsAnUpdateOrMotDPanelActive);
        }

        [Fact]
        public void LuckyChancePaysEachPickOnceAndPlayingAgainCostsGems()
        {
            TestGame.Reset();
            // Two prizes, each 50 soft currency, always shown and always won, so either box pays
            // 50.
            TestGame.Write("LuckyChancePrizes.csv", "key,Type,Value,ShowChance,WinChance\nCoinsA,Soft,50,Always,Always\nCoinsB,Soft,50,Always,Always\n");
            // Only a wallet is created; this test runs without a server.
            new GameObject("Wallet", typeof(Wallet));
            Wallet.instance.Gems = 10;
            GameObject root = new GameObject("LuckyChance");
            root.SetActive(false);
            LuckyChancePanel panel = root.AddComponent<LuckyChancePanel>();
            // Playing again costs 4 gems.
            panel.m_GemsToPlayagain = 4;
            panel.Icons = new Texture2D[0];
            panel.m_WinPanel = TestGame.Make<LuckyChanceWinPanel>(active: false, parent: root.transform);
            panel.m_PlayAgainPanel = TestGame.Make<LuckyChancePlayAgainPanel>(active: false, parent: root.transform);
            LuckyChancePrizeObject[] boxes = { Box(root, "Box1"), Box(root, "Box2") };
            root.SetActive(true);
            // The boxes start in their closed idle animation.
            foreach (LuckyChancePrizeObject box in boxes) box.GetComponent<Animator>().Play("ClosedIdle");
            LuckyChanceManager manager = new GameObject("Manager").AddComponent<LuckyChanceManager>();
            manager.LuckyChancePanel = panel;

            manager.ActivateLuckyChance();
            TestGame.Frames(30);
            // Opening the first box pays 50 cash and shows its text on the win panel.
            panel.OnPrizeSelected(boxes[0]);
            TestGame.Frames(90);
            Assert.Equal(50, Wallet.instance.Cash);
            Assert.Equal("50 Coins!", panel.m_WinPanel.DescriptionTextHandle.text);

            // Closing the win panel must not pay the prize again.
            panel.m_WinPanel.Close();
            TestGame.Frames(30);
            Assert.Equal(50, Wallet.instance.Cash);
            Assert.False(panel.m_WinPanel.gameObject.activeSelf);

            // Close(true) on the play-again panel charges the 4 gems; the second box then pays
            // another 50. The totals are 100 cash and 10 - 4 = 6 gems.
            panel.m_PlayAgainPanel.Close(true);
            TestGame.Frames(30);
            panel.OnPrizeSelected(boxes[1]);
            TestGame.Frames(90);
            Assert.Equal((100, 6), (Wallet.instance.Cash, Wallet.instance.Gems));

            // No prize file (the shipped data has none): a tap on a box is ignored instead of drawing forever.
            File.Delete(Path.Combine(Engine.resourcesPath, "LuckyChancePrizes.csv"));
            // The cached prize table is released, so the copy below tries to load it again and
            // finds no file.
            AssetManager.ReleaseAsset<TextAssetAsset>("LuckyChancePrizes");
            LuckyChancePanel unloaded = UnityEngine.Object.Instantiate(panel);
            unloaded.Open();
            TestGame.Frames(30);
            LuckyChancePrizeObject box1 = unloaded.GetComponentsInChildren<LuckyChancePrizeObject>()[0];
            // The pick runs on a task with a 5000 ms limit, so an endless draw fails the test
            // instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => unloaded.OnPrizeSelected(box1)).Wait(5000), "the draw never ended");
            // With no prizes loaded, the box stays closed.
            Assert.False(box1.IsOpen);
        }

        // A prize box as the panel's prefab holds it: an icon and a value text under it.
        static LuckyChancePrizeObject Box(GameObject panel, string name)
        {
            // The box's children are named PrizeIcon and ValueText, as in the panel's prefab.
            GameObject box = new GameObject(name);
            box.transform.SetParent(panel.transform);
            new GameObject("PrizeIcon", typeof(RawImage)).transform.SetParent(box.transform);
            new GameObject("ValueText", typeof(Text)).transform.SetParent(box.transform);
            return box.AddComponent<LuckyChancePrizeObject>();
        }

        [Fact]
        public void SocialTierAndRewardsComeFromTheTables()
        {
            // Tiers start at 0, 20 and 50 social points. Tier 1 gives 5 energy and a 3-hour
            // mission; the 3-hour reward is 40 soft currency and 15 XP.
            Boot(("SocialRewardDatabase.json", @"{""socialClothingRewards"":[], ""socialTiers"":[
                {""tier"":0,""socialPointsRequired"":0,""hardCurrencyReward"":1,""chance1hr"":1},
                {""tier"":1,""socialPointsRequired"":20,""hardCurrencyReward"":3,""energyReward"":5,""chance3hr"":1},
                {""tier"":2,""socialPointsRequired"":50,""hardCurrencyReward"":6,""chance8hr"":1}],
                ""socialRewards"":[{""questDuration"":1,""fixedSoftCurrencyReward"":10},{""questDuration"":3,""fixedSoftCurrencyReward"":40,""fixedXpReward"":15}]}"));
            TestGame.RunUntil(() => SocialQuestManager.initialized);
            SocialRewardDatabase database = SocialQuestManager.RewardDatabase;

            // 35 points reach tier 1's 20 but not tier 2's 50.
            int tier = RelationshipManager.GetTier(35);

            Assert.Equal(1, tier);
            Assert.Equal(5, database.GetSocialTier(tier).energyReward);
            // Tier 3 is past the table's last tier, yet the call returns tier 2's 6 hard currency.
            Assert.Equal(6, SocialQuestManager.GetRewardTier(tier + 2).hardCurrencyReward);
            // Tier 1's only mission chance is chance3hr, so the mission length is 3.
            int length = database.GetMissionLength(tier);
            Assert.Equal(3, length);
            Assert.Equal((40, 15), (database.GetSocialQuestRewards(length).fixedSoftCurrencyReward, database.GetSocialQuestRewards(length).fixedXpReward));
        }

        [Fact]
        public void TimedTriggerFiresOnceAndConditionsCompareAsAsked()
        {
            TestGame.Reset(TestGame.ShippedData);
            // 100 saved experience gives level 2 once the wallet has initialized.
            SaveManager.Save("Experience", 100, "savefile");
            new GameObject("Wallet", typeof(Wallet));
            TriggerSystem triggers = new GameObject("TriggerSystem", typeof(TriggerSystem)).GetComponent<TriggerSystem>();
            Wallet.instance.InitializeWallet();
            TestGame.RunUntil(() => Wallet.instance.initialized);
            int timed = 0, belowLevel = 0, aboveLevel = 0, spirit = 0;

            // The timed trigger is due one second after registration; the level and spirit
            // conditions are evaluated as frames run.
            triggers.RegisterTrigger("timed", () => timed++, new TimedCondition(1));
            triggers.RegisterTrigger("level 1", () => belowLevel++, new LevelCondition(1, Comparison.Greater));
            triggers.RegisterTrigger("level 3", () => aboveLevel++, new LevelCondition(3, Comparison.Greater));
            triggers.RegisterTrigger("spirit", () => spirit++, new SpiritCondition(5, Comparison.Less));
            TestGame.Frames(3);

            Assert.Equal(2, Wallet.instance.Level);
            // Within three frames, level 2 > 1 fires, level 2 > 3 does not, and spirit < 5 fires.
            // The timer is not due yet.
            Assert.Equal((0, 1, 0, 1), (timed, belowLevel, aboveLevel, spirit));
            TestGame.RunUntil(() => timed > 0);
            TestGame.Frames(3);
            // The timed trigger fires once and is then removed, so FindTrigger returns null.
            Assert.Equal(1, timed);
            Assert.Null(triggers.FindTrigger("timed"));
        }

        // On a device clock far from UTC
        [Fact]
        public void TimeManagerKeepsServerTimeTimersAndPlayedDays()
        {
            // The zone setting is kept, so the finally block can restore it for other tests.
            string zone = Environment.GetEnvironmentVariable("TZ");
            SetZone("Pacific/Kiritimati");
            try
            {
                Boot();
                // The boot asks the server for its time.
                Assert.Contains("GET /api/serverinfo/self/", server.requests);
                // Server time tracks the device clock within 5 seconds, whatever the device's
                // zone.
                Assert.InRange((TimeManager.Now - DateTime.Now).Duration().TotalSeconds, 0, 5);
                int fired = 0;

                // A one-second timer must not fire within three frames, and must fire only once.
                TimeManager.SetTimer(1f, () => fired++);
                TestGame.Frames(3);

                Assert.Equal(0, fired);
                TestGame.RunUntil(() => fired > 0);
                TestGame.Frames(3);
                Assert.Equal(1, fired);
                // Today counts as the one day played in the last thirty and is saved in the
                // "DaysPlayed" queue.
                Assert.Equal(1, TimeManager.instance.NumberOfDaysPlayedInLastThirtyDays);
                Assert.Contains(DateTime.Now.Date, SaveManager.Load<Queue>("DaysPlayed", "savefile").Cast<DateTime>());

                // TickNext brings the played time up to date before it is read.
                TimeManager.instance.TickNext();
                TimeSpan played = TimeManager.TimePlayed;
                DateTime start = DateTime.Now;
                // A pause of about 300 ms is measured from outside with DateTime.Now.
                Engine.SendToAll("OnApplicationPause", true);
                System.Threading.Thread.Sleep(300);
                Engine.SendToAll("OnApplicationPause", false);
                TimeManager.instance.TickNext();
                TimeSpan away = DateTime.Now - start;
                // The pause time lies between 250 ms and the measured time away.
                Assert.InRange(TimeManager.GetTimeElapsedInPause(), TimeSpan.FromMilliseconds(250), away);
                // Played time may grow at most by the time away minus the 250 ms paused, so the
                // pause itself is not counted as played.
                Assert.InRange(TimeManager.TimePlayed - played, TimeSpan.Zero, away - TimeSpan.FromMilliseconds(250));
            }
            finally { SetZone(zone); }
        }

        static void SetZone(string zone)
        {
            // ClearCachedData makes TimeZoneInfo.Local read the new TZ value again.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }
}
