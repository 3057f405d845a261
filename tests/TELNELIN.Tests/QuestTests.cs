using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using elveNex;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // Quests from their sheets: served on a hub entry, run task by task, saved, resumed and rewarded.
    public class QuestTests : IDisposable
    {
        const string kArcs = "{\"allArcData\":[{\"arcID\":\"Intro\",\"startingQuest\":\"Q1\",\"storyArc\":true,\"order\":1},{\"arcID\":\"Next\",\"startingQuest\":\"Q3\",\"storyArc\":true,\"order\":2}]}";
        ServerStandIn server;

        public void Dispose() { server.Stop(); }

        // The boot scene on the shipped data with the test's quest rows ("id,category,arc,name,cash,gems,delay") and
        // script rows ("id,task,result"), run until the quests are resumed.
        void Boot(string quests, string scripts, string conversations = "", bool restart = false)
        {
            if (!restart)
            {
                TestGame.Reset(TestGame.NewFolder("data"));
                foreach (string file in Directory.GetFiles(TestGame.ShippedData)) File.Copy(file, Path.Combine(Engine.resourcesPath, Path.GetFileName(file)));
                TestGame.Write("QuestData.csv", "Quest ID,Category,Arc / Procedural Type,Name,Fixed Soft Currency Reward,Hard Currency Reward,Quest Delay (hours)\n" + quests);
                TestGame.Write("QuestScripts.csv", "Quest ID,Tasks,Results\n" + scripts);
                TestGame.Write("QuestArcData.json", kArcs);
                TestGame.Write("Conversations.csv", "Type,Conv,Line,Speaker,Dialog,Location\n" + conversations);
            }
            else server.Stop();
            server = TestGame.Boot(data: Engine.resourcesPath, restart: restart);
            TestGame.RunUntil(() => GameQuestManager.AllowAnalytics);
        }

        // A hub room entered, as World's room entry raises it.
        static void EnterHub()
        {
            Message preload = new Message("Descendants_OnRoomPreload");
            preload.AddParameter("hub", true);
            MessageCenter.PushMessage(preload);
            TestGame.Frames(2);
        }

        static string Slots() { return string.Join(",", GameQuestManager.activeQuests.Select(q => q == null ? "-" : q.questKey + "@" + q.currentTask)); }

        [Fact]
        public void QuestWaitingOnATaskIsResumedAfterARestart()
        {
            Boot("Q1,Story,Intro,First,,,", "Q1,UI Open: Newsfeed [AnyTask],\nQ1,UI Open: Contacts,\nQ1,UI Open: Planner,");
            EnterHub();
            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");
            Assert.Equal("Q1@1,-,-,-,-", Slots());

            Boot(null, null, restart: true);
            Assert.Equal("Q1@1,-,-,-,-", Slots());
            QuestMessage.SendBasicQuestMessage("UI Open", "Contacts");
            Assert.Equal("Q1@2,-,-,-,-", Slots());
        }

        [Fact]
        public void QuestInProgressIsSavedWithItsKeyProgressAndStatus()
        {
            Boot("Q1,Story,Intro,First,,,", "Q1,UI Open: Newsfeed [AnyTask],\nQ1,UI Open: Contacts,");
            EnterHub();
            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");

            string uuid = GameQuestManager.GetQuest("Q1").uuid;
            var saved = (TELNELIN.Model.Quest)SaveManager.Load<Dictionary<string, object>>("quest_" + uuid, GameQuestManager.kQuestSaveFile);
            Assert.Equal(("Q1", 1, "active"), (saved.questKey, saved.taskProgress, saved.questStatus));
            Assert.Equal(new[] { uuid }, SaveManager.Load<List<string>>("questUUIDs", GameQuestManager.kQuestSaveFile));
            var slots = (TELNELIN.Model.QuestList)SaveManager.Load<Dictionary<string, object>>("activeQuests", GameQuestManager.kQuestSaveFile);
            Assert.Equal(uuid, slots.questOne);
        }

        [Fact]
        public void ArcChainedByTriggerQuestStaysOpenAndIsServedAgainAfterAStartOver()
        {
            Boot("Q1,Story,Intro,First,,,\nQ2,Story,Intro,Second,,,\nQ3,Story,Next,Third,,,",
                "Q1,UI Open: Newsfeed [AnyTask],Trigger Quest: Q2\nQ2,UI Open: Contacts,\nQ3,UI Open: Planner,");
            EnterHub();
            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");
            EnterHub();
            Assert.Equal("Q2@0,-,-,-,-", Slots());
            Assert.True(GameQuestManager.IsQuestArcActive("Intro"));

            World.instance.Reset();
            TestGame.Frames(3);
            EnterHub();
            Assert.Equal("Q1@0,-,-,-,-", Slots());
        }

        [Fact]
        public void DialogUiAndResultRowsRunTheQuestToItsEnd()
        {
            Boot("Q1,Story,Intro,First,,,", "Q1,Complete Dialog: C1 [AnyTask],Enable Feature: Hotspots\n,UI Open: Newsfeed,Add Multi UI Alert Text: Well done\n,,Add UI Gems:\n,,Show Multi UI Alert",
                "Statement,C1,1,AUDREY,Hi,\nStatement,C2,1,AUDREY,Again,");
            EnterHub();
            Assert.Equal("Q1@0,-,-,-,-", Slots());

            World.instance.conversation.StartConversation(new CharacterConversation("C1", null));
            TestGame.Frames(1);
            MessageCenter.PushMessageParams("VALNEBEX Text Ended", "Conversation ID", "C1", "Should Restart", false);
            Assert.True(World.instance.doorsAreVisible);
            Assert.Equal("Q1@1,-,-,-,-", Slots());

            NewsfeedPanel panel = TestGame.Make<NewsfeedPanel>(active: false);
            panel.m_panelName = "Newsfeed";
            panel.gameObject.SetActive(true);
            UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == "Accept").onClick.Invoke();
            Assert.Equal(2, Wallet.instance.Gems);
            Assert.True(GameQuestManager.IsQuestComplete("Q1"));

            World.instance.conversation.StartConversation(new CharacterConversation("C2", null));
            TestGame.Frames(1);
            Assert.Equal("C2", World.instance.conversation.m_conversationId);
        }
    }
}
