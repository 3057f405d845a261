using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using elveNex;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // Quests, texts, contacts and the newsfeed on the hub screen, the game booted against the server stand-in.
    public class StoryTests : IDisposable
    {
        /// <summary>
        /// Tests append rows in this column order, so in "Text,Answer,C1,L2,1,,PLAYER,,,END" the
        /// Opt is 1, Speaker PLAYER and Next END.
        /// </summary>
        const string kConversations = "Bubble Type,Type,Conv,Line,Opt,Gen,Speaker,TextID,Dialog,Next,Energy Cost,Coins Cost,Gems Cost,Energy Reward,Coins Reward,Gems Reward,XP Reward,Char Impact,Player Impact,Animation Duration,Animation,VO Audio,Location\n";
        /// <summary>
        /// In the row "Q1,Story,Main,Intro,Party,Hub,,0.0015,,4" the Characters cell is empty, the
        /// duration is 0.0015 hours and the currency required is 4.
        /// </summary>
        const string kQuestData = "Quest ID,Category,Type,Arc / Procedural Type,Name,Location,Characters,Quest Duration (hours),Variable Legend Reward,Quest Currency Required\n";
        /// <summary>
        /// Three rooms; only Hub is marked as the hub, and it alone lists the action point set E1.
        /// </summary>
        const string kRooms = "{\"roomData\":[{\"roomID\":\"Hub\",\"isHub\":true,\"spawnPoints\":[],\"actionPointSets\":[\"E1\"]},{\"roomID\":\"Street\"},{\"roomID\":\"Story\"}]}";
        /// <summary>
        /// Two characters, JAY and MAL, used as contacts by the contact and social quest tests.
        /// </summary>
        const string kRelationships = "{\"m_relationships\":[{\"m_NPCID\":\"JAY\",\"m_NPCName\":\"Jay\"},{\"m_NPCID\":\"MAL\",\"m_NPCName\":\"Mal\"}]}";

        ServerStandIn server;
        MainUI ui;
        VALNEBEXManager manager;
        VALNEBEXTextUI panel;
        VALNEBEX side;
        ContactsPanel contacts;
        Action<Room> furnish; // what a test adds to the hub room's prefab

        public void Dispose() { server?.Stop(); }

        // The shipped data with the test's own files over it (or the same folders again on a restart), the game booted on
        // it, its first room "Hub" handed to the game as the room asset, and the hub's screen: main UI with its side panel,
        // message queue with its flyouts, text panel and newsfeed window.
        World Boot(bool restart = false, params string[] files)
        {
            // A restart reuses Engine.resourcesPath, so the files the first boot wrote stay in
            // place unless written again now.
            string data = restart ? Engine.resourcesPath : TestGame.CopyOfShippedData();
            // Cleared so Room makes fresh prefabs for this boot and registers them in Resources
            // again.
            rooms.Clear();
            // files holds name and content pairs; the i + 1 bound skips a trailing name that has
            // no content.
            for (int i = 0; i + 1 < files.Length; i += 2) File.WriteAllText(Path.Combine(data, files[i]), files[i + 1]);
            server = TestGame.Boot(data: data, restart: restart);
            World world = World.instance;
            world.firstRoom = "Hub";
            Room hub = Room("Hub");
            // The hook runs on the hub prefab's Room while the prefab is still inactive and before
            // the UI below exists.
            furnish?.Invoke(hub);

            new GameObject("NewsfeedManager", typeof(NewsfeedManager));
            TestGame.Set(TestGame.Make<NewsfeedWindow>(), "m_flyinController", Flyin(new GameObject("NewsfeedWindowFlyin")));
            new GameObject("GameCamera", typeof(Camera), typeof(GameCamera)).GetComponent<GameCamera>().enabled = false;
            ui = TestGame.Make<MainUI>(active: false);
            ui.gameObject.AddComponent<Canvas>();
            ui.dressUpRoot.AddComponent<DressupScreen>();
            ui.mainMenuRoot.AddComponent<GenericFlyin>();
            // The quest bubble panel, dorm menu and event bonus dialog are turned off before the
            // UI is activated.
            foreach (Component unused in new Component[] { ui.m_questBubblePanel, ui.dormMenuRoot, ui.eventBonusDialog }) unused.gameObject.SetActive(false);
            ui.dressUpRoot.SetActive(false);
            ui.taskWindowRoot = SidePanel(ui.transform).gameObject;
            ui.gameObject.SetActive(true);
            manager = TestGame.Make<VALNEBEXManager>(active: false);
            // Each named manager field is a GameObject or a component; each gets an Animator, all
            // but the buttons object get a GenericFlyin, and any of the listed text fields it
            // declares gets a new child Text.
            foreach (string flyout in new[] { "m_VALNEBEXButtons", "m_completionFlyout", "m_chatIndicatorFlyout", "m_progressFlyout", "m_newFriendFlyout", "m_newsfeedFlyout" })
            {
                object field = TestGame.Get<object>(manager, flyout);
                GameObject go = field as GameObject ?? ((Component)field).gameObject;
                go.AddComponent<Animator>();
                if (go.name != "m_VALNEBEXButtons") TestGame.Set(field, "m_flyinController", Flyin(go));
                foreach (string text in new[] { "m_text", "m_textTitle", "m_textBody", "completionName" })
                    if (field.GetType().GetField(text, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null) TestGame.Set(field, text, Child<Text>(go, text));
            }
            // The manager's own text panel is destroyed and replaced by the one TextPanel builds.
            UnityEngine.Object.DestroyImmediate(TestGame.Get<VALNEBEXTextUI>(manager, "m_VALNEBEXTextUI").gameObject);
            TestGame.Get<DormMenu>(manager, "m_DormMenuUI").gameObject.SetActive(false);
            TestGame.Set(manager, "m_VALNEBEXTextUI", panel = TextPanel());
            // Activated only after every field it reads has been set.
            manager.gameObject.SetActive(true);
            TestGame.RunUntil(() => world.isReady && world.currentRoom != null);
            return world;
        }

        // Boot on the test's quests (rows of kQuestData and script rows), the arc "Intro" starting with Q1, and its other files.
        World Play(string quests, string scripts, params string[] files)
        {
            // The script sheet gets a fourth NOTES column, which wfQuestList ignores since it
            // reads only the Quest ID, Tasks and Results columns.
            return Boot(false, new[] { "RoomManifest.json", kRooms,
                "QuestArcData.json", "{ \"allArcData\": [ { \"arcID\": \"Intro\", \"startingQuest\": \"Q1\", \"storyArc\": true, \"order\": 1 } ] }",
                "QuestData.csv", kQuestData + quests, "QuestScripts.csv", "Quest ID,Tasks,Results,NOTES\n" + scripts }.Concat(files).ToArray());
        }

        static GenericFlyin Flyin(GameObject go)
        {
            GenericFlyin flyin = go.AddComponent<GenericFlyin>();
            // An Animator already on the object is reused, so flyouts given one in Boot keep a
            // single Animator.
            TestGame.Set(flyin, "m_animator", go.GetComponent<Animator>() ?? go.AddComponent<Animator>());
            return flyin;
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        // The text panel prefab: its bubble and one answer button, each click answering through HandleDialogAnswer.
        static VALNEBEXTextUI TextPanel()
        {
            VALNEBEXTextUI panel = TestGame.Make<VALNEBEXTextUI>(active: false);
            panel.gameObject.AddComponent<Animator>();
            GameObject answer = Child<Image>(panel.gameObject, "Answer").gameObject;
            answer.AddComponent<Button>().onClick.AddListener(() => panel.HandleDialogAnswer(0));
            TestGame.Set(panel, "responseObjs", new[] { answer });
            // Each response array has exactly one entry, matching the single answer object.
            foreach (string texts in new[] { "responseTexts", "responseEnergyCostTexts", "responseCoinsCostTexts", "responseGemsCostTexts", "questWaitTextTimes" })
                TestGame.Set(panel, texts, new[] { Child<Text>(answer, texts) });
            foreach (string images in new[] { "responseEnergyCostImages", "responseCoinsCostImages", "responseGemsCostImages", "questWaitClockImages" })
                TestGame.Set(panel, images, new[] { Child<Image>(answer, images) });
            TestGame.Get<Button>(panel, "m_MainBubbleButton").onClick.AddListener(() => panel.HandleDialogAnswer(0));
            panel.gameObject.SetActive(true);
            return panel;
        }

        // The side panel prefab with its contacts page (closed), whose rows are copies of a contact entry with its button.
        VALNEBEX SidePanel(Transform parent)
        {
            side = TestGame.Make<VALNEBEX>(parent: parent);
            side.tutorialArrowMessage.gameObject.SetActive(false);
            contacts = TestGame.Make<ContactsPanel>(active: false, parent: side.transform);
            side.contactRoot = contacts.gameObject;
            TestGame.Get<GameObject>(contacts, "m_contactsSpawner").AddComponent<CharacterSpawn>();
            GameObject entry = TestGame.Get<GameObject>(contacts, "m_contactsRef");
            ContactsEntry template = entry.AddComponent<ContactsEntry>();
            TestGame.Set(template, "m_contactName", Child<Text>(entry, "Name"));
            TestGame.Set(template, "m_thumbnail", Child<RawImage>(entry, "Portrait"));
            entry.AddComponent<Button>().onClick.AddListener(template.OnContactSelected);
            return side;
        }

        // A room prefab the game loads by name, its RoomAsset handed to Resources.
        readonly Dictionary<string, RoomAsset> rooms = new Dictionary<string, RoomAsset>();
        /// <summary>
        /// Repeated calls for one name return the same prefab's Room until Boot clears the
        /// dictionary.
        /// </summary>
        Room Room(string name)
        {
            if (!rooms.ContainsKey(name))
            {
                rooms[name] = ScriptableObject.CreateInstance<RoomAsset>();
                rooms[name].prefab = new GameObject(name);
                // The prefab stays inactive, so its components do not run until the game loads a
                // copy.
                rooms[name].prefab.SetActive(false);
                rooms[name].prefab.AddComponent<Room>();
                Resources.prefabs[name] = rooms[name];
            }
            return rooms[name].prefab.GetComponent<Room>();
        }

        void Go(World world, string room)
        {
            Room(room);
            world.TransitionRooms(room);
            // Returns once the world is ready in the named room, so the next step sees that room
            // loaded.
            TestGame.RunUntil(() => world.isReady && world.currentRoom.name == room);
        }

        // A flyout's accept button as its prefab wires it.
        static Button Accept(Component flyout, UnityEngine.Events.UnityAction onClick)
        {
            // A new child button on every call, so calling Accept twice on one flyout leaves two
            // buttons.
            Button accept = Child<Button>(flyout.gameObject, "Accept");
            accept.onClick.AddListener(onClick);
            return accept;
        }

        [Fact]
        public void TextConversationIsAcceptedAnsweredAndRestartedAfterLeavingTheRoom()
        {
            // Q1's single task completes C1: L1 is a statement leading to L2, whose one answer
            // ends the conversation. An answer's text key is its line key plus option number, so
            // C1L2 with option 1 reads $script_C1L21.
            World world = Play("Q1,Story,Main,Intro,Texting,Hub\n", "Q1,Complete Text: C1\n",
                "Conversations.csv", kConversations + "Text,Statement,C1,L1,,,JAY,,,C1L2\nText,Answerable,C1,L2,,,JAY,,,\nText,Answer,C1,L2,1,,PLAYER,,,END\n",
                "StringTable.csv", "Key,English\n$script_C1L1,Hey there\n$script_C1L2,Coming over?\n$script_C1L21,Sure\n$npc_JAY,Jay\n");
            ChatIndicatorFlyout indicator = TestGame.Get<ChatIndicatorFlyout>(manager, "m_chatIndicatorFlyout");
            Text line = TestGame.Get<Text>(panel, "dialog");
            // The indicator names the speaker through $npc_JAY.
            Assert.Equal("Jay", TestGame.Get<Text>(indicator, "m_text").text);

            Accept(indicator, indicator.OnChatIndicatorClicked).onClick.Invoke();
            Assert.Equal("Hey there", line.text);
            TestGame.Get<Button>(panel, "m_MainBubbleButton").onClick.Invoke();
            TestGame.RunUntil(() => line.text == "Coming over?");

            // Leaving the room closes the text panel; coming back reopens the conversation from
            // L1.
            Go(world, "Street");
            Assert.False(panel.open);
            Go(world, "Hub");
            TestGame.RunUntil(() => panel.open);
            Assert.Equal("Hey there", line.text);

            TestGame.Get<Button>(panel, "m_MainBubbleButton").onClick.Invoke();
            TestGame.RunUntil(() => line.text == "Coming over?");
            Assert.Equal("Sure", TestGame.Get<Text[]>(panel, "responseTexts")[0].text);
            // Reaching the last line is not enough; Q1 completes only once the answer is given.
            Assert.False(GameQuestManager.IsQuestComplete("Q1"));
            // The end of another conversation (a room dialog) leaves the text's own end to come.
            MessageCenter.PushMessageParams("VALNEBEX Text Ended", "Conversation ID", "C2", "Should Restart", false);
            // Answering ends C1 itself, and that end completes Q1 and closes the panel.
            TestGame.Click("Answer");
            TestGame.RunUntil(() => GameQuestManager.IsQuestComplete("Q1"));
            Assert.False(panel.open);
        }

        [Fact]
        public void RivalsTextShowsTheRivalsNameAndAQuitRefundsTheEnergySpentOverTheCap()
        {
            // RIVAL's name follows the player's gender, RIVAL_M or RIVAL_F; the first answer costs
            // 3 energy (the Energy Cost cell after Next) and leads to L2.
            Play("Q1,Story,Main,Intro,Texting,Hub\n", "Q1,Complete Text: C1\n",
                "Conversations.csv", kConversations + "Text,Answerable,C1,L1,,,RIVAL,,,\nText,Answer,C1,L1,1,,PLAYER,,,C1L2,3\n"
                    + "Text,Answerable,C1,L2,,,RIVAL,,,\nText,Answer,C1,L2,1,,PLAYER,,,END\n",
                "StringTable.csv", "Key,English\n$script_C1L2,Well?\nRIVAL_M,Rob\nRIVAL_F,Riley\n$npc_RIVAL_M,Rob\n$npc_RIVAL_F,Riley\n");
            ChatIndicatorFlyout indicator = TestGame.Get<ChatIndicatorFlyout>(manager, "m_chatIndicatorFlyout");
            // Purchased energy is added so the 3-energy answer can be paid; quitting afterwards
            // restores the amount from before it.
            Wallet.instance.AddPurchasedEnergy(10);
            int energy = Wallet.instance.Energy;

            Accept(indicator, indicator.OnChatIndicatorClicked).onClick.Invoke();
            Assert.Equal(TELNELINGateway.instance.IsPlayerMale() ? "Rob" : "Riley", TestGame.Get<Text>(panel, "nameField").text);
            TestGame.Click("Answer");
            TestGame.RunUntil(() => TestGame.Get<Text>(panel, "dialog").text == "Well?");
            Assert.Equal(energy - 3, Wallet.instance.Energy);
            Engine.SendToAll("OnApplicationQuit");
            Assert.Equal(energy, Wallet.instance.Energy);
        }

        [Fact]
        public void QuestCompletionWaitsUntilTheRelationshipProgressIsAccepted()
        {
            // The second script row has an empty id, so "End Quest" becomes Q1's second task; the
            // answer's Char Impact cell "JAY:5" raises Jay's relationship.
            Play("Q1,Story,Main,Intro,Texting,Hub\n", "Q1,Complete Text: C1\n,End Quest\n",
                "Conversations.csv", kConversations + "Text,Answerable,C1,L1,,,JAY,,,\nText,Answer,C1,L1,1,,PLAYER,,,END,,,,,,,,JAY:5\n",
                "RelationshipDatabase.json", kRelationships,
                "StringTable.csv", "Key,English\n$valnebex_relationship_tier_progress,[CHARACTER] likes you\n$npc_JAY,Jay\n$Q1_name,Texting\n");
            ChatIndicatorFlyout indicator = TestGame.Get<ChatIndicatorFlyout>(manager, "m_chatIndicatorFlyout");
            ProgressFlyout progress = TestGame.Get<ProgressFlyout>(manager, "m_progressFlyout");
            CompletionFlyout completion = TestGame.Get<CompletionFlyout>(manager, "m_completionFlyout");
            Accept(indicator, indicator.OnChatIndicatorClicked).onClick.Invoke();
            TestGame.RunUntil(() => panel.open);
            TestGame.Click("Answer");
            TestGame.RunUntil(() => !panel.open);

            // [CHARACTER] in the string template is replaced by Jay's name.
            Assert.Equal("Jay likes you", TestGame.Get<Text>(progress, "m_text").text);
            Assert.False(completion.isDisplaying);
            Accept(progress, progress.OnProgressIndicatorClicked).onClick.Invoke();
            // The completion flyout appears only after the progress message is accepted, showing
            // the quest name from $Q1_name.
            Assert.True(completion.isDisplaying);
            Assert.Equal("Texting", completion.completionName.text);
        }

        [Fact]
        public void NewsfeedOfAResultShowsOnceAndACompletedQuestQueuesItsFeed()
        {
            // The script row's Results cell puts "Send Newsfeed: F1" on the autocomplete task,
            // parsed into key "Send Newsfeed" and value "F1"; the feed Q1_newsfeed_P has a 60
            // delay and is queued once the quest completes.
            Play("Q1,Story,Main,Intro,Gossip,Hub,,,3\n", "Q1,Autocomplete: News,Send Newsfeed: F1\n",
                "NewsfeedCollection.json", "{\"m_Data\":[{\"m_Type\":\"Quest\",\"m_NewsfeedID\":\"F1\",\"m_SourceID\":\"JAY\"},"
                    + "{\"m_Type\":\"Quest\",\"m_NewsfeedID\":\"Q1_newsfeed_P\",\"m_SourceID\":\"JAY\",\"m_Delay\":60}]}",
                "StringTable.csv", "Key,English\n$F1,Jay was seen downtown\n$npc_JAY,Jay\n");
            NewsfeedFlyout flyout = TestGame.Get<NewsfeedFlyout>(manager, "m_newsfeedFlyout");
            TestGame.RunUntil(() => flyout.isDisplaying);
            Assert.Equal("Jay", TestGame.Get<Text>(flyout, "m_textTitle").text);
            Assert.NotNull(NewsfeedManager.instance.FindNewsfeed("Q1_newsfeed_P"));

            Accept(flyout, flyout.OnAcceptClicked).onClick.Invoke();
            // Finishing the close animation by hand opens the newsfeed window with F1's body text.
            TestGame.Get<GenericFlyin>(flyout, "m_flyinController").OnPlayCloseFinished();
            Assert.True(NewsfeedWindow.instance.IsVisible);
            Assert.Equal("Jay was seen downtown", TestGame.Get<Text>(NewsfeedWindow.instance, "m_Body").text);
            NewsfeedWindow.instance.OnClosePressed();
            // Turned off and on again, the manager queues no saved feed a second time.
            NewsfeedManager.instance.gameObject.SetActive(false);
            NewsfeedManager.instance.gameObject.SetActive(true);
            // Exactly one waiting entry for the queued feed, so reactivation added no copy.
            Assert.Single(SaveManager.Load<Newsfeed[]>("Newsfeed Waiting Items", "savefile"), f => f.m_ID == "Q1_newsfeed_P");

            // After the restart the already accepted F1 is not shown again and is saved among the
            // active items.
            Boot(true);
            TestGame.Frames(10);
            flyout = TestGame.Get<NewsfeedFlyout>(manager, "m_newsfeedFlyout");
            Assert.False(flyout.isDisplaying);
            Assert.False(manager.hasCurrentMessage);
            Assert.Single(SaveManager.Load<Newsfeed[]>("Newsfeed Active Items", "savefile"), f => f.m_ID == "F1");
        }

        [Fact]
        public void StoryScreenShowsItsLinesInTurnThenMovesOn()
        {
            World world = Boot(false, "RoomManifest.json", kRooms);
            StoryScreen prefab = Room("Story").gameObject.AddComponent<StoryScreen>();
            prefab.displayText = Child<Text>(prefab.gameObject, "Line");
            prefab.textGroup = prefab.gameObject.AddComponent<CanvasGroup>();
            // A linear fade from 0 to 1, so an alpha of 1 marks the end of a fade-in.
            prefab.fadeCurve = AnimationCurve.Linear(0, 0, 1, 1);
            prefab.Story = new[] { new StoryScreen.StoryBit { line = "Long ago" }, new StoryScreen.StoryBit { line = "Today" } };
            prefab.nextScene = "Hub";
            Child<Button>(prefab.gameObject, "Next").onClick.AddListener(prefab.Continue);
            Go(world, "Story");
            // Read from the loaded room rather than the prefab's textGroup.
            CanvasGroup group = world.currentRoom.GetComponent<CanvasGroup>();
            Text line = TestGame.Find<Text>("Line");
            Button next = TestGame.Find<Button>("Next");

            TestGame.RunUntil(() => group.alpha >= 1f);
            Assert.Equal("Long ago", line.text);
            next.onClick.Invoke();
            // Interaction stays off while the next line fades in.
            Assert.False(group.interactable);
            TestGame.RunUntil(() => line.text == "Today" && group.alpha >= 1f && group.interactable);
            next.onClick.Invoke();
            // After the last line, Continue moves to nextScene, and the world saves that room as
            // the current one.
            TestGame.RunUntil(() => world.isReady && world.currentRoom.name == "Hub");
            Assert.Equal("Hub", SaveManager.Load<string>(World.kRoomSaveKey, World.kSaveFile));
        }

        [Fact]
        public void AddedContactIsAnnouncedSavedAndListed()
        {
            // Adding the contact JAY is a result of the autocomplete task, so it happens as soon
            // as Q1 starts.
            Play("Q1,Story,Main,Intro,Meeting,Hub\n", "Q1,Autocomplete: Meet,Add Contact: JAY\n",
                "RelationshipDatabase.json", kRelationships,
                "StringTable.csv", "Key,English\n$valnebex_contacts_newfriend,{0} is a new contact\n$valnebex_relationship_tier_progress,[CHARACTER] likes you\n$npc_Jay,Jay\n$npc_JAY,Jay\n");
            NewFriendFlyout flyout = TestGame.Get<NewFriendFlyout>(manager, "m_newFriendFlyout");
            TestGame.RunUntil(() => TestGame.Get<Text>(flyout, "m_text").text == "Jay is a new contact");
            // The met list is saved as the ids that were added.
            Assert.Equal(new[] { "JAY" }, SaveManager.Load<List<string>>("RelationshipManager_Met", "savefile"));

            // The announcement and a progress message waiting beside it both come back after a restart (the contacts read
            // before the messages are).
            manager.PushRelationshipProgress(RelationshipManager.instance["JAY"]);
            // This hook runs inside the next Boot, before the message manager is made.
            furnish = hub => RelationshipManager.instance.GetContacts();
            Boot(true);
            flyout = TestGame.Get<NewFriendFlyout>(manager, "m_newFriendFlyout");
            TestGame.RunUntil(() => TestGame.Get<Text>(flyout, "m_text").text == "Jay is a new contact");
            Accept(flyout, flyout.OnAcceptClicked).onClick.Invoke();
            TestGame.RunUntil(() => TestGame.Get<Text>(TestGame.Get<ProgressFlyout>(manager, "m_progressFlyout"), "m_text").text == "Jay likes you");
            // Opening the contacts page lists one row per met contact, by display name.
            side.ContactClick();
            Assert.True(contacts.gameObject.activeInHierarchy);
            Assert.Equal(new[] { "Jay" }, TestGame.Get<Transform>(contacts, "m_gridPanelRoot").GetComponentsInChildren<ContactsEntry>().Select(e => e.ContactName));
            Assert.Equal("Jay", side.GetCurrentContact());
        }

        [Fact]
        public void SocialQuestStartsForTheContactAndASecondStartAbortsTheFirst()
        {
            // S1 names Jay and S2 names Mal; the row ",,Add Contact: MAL" has no id and no task,
            // so its result joins Q1's last task next to JAY.
            Play("Q1,Story,Main,Intro,Meeting,Hub\nS1,Social,Social,Social,Hangout,Hub,Jay\nS2,Social,Social,Social,Hangout,Hub,Mal\n",
                "Q1,Autocomplete: Meet,Add Contact: JAY\n,,Add Contact: MAL\nS1,Wait: 1\nS2,Wait: 1\n",
                "RelationshipDatabase.json", kRelationships,
                "SocialRewardDatabase.json", "{\"socialTiers\":[{\"tier\":0,\"chance1hr\":1,\"reward1ShieldPercent\":40}],"
                    + "\"socialRewards\":[{\"questDuration\":1,\"questCurrencyRequired\":3}],\"socialClothingRewards\":[{\"NPC\":\"Jay\"},{\"NPC\":\"Mal\"}]}");
            Button message = side.socialQuestMessageButton.AddComponent<Button>();
            message.onClick.AddListener(ui.SocialQuestMessageButtonPressed);
            // Both contacts must be added before the side panel offers a social quest.
            TestGame.RunUntil(() => RelationshipManager.instance.GetContacts().Count == 2);

            side.ContactClick(true);
            Assert.True(side.socialQuestMessageButton.activeSelf);
            message.onClick.Invoke();
            Quest first = GameQuestManager.GetActiveSocialQuest();
            Assert.Equal("S1", first.questKey);
            GameQuestManager.GetSocialQuestCharacterAndLocation(out string character, out string location);
            Assert.Equal(("Jay", "Hub"), (character, location));
            // Neither value is in the quest's sheet row: 3 matches the social reward for a 1-hour
            // quest and 40 the shield percent of tier 0.
            Assert.Equal(("3", "40"), (first[QuestDataHeaders.kHeaderQuestCurrencyRequired], first[QuestDataHeaders.kHeader_REWARD_1_SHIELD_PERCENT]));
            Assert.Equal("S1", RoomInstanceManager.CurrentQuestRoom);

            TestGame.Frames(1);
            side.ContactClick(true);
            // Selecting Mal's row makes the next message start the social quest for Mal.
            TestGame.Get<Transform>(contacts, "m_gridPanelRoot").GetComponentsInChildren<ContactsEntry>().Single(e => e.ContactName == "Mal").GetComponent<Button>().onClick.Invoke();
            message.onClick.Invoke();
            Assert.Equal("S2", GameQuestManager.GetActiveSocialQuest().questKey);
            // The first quest is aborted: dropped from the active quests and saved with status
            // "inactive" under "quest_" plus its uuid.
            Assert.DoesNotContain(first, GameQuestManager.activeQuests);
            Assert.Equal("inactive", SaveManager.Load<Dictionary<string, object>>("quest_" + first.uuid, GameQuestManager.kQuestSaveFile)["questStatus"]);
        }

        [Fact]
        public void RoomEventShowsOnTheZoneBannerUntilItsTimerEnds()
        {
            // The hub gets an EventManager holding one event, E1 "Party", with no action points.
            furnish = hub =>
            {
                RoomEvent party = new RoomEvent { m_eventID = "E1", m_eventName = "Party" };
                TestGame.Set(party, "m_actionPoints", new ActionPoint[0]);
                TestGame.Set(hub.gameObject.AddComponent<EventManager>(), "m_events", new[] { party });
            };
            // A duration of 0.0015 hours is 5.4 seconds, the timer the final wait runs out; the
            // second row joins Q1 as a task that completes the sequence.
            Play("Q1,Story,Main,Intro,Party,Hub,,0.0015,,4\n", "Q1,Start Action Sequence: E1\n,Complete Action Sequence: E1\n",
                "StringTable.csv", "Key,English\n$Q1_name,Party time\n");
            ZoneFlyout zone = TestGame.Make<ZoneFlyout>();
            // Two shield images form the progress meter, each expected to start empty.
            zone.progressMeter = new List<Image> { Child<Image>(zone.gameObject, "Shield"), Child<Image>(zone.gameObject, "Shield") };
            zone.progressMeterBG = new List<Image>();
            TestGame.Frames(2);

            Assert.True(zone.eventProgressFlyout.activeSelf);
            Assert.Equal("Party time", zone.missionTextField.text);
            Assert.True(zone.progressMeterObject.activeSelf);
            Assert.All(zone.progressMeter, shield => Assert.Equal(0f, shield.fillAmount));
            Assert.True(zone.eventTimerObject.activeSelf);
            Assert.False(GameQuestManager.IsQuestComplete("Q1"));

            // When the timer ends the quest completes, the banner closes, the zone text goes back
            // to the room name and sequence E1 is gone.
            TestGame.RunUntil(() => GameQuestManager.IsQuestComplete("Q1"));
            Assert.False(zone.eventProgressFlyout.activeSelf);
            Assert.Equal("Hub", zone.zoneTextField.text);
            Assert.Null(ActionSequenceController.GetActionSequence("E1"));
        }
    }
}
