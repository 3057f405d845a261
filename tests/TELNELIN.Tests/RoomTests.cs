/*
 * Room tests boot the game through TestGame.Boot on a copy of the shipped data. They then write
 * the room manifest and build each room prefab the way its scene would, with doors, camera, hub UI
 * and pools, and wait for World to be ready. Rooms are assets named after their prefab and
 * registered through Prefab, so World can load them by path. BootInto replaces the running server
 * each time, so a restart test boots twice on the same data folder. The stitching test builds
 * World and its mini game manager by hand instead of booting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // Rooms, doors, room events, the dorm and the mini games, each started as its scene would start it.
    public class RoomTests : IDisposable
    {
        ServerStandIn server;

        public void Dispose()
        {
            // A test that never boots, such as the stitching test, leaves the server null, hence
            // the null check.
            server?.Stop();
        }

        // The boot scene on a copy of the shipped data (the test's own files added), entering firstRoom once idle.
        void BootInto(string data, string firstRoom, bool restart = false)
        {
            // A second boot within a test first stops the previous server.
            server?.Stop();
            server = TestGame.Boot(data: data, restart: restart);
            // firstRoom is set after boot but before World is idle; as the restart test shows, a
            // saved room takes its place.
            World.instance.firstRoom = firstRoom;
        }

        // A prefab the game loads by path.
        static T Prefab<T>(string path) where T : Component
        {
            T prefab = TestGame.Prefab<T>(path);
            // Registering the prefab's object under its path is what lets the game's load by that
            // path find it.
            Resources.prefabs[path] = prefab.gameObject;
            return prefab;
        }

        // A room asset naming its prefab, the prefab holding a door to each of the given rooms.
        static Room Room(string name, params string[] doorsTo)
        {
            // The room asset names a prefab of the same name, so asset and prefab share one key.
            TestGame.Write(name + ".json", "{\"prefab\": \"" + name + "\"}");
            Room room = Prefab<Room>(name);
            foreach (string next in doorsTo)
            {
                ExitPoint door = TestGame.Make<ExitPoint>("Door to " + next, parent: room.transform);
                // Each door has a single exit to its room, is labelled with the key "$door_<room>"
                // and plays the travel animation.
                door.exits = new[] { new ExitPoint.Exit { nextRoom = next } };
                door.doorLabel = "$door_" + next;
                door.DoorType = ExitNodeTypes.roomExit;
                door.playTravelAnimation = true;
            }
            return room;
        }

        // The rooms, each holding the event named after it ("<room>Event") and a character spot ("<room>Spot").
        static void Manifest(params string[] rooms)
        {
            // For rooms Hall and Garden this writes entries with spawn points HallSpot and
            // GardenSpot and action-point sets HallEvent and GardenEvent.
            TestGame.Write("RoomManifest.json", "{\"roomData\":[" + string.Join(",", rooms.Select(r => "{\"roomID\":\"" + r + "\",\"spawnPoints\":[\"" + r + "Spot\"],\"actionPointSets\":[\"" + r + "Event\"]}")) + "]}");
        }

        static ExitNode Door(string to)
        {
            // Single throws unless exactly one exit node sits under the ExitPoint named "Door to
            // <room>".
            return UnityEngine.Object.FindObjectsOfType<ExitNode>().Single(n => n.transform.parent.name == "Door to " + to);
        }

        // The scene's camera, its curves set as the scene sets them.
        static GameCamera SceneCamera()
        {
            // Inactive while the component is added, so both curves, a straight line from 0 to 1,
            // are set before GameCamera starts.
            GameObject camera = new GameObject("Camera", typeof(Camera));
            camera.SetActive(false);
            GameCamera gameCamera = camera.AddComponent<GameCamera>();
            gameCamera.rampDownCurve = gameCamera.zoomCurve = AnimationCurve.Linear(0, 0, 1, 1);
            camera.SetActive(true);
            return gameCamera;
        }

        // The hub's main UI (with the panels its Awake wires), news window and message manager; activated by the caller.
        static MainUI Hub()
        {
            // Built inactive so MainUI's Awake, run when the caller activates it, finds its
            // panels.
            GameObject hub = new GameObject("MainUI");
            hub.SetActive(false);
            MainUI ui = hub.AddComponent<MainUI>();
            ui.starterPackPanel = TestGame.Make<BundlePackPanel>(parent: hub.transform);
            ui.socialQuestInfoPanel = TestGame.Make<SocialQuestCharacterInfoPanel>(parent: hub.transform);
            hub.AddComponent<NewsfeedWindow>();
            hub.AddComponent<VALNEBEXManager>();
            return ui;
        }

        /// <summary>
        /// Fires a quest result by name and value directly, with no quest sheet behind it.
        /// </summary>
        static void Fire(string result, string value) { new Result("Quest", result, value).FireResult(); }

        // The rooms, the door prefab and the camera the hall and garden scenes hold.
        static void RoomsAndDoors()
        {
            Room("Hall", "Garden");
            Room("Garden", "Attic");
            // Doors are built from the exit prefab at "Exit/Exit", so it is registered here before
            // World places them.
            ExitNode exit = Prefab<ExitNode>("Exit/Exit");
            exit.gameObject.AddComponent<Animator>();
            exit.doorBackgroundIcon.gameObject.AddComponent<Shiny>();
            new GameObject("Camera", typeof(Camera));
        }

        [Fact]
        public void DoorTakesThePlayerToAnUnlockedRoomAndTheUnlockSurvivesARestart()
        {
            string data = TestGame.CopyOfShippedData();
            BootInto(data, "Hall");
            // The manifest is written after boot but before World is ready; Hall's door leads to
            // Garden and Garden's door to Attic.
            Manifest("Hall", "Garden", "Attic");
            // A character in the garden placed by a quest the data no longer holds.
            SaveManager.Save("Character Spawn Points", new Dictionary<string, string[]> { { "GardenSpot", new[] { "Ann", "Gone" } } }, elveNex.GameQuestManager.kQuestSaveFile);
            // Door icons: the exit icon, the lock icon name the Attic check expects, and the blue
            // background.
            TestGame.Write("ExitNodeIconsAsset.json", "{\"m_icon_roomExit\":\"icon_exit\",\"m_icon_locked\":\"icon_world_lockicon_\",\"m_icon_blueBG\":\"bg_blue\"}");
            RoomsAndDoors();
            TestGame.RunUntil(() => World.instance.isReady);
            // Garden is unlocked while the doors are still hidden; the next frame must log no
            // NullReferenceException.
            Fire("Unlock Room", "Garden");
            Assert.DoesNotContain("NullReferenceException", TestGame.ConsoleOutput(() => TestGame.Frames(1))); // doors still hidden
            // Enabling Hotspots shows the doors so the Garden door can be clicked.
            Fire("Enable Feature", "Hotspots");
            TestGame.Frames(1);

            // Clicking the Garden door starts the transition; the wait ends when World is ready
            // again inside Garden.
            Door("Garden").button.onClick.Invoke();
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom.name == "Garden");
            TestGame.Frames(1);

            Assert.Equal("Garden", SaveManager.Load<string>(World.kRoomSaveKey, World.kSaveFile));
            // Attic is still locked, so its door icon is cleared and the background shows the lock
            // sprite.
            Assert.Equal(Color.clear, Door("Attic").doorIcon.color);
            Assert.Equal("icon_world_lockicon_", Door("Attic").doorBackgroundIcon.sprite.name);

            // The restart still names Hall as the first room, yet boot enters the saved Garden;
            // Garden's unlock is kept and Attic stays invalid.
            BootInto(data, "Hall", restart: true);
            RoomsAndDoors();
            TestGame.RunUntil(() => World.instance.isReady);
            Assert.Equal("Garden", World.instance.currentRoom.name);
            Assert.True(World.instance.RoomIsValid("Garden"));
            Assert.False(World.instance.RoomIsValid("Attic"));
        }

        [Fact]
        public void DragScrollsTheRoomAndATalkZoomsAlongTheCurve()
        {
            BootInto(TestGame.CopyOfShippedData(), "Lounge");
            Manifest("Lounge");
            Room lounge = Room("Lounge");
            ParallaxManager parallax = lounge.gameObject.AddComponent<ParallaxManager>();
            parallax.m_BackgroundSet = TestGame.Make<ParallaxSet>("Background", parent: lounge.transform);
            parallax.m_BackgroundSet.m_ParallaxOffset = 0.5f;
            parallax.m_parallaxMembers = new List<ParallaxManager.ParallaxMember> { new ParallaxManager.ParallaxMember { m_parallaxSet = parallax.m_BackgroundSet } };
            // Two sprites at x = -30 and 30 give the background set a width to scroll over.
            foreach (float x in new[] { -30f, 30f }) TestGame.Make<SpriteRenderer>(parent: parallax.m_BackgroundSet.transform).transform.position = new Vector3(x, 0, 0);
            UIDisplayInfo display = TestGame.Make<UIDisplayInfo>(active: false);
            // One display row, mdpi at 160 DPI and scale 1, for UIDisplayInfo to read when it
            // starts.
            TestGame.Set(display, "m_DataCSV", new TextAsset(System.Text.Encoding.UTF8.GetBytes("Name,DPI,Scale\nmdpi,160,1\n")));
            display.gameObject.SetActive(true);
            CharacterBase friend = TestGame.Make<CharacterBase>("Friend", parent: lounge.transform);
            friend.characterID = "FRIEND";
            friend.dialogBubblePrefab = Prefab<DialogBubble>("Bubble").gameObject;
            // The friend's pre-packaged conversation "Chat" is found through the conversation
            // list, which points at Chats.csv.
            friend.m_prePackagedCharacterConversations = new ConversationElement[] { "Chat" };
            TestGame.Write("ConversationList.json", "{\"m_conversations\":\"Chats\"}");
            TestGame.Write("Chats.csv", "Conv,Line,Speaker,Dialog\nChat,1,FRIEND,Hello\n");
            Hub().gameObject.SetActive(true);
            GameCamera camera = SceneCamera();
            // The curve reaches 0.9 at half time, so the size change is mostly done midway through
            // the zoom.
            camera.zoomCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.9f), new Keyframe(1, 1));
            camera.camera.orthographicSize = 7.68f;
            TestGame.RunUntil(() => World.instance.isReady);

            // A single touch moved 40 pixels right during one frame is the drag; it must push the
            // parallax offset above zero.
            Input.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(40, 0) });
            TestGame.Frames(1);
            Input.touches.Clear();
            Assert.True(ParallaxManager.Instance.Offset > 0);

            TestGame.Frames(60); // the character offers its talk once its bubble is back
            UnityEngine.Object.FindObjectOfType<CharacterBase>().Interact();
            TestGame.RunUntil(() => camera.state == GameCamera.State.ZoomingIn);
            TestGame.Frames(3);
            // Mid-zoom the size is Lerp(7.68, 5, curve(zoomTime)); at zoomTime 0.5 the curve gives
            // 0.9 and the size is 7.68 - 0.9 × 2.68 = 5.268, compared to three decimal places.
            Assert.Equal(Mathf.Lerp(7.68f, 5f, camera.zoomCurve.Evaluate(TestGame.Get<float>(camera, "zoomTime"))), camera.camera.orthographicSize, 3);
            TestGame.RunUntil(() => camera.state == GameCamera.State.ZoomedIn);
            // Once zoomed in, the size rests at 5.
            Assert.Equal(5f, camera.camera.orthographicSize, 3);
        }

        [Fact]
        public void StitchingRoundOfMatchesEndsInTheWinScreenAndContinueClosesIt()
        {
            // No boot here: World is built inactive and activated only after its mini game manager
            // is added as a child.
            TestGame.Reset();
            GameObject world = new GameObject("World");
            world.SetActive(false);
            world.AddComponent<World>();
            MiniGameManager minigames = TestGame.Make<MiniGameManager>(parent: world.transform);
            world.SetActive(true);
            SceneCamera();
            MatchingStiching game = TestGame.Make<MatchingStiching>(active: false);
            minigames.MatchingStichingGame = game.gameObject;
            // Five colours for spools and swatches to draw from.
            game.PossibleColors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan };
            game.LineRenderer = TestGame.Make<SpriteLine>(parent: game.transform);
            game.ResultScreen = TestGame.Make<MatchingResultScreen>(active: false, parent: game.transform);
            MatchingSpool spool = Prefab<MatchingSpool>("Spool");
            MatchingSwatch swatch = Prefab<MatchingSwatch>("Swatch");
            spool.GameRoot.gameObject.SetActive(false); // the game sets its own
            swatch.GameRoot.gameObject.SetActive(false);
            (game.SpoolPrefab = spool.gameObject).AddComponent<Image>();
            // Spool and swatch prefabs each get an Image; the swatch's Image is its ImageHandle,
            // whose colour the loop matches against spool colours.
            swatch.ImageHandle = (game.SwatchPrefab = swatch.gameObject).AddComponent<Image>();

            minigames.ActivateMatchingStiching();
            // Fifteen matches make a round: each pass takes the swatch with the lowest index,
            // presses the spool of the same colour with a touch held, releases on the swatch a
            // frame later and waits 20 frames for the next swatch.
            for (int match = 0; match < 15; match++)
            {
                MatchingSwatch front = game.SwatchRoot.GetComponentsInChildren<MatchingSwatch>().OrderBy(s => s.SwatchIndex).First();
                Input.touches.Add(new Touch());
                game.SpoolRoot.GetComponentsInChildren<MatchingSpool>().First(s => s.GetComponent<Image>().color == front.ImageHandle.color).OnSpoolDown();
                TestGame.Frames(1);
                front.OnSwatchUp();
                Input.touches.Clear();
                TestGame.Frames(20);
            }

            // After the last match the result screen shows "YOU WIN!"; Continue hides the game and
            // turns the game camera back on.
            Assert.True(game.ResultScreen.gameObject.activeSelf);
            Assert.Equal("YOU WIN!", game.ResultScreen.TitleText.text);
            game.ResultScreen.ContinueButtonPressed();
            Assert.False(game.gameObject.activeSelf);
            Assert.True(GameCamera.instance.enabled);
        }

        // The dorm room (a slot for each furniture type, a default piece for each, two beds to buy) and the menu of the hub.
        static Dorm DormScene()
        {
            Room room = Room("Player_Dorm", "Hall");
            room.gameObject.AddComponent<ParallaxManager>().m_parallaxMembers = new List<ParallaxManager.ParallaxMember>();
            Dorm dorm = room.gameObject.AddComponent<Dorm>();
            // The dorm's exit point is its door to Hall.
            TestGame.Set(dorm, "m_ExitPoint", room.transform.Find("Door to Hall").GetComponent<ExitPoint>());
            var pieces = new List<string>();
            // Type 0 is skipped; every other furniture type gets a slot object and a default piece
            // whose unique id is the type number.
            for (int type = 1; type < Enum.GetNames(typeof(FurnitureAsset.Type)).Length; type++)
            {
                TestGame.Set(TestGame.Make<FurnitureObject>(parent: room.transform), "m_Type", (FurnitureAsset.Type)type);
                pieces.Add("Default" + type);
                TestGame.Write(pieces.Last() + ".json", "{\"FurnitureType\":" + type + ",\"IsDefault\":true,\"prefab\":\"Piece\",\"PurchaseInfo\":{\"uniqueID\":" + type + "}}");
            }
            foreach (string bed in new[] { "FancyBed", "BunkBed" })
            {
                pieces.Add(bed);
                // A bed's id is 10 plus the list count after adding it, which is above every
                // default id because the list already holds all the defaults; each bed costs 5
                // coins.
                TestGame.Write(bed + ".json", "{\"FurnitureType\":\"Bed\",\"prefab\":\"Piece\",\"PurchaseInfo\":{\"uniqueID\":" + (10 + pieces.Count) + ",\"costCoins\":5}}");
            }
            TestGame.Write("FurnitureAssetDB.json", "{\"entityList\":[\"" + string.Join("\",\"", pieces) + "\"]}");
            Prefab<SpriteRenderer>("Piece");
            SceneCamera();
            MainUI ui = Hub();
            GameObject hub = ui.gameObject;
            ui.dormMenuRoot = TestGame.Make<DormMenu>(active: false, parent: hub.transform);
            DormGridItem item = Prefab<DormGridItem>("Grid Item");
            item.gameObject.AddComponent<Button>();
            TestGame.Set(ui.dormMenuRoot, "m_LayoutItemPrefab", item.gameObject);
            hub.SetActive(true);
            // Ready once World has entered the dorm and the menu shows one grid item per piece.
            TestGame.RunUntil(() => World.instance.isReady && UnityEngine.Object.FindObjectsOfType<DormGridItem>().Length == pieces.Count);
            return UnityEngine.Object.FindObjectOfType<Dorm>();
        }

        // The menu lists the pieces in the order of the furniture list: the defaults, then the two beds.
        static void Pick(int piece)
        {
            UnityEngine.Object.FindObjectsOfType<DormGridItem>()[piece].GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void DormPieceBoughtIsPlacedAndSavedAndARejectedOneLeavesIt()
        {
            string data = TestGame.CopyOfShippedData();
            BootInto(data, "Player_Dorm");
            Manifest("Player_Dorm", "Hall");
            Dorm dorm = DormScene();
            // 20 coins, enough for one bed at 5.
            Wallet.instance.Cash = 20;

            // The first pick is accepted and the second is rejected.
            Pick(7);
            TestGame.Click("Accept");
            Pick(8);
            TestGame.Click("Reject");

            Assert.Equal("FancyBed", dorm.GetFurniture(FurnitureAsset.Type.Bed).Asset.name);
            // 20 minus the accepted bed's 5 leaves 15; the rejected pick costs nothing and leaves
            // FancyBed in place.
            Assert.Equal(15, Wallet.instance.Cash);
            // After a restart the bought FancyBed is loaded back as the bed and counts as
            // unlocked.
            BootInto(data, "Player_Dorm", restart: true);
            dorm = DormScene();
            Assert.Equal("FancyBed", dorm.GetFurniture(FurnitureAsset.Type.Bed).Asset.name);
            Assert.False(dorm.IsFurnitureLocked(dorm.GetFurniture(FurnitureAsset.Type.Bed).Asset));

            MessageCenter.PushMessage("Close Dorm Menu UI"); // a waiting message asks this and shows once the menu is hidden
            Assert.True(MainUI.instance.dormMenuRoot.IsMenuClosedAndHidden);
        }

        [Fact]
        public void ActionSequenceNeedingThreeCreditsCompletesOnTheThirdTap()
        {
            string data = TestGame.CopyOfShippedData();
            BootInto(data, "Library");
            string row = "Quest00010,Story,Main,Intro,Welcome,Tidy the library,,,,Library,,0,0,0,0,1,0,0,3,0,0,0,0,0,0,0";
            // The shipped header line is kept, and the test row replaces all the shipped quests.
            TestGame.Write("QuestData.csv", File.ReadAllLines(Path.Combine(data, "QuestData.csv"))[0] + "\n" + row + "\n");
            // The quest's first task starts LibraryEvent and its second task completes it.
            TestGame.Write("QuestScripts.csv", "Quest ID,Tasks,Results\nQuest00010,Start Action Sequence: LibraryEvent,\n,Complete Action Sequence: LibraryEvent,\n");
            // Action "Dust" costs 1 energy and rewards 1 token.
            TestGame.Write("ActionPointData.json", "{\"m_actions\":[{\"m_actionID\":\"Dust\",\"m_energyCost\":1,\"m_tokenReward\":1}]}");
            Manifest("Library");
            Room library = Room("Library");
            // Three dust points make up the event.
            var points = Enumerable.Range(0, 3).Select(i => TestGame.Make<ActionPoint>(parent: library.transform)).ToArray();
            foreach (ActionPoint point in points)
            {
                TestGame.Set(point, "m_actionPointID", "Dust");
                TestGame.Set(point, "m_decals", new ActionPointDecal[0]);
            }
            TestGame.Set(library.eventManager, "m_events", new[] { new RoomEvent { m_eventID = "LibraryEvent" } });
            TestGame.Set(TestGame.Get<RoomEvent[]>(library.eventManager, "m_events")[0], "m_actionPoints", points);
            // The node bubble prefab at its load path, given an Animator, an energy icon image and
            // two tap buttons.
            UIActionPoint bubble = Prefab<UIActionPoint>("Action Point/Action Point");
            bubble.gameObject.AddComponent<Animator>();
            bubble.energyIcon.AddComponent<Image>();
            bubble.tapButtons = new[] { new GameObject("Up"), new GameObject("Down") };
            // The credit pickup prefab, inactive, typed as an event credit and pooled under
            // "EventCredit".
            GameObject credit = new GameObject("Credit", typeof(Reward), typeof(Rigidbody2D));
            credit.SetActive(false);
            credit.GetComponent<Reward>().type = RewardType.EventCredit;
            SceneCamera();
            Hub().gameObject.SetActive(true);
            World.instance.poolSpawner.pools = new[] { new PoolSpawner.Pool { key = "EventCredit", prefab = credit } };
            // The event's timer trigger appearing marks the sequence as started.
            TestGame.RunUntil(() => World.instance.isReady && TriggerSystem.instance.FindTrigger("EventTimerTriggerLibraryEvent") != null);
            RoomEvent cleanup = World.instance.currentRoom.eventManager.currentEvent;

            for (int tap = 1; tap <= 3; tap++)
            {
                Assert.True(cleanup.started);
                UIActionPoint node = UnityEngine.Object.FindObjectsOfType<UIActionPoint>().First();
                int energy = Wallet.instance.Energy;
                // Two clicks per node, yet energy drops only by the one the action costs.
                node.NodeClick();
                node.NodeClick();
                Assert.Equal(energy - 1, Wallet.instance.Energy);
                // Eighty frames let the credit land; LibraryEvent's saved progress then equals the
                // taps so far: 1, 2, then 3.
                TestGame.Frames(80);
                Assert.Equal(tap, SaveManager.Load<int>("eventProgressLibraryEvent", World.kSaveFile));
            }

            // After the third credit the event is no longer started and its timer trigger is gone.
            Assert.False(cleanup.started);
            Assert.Null(TriggerSystem.instance.FindTrigger("EventTimerTriggerLibraryEvent"));
        }
    }
}
