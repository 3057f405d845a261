using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TELNELIN;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELNELIN.Tests
{
    // The boot scene as the start builds it, against the server stand-in on a free port.
    public class BootTests : IDisposable
    {
        ServerStandIn server;

        public void Dispose()
        {
            server.Stop();
        }

        void StartGame(string minimumClientVersion, bool serverUp = true)
        {
            server = new ServerStandIn(ServerStandIn.FreePort(), minimumClientVersion);
            if (serverUp) server.Start();
            Engine.Reset();
            ((IDictionary)typeof(MessageCenter).GetField("m_listeners", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "TELNELIN.sln"))) root = Path.GetDirectoryName(root);
            Engine.resourcesPath = Path.Combine(root, "001_TELNELIN", "Resources");
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "telnelin-boot-" + Guid.NewGuid());
            Boot.CreateScene("http://127.0.0.1:" + server.port + "/api");
        }

        static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), "the game did not get there");
                Engine.RunFrame();
                Thread.Sleep(2);
            }
        }

        [Fact]
        public void BootsThroughServerHandshakeToIdle()
        {
            StartGame("1.0.0");

            RunUntil(() => TELNELINGateway.instance.isReady);

            Assert.Contains("GET /api/serverinfo/self/", server.requests);
            Assert.Contains(server.requests, r => r.StartsWith("GET /api/purchasevalidationflag/"));
            Assert.True(Wallet.instance.initialized);
            Assert.Equal(15, Wallet.instance.Energy);
            Assert.True(SaveManager.Load<bool>(TELNELINGateway.kUseLocalSaveKey, "des"));
            Assert.False(GenericMessagePopup.instance.isDisplayingMessage);
        }

        [Fact]
        public void UnreachableServerIsRetriedFromThePopup()
        {
            StartGame("1.0.0", serverUp: false);

            RunUntil(() => GenericMessagePopup.instance.isDisplayingMessage);
            Assert.Contains("could not be reached", UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "Message").text);
            server.Start();
            UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == "Accept").onClick.Invoke();

            RunUntil(() => server.requests.Contains("GET /api/serverinfo/self/"));
        }

        [Fact]
        public void OutOfDateClientIsToldAndQuits()
        {
            StartGame("9.0.0");

            RunUntil(() => GenericMessagePopup.instance.isDisplayingMessage);
            Text message = UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "Message");
            Assert.Contains("out of date", message.text);
            Assert.False(Engine.quitRequested);

            UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == "Accept").onClick.Invoke();

            Assert.True(Engine.quitRequested);
        }
    }
}
