/*
 * Drives the game's screens and UI components inside a test host and checks what the player would
 * see. A test either resets the game and builds only the components it needs, or calls Boot to run
 * the full boot scene on a data folder and then Hub to build the hub around it. Helpers build each
 * object the way its scene holds it: inactive first, with fields set by name through TestGame.Set,
 * then activated so the components start up with everything in place. Frames and RunUntil advance
 * the game loop between actions and asserts, and the server field links each Boot to Dispose so
 * only one server runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // Title, naming and hub screens, dialogs, popups, hints, text and sound, built as their scenes hold them.
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// The server the latest Boot started. It stays null in tests that never boot, which is why
        /// Dispose and Boot both stop it with the null-conditional.
        /// </summary>
        ServerStandIn server;

        /// <summary>
        /// xUnit disposes this class after each test, so a booted server never outlives its test.
        /// </summary>
        public void Dispose() { server?.Stop(); }

        // The popup prefab as the boot scene builds it.
        static void Popup() { typeof(global::Boot).GetMethod("CreatePopup", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null); }



        // The boot scene on a copy of the shipped data, to which the test adds its own (or, on a restart, on the same data
        // and saves), with the test's conversation rows, run until the gateway is idle and, given a room, the player is in it.
        void Boot(string room = null, bool restart = false, string conversations = "")
        {
            // Stops the previous server first. On a restart this makes the second boot replace the
            // first instead of running beside it.
            server?.Stop();
            // A restart reuses the folder Engine.resourcesPath names rather than a fresh copy, so
            // values saved before the restart are still there to load.
            string data = restart ? Engine.resourcesPath : TestGame.CopyOfShippedData();
            if (!restart)
            {
                // Overwrites the conversation sheet with its header plus the test's rows. With the
                // default empty string only the header is written, so no conversations exist. On a
                // restart the file is left as it was.
                File.WriteAllText(Path.Combine(data, "Conversations.csv"), "Type,Conv,Line,Speaker,Dialog,Location\n" + conversations);
            }
            server = TestGame.Boot(data: data, restart: restart);
            if (room != null)
            {
                // The room is registered and saved as the current room before the loop is run
                // below. The wait then covers the world getting ready with this room.
                Room(room);
                SaveManager.Save(World.kRoomSaveKey, room, World.kSaveFile);
            }
            // Always waits for the gateway. It also waits for the world when a room was given,
            // since tests without a room never get a ready world.
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady && (room == null || World.instance.isReady));
        }

        // A prefab holding the given components, handed to the game as the asset it loads by that name: a room (with a
        // playfield and its dropped rewards) or a character; kept under an inactive holder, out of play, as prefabs are.
        static void Prefab<T>(string name, params Type[] components) where T : PrefabAsset
        {
            // The holder is made inactive before the prefab is parented under it. The prefab is
            // then inactive in the hierarchy, so the components added below do not start up, as
            // with a real prefab asset.
            GameObject holder = new GameObject("Prefabs"), prefab = new GameObject(name);
            holder.SetActive(false);
            prefab.transform.SetParent(holder.transform);
            foreach (Type component in components) prefab.AddComponent(component);
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            asset.prefab = prefab;
            // The indexer overwrites any earlier asset with the same name. This is how a second
            // Room("Hub") after a restart simply replaces the first.
            Resources.prefabs[name] = asset;
        }

        /// <summary>
        /// A room prefab carries a Room, a Playfield and a RewardTracker, the three components
        /// named for it.
        /// </summary>
        static void Room(string name) { Prefab<RoomAsset>(name, typeof(Room), typeof(Playfield), typeof(RewardTracker)); }

        // The name entry panel as the title and welcome screens hold it.
        static NamingPanel Naming()
        {
            // Made inactive so that the filter and input field exist before the panel's startup
            // code runs. The caller activates the panel.
            NamingPanel panel = TestGame.Make<NamingPanel>(active: false);
            panel.gameObject.AddComponent<LanguageFilter>();
            // inputField is a GameObject on the panel; the tests later read the InputField from it
            // to type names.
            panel.inputField.AddComponent<InputField>();
            return panel;
        }

        // The reward pickups the pool spawns, for each size of cash, gems and energy.
        static void RewardPickups()
        {
            // Builds nine pools, one per reward type and size. Each key is the size followed by
            // the type's enum name: "small" with RewardType.Cash gives "smallCash", and "large"
            // with RewardType.Energy gives "largeEnergy".
            World.instance.poolSpawner.pools = (from type in new[] { RewardType.Cash, RewardType.Gems, RewardType.Energy }
                                                from size in new[] { "small", "medium", "large" }
                                                select new PoolSpawner.Pool { key = size + type, prefab = Pickup(type) }).ToArray();
        }

        static GameObject Pickup(RewardType type)
        {
            // Each pickup has a Rigidbody2D and starts inactive, so it serves as a template the
            // pool copies rather than a live object.
            GameObject pickup = new GameObject(type + " pickup", typeof(Rigidbody2D));
            pickup.SetActive(false);
            pickup.AddComponent<Reward>().type = type;
            return pickup;
        }

        // The hub as the game scene holds it, with the camera, the message panels and the newsfeed it reads.
        static MainUI Hub()
        {
            new GameObject("Main Camera", typeof(Camera), typeof(GameCamera)).GetComponent<GameCamera>().enabled = false; // held still
            TestGame.Make<VALNEBEXManager>();
            TestGame.Make<NewsfeedWindow>();
            new GameObject("NewsfeedManager", typeof(NewsfeedManager));
            // MainUI stays inactive while its children are built and wired. It is activated only
            // at the end of this method, so its startup sees the menus and dialogs already
            // assigned.
            MainUI ui = TestGame.Make<MainUI>(active: false);
            ui.gameObject.AddComponent<Canvas>();
            GenericFlyin menu = Flyin(TestGame.Make<GenericFlyin>("Options", true, ui.transform));
            // The options panel's private m_flyinController points at the flyin on its own
            // GameObject.
            TestGame.Set(menu.gameObject.AddComponent<OptionsPanel>(), "m_flyinController", menu);
            ui.mainMenuRoot = menu.gameObject;
            VALNEBEX tasks = TestGame.Make<VALNEBEX>("Tasks", true, ui.transform);
            // All three task roots start hidden, so the hub tests can tell from activeSelf which
            // root a button opened.
            foreach (GameObject root in new[] { tasks.questRoot, tasks.contactRoot, tasks.newsfeedRoot }) root.SetActive(false);
            ui.taskWindowRoot = tasks.gameObject;
            DressupScreen closet = TestGame.Make<DressupScreen>("Closet", false, ui.transform);
            closet.SpiritBanner.AddComponent<Text>();
            closet.SocialBanner.AddComponent<Text>();
            // An empty tab array, so the closet has no tabs to set up.
            closet.m_Tabs = new DressupTab[0];
            ui.dressUpRoot = closet.gameObject;
            ui.levelUpDialog = TestGame.Make<LevelUpDialog>("LevelUp", true, ui.transform);
            // The level-up and spirit-up dialogs each carry their own flyin, read by name, and
            // each gets an Animator the same way as the options menu.
            Flyin(TestGame.Get<GenericFlyin>(ui.levelUpDialog, "m_flyinController"));
            ui.spiritUpDialog = TestGame.Make<SpiritUpDialog>("SpiritUp", true, ui.transform);
            Flyin(TestGame.Get<GenericFlyin>(ui.spiritUpDialog, "m_flyinController"));
            // Panels the hub's jobs here don't open stay as the scene leaves them until used: hidden.
            foreach (Component panel in new Component[] { ui.m_questBubblePanel, ui.dormMenuRoot, ui.eventBonusDialog }) panel.gameObject.SetActive(false);
            // Activated only now, after every field above is set.
            ui.gameObject.SetActive(true);
            // One frame lets the hub and its children finish their first-frame setup before the
            // test acts on them.
            TestGame.Frames(1);
            return ui;
        }

        // The options closed, to the end of their closing animation.
        static void CloseOptions(MainUI ui)
        {
            // The Animator that Flyin adds has no controller, so no animation event ends the
            // close. The test calls OnPlayCloseFinished itself to complete it.
            ui.CloseMainMenuButtonClick();
            ui.mainMenuRoot.GetComponent<GenericFlyin>().OnPlayCloseFinished();
        }

        static GenericFlyin Flyin(GenericFlyin flyin)
        {
            // Gives a flyin the Animator it drives through its private m_animator, and returns the
            // same flyin so calls can be chained.
            TestGame.Set(flyin, "m_animator", flyin.gameObject.AddComponent<Animator>());
            return flyin;
        }

        [Fact]
        public void CreditsShowTheirText()
        {
            TestGame.Reset();
            // The string table maps $credits_text to the text that CreditsTextManager is expected
            // to place in the sibling Text after one frame.
            TestGame.Write("StringTable.csv", "key,English\n$credits_text,Made by the studio\n");

            Text credits = TestGame.Make<Text>("Credits");
            credits.gameObject.AddComponent<CreditsTextManager>();
            TestGame.Frames(1);

            Assert.Equal("Made by the studio", credits.text);
        }

        [Fact]
        public void TextFollowsTheSystemLanguageAndImagesAreKept()
        {
            TestGame.Reset();
            // $bye has an empty German cell. The test expects the English text for it, while
            // $hello takes its German value.
            TestGame.Write("StringTable.csv", "key,English,German\n$hello,Hello,Hallo\n$bye,Goodbye,\n");
            TestGame.Write("flag_de.json", "{\"icon\": \"flag_de_sprite\"}");
            // The system language is switched to German for this test only; the finally block
            // restores English so later tests read English text.
            Application.systemLanguage = SystemLanguage.German;
            try
            {
                LocalizedText hello = TestGame.Make<LocalizedText>("Hello", active: false);
                hello.text = "$hello";
                LocalizedText bye = TestGame.Make<LocalizedText>("Bye", active: false);
                bye.text = "$bye";
                var go = new GameObject("Flag");
                // The flag starts inactive, so its Image and GermanImage are both set before
                // LocalizedImage starts up on activation.
                go.SetActive(false);
                go.AddComponent<Image>();
                LocalizedImage flag = go.AddComponent<LocalizedImage>();
                flag.GermanImage = "flag_de";
                hello.gameObject.SetActive(true);
                bye.gameObject.SetActive(true);
                go.SetActive(true);
                TestGame.Frames(1);

                Assert.Equal("Hallo", hello.text);
                Assert.Equal("Goodbye", bye.text);
                // The sprite comes from the icon named in flag_de.json, while loadedImage records
                // the asset name itself.
                Assert.Equal("flag_de_sprite", go.GetComponent<Image>().sprite.name);
                Assert.Equal("flag_de", TestGame.Get<string>(flag, "loadedImage"));
            }
            finally { Application.systemLanguage = SystemLanguage.English; }
        }

        [Fact]
        public void SoundsPlayOncePerFrameAndAreReleasedByName()
        {
            TestGame.Reset();
            // The sound asset names both the clip and a volume of 0.5, which the test later
            // expects on the AudioSource.
            TestGame.Write("door_open.json", "{\"clip\": \"door_clip\", \"volume\": 0.5}");
            string finished = null;
            MessageCenter.AddListener("SoundFinished", m => finished = m.GetParameter<string>("ClipName"));
            SoundPlayer player = new GameObject("SoundPlayer", typeof(SoundPlayer)).GetComponent<SoundPlayer>();

            player.PlaySound("door_open");
            // The same sound is requested twice in one frame, normally and modally. The test
            // expects a single AudioSource from the two requests.
            player.PlayModalSound("door_open");
            // Reads AssetManager's private static m_loaded dictionary, so the test can see whether
            // the clip is held under its "AudioClipAsset:" key.
            var loaded = (System.Collections.IDictionary)typeof(AssetManager).GetField("m_loaded", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            TestGame.Frames(1);
            // After one frame the clip is loaded. After the second frame it has finished, raised
            // "SoundFinished" with its name, and been released from m_loaded.
            Assert.True(loaded.Contains("AudioClipAsset:door_open"));
            TestGame.Frames(1);

            AudioSource source = Assert.Single(player.GetComponentsInChildren<AudioSource>(true));
            Assert.Equal(0.5f, source.volume);
            Assert.Equal("door_open", finished);
            Assert.False(loaded.Contains("AudioClipAsset:door_open"));
            Assert.False(player.IsSoundPlaying("door_open"));
        }

        [Fact]
        public void FontsScaleWithTheDensitySheet()
        {
            TestGame.Reset();
            // The density sheet gives a scale of 1 at 160 dpi and 2 at 320 dpi.
            TestGame.Write("dpi.csv", "name,dpi,scale\nmdpi,160,1\nxhdpi,320,2\n");
            UIDisplayInfo info = TestGame.Make<UIDisplayInfo>(active: false);
            // The sheet is assigned by name while the object is inactive, so UIDisplayInfo reads
            // it when activated.
            TestGame.Set(info, "m_DataCSV", Resources.Load<TextAsset>("dpi"));
            info.gameObject.SetActive(true);
            Text label = TestGame.Make<Text>("Label");
            label.fontSize = 20;
            label.gameObject.AddComponent<UIFontScaler>();
            TestGame.Frames(1);

            // At scale 1 the font stays at 20. Setting Scale to 2 then gives 20 × 2 = 40 with no
            // frame in between, so the scaler reacts to the change at once.
            Assert.Equal(20, label.fontSize);

            info.Scale = 2f;

            Assert.Equal(40, label.fontSize);
        }

        [Fact]
        public void SplashLoadsTheNextSceneAndQueuedItemsShowInTurn()
        {
            TestGame.Reset();
            LoadNextScene splash = TestGame.Make<LoadNextScene>();
            splash.delay = 1f;

            // With a 1-second delay, the test expects no load call in the first 20 frames and one
            // during the next 20. The delay therefore ends between them.
            Assert.DoesNotContain("LoadLevel(1)", TestGame.ConsoleOutput(() => TestGame.Frames(20)));
            Assert.Contains("LoadLevel(1)", TestGame.ConsoleOutput(() => TestGame.Frames(20)));

            GameObject first = new GameObject("First"), second = new GameObject("Second");
            first.SetActive(false);
            second.SetActive(false);
            UIQueuedDisplay queue = TestGame.Make<UIQueuedDisplay>(active: false);
            // The queue holds two inactive items. Equal minimum and maximum lengths of 0.5 make
            // each item show for a fixed 0.5 seconds.
            TestGame.Set(queue, "m_Queue", new[] { first, second });
            TestGame.Set(queue, "m_MinDisplayLength", 0.5f);
            TestGame.Set(queue, "m_MaxDisplayLength", 0.5f);
            queue.gameObject.SetActive(true);

            // Activation shows the first item at once. After 50 frames the second item replaces
            // it, and only after the second is hidden does IsComplete turn true.
            Assert.True(first.activeSelf);
            Assert.False(second.activeSelf);
            TestGame.Frames(50);
            Assert.False(first.activeSelf);
            Assert.True(second.activeSelf);
            Assert.False(queue.IsComplete);
            TestGame.Frames(50);
            Assert.False(second.activeSelf);
            Assert.True(queue.IsComplete);
        }

        [Fact]
        public void PopupShowsQueuedMessagesInTurnImmediateFirstWithImages()
        {
            TestGame.Reset();
            TestGame.Write("StringTable.csv", "key,English\n$tip_coins,Coins buy clothes\n");
            TestGame.Write("TutorialImageIconsAsset.json", "{\"m_icon_Coin\": \"coin_sprite\"}");
            Popup();
            GenericMessagePopup popup = GenericMessagePopup.instance;
            bool accepted = false;

            popup.DisplayMessage("First", "Yes", () => accepted = true);
            // A queued message in the %-separated form: a string-table key after MESSAGE and an
            // icon type after IMAGE.
            popup.DisplayMessage("MESSAGE%$tip_coins%IMAGE%" + TutorialImageIconTypes.tutorialIconCoin);
            // The immediate message is expected to go ahead of the queued coin message but not to
            // interrupt "First", which is already showing.
            popup.DisplayMessageImmediate(false, "Urgent");

            Assert.Equal("First", TestGame.Find<Text>("Message").text);
            TestGame.Click("Accept");
            Assert.True(accepted);
            Assert.Equal("Urgent", TestGame.Find<Text>("Message").text);
            TestGame.Click("Accept");
            // The coin message needs a frame after the accept before its text and image appear.
            TestGame.Frames(1);
            Assert.Equal("Coins buy clothes", TestGame.Find<Text>("Message").text);
            // The image comes from the m_icon_Coin entry of TutorialImageIconsAsset.
            Assert.Equal("coin_sprite", TestGame.Find<Image>("Image").sprite.name);
            TestGame.Click("Accept");
            Assert.False(popup.isDisplayingMessage);
        }

        [Fact]
        public void NamesAreCheckedSavedAndConfirmed()
        {
            // A full boot, because the name is read back afterwards from the save file.
            Boot();
            TestGame.Write("languageFilter.txt", "grumble\n");
            TestGame.Write("StringTable.csv", "key,English\n$naming_invalid,Please pick another name\n");
            NamingPanel panel = Naming();
            panel.gameObject.SetActive(true);
            InputField input = panel.inputField.GetComponent<InputField>();
            bool confirmed = false;
            panel.onNameConfirmed += () => confirmed = true;
            panel.ShowNamingPanel();

            // The name holds the filtered word with different case. The test expects it rejected
            // with the string-table message while the panel stays open.
            input.text = "Grumble Bee";
            panel.Confirm();

            Assert.Equal("Please pick another name", TestGame.Find<Text>("Message").text);
            Assert.True(panel.gameObject.activeSelf);
            // Dismisses the rejection popup before the next try.
            TestGame.Click("Accept");

            input.text = "Mal";
            panel.Confirm();
            // Confirmation is awaited with RunUntil rather than checked at once.
            TestGame.RunUntil(() => confirmed);

            // The accepted name is saved under the player-name key in the "des" save file, and the
            // panel hides.
            Assert.Equal("Mal", SaveManager.Load<string>(PlayerSaveData.kPlayerNameKey, "des"));
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void AboutShowsTheVersionAndOpensLinksOnAccept()
        {
            TestGame.Reset();
            TestGame.Write("versionInfo.txt", "2.3.4");
            // The version text fills {0} in the string-table entry with the contents of
            // versionInfo.txt.
            TestGame.Write("StringTable.csv", "key,English\n$options_version_number,Version {0}\n");
            Popup();
            AboutPanel about = TestGame.Make<AboutPanel>();
            TestGame.Frames(1);

            Assert.Equal("Version 2.3.4", TestGame.Get<Text>(about, "m_VersionNumber").text);

            // Customer support first asks through the popup. Only accepting it is expected to
            // write an OpenURL line to the console.
            about.OnCustomerSupportPressed();

            Assert.True(GenericMessagePopup.instance.isDisplayingMessage);
            Assert.Contains("OpenURL: http://help.studio.example/Games/Descendants", TestGame.ConsoleOutput(() => TestGame.Click("Accept")));
        }

        [Fact]
        public void ArrowFadesAfterItsDelayAndSwipeTurnsRight()
        {
            TestGame.Reset();
            Animator arrowAnimator = TestGame.Make<Animator>("ClosetArrow");
            TutorialArrowPopup arrow = arrowAnimator.gameObject.AddComponent<TutorialArrowPopup>();
            DressupScreen closet = TestGame.Make<DressupScreen>(active: false);
            closet.tutorialArrows = new[] { arrow };
            FTUEClothingArrowManager clothingArrows = new GameObject("ClothingArrows").AddComponent<FTUEClothingArrowManager>();
            TestGame.Set(clothingArrows, "m_DressUpRoot", closet);
            // The arrow is tied to one clothing item. Showing it is expected to fill the closet's
            // m_ClothingItemStrings with that item.
            clothingArrows.arrowsToHandle = new[] { new FTUEClothingArrowManager.ArrowToHandle { tutorialArrowPopup = arrow, relatedClothing = new[] { "Shirt_Blue" } } };
            Animator swipeAnimator = TestGame.Make<Animator>("Swipe");
            swipeAnimator.gameObject.AddComponent<CanvasGroup>();
            TutorialSwipePopup swipe = swipeAnimator.gameObject.AddComponent<TutorialSwipePopup>();

            MessageCenter.PushMessageParams("Show Arrow FTUE", "Arrow_Name", "closetArrow", "Delay_Time", 0.5f); // names match ignoring case
            Assert.True(arrowAnimator.GetTrigger("Fade_In"));
            Assert.Equal(new[] { "Shirt_Blue" }, TestGame.Get<System.Collections.Generic.List<string>>(closet, "m_ClothingItemStrings"));
            // With a 0.5-second delay, the arrow has not faded out after 10 frames but has after
            // 20. By then its Fade_In trigger is no longer set.
            TestGame.Frames(10);
            Assert.False(arrowAnimator.GetTrigger("Fade_Out"));
            TestGame.Frames(10);
            Assert.True(arrowAnimator.GetTrigger("Fade_Out"));
            Assert.False(arrowAnimator.GetTrigger("Fade_In"));

            // A "right" swipe hint flips the hint horizontally, with an x scale of -1, and fades
            // it in.
            MessageCenter.PushMessageParams("Show Swipe FTUE", "Swipe_Direction", "right");

            Assert.Equal(-1f, swipe.GetComponent<RectTransform>().localScale.x);
            Assert.True(swipeAnimator.GetTrigger("Fade_In"));
        }

        [Fact]
        public void UnlockedFeaturesKeepTheirFirstTapAcrossARestart()
        {
            Boot("Hub");
            MainUI ui = Hub();
            // Enabling the planner feature makes its button usable and shows its attention icon.
            new Result("quest", "Enable Feature", "Planner").FireResult();

            Assert.True(ui.plannerButton.interactable);
            Assert.True(ui.plannerAttentionIcon.activeSelf);

            // The first tap clears the icon. The restart below reuses the same data, so the test
            // can check that the tap was saved.
            ui.UtilityButtonClicked((int)MainUI.ButtonClicked.kVALNEBEX_Planner);

            Assert.False(ui.plannerAttentionIcon.activeSelf);
            Boot("Hub", restart: true);
            ui = Hub();

            Assert.True(ui.plannerButton.interactable);
            Assert.False(ui.plannerAttentionIcon.activeSelf);
            // The first-tap flag is saved under kPlannerFirstTap in the world save file and is
            // loaded back into the hub's plannerFirstTap.
            Assert.True(SaveManager.Load<bool>(MainUI.kPlannerFirstTap, World.kSaveFile));
            Assert.True(TestGame.Get<bool>(ui, "plannerFirstTap"));
        }

        [Fact]
        public void OptionsHideTheSwipeHintAndResetStartsOver()
        {
            Boot("Hub");
            MainUI ui = Hub();
            CanvasGroup swipe = TestGame.Make<Animator>("Swipe").gameObject.AddComponent<CanvasGroup>();
            swipe.gameObject.AddComponent<TutorialSwipePopup>();
            // The swipe hint is showing before the options open. Opening sets its alpha to 0 and
            // closing brings it back to 1.
            MessageCenter.PushMessageParams("Show Swipe FTUE", "Swipe_Direction", "left");
            bool opened = false, closed = false;
            MessageCenter.AddListener("Options_Opened", m => opened = true);
            MessageCenter.AddListener("Descendants_MainMenuClose", m => closed = true);

            ui.MainMenuButtonClick();

            // Opening the options also hides the options button until they close.
            Assert.True(opened && OptionsPanel.isOpen);
            Assert.Equal(0f, swipe.alpha);
            Assert.False(ui.optionsButtonRoot.activeSelf);

            CloseOptions(ui);
            TestGame.RunUntil(() => closed);

            Assert.False(OptionsPanel.isOpen);
            Assert.Equal(1f, swipe.alpha);
            Assert.True(ui.optionsButtonRoot.activeSelf);

            // Cash and the planner are changed first, so the reset has something to clear.
            Wallet.instance.Cash += 500;
            new Result("quest", "Enable Feature", "Planner").FireResult();
            ui.ResetButtonClicked();
            TestGame.Click("Accept");
            // Two frames after the reset is accepted, the saved room and the planner's
            // availability are gone, the planner button is locked and cash is 0.
            TestGame.Frames(2);

            Assert.False(SaveManager.HasData(World.kRoomSaveKey, World.kSaveFile));
            Assert.False(SaveManager.HasData(MainUI.kPlannerAvailableSaveKey, World.kSaveFile));
            Assert.False(ui.plannerButton.interactable);
            Assert.Equal(0, Wallet.instance.Cash);
        }

        [Fact]
        public void LevelAndSpiritDialogsWaitForTheWindowsBeforeThem()
        {
            Boot("Hub");
            MainUI ui = Hub();
            // Pickup pools are set up before any level-up. The test then waits for each dialog's
            // cash to reach the wallet.
            RewardPickups();
            GenericMessagePopup.instance.DisplayMessage("Welcome back");
            TestGame.Frames(1);
            // The cash before the level-up, from which the test expects an increase of exactly 50.
            int cash = Wallet.instance.Cash;

            // A popup is still open, so the level-up is only queued. It shows once the popup is
            // accepted.
            Wallet.instance.Experience = 100;

            Assert.True(ui.IsDialogQueuedXUP);
            TestGame.Click("Accept");
            Assert.True(ui.IsDialogShowingXUP);
            Assert.Equal("+50", ui.levelUpDialog.cashAmount.text);

            ui.levelUpDialog.CloseButtonPressed();
            TestGame.RunUntil(() => Wallet.instance.Cash == cash + 50);

            // With the options open, the spirit-up dialog waits in the queue and appears only
            // after CloseOptions.
            ui.MainMenuButtonClick();
            Wallet.instance.Spirit = 10;
            Assert.True(ui.IsDialogQueuedXUP);
            CloseOptions(ui);
            TestGame.RunUntil(() => ui.IsDialogShowingXUP);
            Assert.Equal("+50", ui.spiritUpDialog.cashAmount.text);

            ui.spiritUpDialog.CloseButtonPressed();
            Room("Campus");
            // The level-up at 300 experience comes during a room change. The test expects it to
            // show once the move to Campus is done, with a cash amount of +100.
            World.instance.TransitionRooms("Campus");
            Wallet.instance.Experience = 300;
            Assert.True(ui.IsDialogQueuedXUP);
            TestGame.RunUntil(() => ui.IsDialogShowingXUP);
            Assert.Equal("Campus", World.instance.currentRoom.name);
            Assert.Equal("+100", ui.levelUpDialog.cashAmount.text);
        }

        [Fact]
        public void HubButtonsOpenTheirPanelsAndRoomsAlsoAfterAConversation()
        {
            // One conversation row, C1, so a conversation can be started in the hub.
            Boot("Hub", conversations: "Statement,C1,1,AUDREY,Hi,\n");
            MainUI ui = Hub();
            VALNEBEX tasks = ui.taskWindowRoot.GetComponent<VALNEBEX>();
            Room("Player_Dorm");
            Room("Character Selection");
            ((GameObject)((RoomAsset)Resources.prefabs["Character Selection"]).prefab).AddComponent<BasicScreen>();

            World.instance.conversation.StartConversation(new CharacterConversation("C1", null));
            TestGame.Frames(1);
            // While the conversation runs the planner button does nothing. After the "VALNEBEX
            // Text Ended" message for C1 the same button opens the planner.
            ui.UtilityButtonClicked((int)MainUI.ButtonClicked.kVALNEBEX_Planner);
            Assert.False(tasks.questRoot.activeSelf);
            MessageCenter.PushMessageParams("VALNEBEX Text Ended", "Conversation ID", "C1", "Should Restart", false);

            ui.UtilityButtonClicked((int)MainUI.ButtonClicked.kVALNEBEX_Planner);
            Assert.True(tasks.questRoot.activeSelf);
            ui.UtilityButtonClicked((int)MainUI.ButtonClicked.kVALNEBEX_Contacts);
            // Each utility button shows its own root and hides the one shown before.
            Assert.True(tasks.contactRoot.activeSelf && !tasks.questRoot.activeSelf);
            ui.UtilityButtonClicked((int)MainUI.ButtonClicked.kNewsfeed);
            Assert.True(tasks.newsfeedRoot.activeSelf && !tasks.contactRoot.activeSelf);
            ui.MainMenuButtonClick();
            Assert.True(OptionsPanel.isOpen);
            ui.CloseMainMenuButtonClick();

            ui.DormButtonClicked();
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom.name == "Player_Dorm");
            ui.CharacterSelectButtonClicked();
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom.name == "Character Selection");
            // Entered from the hub, the character selection screen is expected to return to the
            // previous scene, "$prev".
            Assert.Equal("$prev", World.instance.currentRoom.GetComponent<BasicScreen>().nextScene);

            ui.UtilityButtonClicked((int)MainUI.ButtonClicked.kClothes);
            Assert.True(ui.dressUpRoot.activeSelf);
            // Opening the closet is expected to leave the world not ready.
            Assert.False(World.instance.isReady);
        }

        /// <summary>
        /// Builds a title screen that leads to Campus and opens the given naming panel. It is set
        /// up inactive, activated, and given one frame to start.
        /// </summary>
        static TitleScreen Title(NamingPanel naming)
        {
            TitleScreen title = TestGame.Make<TitleScreen>(active: false);
            title.nextScene = "Campus";
            TestGame.Set(title, "namingPanel", naming.gameObject);
            title.gameObject.SetActive(true);
            TestGame.Frames(1);
            return title;
        }

        [Fact]
        public void TitleScreenStartsANewGameOnceNamed()
        {
            Boot("Hub");
            MainUI ui = Hub();
            Room("Campus");
            NamingPanel naming = Naming();
            TitleScreen title = Title(naming);

            // A tap first brings up the hub canvas with the closet. Closing the closet opens the
            // naming panel.
            title.OnTap();
            Assert.True(ui.GetComponent<Canvas>().enabled && ui.dressUpRoot.activeSelf);
            ui.dressUpRoot.GetComponent<DressupScreen>().OnClose();
            Assert.True(naming.gameObject.activeSelf);
            naming.inputField.GetComponent<InputField>().text = "Mal";
            naming.Confirm();
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom.name == "Campus");

            Assert.Equal("Mal", SaveManager.Load<string>(PlayerSaveData.kPlayerNameKey, "des"));
            // No gender was picked, so the saved gender the test expects is "Female".
            Assert.Equal("Female", SaveManager.Load<string>(PlayerSaveData.kPlayerGenderKey, "des"));
            Assert.False(TestGame.Get<GameObject>(title, "uiCanvas").activeSelf);
            Assert.False(ui.GetComponent<Canvas>().enabled || ui.dressUpRoot.activeSelf);

            // After the first title is destroyed and a new one is built, the test expects the
            // naming panel to hold exactly one handler, the new title's, even after the start-game
            // message.
            UnityEngine.Object.Destroy(title.gameObject);
            TestGame.Frames(1);
            TitleScreen next = Title(naming);
            MessageCenter.PushMessage("Descendants_Start_Game");

            Assert.Same(next, Assert.Single(naming.onNameConfirmed.GetInvocationList()).Target);
        }

        [Fact]
        public void WelcomeScreenSavesTheChosenGenderAndEntersTheGame()
        {
            Boot("Hub");
            MainUI ui = Hub();
            Room("Campus");
            // Player prefabs for both genders are character assets with an animator and a
            // composite.
            Prefab<NPCData>("Player_Female", typeof(CharacterAnimator), typeof(CharacterComposite));
            Prefab<NPCData>("Player_Male", typeof(CharacterAnimator), typeof(CharacterComposite));
            new GameObject("Paperdoll Spawner", typeof(CharacterSpawn));
            WelcomeScreen welcome = TestGame.Make<WelcomeScreen>(active: false);
            welcome.CreationParticlePrefab.AddComponent<ParticleSystem>();
            welcome.m_SelectedColor = Color.green;
            welcome.m_NotSelectedColor = Color.gray;
            welcome.nextScene = "Campus";
            welcome.gameObject.SetActive(true);
            TestGame.Frames(2);
            welcome.SelectMale();
            welcome.SelectFemale(); // a change of mind within a frame: the paper doll respawned twice
            TestGame.Frames(2);
            // After the switch, the spawner ends on the female character.
            Assert.Equal("Player_Female", TestGame.Find<CharacterSpawn>("Paperdoll Spawner").spawnedNPC);

            // Choosing male recolours the two buttons, saves "Male" and shows the character under
            // the male spawner.
            welcome.SelectMale();

            Assert.Equal(Color.green, welcome.m_MaleButton.color);
            Assert.Equal(Color.gray, welcome.m_FemaleButton.color);
            Assert.Equal("Male", SaveManager.Load<string>(PlayerSaveData.kPlayerGenderKey, "des"));
            Assert.True(welcome.MaleSpawner.GetComponentsInChildren<CharacterComposite>(true).Single().gameObject.activeSelf);

            MessageCenter.PushMessage("Descendants_Start_Game");
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom.name == "Campus");
            // Starting the game enters Campus, and the gateway then reports a male player.
            Assert.True(TELNELINGateway.instance.IsPlayerMale());

            UnityEngine.Object.Destroy(welcome.gameObject);
            TestGame.Frames(1);
            // With the welcome screen gone, the start-game message must leave the camera lock as
            // it was.
            GameCamera.instance.CameraLocked = true;
            MessageCenter.PushMessage("Descendants_Start_Game");
            Assert.True(GameCamera.instance.CameraLocked);
        }
    }
}
