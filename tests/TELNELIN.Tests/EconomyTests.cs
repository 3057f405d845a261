using System;
using System.Linq;
using TELNELIN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // The economy: the wallet's balances, energy over time, levels, spirit ranks, the HUD, the store and purchases.
    public class EconomyTests
    {
        // The wallet as World's mandatory load starts it, on the test's level and spirit-rank tables.
        static Wallet StartWallet()
        {
            TestGame.Write("LevelTable.json", "{\"levels\":[{\"experienceToLevel\":0},{\"experienceToLevel\":100,\"cashReward\":50,\"gemReward\":2},{\"experienceToLevel\":300}]}");
            TestGame.Write("SpiritRanks.json", "{\"m_spiritRanks\":[{\"m_spiritRank\":\"Unlabelled\"},{\"m_spiritRank\":\"NewKid\",\"m_minSpiritRequired\":10,\"m_spiritRankIcon\":\"NewKidIcon\"},"
                + "{\"m_spiritRank\":\"Memorable\",\"m_minSpiritRequired\":50,\"m_spiritRankIcon\":\"MemorableIcon\"},{\"m_spiritRank\":\"Extraordinary\",\"m_minSpiritRequired\":150},"
                + "{\"m_spiritRank\":\"Champion\",\"m_minSpiritRequired\":400},{\"m_spiritRank\":\"Legendary\",\"m_minSpiritRequired\":1000}]}");
            Wallet wallet = new GameObject("Wallet").AddComponent<Wallet>();
            wallet.InitializeWallet();
            TestGame.RunUntil(() => wallet.initialized);
            return wallet;
        }

        [Fact]
        public void WalletBalancesComeBackAfterARestart()
        {
            TestGame.Reset();
            Wallet wallet = StartWallet();
            wallet.Cash = 120;
            wallet.Gems = 7;
            wallet.Experience = 40;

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
            TestGame.Set(wallet, "nextEnergyTime", TimeManager.Now.Ticks - 1);

            TestGame.RunUntil(() => wallet.Energy != 5);
            Assert.Equal(6, SaveManager.Load<int>("Energy", "savefile"));

            Engine.SendToAll("OnApplicationPause", true);
            TimeManager.Initialize(DateTime.Now.AddMinutes(12));
            Engine.SendToAll("OnApplicationPause", false);

            Assert.Equal(8, SaveManager.Load<int>("Energy", "savefile"));
            Assert.InRange(wallet.GetTimeUntilEnergy().TotalMinutes, 2.9, 3);
        }
    }
}
