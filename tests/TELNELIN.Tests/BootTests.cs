/*
 * Boots the game through TestGame against a ServerStandIn and steps frames with RunUntil until a
 * condition holds. xUnit makes a new instance per test, and Dispose stops that test's server. The
 * tests cover three paths: a good handshake that reaches idle, a down server retried from the
 * popup's Accept button, and a minimum version the client fails, which quits only after Accept.
 */
using System;
using System.Linq;
using TELNELIN;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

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
            server = TestGame.Boot(minimumClientVersion, serverUp);
        }

        static void RunUntil(Func<bool> done) { TestGame.RunUntil(done); }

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
            Assert.Contains("could not be reached", TestGame.Find<Text>("Message").text);
            server.Start();
            TestGame.Click("Accept");

            RunUntil(() => server.requests.Contains("GET /api/serverinfo/self/"));
        }

        [Fact]
        public void OutOfDateClientIsToldAndQuits()
        {
            StartGame("9.0.0");

            RunUntil(() => GenericMessagePopup.instance.isDisplayingMessage);
            Text message = TestGame.Find<Text>("Message");
            Assert.Contains("out of date", message.text);
            Assert.False(Engine.quitRequested);

            // Quitting waits for this click, because Accept is what sets Engine.quitRequested.
            TestGame.Click("Accept");

            Assert.True(Engine.quitRequested);
        }
    }
}
