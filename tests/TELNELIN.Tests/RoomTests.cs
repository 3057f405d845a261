using System;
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
        static void Room(string name, params string[] doorsTo)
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
        }

        static ExitNode Door(string to)
        {
            return UnityEngine.Object.FindObjectsOfType<ExitNode>().Single(n => n.transform.parent.name == "Door to " + to);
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
            TestGame.Write("RoomManifest.json", "{\"roomData\":[{\"roomID\":\"Hall\"},{\"roomID\":\"Garden\"},{\"roomID\":\"Attic\"}]}");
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
    }
}
