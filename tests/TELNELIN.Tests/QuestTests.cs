/*
 * Quest tests rebuild the game's quest data from small sheet strings, start ServerStandIn and boot
 * the game against it, then drive quests only by pushing messages (hub entry, UI opens, dialog
 * ends) and clicking dialogs. Sheets must run before Boot, because Boot reads the files Sheets
 * wrote and points the game at the server Sheets started. Boot can run again later to restart on
 * the same files and saves. Progress is read back through Slots, GameQuestManager's queries, the
 * wallet and the quest save file.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Arc "Intro" has order 1 and "Next" order 2, so the tests expect Q3, the starting quest
        /// of "Next", to be served once Q1 completes.
        /// </summary>
        const string kArcs = "{\"allArcData\":[{\"arcID\":\"Intro\",\"startingQuest\":\"Q1\",\"storyArc\":true,\"order\":1},{\"arcID\":\"Next\",\"startingQuest\":\"Q3\",\"storyArc\":true,\"order\":2}]}";
        // A two-task quest of the arc "Intro" and the first quest of the arc "Next".
        const string kQuests = "Q1,Story,Intro,First,,,\nQ3,Story,Next,Third,,,";
        /// <summary>
        /// Q1 has two tasks, opening the newsfeed (marked [AnyTask]) and then opening contacts, so
        /// one message moves Q1 from task 0 to task 1 and a second one ends it; Q3's single task is
        /// opening the planner.
        /// </summary>
        const string kScripts = "Q1,UI Open: Newsfeed [AnyTask],\nQ1,UI Open: Contacts,\nQ3,UI Open: Planner,";
        // Two quests of the arc "Intro", the first triggering the second and opening the daily block, the first quest of
        // the arc "Next" and a daily quest.
        const string kChainedQuests = "Q1,Story,Intro,First,,,\nQ2,Story,Intro,Second,,,\nQ3,Story,Next,Third,,,\nD1,Procedural,Daily,Chores,,,";
        /// <summary>
        /// A row with an empty quest id continues the quest above it, so "Activate Procedural
        /// Block: Daily" is a second result of Q1's first task, fired along with triggering Q2.
        /// </summary>
        const string kChainedScripts = "Q1,UI Open: Newsfeed [AnyTask],Trigger Quest: Q2\n,,Activate Procedural Block: Daily\nQ2,UI Open: Contacts,\nQ3,UI Open: Planner,\nD1,UI Open: Dorm,";
        ServerStandIn server;

        /// <summary>
        /// xUnit builds a new instance for each test, so this stops the one server that test's
        /// Sheets started.
        /// </summary>
        public void Dispose() { server.Stop(); }

        // The test's quest rows ("id,category,arc,name,cash,gems,delay,task 1"), script rows ("id,task,result") and
        // conversation rows written over a copy of the shipped data, and the server stand-in started.
        void Sheets(string quests, string scripts, string conversations = "")
        {
            // Reset wipes game state and takes a fresh copy of the shipped data, so the writes
            // below replace only the named files on that copy.
            TestGame.Reset(TestGame.CopyOfShippedData());
            // The header is fixed here so test rows supply only values; a row with fewer columns
            // leaves the later ones, such as Task 1, empty.
            TestGame.Write("QuestData.csv", "Quest ID,Category,Arc / Procedural Type,Name,Fixed Soft Currency Reward,Hard Currency Reward,Quest Delay (hours),Task 1\n" + quests);
            TestGame.Write("QuestScripts.csv", "Quest ID,Tasks,Results\n" + scripts);
            TestGame.Write("QuestArcData.json", kArcs);
            TestGame.Write("RoomManifest.json", "{\"roomData\":[{\"roomID\":\"Hub\",\"isHub\":true}]}");
            // Q1's name key resolves to "First Steps", the text the completion flyout test expects
            // instead of the sheet's "First".
            TestGame.Write("StringTable.csv", "Key,English\n$Q1_name,First Steps");
            TestGame.Write("Conversations.csv", "Type,Conv,Line,Speaker,Dialog,Location\n" + conversations);
            // A free port per test keeps servers from clashing; Boot reads its URL from this
            // server.
            server = new ServerStandIn(ServerStandIn.FreePort());
            server.Start();
        }

        // The boot scene started (or started again) on the data and saves as they are, run until the quests are resumed.
        void Boot()
        {
            // restart: true keeps the data and saves written so far, which is how the restart
            // tests see a quest resumed from its save.
            TestGame.Reset(restart: true);
            global::Boot.CreateScene(TestGame.Url(server));
            TestGame.RunUntil(() => GameQuestManager.AllowAnalytics);
        }

        // A hub room entered, as World's room entry raises it.
        static void EnterHub()
        {
            // The "hub" parameter set to true is what marks this preload as an entry to a hub room
            // for the listeners of the message.
            Message preload = new Message("Descendants_OnRoomPreload");
            preload.AddParameter("hub", true);
            MessageCenter.PushMessage(preload);
            // Two frames give listeners time to act on the message before the test asserts.
            TestGame.Frames(2);
        }

        // The hub room entered through World as the engine loads its prefab (a room with its reward tracker and
        // playfield), with the pools of cash pickups, a camera and the hub's UI: MainUI (held, not running), the
        // newsfeed window and the message manager with its completion flyout.
        static CompletionFlyout EnterHubRoom()
        {
            // The prefab is kept inactive, so it serves as a template whose components do not wake
            // until World instantiates it; its reward tracker and playfield are added as children
            // first.
            GameObject room = new GameObject("HubPrefab", typeof(Room));
            room.SetActive(false);
            new GameObject("Rewards", typeof(RewardTracker)).transform.SetParent(room.transform);
            new GameObject("Playfield", typeof(Playfield)).transform.SetParent(room.transform);
            RoomAsset asset = ScriptableObject.CreateInstance<RoomAsset>();
            asset.prefab = room;
            // Registering the asset under "Hub" is how World finds the prefab when
            // TransitionRooms("Hub") loads it.
            Resources.prefabs["Hub"] = asset;
            // One inactive pickup prefab per key (smallCash, mediumCash and largeCash), each with
            // a Reward and a Rigidbody2D, so a cash payout can spawn pickups from the pools.
            World.instance.poolSpawner.pools = new[] { "small", "medium", "large" }.Select(size =>
            {
                GameObject pickup = new GameObject(size + "Cash", typeof(Reward), typeof(Rigidbody2D));
                pickup.SetActive(false);
                return new PoolSpawner.Pool { key = size + "Cash", prefab = pickup };
            }).ToArray();

            new GameObject("Camera", typeof(Camera));
            GameObject hub = new GameObject("MainUI");
            // The object stays inactive while MainUI's panels and dress-up root are assigned, so
            // its Awake, run when the object is activated below, finds them set.
            hub.SetActive(false);
            MainUI ui = hub.AddComponent<MainUI>();
            ui.enabled = false;
            ui.starterPackPanel = TestGame.Make<BundlePackPanel>(active: false);
            ui.socialQuestInfoPanel = TestGame.Make<SocialQuestCharacterInfoPanel>(active: false);
            ui.dressUpRoot = new GameObject("Dressup");
            ui.dressUpRoot.SetActive(false);
            hub.SetActive(true);
            TestGame.Make<NewsfeedWindow>();
            CompletionFlyout flyout = TestGame.Make<CompletionFlyout>(active: false);
            // Set writes the flyout's private flyin controller field by name while the flyout is
            // still inactive.
            TestGame.Set(flyout, "m_flyinController", TestGame.Make<GenericFlyin>());
            GameObject messages = new GameObject("VALNEBEXManager");
            messages.SetActive(false);
            // The manager is created inactive and its private completion flyout field is set
            // before activation, so its startup code sees the flyout this method returns.
            TestGame.Set(messages.AddComponent<VALNEBEXManager>(), "m_completionFlyout", flyout);
            messages.SetActive(true);
            // Entering through World raises the room preload itself, where EnterHub only pushes
            // the message.
            World.instance.TransitionRooms("Hub");
            // Three frames let the transition finish before the caller reads the slots.
            TestGame.Frames(3);
            return flyout;
        }

        // The planner screen with its entry prefab.
        static QuestPanel Planner()
        {
            // Created inactive so the entry prefab is set before the panel starts.
            QuestPanel planner = TestGame.Make<QuestPanel>(active: false);
            planner.questPanelPrefab = TestGame.Prefab<QuestFlyout>().gameObject;
            return planner;
        }

        /// <summary>
        /// Lists the quest ids of the planner's active entries in child order, comma separated,
        /// e.g. "Q1,Q2"; inactive entries are left out.
        /// </summary>
        static string Shown(QuestPanel planner)
        {
            return string.Join(",", planner.questPanelRoot.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<QuestFlyout>().questAssetID));
        }


        /// <summary>
        /// Prints each active-quest slot as key@task index, or "-" for an empty slot; with Q1
        /// waiting on its second task and four empty slots it reads "Q1@1,-,-,-,-".
        /// </summary>
        static string Slots() { return string.Join(",", GameQuestManager.activeQuests.Select(q => q == null ? "-" : q.questKey + "@" + q.currentTask)); }

        [Fact]
        public void QuestWaitingOnATaskIsResumedAfterARestart()
        {
            Sheets(kQuests, kScripts);
            Boot();
            EnterHub();
            // Opening the newsfeed completes Q1's first task, moving it to task index 1.
            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");
            Assert.Equal("Q1@1,-,-,-,-", Slots());

            // Booting again on the same saves must bring Q1 back at task 1, not from the start.
            Boot();
            Assert.Equal("Q1@1,-,-,-,-", Slots());
            // Contacts is Q1's second and last task, so opening it completes the resumed quest.
            QuestMessage.SendBasicQuestMessage("UI Open", "Contacts");
            Assert.True(GameQuestManager.IsQuestComplete("Q1"));
        }

        [Fact]
        public void QuestInProgressOnTheServerIsMigratedToTheLocalSaveAndReadBack()
        {
            Sheets(kQuests, kScripts);
            var players = new TELNELIN.Api.PlayersApi(TestGame.Url(server));
            // The player and its quest are created through the server API; the quest is Q1,
            // active, at task 1.
            var player = TestGame.Answer<TELNELIN.Model.Player>((ok, fail) => players.createPlayer((TELNELIN.Model.Player)new Dictionary<string, object> { { "name", "Sam" } }, ok, fail));
            var quest = TestGame.Answer<TELNELIN.Model.Quest>((ok, fail) => players.createPlayerQuest(player.uuid, (TELNELIN.Model.Quest)new Dictionary<string, object> {
                { "questKey", "Q1" }, { "questStatus", "active" }, { "taskProgress", 1 }, { "taskCompletion", "10" } }, ok, fail));
            var list = TestGame.Answer<TELNELIN.Model.QuestList>((ok, fail) => players.createPlayerQuestList(player.uuid, (TELNELIN.Model.QuestList)new Dictionary<string, object> { { "questOne", quest.uuid } }, ok, fail));
            // Saving the player and quest-list UUIDs under their keys in the "des" file is what
            // leads Boot to load this quest from the server.
            SaveManager.Save(TELNELIN.PlayerInfo.kPlayerUUIDKey, player.uuid, "des");
            SaveManager.Save(TELNELIN.QuestsInfo.kQuestListUUIDKey, list.uuid, "des");
            Boot();

            // After boot the quest is in the local quest save under "quest_" plus its UUID, its
            // UUID is in questUUIDs, and the saved active list's first slot points at it.
            var saved = (TELNELIN.Model.Quest)SaveManager.Load<Dictionary<string, object>>("quest_" + quest.uuid, GameQuestManager.kQuestSaveFile);
            Assert.Equal(("Q1", 1, "active"), (saved.questKey, saved.taskProgress, saved.questStatus));
            Assert.Contains(quest.uuid, SaveManager.Load<List<string>>("questUUIDs", GameQuestManager.kQuestSaveFile));
            Assert.Equal(quest.uuid, ((TELNELIN.Model.QuestList)SaveManager.Load<Dictionary<string, object>>("activeQuests", GameQuestManager.kQuestSaveFile)).questOne);
            Assert.Equal("Q1@1,-,-,-,-", Slots());
            // Finishing Q1 ends arc Intro, so Q3, the starting quest of Next, is served at task 0.
            QuestMessage.SendBasicQuestMessage("UI Open", "Contacts");
            Assert.Equal("Q3@0,-,-,-,-", Slots());
        }

        [Fact]
        public void ArcChainedByTriggerQuestStaysOpenAndIsServedAgainAfterAStartOver()
        {
            Sheets(kChainedQuests, kChainedScripts);
            Boot();
            EnterHub();
            // Completing Q1's first task fires its results, triggering Q2.
            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");
            // A second hub entry serves the triggered Q2, which the slot then shows at task 0.
            EnterHub();
            Assert.Equal("Q2@0,-,-,-,-", Slots());
            // Intro stays active because Q2 continues it.
            Assert.True(GameQuestManager.IsQuestArcActive("Intro"));

            // World's Reset starts the game over: no procedural quest is offered for an empty
            // list, and the next hub entry serves Intro from Q1 again.
            World.instance.Reset();
            TestGame.Frames(3);
            Assert.Null(GameQuestManager.GetProceduralQuest(new List<string>()));
            EnterHub();
            Assert.Equal("Q1@0,-,-,-,-", Slots());
        }

        [Fact]
        public void CompletedQuestIsNamedByItsFlyoutAndCollectingPaysOnceAndServesTheNext()
        {
            // Q1 pays 30 cash, and its second row, End Quest, ends it right after the newsfeed
            // task.
            Sheets("Q1,Story,Intro,First,30,,\nQ3,Story,Next,Third,,,", "Q1,UI Open: Newsfeed [AnyTask],\nQ1,End Quest,\nQ3,UI Open: Planner,");
            Boot();
            CompletionFlyout flyout = EnterHubRoom();
            Assert.Equal("Q1@0,-,-,-,-", Slots());
            int cash = Wallet.instance.Cash;

            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");
            Assert.Equal("First Steps", flyout.completionName.text);
            // Collect is pressed twice; the cash check below proves a single payment of 30.
            flyout.CollectClicked();
            flyout.CollectClicked();
            // Sixty frames give the payout time to reach the wallet.
            TestGame.Frames(60);
            Assert.Equal(cash + 30, Wallet.instance.Cash);
            Assert.True(GameQuestManager.IsQuestComplete("Q1"));
            // Collecting completes Q1 and serves Q3, the start of the next arc.
            Assert.Equal("Q3@0,-,-,-,-", Slots());
        }

        [Fact]
        public void PlannerShowsBegunAndCompletedQuestsInOrder()
        {
            Sheets(kChainedQuests, kChainedScripts);
            Boot();
            EnterHub();
            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");
            EnterHub();
            // The hub menu is created inactive so its quest root points at the planner before the
            // menu starts.
            VALNEBEX hub = TestGame.Make<VALNEBEX>(active: false);
            QuestPanel planner = Planner();
            hub.questRoot = planner.gameObject;
            hub.gameObject.SetActive(true);
            TestGame.Frames(1);

            // Opening the planner lists Q1, completed, and then Q2, begun.
            hub.QuestClick();
            Assert.Equal("Q1,Q2", Shown(planner));
            // Finishing Q2 ends arc Intro and serves Q3, which the open planner adds after the
            // earlier two.
            QuestMessage.SendBasicQuestMessage("UI Open", "Contacts");
            Assert.Equal("Q1,Q2,Q3", Shown(planner));
        }

        [Fact]
        public void StartNowPaysForADelayedTaskAndAbortingTheOnlySocialQuestReturns()
        {
            // Q1 is a Social quest whose row gives a 2.5 hour delay and a Task 1 text; its
            // newsfeed task carries the Delay and Task1 tags besides AnyTask.
            Sheets("Q1,Social,Intro,Meet,,,2.5,Say hi", "Q1,UI Open: Newsfeed [AnyTask; Delay; Task1],\nQ1,UI Open: Contacts,");
            // "Intro" is the last arc left.
            TestGame.Write("QuestArcData.json", "{\"allArcData\":[{\"arcID\":\"Intro\",\"startingQuest\":\"Q1\",\"storyArc\":true,\"order\":1}]}");
            TestGame.Write("portrait_generic.json", "{}");
            Boot();
            // The sidebar is wired while inactive: the bubble prefab with its task panel, the
            // planner, a limit of three bubbles and the sound for an added quest.
            QuestSidebarPanel sidebar = TestGame.Make<QuestSidebarPanel>(active: false);
            QuestSidebarBubble prefab = TestGame.Prefab<QuestSidebarBubble>();
            TestGame.Set(prefab, "m_taskPanelPrefab", TestGame.Prefab<QuestTaskPanel>().gameObject);
            TestGame.Set(sidebar, "m_questBubblePrefab", prefab.gameObject);
            // The sidebar's own planner is hidden and replaced by one whose entry prefab is set.
            TestGame.Get<QuestPanel>(sidebar, "m_PlannerQuestPanel").gameObject.SetActive(false);
            TestGame.Set(sidebar, "m_PlannerQuestPanel", Planner());
            TestGame.Set(sidebar, "m_maxBubblesOnScreen", 3);
            TestGame.Set(sidebar, "m_questAddedSFX", "quest_added");
            sidebar.gameObject.SetActive(true);
            TestGame.Frames(1);
            // Ten gems before entering the hub; the start-now purchase below leaves 4, so it costs
            // 6.
            Wallet.instance.Gems = 10;
            EnterHub();

            // The bubble's close test, with no press remembered by the raycaster, closes the bubble.
            TestGame.Make<PassThroughRaycaster>();
            TestGame.Frames(1);
            QuestSidebarBubble bubble = TestGame.Get<List<QuestSidebarBubble>>(sidebar, "m_questSBubbles")[0];
            // Entering the hub leaves the quest's bubble open.
            Assert.True(bubble.toggledOn);
            bubble.TestToggleInactive();
            Assert.False(bubble.toggledOn);

            // Start now asks for confirmation; accepting pays the gems and lets the newsfeed
            // message complete the first task despite the delay.
            TestGame.Get<List<QuestSidebarBubble>>(sidebar, "m_questSBubbles")[0].OnStartNow();
            TestGame.Click("Accept");
            Assert.Equal(4, Wallet.instance.Gems);
            QuestMessage.SendBasicQuestMessage("UI Open", "Newsfeed");
            Assert.Equal("Q1@1,-,-,-,-", Slots());

            // Aborting the only social quest empties its slot, and with Intro the only arc,
            // nothing is served in its place.
            GameQuestManager.AbortSocialQuest();
            Assert.Equal("-,-,-,-,-", Slots());
        }

        [Fact]
        public void DialogUiAndResultRowsRunTheQuestToItsEnd()
        {
            // Q1's first task ends conversation C1 and enables hotspots; its second opens the
            // newsfeed, and the continuation rows queue an alert text, a gem reward and the alert
            // itself. C2 is a second conversation for the final check.
            Sheets("Q1,Story,Intro,First,,,", "Q1,Complete Dialog: C1 [AnyTask],Enable Feature: Hotspots\n,UI Open: Newsfeed,Add Multi UI Alert Text: Well done\n,,Add UI Gems:\n,,Show Multi UI Alert",
                "Statement,C1,1,AUDREY,Hi,\nStatement,C2,1,AUDREY,Again,");
            Boot();
            EnterHub();
            Assert.Equal("Q1@0,-,-,-,-", Slots());

            World.instance.conversation.StartConversation(new CharacterConversation("C1", null));
            TestGame.Frames(1);
            // The end message names C1 and asks for no restart, which completes the dialog task.
            MessageCenter.PushMessageParams("VALNEBEX Text Ended", "Conversation ID", "C1", "Should Restart", false);
            // The Hotspots feature enabled by the first task's result makes the doors visible.
            Assert.True(World.instance.doorsAreVisible);
            Assert.Equal("Q1@1,-,-,-,-", Slots());

            // The panel's name is set before activation, so activating it reports "Newsfeed" as
            // opened, completing the last task.
            NewsfeedPanel panel = TestGame.Make<NewsfeedPanel>(active: false);
            panel.m_panelName = "Newsfeed";
            panel.gameObject.SetActive(true);
            // Accepting the alert collects the reward; the wallet then holds 2 gems and Q1 is
            // complete.
            TestGame.Click("Accept");
            Assert.Equal(2, Wallet.instance.Gems);
            Assert.True(GameQuestManager.IsQuestComplete("Q1"));

            // Once the quest is done, starting C2 must still switch the conversation to C2.
            World.instance.conversation.StartConversation(new CharacterConversation("C2", null));
            TestGame.Frames(1);
            Assert.Equal("C2", World.instance.conversation.m_conversationId);
        }
    }
}
