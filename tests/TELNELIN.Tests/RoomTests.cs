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
            server?.Stop();
        }

        // The boot scene on a copy of the shipped data (the test's own files added), entering firstRoom once idle.
        void BootInto(string data, string firstRoom, bool restart = false)
        {
            server?.Stop();
            server = TestGame.Boot(data: data, restart: restart);
            World.instance.firstRoom = firstRoom;
        }

        static string CopyOfShippedData()
        {
            string data = TestGame.NewFolder("data");
            foreach (string file in Directory.GetFiles(TestGame.ShippedData)) File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            return data;
        }

        // A prefab the game loads by path: kept under an inactive holder, so it never runs itself.
        static T Prefab<T>(string path) where T : Component
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            T prefab = TestGame.Make<T>(path, parent: holder.transform);
            Resources.prefabs[path] = prefab.gameObject;
            return prefab;
        }

        // A room asset naming its prefab, the prefab holding a door to each of the given rooms.
        static Room Room(string name, params string[] doorsTo)
        {
            TestGame.Write(name + ".json", "{\"prefab\": \"" + name + "\"}");
            Room room = Prefab<Room>(name);
            foreach (string next in doorsTo)
            {
                ExitPoint door = TestGame.Make<ExitPoint>("Door to " + next, parent: room.transform);
                door.exits = new[] { new ExitPoint.Exit { nextRoom = next } };
                door.doorLabel = "$door_" + next;
                door.DoorType = ExitNodeTypes.roomExit;
                door.playTravelAnimation = true;
            }
            return room;
        }

        static void Manifest(params string[] rooms)
        {
            TestGame.Write("RoomManifest.json", "{\"roomData\":[" + string.Join(",", rooms.Select(r => "{\"roomID\":\"" + r + "\"}")) + "]}");
        }

        static ExitNode Door(string to)
        {
            return UnityEngine.Object.FindObjectsOfType<ExitNode>().Single(n => n.transform.parent.name == "Door to " + to);
        }

        // The scene's camera, its curves set as the scene sets them.
        static GameCamera SceneCamera()
        {
            GameObject camera = new GameObject("Camera", typeof(Camera));
            camera.SetActive(false);
            GameCamera gameCamera = camera.AddComponent<GameCamera>();
            gameCamera.rampDownCurve = gameCamera.zoomCurve = AnimationCurve.Linear(0, 0, 1, 1);
            camera.SetActive(true);
            return gameCamera;
        }

        static void Fire(string result, string value) { new Result("Quest", result, value).FireResult(); }

        // The rooms, the door prefab and the camera the hall and garden scenes hold.
        static void RoomsAndDoors()
        {
            Room("Hall", "Garden");
            Room("Garden", "Attic");
            ExitNode exit = Prefab<ExitNode>("Exit/Exit");
            exit.gameObject.AddComponent<Animator>();
            exit.doorBackgroundIcon.gameObject.AddComponent<Shiny>();
            new GameObject("Camera", typeof(Camera));
        }

        [Fact]
        public void DoorTakesThePlayerToAnUnlockedRoomAndTheUnlockSurvivesARestart()
        {
            string data = CopyOfShippedData();
            BootInto(data, "Hall");
            Manifest("Hall", "Garden", "Attic");
            TestGame.Write("ExitNodeIconsAsset.json", "{\"m_icon_roomExit\":\"icon_exit\",\"m_icon_locked\":\"icon_world_lockicon_\",\"m_icon_blueBG\":\"bg_blue\"}");
            RoomsAndDoors();
            TestGame.RunUntil(() => World.instance.isReady);
            Fire("Unlock Room", "Garden");
            Fire("Enable Feature", "Hotspots");
            TestGame.Frames(1);

            Door("Garden").button.onClick.Invoke();
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom.name == "Garden");
            TestGame.Frames(1);

            Assert.Equal("Garden", SaveManager.Load<string>(World.kRoomSaveKey, World.kSaveFile));
            Assert.Equal(Color.clear, Door("Attic").doorIcon.color);
            Assert.Equal("icon_world_lockicon_", Door("Attic").doorBackgroundIcon.sprite.name);

            BootInto(data, "Hall", restart: true);
            RoomsAndDoors();
            TestGame.RunUntil(() => World.instance.isReady);
            Assert.Equal("Garden", World.instance.currentRoom.name);
            Assert.True(World.instance.RoomIsValid("Garden"));
            Assert.False(World.instance.RoomIsValid("Attic"));
        }

        [Fact]
        public void DragScrollsTheRoomInItsDirection()
        {
            BootInto(CopyOfShippedData(), "Lounge");
            Manifest("Lounge");
            Room lounge = Room("Lounge");
            ParallaxManager parallax = lounge.gameObject.AddComponent<ParallaxManager>();
            parallax.m_BackgroundSet = TestGame.Make<ParallaxSet>("Background", parent: lounge.transform);
            parallax.m_BackgroundSet.m_ParallaxOffset = 0.5f;
            parallax.m_parallaxMembers = new List<ParallaxManager.ParallaxMember> { new ParallaxManager.ParallaxMember { m_parallaxSet = parallax.m_BackgroundSet } };
            foreach (float x in new[] { -30f, 30f }) TestGame.Make<SpriteRenderer>(parent: parallax.m_BackgroundSet.transform).transform.position = new Vector3(x, 0, 0);
            UIDisplayInfo display = TestGame.Make<UIDisplayInfo>(active: false);
            TestGame.Set(display, "m_DataCSV", new TextAsset(System.Text.Encoding.UTF8.GetBytes("Name,DPI,Scale\nmdpi,160,1\n")));
            display.gameObject.SetActive(true);
            SceneCamera();
            TestGame.RunUntil(() => World.instance.isReady);

            Input.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(40, 0) });
            TestGame.Frames(1);
            Input.touches.Clear();

            Assert.True(ParallaxManager.Instance.Offset > 0);
        }

        [Fact]
        public void StitchingRoundOfMatchesEndsInTheWinScreenAndContinueClosesIt()
        {
            TestGame.Reset();
            GameObject world = new GameObject("World");
            world.SetActive(false);
            world.AddComponent<World>();
            MiniGameManager minigames = TestGame.Make<MiniGameManager>(parent: world.transform);
            world.SetActive(true);
            SceneCamera();
            MatchingStiching game = TestGame.Make<MatchingStiching>(active: false);
            minigames.MatchingStichingGame = game.gameObject;
            game.PossibleColors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan };
            game.LineRenderer = TestGame.Make<SpriteLine>(parent: game.transform);
            game.ResultScreen = TestGame.Make<MatchingResultScreen>(active: false, parent: game.transform);
            MatchingSpool spool = Prefab<MatchingSpool>("Spool");
            MatchingSwatch swatch = Prefab<MatchingSwatch>("Swatch");
            spool.GameRoot.gameObject.SetActive(false); // the game sets its own
            swatch.GameRoot.gameObject.SetActive(false);
            (game.SpoolPrefab = spool.gameObject).AddComponent<Image>();
            swatch.ImageHandle = (game.SwatchPrefab = swatch.gameObject).AddComponent<Image>();

            minigames.ActivateMatchingStiching();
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
            TestGame.Set(dorm, "m_ExitPoint", room.transform.Find("Door to Hall").GetComponent<ExitPoint>());
            var pieces = new List<string>();
            for (int type = 1; type < Enum.GetNames(typeof(FurnitureAsset.Type)).Length; type++)
            {
                TestGame.Set(TestGame.Make<FurnitureObject>(parent: room.transform), "m_Type", (FurnitureAsset.Type)type);
                pieces.Add("Default" + type);
                TestGame.Write(pieces.Last() + ".json", "{\"FurnitureType\":" + type + ",\"IsDefault\":true,\"prefab\":\"Piece\",\"PurchaseInfo\":{\"uniqueID\":" + type + "}}");
            }
            foreach (string bed in new[] { "FancyBed", "BunkBed" })
            {
                pieces.Add(bed);
                TestGame.Write(bed + ".json", "{\"FurnitureType\":\"Bed\",\"prefab\":\"Piece\",\"PurchaseInfo\":{\"uniqueID\":" + (10 + pieces.Count) + ",\"costCoins\":5}}");
            }
            TestGame.Write("FurnitureAssetDB.json", "{\"entityList\":[\"" + string.Join("\",\"", pieces) + "\"]}");
            Prefab<SpriteRenderer>("Piece");
            SceneCamera();
            GameObject hub = new GameObject("MainUI");
            hub.SetActive(false);
            MainUI ui = hub.AddComponent<MainUI>();
            ui.starterPackPanel = TestGame.Make<BundlePackPanel>(parent: hub.transform);
            ui.socialQuestInfoPanel = TestGame.Make<SocialQuestCharacterInfoPanel>(parent: hub.transform);
            ui.dormMenuRoot = TestGame.Make<DormMenu>(active: false, parent: hub.transform);
            hub.AddComponent<NewsfeedWindow>();
            hub.AddComponent<VALNEBEXManager>();
            DormGridItem item = Prefab<DormGridItem>("Grid Item");
            item.gameObject.AddComponent<Button>();
            TestGame.Set(ui.dormMenuRoot, "m_LayoutItemPrefab", item.gameObject);
            hub.SetActive(true);
            TestGame.RunUntil(() => World.instance.isReady && UnityEngine.Object.FindObjectsOfType<DormGridItem>().Length == pieces.Count);
            return UnityEngine.Object.FindObjectOfType<Dorm>();
        }

        // The menu lists the pieces in the order of the furniture list: the defaults, then the two beds.
        static void Pick(int piece)
        {
            UnityEngine.Object.FindObjectsOfType<DormGridItem>()[piece].GetComponent<Button>().onClick.Invoke();
        }

        static void Answer(string button)
        {
            UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == button).onClick.Invoke();
        }

        [Fact]
        public void DormPieceBoughtIsPlacedAndSavedAndARejectedOneLeavesIt()
        {
            string data = CopyOfShippedData();
            BootInto(data, "Player_Dorm");
            Manifest("Player_Dorm", "Hall");
            Dorm dorm = DormScene();
            Wallet.instance.Cash = 20;

            Pick(7);
            Answer("Accept");
            Pick(8);
            Answer("Reject");

            Assert.Equal("FancyBed", dorm.GetFurniture(FurnitureAsset.Type.Bed).Asset.name);
            Assert.Equal(15, Wallet.instance.Cash);
            BootInto(data, "Player_Dorm", restart: true);
            dorm = DormScene();
            Assert.Equal("FancyBed", dorm.GetFurniture(FurnitureAsset.Type.Bed).Asset.name);
            Assert.False(dorm.IsFurnitureLocked(dorm.GetFurniture(FurnitureAsset.Type.Bed).Asset));
        }
    }
}
