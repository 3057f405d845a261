using System;
using System.Collections.Generic;
using System.IO;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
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

        // The boot scene against a new server stand-in, run until the gateway is Idle.
        ServerStandIn Boot(string data = null, bool restart = false)
        {
            ServerStandIn server = TestGame.Boot(data: data, restart: restart);
            servers.Add(server);
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
            return server;
        }

        // A copy of the shipped data with the test's own files added (name, text, name, text...).
        static string Data(params string[] files)
        {
            string data = TestGame.NewFolder("data");
            foreach (string file in Directory.GetFiles(TestGame.ShippedData)) File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            for (int i = 0; i < files.Length; i += 2) File.WriteAllText(Path.Combine(data, files[i]), files[i + 1]);
            return data;
        }

        [Fact]
        public void NameAndGenderChosenAtTheStartAreReadBackAfterARestart()
        {
            Boot();
            new GameObject("Camera", typeof(Camera)).AddComponent<GameCamera>().rampDownCurve = new AnimationCurve();
            NamingPanel naming = TestGame.Make<NamingPanel>(active: false);
            naming.gameObject.AddComponent<LanguageFilter>();
            InputField input = naming.inputField.AddComponent<InputField>();
            DressupScreen dressup = TestGame.Make<DressupScreen>(active: false);
            TestGame.Set(dressup, "m_Gender", TitleScreen.Gender.Male);
            TitleScreen title = TestGame.Make<TitleScreen>(active: false);
            TestGame.Set(title, "namingPanel", naming.gameObject);
            TestGame.Set(title, "dressUpRoot", dressup.gameObject);

            title.OnPlayerReady(new Message("Descendants_Start_Game"));
            input.text = "Robin";
            naming.Confirm();
            TestGame.RunUntil(() => !naming.gameObject.activeSelf);
            Boot(restart: true);

            Assert.Equal("Robin", TELNELINGateway.instance.PlayerName);
            Assert.True(TELNELINGateway.instance.IsPlayerMale());
            Assert.Equal("Male", SaveManager.Load<string>(PlayerSaveData.kPlayerGenderKey, "des"));
        }

        [Fact]
        public void RoomEventProgressSurvivesARestartAndIsGoneOnceCompleted()
        {
            Boot();
            StartedEvent().AddCredit(4);
            Boot(restart: true);
            RoomEvent roomEvent = StartedEvent();

            Assert.Equal(0.4f, roomEvent.progress);
            Assert.Equal(4, TELNELINGateway.instance.GetEvent("eventProgressE1").accumulatedCredit);
            roomEvent.AddCredit(6);
            Assert.Null(TELNELINGateway.instance.GetEvent("eventProgressE1"));
            Assert.Empty(SaveManager.Load<Dictionary<string, object>>(PlayerSaveData.kCurrentEventsKey, "des"));
        }

        // A timed credit event of 10 as the event manager starts it.
        static RoomEvent StartedEvent()
        {
            RoomEvent roomEvent = new RoomEvent { m_eventID = "E1", m_requiredCredit = 10 };
            TestGame.Set(roomEvent, "m_actionPoints", new ActionPoint[0]);
            roomEvent.RegisterCurrentTimer(1f);
            roomEvent.StartEvent("Quest1");
            return roomEvent;
        }
    }
}
