/*
 * Exercises the API clients against one ServerStandIn shared by every test in the class. Each
 * client method answers through an ok and a fail callback. Call turns that pair into a blocking
 * wait and returns the result. Tests hang wallets or items off a fresh player, check that a
 * missing wallet reaches the error callback as a 404, and round-trip a JSON model with a nested
 * list and dates through the converters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TELNELIN.Api;
using TELNELIN.Common;
using TELNELIN.Model;
using TELNELIN.Server;
using wfHttps;
using Xunit;

namespace TELNELIN.Tests
{
    using Wallet = TELNELIN.Model.Wallet;

    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// FreePort picks the port before the server exists. xUnit builds one fixture per test
        /// class, so every test in ApiClientTests hits this same server until Dispose stops it.
        /// </summary>
        public readonly ServerStandIn server = new ServerStandIn(ServerStandIn.FreePort());
        public readonly string basePath;

        public ServerFixture()
        {
            server.Start();
            basePath = TestGame.Url(server);
        }

        public void Dispose()
        {
            server.Stop();
        }
    }

    public class ApiClientTests : IClassFixture<ServerFixture>
    {
        readonly PlayersApi players;
        readonly WalletsApi wallets;

        public ApiClientTests(ServerFixture fixture)
        {
            players = new PlayersApi(fixture.basePath);
            wallets = new WalletsApi(fixture.basePath);
        }

        // Runs one client call and waits for its callback; an onError answer fails the wait with the exception.
        static T Call<T>(Action<Action<T>, Action<wfHttpsException>> call)
        {
            var done = new TaskCompletionSource<T>();
            // fail completes the task as faulted, so Wait below throws an AggregateException
            // holding the wfHttpsException. No answer within ten seconds fails the assertion
            // instead.
            call(result => done.SetResult(result), error => done.SetException(error));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)), "no answer");
            return done.Task.Result;
        }

        /// <summary>
        /// Each test makes its own player, so data other tests left on the shared server never
        /// shows up in its lists.
        /// </summary>
        Player CreatePlayer()
        {
            var body = (Player)new Dictionary<string, object> { { "name", "Ada" }, { "age", 14 } };
            return Call<Player>((ok, fail) => players.createPlayer(body, ok, fail));
        }

        static Wallet NewWallet(int softCurrency, int energy)
        {
            return (Wallet)new Dictionary<string, object> {
                { "softCurrency", softCurrency }, { "energy", energy }, { "nextEnergyAt", new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc) } };
        }

        [Fact]
        public void WalletCreatedForAPlayerReadsBackTheSame()
        {
            Player player = CreatePlayer();
            Wallet created = Call<Wallet>((ok, fail) => players.createPlayerWallet(player.uuid, NewWallet(250, 12), ok, fail));

            // This reads the wallet back through WalletsApi by the uuid the server assigned, not
            // through the player route checked last.
            Wallet read = Call<Wallet>((ok, fail) => wallets.getWallet(created.uuid, ok, fail));

            Assert.False(string.IsNullOrEmpty(created.uuid));
            Assert.Equal(250, read.softCurrency);
            Assert.Equal(12, read.energy);
            // The date must survive the trip to the server and back to the same tick.
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc), read.nextEnergyAt);
            Assert.Equal(created.uuid, Call<Wallet>((ok, fail) => players.getPlayerWallet(player.uuid, ok, fail)).uuid);
        }

        [Fact]
        public void PlayersCurrentItemsAreListed()
        {
            Player player = CreatePlayer();
            foreach (string itemId in new[] { "7", "9" })
            {
                CurrentItem item = new Dictionary<string, object> { { "itemId", itemId }, { "status", "owned" } };
                Call<CurrentItem>((ok, fail) => players.createPlayerCurrentItem(player.uuid, item, ok, fail));
            }

            CurrentItemList list = Call<CurrentItemList>((ok, fail) => players.getPlayerCurrentItem(player.uuid, ok, fail));

            // Items come back in the order they were created, and meta.total counts only this
            // player's two.
            Assert.Equal(new[] { "7", "9" }, list.currentItems.ConvertAll(i => i.itemId));
            Assert.Equal(2, list.meta.total);
        }

        [Fact]
        public void UnknownWalletReachesOnErrorWith404()
        {
            // A random Guid names no wallet, so the server answers 404 and the fail callback
            // faults the wait.
            var error = Assert.Throws<AggregateException>(() => Call<Wallet>((ok, fail) => wallets.getWallet(Guid.NewGuid().ToString(), ok, fail)));

            var httpError = Assert.IsType<wfHttpsException>(error.InnerException);
            Assert.Equal("404", httpError.Description);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, httpError.Response.StatusCode);
        }

        [Fact]
        public void ModelWithNestedListAndDatesConvertsBothWays()
        {
            string json = "{\"currentItems\":[{\"uuid\":\"a1\",\"itemId\":\"3\",\"createdAt\":\"2026-11-02T10:15:00.000Z\"}],"
                + "\"meta\":{\"total\":1,\"limit\":20,\"offset\":0}}";

            // The trailing Z marks UTC, so createdAt is read as 10:15 UTC.
            var list = (CurrentItemList)ApiInvoker.deserialize(json, typeof(CurrentItemList));

            CurrentItem item = Assert.Single(list.currentItems);
            Assert.Equal("3", item.itemId);
            Assert.Equal(new DateTime(2026, 11, 2, 10, 15, 0, DateTimeKind.Utc), item.createdAt);
            Assert.Equal(20, list.meta.limit);

            Dictionary<string, object> back = list.Serialize();
            // Serialize gives a dictionary that Convert must turn back into the same model, dates
            // included.
            var again = (CurrentItemList)Extensions.Convert(back, typeof(CurrentItemList));
            Assert.Equal(item.createdAt, Assert.Single(again.currentItems).createdAt);
            // null converts to DateTime.MinValue, and the double 42.0 converts to the long 42.
            Assert.Equal(DateTime.MinValue, (DateTime)Extensions.Convert(null, typeof(DateTime)));
            Assert.Equal(42L, (long)Extensions.Convert(42.0, typeof(long)));
        }
    }
}
