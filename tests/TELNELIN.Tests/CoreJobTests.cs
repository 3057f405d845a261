using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TELNELIN.Api;
using TELNELIN.Model;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using wfHttps;
using Xunit;

namespace TELNELIN.Tests
{
    // The jobs every other job rests on: the local profile, saves across restarts, start over, the boot's side services.
    public class CoreJobTests : IDisposable
    {
        readonly List<ServerStandIn> servers = new List<ServerStandIn>();

        public void Dispose()
        {
            foreach (ServerStandIn server in servers) server.Stop();
        }

        // The boot scene against a new server stand-in (or the given one), run until the gateway is Idle.
        ServerStandIn Boot(string data = null, bool restart = false, ServerStandIn server = null)
        {
            // Without a given server, TestGame.Boot starts one and builds the scene; with one, the
            // game state is reset on the given data (or the shipped data) and the scene is pointed
            // at that server's URL.
            if (server == null) server = TestGame.Boot(data: data, restart: restart);
            else
            {
                TestGame.Reset(data ?? TestGame.ShippedData, restart);
                global::Boot.CreateScene(TestGame.Url(server));
            }
            // A given server is added too, so Dispose stops it even though the test started it.
            servers.Add(server);
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
            return server;
        }

        [Fact]
        public void NameAndGenderChosenAtTheStartAreReadBackAfterARestart()
        {
            Boot();
            new GameObject("Camera", typeof(Camera)).AddComponent<GameCamera>().rampDownCurve = new AnimationCurve();
            NamingPanel naming = TestGame.Make<NamingPanel>(active: false);
            naming.gameObject.AddComponent<LanguageFilter>();
            // The naming panel's input object gets a real InputField, whose text the test then
            // types into.
            InputField input = naming.inputField.AddComponent<InputField>();
            DressupScreen dressup = TestGame.Make<DressupScreen>(active: false);
            // The dressup screen's private gender is preset to Male, which the checks after the
            // restart expect.
            TestGame.Set(dressup, "m_Gender", TitleScreen.Gender.Male);
            TitleScreen title = TestGame.Make<TitleScreen>(active: false);
            TestGame.Set(title, "namingPanel", naming.gameObject);
            TestGame.Set(title, "dressUpRoot", dressup.gameObject);

            title.OnPlayerReady(new Message("Descendants_Start_Game"));
            input.text = "Robin";
            naming.Confirm();
            // Waiting until the naming panel is inactive lets the confirmation finish before the
            // restart.
            TestGame.RunUntil(() => !naming.gameObject.activeSelf);
            Boot(restart: true);

            Assert.Equal("Robin", TELNELINGateway.instance.PlayerName);
            Assert.True(TELNELINGateway.instance.IsPlayerMale());
            // Gender is also checked in the raw save, as the string "Male" in the "des" save file.
            Assert.Equal("Male", SaveManager.Load<string>(PlayerSaveData.kPlayerGenderKey, "des"));
        }

        [Fact]
        public void RoomEventProgressSurvivesARestartAndIsGoneOnceCompleted()
        {
            Boot();
            // Four credits of the 10 the event requires, added before the restart.
            StartedEvent().AddCredit(4);
            Boot(restart: true);
            RoomEvent roomEvent = StartedEvent();

            // Progress is credit over required credit: 4 / 10 = 0.4, restored from the save.
            Assert.Equal(0.4f, roomEvent.progress);
            Assert.Equal(4, TELNELINGateway.instance.GetEvent("eventProgressE1").accumulatedCredit);
            roomEvent.AddCredit(6);
            // Six more bring it to 10 of 10, completing the event, so the gateway drops it and the
            // saved events dictionary is left empty.
            Assert.Null(TELNELINGateway.instance.GetEvent("eventProgressE1"));
            Assert.Empty(SaveManager.Load<Dictionary<string, object>>(PlayerSaveData.kCurrentEventsKey, "des"));

            // Resumed with every enabled point spent, the event spawns its saved number of points again.
            string data = TestGame.CopyOfShippedData(("ActionPointData.json", "{\"m_actions\":[{\"m_actionID\":\"Dust\",\"m_energyCost\":1}]}"));
            Boot(data);
            ActionPoint[] points = Points();
            roomEvent = StartedEvent(points);
            // Each point is marked fully progressed before the event saves, so the restart resumes
            // with all of them spent.
            foreach (ActionPoint point in points) point.Progress = 1f;
            roomEvent.SaveProgress();
            Boot(data, restart: true);
            points = Points();
            StartedEvent(points);
            // Of the four points, three have their bubble active again; the fourth stays without
            // one.
            Assert.Equal(3, points.Count(p => TestGame.Get<UIActionPoint>(p, "myUIActionPoint").gameObject.activeSelf));
        }

        // Four action points of the data's action "Dust", with the bubble prefab they spawn.
        static ActionPoint[] Points()
        {
            UIActionPoint bubble = TestGame.Prefab<UIActionPoint>("Action Point/Action Point");
            // The bubble prefab is registered in Resources.prefabs under its name before any point
            // is made.
            Resources.prefabs[bubble.name] = bubble.gameObject;
            bubble.gameObject.AddComponent<Animator>();
            bubble.energyIcon.AddComponent<Image>();
            // Four points, each given the action id "Dust" and an empty decal array through
            // private fields.
            ActionPoint[] points = Enumerable.Range(0, 4).Select(i => TestGame.Make<ActionPoint>()).ToArray();
            foreach (ActionPoint point in points)
            {
                TestGame.Set(point, "m_actionPointID", "Dust");
                TestGame.Set(point, "m_decals", new ActionPointDecal[0]);
            }
            return points;
        }

        // A timed credit event of 10 as the event manager starts it.
        static RoomEvent StartedEvent(params ActionPoint[] points)
        {
            // Needing 10 credits, each credit is a tenth of the progress; the given points, none
            // by default, become its action points.
            RoomEvent roomEvent = new RoomEvent { m_eventID = "E1", m_requiredCredit = 10 };
            TestGame.Set(roomEvent, "m_actionPoints", points);
            roomEvent.RegisterCurrentTimer(1f);
            roomEvent.StartEvent("Quest1");
            return roomEvent;
        }

        [Fact]
        public void ServerSaveIsMigratedToTheLocalSaveAtBoot()
        {
            // The server is started directly and a player plus a current event are created through
            // its API first, so the boot finds a server-side save to migrate.
            var server = new ServerStandIn(ServerStandIn.FreePort());
            server.Start();
            // The default male outfit becomes a single base item, which the first check reads back
            // after the boot.
            TestGame.Reset(TestGame.CopyOfShippedData(("Default_Male.json", "{\"clothingIDs\":[\"MaleBase\"]}")));
            var players = new PlayersApi(TestGame.Url(server));
            Player player = TestGame.Answer<Player>((ok, fail) => players.createPlayer((Player)new Dictionary<string, object> {
                { "name", "Sam" }, { "gender", "Female" }, { "age", 15 } }, ok, fail));
            TestGame.Answer<CurrentEvent>((ok, fail) => players.createPlayerCurrentEvent(player.uuid, (CurrentEvent)new Dictionary<string, object> {
                { "eventId", "eventProgressE2" }, { "accumulatedCredit", 3 }, { "progress", 0.3f }, { "actionPoints", "" }, { "active", true } }, ok, fail));
            // The created player's uuid is saved locally, linking the next boot to that server
            // player.
            SaveManager.Save(PlayerInfo.kPlayerUUIDKey, player.uuid, "des");

            // Passing the server makes Boot reuse it instead of starting a new one.
            Boot(restart: true, server: server);

            Assert.Equal("MaleBase", World.instance.clothingManager.GetDefaultItem(ItemData.CustomizationSlot.Base));
            // After migration the local-save flag is set, and name, gender and the event's 3
            // credits come from the server records.
            Assert.True(SaveManager.Load<bool>(TELNELINGateway.kUseLocalSaveKey, "des"));
            Assert.Equal("Sam", SaveManager.Load<string>(PlayerSaveData.kPlayerNameKey, "des"));
            Assert.Equal("Female", SaveManager.Load<string>(PlayerSaveData.kPlayerGenderKey, "des"));
            Assert.Equal(3, TELNELINGateway.instance.GetEvent("eventProgressE2").accumulatedCredit);
        }

        [Fact]
        public void MigrationKeepsTheUnlockedRoomsWhenTheServerHasLostTheirRecord()
        {
            var server = new ServerStandIn(ServerStandIn.FreePort());
            server.Start();
            // Added by hand, since this test builds the scene itself rather than through Boot.
            servers.Add(server);
            TestGame.Reset(TestGame.ShippedData);
            var players = new PlayersApi(TestGame.Url(server));
            Player player = TestGame.Answer<Player>((ok, fail) => players.createPlayer((Player)new Dictionary<string, object> { { "name", "Sam" } }, ok, fail));
            SaveManager.Save(PlayerInfo.kPlayerUUIDKey, player.uuid, "des");
            // A locked-rooms uuid the server never stored, while the room "Dorm" is unlocked
            // locally.
            SaveManager.Save(LockedRoomsInfo.kLockedRoomUUIDKey, "gone", "des");
            LockedRoomManager.UnlockRoom("Dorm");
            TestGame.Reset(restart: true);
            global::Boot.CreateScene(TestGame.Url(server));

            // The lost record raises a popup that has to be accepted before the gateway becomes
            // ready.
            TestGame.RunUntil(() => GenericMessagePopup.instance.isDisplayingMessage);
            TestGame.Click("Accept");
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);

            Assert.True(LockedRoomManager.IsRoomUnlocked("Dorm"));
            // The room stays unlocked, and the saved uuid is no longer "gone".
            Assert.NotEqual("gone", SaveManager.Load<string>(LockedRoomsInfo.kLockedRoomUUIDKey, "des"));

            // A saved player the server has lost is reported with its saved id.
            TestGame.Reset(TestGame.ShippedData);
            // This time the player uuid itself is unknown to the server.
            SaveManager.Save(PlayerInfo.kPlayerUUIDKey, "gone", "des");
            TestGame.Reset(restart: true);
            global::Boot.CreateScene(TestGame.Url(server));
            TestGame.RunUntil(() => GenericMessagePopup.instance.isDisplayingMessage);
            Assert.EndsWith("User ID: gone", TestGame.Find<Text>("Message").text);
        }

        [Fact]
        public void PurchaseValidationFlagIsReadFromTheServer()
        {
            var server = new ServerStandIn(ServerStandIn.FreePort(), purchaseValidation: true);
            server.Start();
            Boot(server: server);

            Assert.True(PurchaseValidationFlag.UsePurchaseValidation);
            Assert.Equal("none", PurchaseValidationFlag.GetValidationError());
        }

        [Fact]
        public void PauseAndQuitSaveTheLastActiveTimeForTheNextBoot()
        {
            Boot();
            // Both messages are broadcast to all scene objects before the test reads what they
            // saved.
            Engine.SendToAll("OnApplicationPause", true);
            Engine.SendToAll("OnApplicationQuit");
            DateTime lastActive = SaveManager.Load<DateTime>("kLastActiveAt", "des");
            // The session end is a tick count in the "savefile" save, read before the restart.
            long sessionEnd = SaveManager.Load<long>("Time", "savefile");
            Boot(restart: true);

            // A default DateTime here would mean nothing was saved.
            Assert.NotEqual(default(DateTime), lastActive);
            Assert.Equal(lastActive, TELNELINGateway.instance.LastActiveAt);
            Assert.Equal(lastActive, SaveManager.Load<DateTime>(PlayerSaveData.kLastActiveAtKey, "des"));
            // LastTime after the restart is the saved end minus the saved start as ticks; an end
            // of 5000 and a start of 2000 would give 3000 ticks.
            Assert.Equal(new TimeSpan(sessionEnd - SaveManager.Load<long>("StartTime", "savefile")), TimeManager.LastTime);
        }

        [Fact]
        public void StartingOverEmptiesTheSavesAndAPurchaseIsThenGrantedOnce()
        {
            // Data with one purchasable item, "gems_10", that adds 10 hard currency.
            Boot(TestGame.CopyOfShippedData(("PurchasableItemAssetDB.json", "{\"entityList\":[\"Gems10\"]}"),
                ("Gems10.json", "{\"m_purchaseID\":\"gems_10\",\"m_purchaseCategory\":\"HardCurrency\",\"m_amountToAdd\":10}")));
            // Recorded right after boot, so the checks after the reset compare against the
            // starting amounts.
            int startCash = Wallet.instance.Cash, startGems = Wallet.instance.Gems;
            MainUI hub = TestGame.Make<MainUI>();
            OptionsPanel options = TestGame.Make<OptionsPanel>();
            TestGame.Set(options, "m_flyinController", TestGame.Make<GenericFlyin>());
            TestGame.Set(hub, "mainMenuRoot", options.gameObject);
            TestGame.Make<NewsfeedWindow>(); // with the messages' manager, the hub windows the popup checks
            TestGame.Make<VALNEBEXManager>();
            // One frame lets the new components start before the hub is used.
            TestGame.Frames(1);
            // A name, extra cash and an unlocked HUD, each of which the reset is expected to undo.
            TELNELINGateway.instance.PlayerName = "Robin";
            Wallet.instance.Cash += 500;
            hub.UnlockHUD();

            // The reset asks for confirmation; accepting it reboots the gateway, which the wait
            // covers.
            hub.ResetButtonClicked();
            TestGame.Click("Accept");
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
            // The purchase stub answers verified, so delivering the order grants the item.
            Disney.DI.InAppPurchase.resultCode = Disney.DI.InAppPurchase.kVerified;
            IAPListener.DeliverPurchase("gems_10", "order-1");
            TestGame.Frames(5);

            Assert.False(SaveManager.HasData(PlayerSaveData.kPlayerNameKey, "des"));
            Assert.Equal(string.Empty, TELNELINGateway.instance.PlayerName);
            Assert.Equal(startCash, Wallet.instance.Cash);
            // Gems rise by exactly 10, so the purchase after the reset was granted once.
            Assert.Equal(startGems + 10, Wallet.instance.Gems);
            Assert.False(hub.HUDUnlocked);
        }

        [Fact]
        public void RunningOutOfEnergyReachesBothAnalyticsSinks()
        {
            Boot();

            // Spending all current energy, and none of the other two currencies, is what triggers
            // the out-of-energy event.
            Assert.True(Wallet.instance.TrySpendCurrency(0, 0, Wallet.instance.Energy));

            Assert.Contains(Disney.DMOAnalytics.DMOAnalytics.logged, e => e.StartsWith("game_action") && e.Contains("action=out_of_energy"));
            // The logger keeps its queued events in a private static list, read here through
            // reflection.
            var queue = (List<string>)typeof(wfAnalyticsLogger).GetField("m_analyticObjects", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Contains(queue, e => e.Contains("\"out_of_energy\"") && e.Contains("\"game_action\""));
        }

        [Fact]
        public void LosingFocusSchedulesTheSheetsEnergyFullNotification()
        {
            // A notifications sheet with its header and one energy_full row whose other cells are
            // empty.
            Boot(TestGame.CopyOfShippedData(("LocalNotifications.csv", "ID,Notes,Type,Notification,Image,Sound,Description,Trigger,ValueX,ValueY,ValueZ\n" +
                "notify_energy,,energy_full,,,,,,,,\n")));
            TestGame.Make<LocalNotificationManager>();
            TestGame.Frames(1);
            // Spending 5 energy leaves it below full, so there is a refill to notify about.
            Wallet.instance.TrySpendCurrency(0, 0, 5);

            Engine.SendToAll("OnApplicationFocus", false);

            wfLocalNotifications.Notification scheduled = Assert.Single(wfLocalNotifications.scheduled);
            Assert.InRange(scheduled.fireDate, DateTime.Now, DateTime.Now.AddMinutes(25));
        }

        [Fact]
        public void WithoutAnAdTheFreeVideoItemShowsItsAmountAndItsOfferIsDeclined()
        {
            ServerStandIn server = Boot(TestGame.CopyOfShippedData(("VideoGems.json", "{\"m_Category\":\"HardCurrency\",\"m_itemIcon\":\"GemIcon\",\"m_ItemAmount\":\"5\"}")));
            VideoFreeItemObject item = TestGame.Make<VideoFreeItemObject>();
            TestGame.Set(item, "m_AdCategory", PurchasableItemCategory.Ignore);
            int gems = Wallet.instance.Gems;

            // The item is initialised once the asset loads; two frames give that time before the
            // click.
            AssetManager.GetObjectAsync<VideoFreeItemAsset>("VideoGems", asset => item.Initialize(asset));
            TestGame.Frames(2);
            item.OnClicked();
            TestGame.Frames(2);

            Assert.Contains(server.requests, r => r.StartsWith("GET /api/adcolony/" + SystemInfo.deviceUniqueIdentifier));
            Assert.True(AdColonyHelper.IsAdColonyLocked());
            // The amount text is built from the asset's string amount with a plus sign.
            Assert.Equal("+5", TestGame.Get<Text>(item, "m_itemAmount").text);
            Assert.Contains(Disney.DMOAnalytics.DMOAnalytics.logged, e => e.Contains("type=offer_extended") && e.Contains("placement=Store"));
            // Gems are unchanged, since no ad played.
            Assert.Equal(gems, Wallet.instance.Gems);
        }

        [Fact]
        public void WebLinkShownAgainOpensOnceAClickAndTheReferralStoreReachesThePlatform()
        {
            TestGame.Reset();
            new GameObject("SoundPlayer", typeof(SoundPlayer));
            GameObject button = new GameObject("Link", typeof(Button));
            button.AddComponent<WebLink>().linkURL = "https://example.invalid/news";
            TitleScreen title = TestGame.Make<TitleScreen>(active: false);
            // Turning the button off and on runs the link's disable and enable handlers once more,
            // the case of a link shown again.
            button.SetActive(false);
            button.SetActive(true);

            // Console output captured while the button is clicked once and the referral store
            // callback runs.
            string output = TestGame.ConsoleOutput(() => { button.GetComponent<Button>().onClick.Invoke(); title.ReferralStoreCallback(); });

            // Exactly one OpenURL line, so showing the link again did not make one click open it
            // twice.
            Assert.Single(Regex.Matches(output, "OpenURL: https://example.invalid/news"));
            Assert.Contains("[java] LaunchCyteraStore", output);
        }
    }
}
