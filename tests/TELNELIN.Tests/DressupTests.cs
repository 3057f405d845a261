using System;
using System.IO;
using System.Linq;
using System.Threading;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TELNELIN.Tests
{
    // The closet, the first-run gender choice, characters placed in rooms and the skeletons they are drawn with.
    public class DressupTests : IDisposable
    {
        ServerStandIn server;

        /// <summary>
        /// The server is null when a test never boots, as in the skeleton test, hence the
        /// null-conditional call.
        /// </summary>
        public void Dispose() { server?.Stop(); }

        /// <summary>
        /// The number of customization slots. Outfit arrays in the JSON get one entry per slot,
        /// indexed by casting a slot to int.
        /// </summary>
        static readonly int Slots = Enum.GetNames(typeof(ItemData.CustomizationSlot)).Length;

        // The boot scene on the shipped data plus a wardrobe: items (name, slots, further fields), the default outfits, one
        // hair colour set, the players' character data and a room; then the character and room prefabs, as the engine has them.
        void StartGame(bool restart = false, string firstRoom = null)
        {
            // A restart keeps the previous run's data folder and save data, so the wardrobe is
            // written once per test.
            if (!restart)
            {
                TestGame.Reset(TestGame.CopyOfShippedData());
                string[] shirt = { "Shirt" }, pants = { "Pants" };
                // Each tuple holds a name, the slots the item covers, and raw JSON spliced just
                // before the item's closing brace, so that text is empty or starts with a comma.
                // Overalls and Dress cost 100 soft currency and cover two slots; Polo is flagged
                // male.
                var items = new[] { ("Tee", shirt, ""), ("Blouse", shirt, ""), ("Jeans", pants, ""), ("Cargo", pants, ""),
                    ("Overalls", new[] { "Pants", "Shirt" }, ",\"softCurrencyCost\":100"), ("Polo", shirt, ",\"maleItem\":true"),
                    ("Dress", new[] { "Shirt", "Skirt" }, ",\"softCurrencyCost\":100") };
                // The database lists only names; each name is then read from its own file.
                TestGame.Write("ItemDataDB.json", "{\"entityList\":[" + string.Join(",", items.Select(i => "\"" + i.Item1 + "\"")) + "]}");
                // uniqueID is the 1-based position and itemSlot is the first slot. Overalls, for
                // example, gives
                // {"uniqueID":5,"itemSlot":"Pants","itemSlots":["Pants","Shirt"],"softCurrencyCost":100}.
                for (int i = 0; i < items.Length; i++)
                    TestGame.Write(items[i].Item1 + ".json", $"{{\"uniqueID\":{i + 1},\"itemSlot\":\"{items[i].Item2[0]}\",\"itemSlots\":[\"{string.Join("\",\"", items[i].Item2)}\"]{items[i].Item3}}}");
                // Quad's two spawn IDs match the spawn objects Room puts into the Quad prefab
                // below.
                TestGame.Write("RoomManifest.json", "{\"roomData\":[{\"roomID\":\"TitleScreen\",\"spawnPoints\":[]},{\"roomID\":\"Quad\",\"spawnPoints\":[\"Quad_Bench\",\"Quad_Stage\"]}]}");
                TestGame.Write("ItemColorSetDB.json", "{\"entityList\":[\"HairColors\"]}");
                // One red hair tint (r 1, g 0) with uniqueID 1. The wardrobe test selects it, then
                // checks that the saved green channel is 0 and that it loads back as Color.red.
                TestGame.Write("HairColors.json", "{\"tintType\":\"Hair\",\"Colors\":[{\"PurchaseInfo\":{\"uniqueID\":1},\"Tint\":{\"r\":1,\"g\":0,\"b\":0,\"a\":1}}]}");
                foreach (string gender in new[] { "Female", "Male" })
                {
                    // Every slot starts as NONE and only Shirt and Pants are filled: Polo for the
                    // male default, Tee for the female, and Jeans for both.
                    string[] ids = Enumerable.Repeat("\"NONE\"", Slots).ToArray();
                    ids[(int)ItemData.CustomizationSlot.Shirt] = gender == "Male" ? "\"Polo\"" : "\"Tee\"";
                    ids[(int)ItemData.CustomizationSlot.Pants] = "\"Jeans\"";
                    TestGame.Write("Default_" + gender + ".json", $"{{\"isMale\":{(gender == "Male" ? "true" : "false")},\"clothingIDs\":[{string.Join(",", ids)}],\"clothingColors\":[{{}},{{}},{{}},{{}},{{}}]}}");
                    // Player_Female and Player_Male are generic characters on the Player prefab,
                    // dressed in their gender's default outfit.
                    TestGame.Write("Player_" + gender + ".json", $"{{\"genericCharacter\":true,\"outfit\":\"Default_{gender}\",\"prefab\":\"Player\"}}");
                }
            }
            // Engine.resourcesPath is the folder Reset just prepared or, on a restart, the one the
            // previous run used.
            server = TestGame.Boot(data: Engine.resourcesPath, restart: restart);
            var prefabs = new GameObject("Prefabs");
            // The holder is inactive, so the prefab characters under it are inactive in the
            // hierarchy and their components do not wake in the scene.
            prefabs.SetActive(false);
            foreach (string name in new[] { "Player", "NPC" })
            {
                var character = new GameObject(name);
                character.transform.SetParent(prefabs.transform);
                // The components the character prefab holds. Without CharacterBase, the quest and
                // room code would find no characterID.
                foreach (Type part in new[] { typeof(CharacterObject), typeof(CharacterComposite), typeof(CharacterAnimator), typeof(CharacterBase) }) character.AddComponent(part);
                // CharacterComposite needs a material to blit the outfit layers into the drawn
                // character.
                character.GetComponent<CharacterComposite>().blitMat = new Material();
                CharacterBase behaviour = character.GetComponent<CharacterBase>();
                behaviour.characterID = string.Empty; // as the engine keeps serialized fields: empty, not null
                behaviour.m_prePackagedCharacterConversations = new ConversationElement[0];
                Resources.prefabs[name] = character;
            }
            // The Quad prefab gets the same spawn IDs that RoomManifest lists for it.
            Room("Quad", "Quad_Bench", "Quad_Stage");
            // The data's own first room is kept unless a test names one. The NPC test names Quad
            // so the restarted game enters it directly.
            World.instance.firstRoom = firstRoom ?? World.instance.firstRoom;
            // Frames run until the server handshake completes; until then the save and character
            // data are not loaded.
            TestGame.RunUntil(() => TELNELINGateway.instance.isReady);
        }

        // A room the data names, as its prefab: the player's spawn point and the given quest spawn points.
        static void Room(string name, params string[] spawnIDs)
        {
            // The room's data only names its prefab, which has the same name and is registered
            // below.
            TestGame.Write(name + ".json", "{\"prefab\":\"" + name + "\"}");
            var prefabs = new GameObject("Room Prefabs");
            prefabs.SetActive(false);
            // Only the root carries the Room component; the spawn points are its children.
            var room = new GameObject(name, typeof(Room));
            room.transform.SetParent(prefabs.transform);
            // The single spawn the player enters the room at.
            TestGame.Make<CharacterSpawn>("Player Spawn", parent: room.transform).playerSpawn = true;
            // Each spawn object is named after its ID, so tests can find it with transform.Find
            // and "Set NPC Position" can target it.
            foreach (string id in spawnIDs) TestGame.Make<CharacterSpawn>(id, parent: room.transform).m_spawnID = id;
            Resources.prefabs[name] = room;
        }

        // The main UI holding the closet as the scene has them: the closet's paper doll spawns the player, its tabs,
        // item tiles, colour selectors and buy panel are the prefabs' parts.
        static DressupScreen Closet()
        {
            // The UI is built inactive so that nothing wakes until every field MainUI reads has
            // been set; it is activated once dressUpRoot is assigned.
            var uiObject = new GameObject("MainUI");
            uiObject.SetActive(false);
            MainUI ui = uiObject.AddComponent<MainUI>();
            ui.enabled = false; // its Start wires the HUD and camera, which the closet does not use
            // The panels MainUI holds references to; they stay inactive because the closet only
            // needs them to exist.
            ui.starterPackPanel = TestGame.Make<BundlePackPanel>(active: false, parent: ui.transform);
            ui.socialQuestInfoPanel = TestGame.Make<SocialQuestCharacterInfoPanel>(active: false, parent: ui.transform);
            ui.taskWindowRoot = TestGame.Make<VALNEBEX>(active: false, parent: ui.transform).gameObject;
            ui.walletMenuRoot = new GameObject("Wallet Menu");
            // The closet starts hidden under the UI; Open shows it through
            // MainUI.ShowDressupScreen.
            DressupScreen closet = TestGame.Make<DressupScreen>(active: false, parent: ui.transform);
            ui.dressUpRoot = closet.gameObject;
            uiObject.SetActive(true);
            ClosetParts(closet);
            // The close button calls OnClose, which saves the outfit, or opens the buy panel when
            // something unbought is worn.
            closet.CloseButton.AddComponent<Button>().onClick.AddListener(closet.OnClose);
            // The hub objects the closet's purchase and close paths report to.
            TestGame.Make<NewsfeedWindow>();
            new GameObject("VALNEBEX", typeof(VALNEBEXManager));
            return closet;
        }

        // The closet's parts as its prefab has them: the paper doll's player spawn, banners, currency boxes and tabs, its
        // item tile, colour selector, swatch and buy panel, and the newsfeed its purchases report to.
        internal static void ClosetParts(DressupScreen closet)
        {
            // An inactive holder for the tile, selector and swatch prefabs the closet
            // instantiates, which keeps the originals out of the live scene.
            var prefabs = new GameObject("Closet Prefabs");
            prefabs.SetActive(false);
            // The closet spawns its paper-doll player at this spawn point.
            TestGame.Make<CharacterSpawn>("Paperdoll Spawner", parent: closet.paperdoll.transform).playerSpawn = true;
            foreach (GameObject banner in new[] { closet.SpiritBanner, closet.SocialBanner }) banner.AddComponent<Text>();
            foreach (TickingCurrencyBox box in new[] { closet.GemsCurrencyBox, closet.CoinsCurrencyBox }) { box.gameObject.AddComponent<Text>(); box.gameObject.AddComponent<AudioSource>(); }
            // Six tabs under the closet; SelectTabExternal picks them by the int value of a
            // DressupTab.TabType.
            closet.m_Tabs = Enumerable.Range(0, 6).Select(i => TestGame.Make<DressupTab>(parent: closet.transform)).ToArray();
            ShopGridItem tile = TestGame.Make<ShopGridItem>(parent: prefabs.transform);
            tile.gameObject.AddComponent<Button>();
            // The grid's tile prefab is private, so it is set by reflection.
            TestGame.Set(closet.m_Grid, "m_GridItemPrefab", tile.gameObject);
            ColorSelector selector = TestGame.Make<ColorSelector>(parent: prefabs.transform);
            selector.SelectorButton.AddComponent<Toggle>().isOn = true; // its swatches shown
            closet.colorSelectorPrefab = selector.gameObject;
            ColorSelectorSwatch swatch = TestGame.Make<ColorSelectorSwatch>(parent: prefabs.transform);
            swatch.gameObject.AddComponent<Toggle>();
            swatch.gameObject.AddComponent<Image>();
            closet.colorItemPrefab = swatch.gameObject;
            // Unlike the other prefabs, the buy panel is a child of the closet.
            closet.buyItemPrefab = TestGame.Make<BuyItemPanel>(parent: closet.transform).gameObject;
            new GameObject("Newsfeed", typeof(NewsfeedManager));
        }

        /// <summary>
        /// Shows the closet through MainUI, then runs frames until its private m_IsReady is set. It
        /// returns the paper doll's CharacterComposite, read from the private m_Character.
        /// </summary>
        static CharacterComposite Open(DressupScreen closet)
        {
            MainUI.instance.ShowDressupScreen(null);
            TestGame.RunUntil(() => TestGame.Get<bool>(closet, "m_IsReady"));
            return TestGame.Get<CharacterComposite>(closet, "m_Character");
        }

        // A tap delivered inside a frame, as the engine's event system does (what it destroys goes at that frame's end).
        static void Tap(Action tap)
        {
            // The tap runs from the posted callback during the frame that Frames(1) advances, so
            // its deferred destruction has happened when Tap returns.
            SynchronizationContext.Current.Post(_ => tap(), null);
            TestGame.Frames(1);
        }

        /// <summary>
        /// Selects the tab and lets one frame rebuild the grid. It then invokes the first tile
        /// whose item has that name; First throws if the tab does not show the item.
        /// </summary>
        static void Click(DressupScreen closet, DressupTab.TabType tab, string item)
        {
            closet.SelectTabExternal((int)tab); // as the tab's toggle does
            TestGame.Frames(1);
            closet.m_Grid.GetComponentsInChildren<ShopGridItem>().First(t => t.itemData.name == item).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void WardrobeTriesOnColoursAndSavesTheOutfit()
        {
            StartGame();
            var dressUp = new System.Collections.Generic.List<string>();
            // Records the Value of every "Dress Up" quest message, so the test can check that
            // trying on Blouse reported it.
            MessageCenter.AddListener(elveNex.QuestMessage.kMessageName, m => { if (m.GetParameter<string>("Key") == "Dress Up") dressUp.Add(m.GetParameter<string>("Value")); });
            DressupScreen closet = Closet();
            ((RectTransform)closet.m_Grid.transform).sizeDelta = new Vector2(700, 100); // 7 tiles a row: the last of 300 slots part filled
            // Open returns the doll, whose outfitData the assertions below read.
            CharacterComposite player = Open(closet);

            World.instance.clothingManager.GetItem("Blouse").clothingTextures.Add("Blouse_Layer"); // a texture the bundle lacks
            Click(closet, DressupTab.TabType.Shirts, "Blouse");
            // The doll must still become ready within the limit of 2, though one of the Blouse's
            // layers cannot load.
            TestGame.RunUntil(() => player.IsReady, 2); // drawn without it
            // Cargo replaces Jeans in the Pants slot; the restart below expects it back.
            Click(closet, DressupTab.TabType.Bottoms, "Cargo");
            Assert.Equal("Blouse", player.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Shirt));
            Assert.Contains("Blouse", dressUp);
            closet.SelectTabExternal((int)DressupTab.TabType.Hair);
            // The first toggle that carries a swatch is the red hair tint, the only colour in the
            // set.
            closet.colorItemRoot.GetComponentsInChildren<Toggle>().First(t => t.GetComponent<ColorSelectorSwatch>()).isOn = true;
            // Closing with only free items worn saves the outfit and hides the closet.
            closet.CloseButton.GetComponent<Button>().onClick.Invoke();

            Assert.False(closet.gameObject.activeSelf);
            // The saved keys join the character ID, the slot index, and for tints the tint type
            // and channel. The red tint's green channel is 0.
            Assert.Equal("Blouse", SaveManager.Load<string>("Clothing_Player_Female_" + (int)ItemData.CustomizationSlot.Shirt, "savefile"));
            Assert.Equal(0f, SaveManager.Load<float>("Clothing_Player_Female_" + (int)CustomizationTexture.TintType.Hair + "_TintColor_g", "savefile"));
            Assert.True(SaveManager.HasData(ClothingManager.kSaveKey, "savefile"));

            server.Stop();
            // One tint channel is deleted, so loading must still restore the rest of the outfit
            // and the hair colour.
            SaveManager.Delete("Clothing_Player_Female_" + (int)CustomizationTexture.TintType.Skin + "_TintColor_r", "savefile"); // one colour's data missing
            StartGame(restart: true);
            closet = Closet();
            player = Open(closet);
            Assert.Equal("Cargo", player.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Pants));
            // The hair tint comes back from the saved channels as Color.red, (1, 0, 0, 1).
            Assert.Equal(Color.red, player.outfitData.GetColorInSlot(CustomizationTexture.TintType.Hair).Tint);

            // Overalls cost 100 and are not owned, so closing asks to buy them. Rejecting takes
            // them off and restores the saved Cargo.
            Click(closet, DressupTab.TabType.Bottoms, "Overalls");
            closet.CloseButton.GetComponent<Button>().onClick.Invoke();
            TestGame.Click("Reject"); // the buy panel's "take off"

            Assert.Equal("Cargo", player.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Pants));
            Assert.False(closet.gameObject.activeSelf);

            Open(closet);
            TestGame.Frames(2); // the reopened closet rebuilds its grid
            // Dress costs 100 and is not owned either; rejecting it must leave the saved Blouse
            // and Cargo.
            Click(closet, DressupTab.TabType.Shirts, "Dress");
            closet.CloseButton.GetComponent<Button>().onClick.Invoke();
            TestGame.Click("Reject");
            Assert.Equal(("Blouse", "Cargo"), (player.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Shirt), player.outfitData.GetItemInSlot(ItemData.CustomizationSlot.Pants)));
        }

        [Fact]
        public void FirstRunMaleChoiceSavesItsOutfitAndEntersTheFirstRoomCompositing()
        {
            // The title's first run opens the closet for the gender choice, so the closet must
            // exist before the title starts.
            StartGame();
            DressupScreen closet = Closet();
            // The main UI gets a Canvas for the title flow to use.
            MainUI.instance.gameObject.AddComponent<Canvas>();
            new GameObject("Camera", typeof(Camera), typeof(GameCamera)).GetComponent<GameCamera>().enabled = false; // only its lock is used here
            var titleObject = new GameObject("Title");
            titleObject.SetActive(false);
            TitleScreen title = titleObject.AddComponent<TitleScreen>();
            // The scene the title enters after naming; Quad is the room prefab StartGame
            // registered.
            title.nextScene = "Quad";
            // The naming panel gets an input field, a language filter and a confirm button that
            // calls Confirm, as its prefab wires them.
            NamingPanel naming = TestGame.Make<NamingPanel>(active: false);
            naming.inputField.AddComponent<InputField>();
            naming.gameObject.AddComponent<LanguageFilter>();
            naming.confirmButton.AddComponent<Button>().onClick.AddListener(naming.Confirm);
            // The title's private fields are set by reflection; the Facebook button and canvas are
            // bare objects.
            foreach (var (field, part) in new[] { ("namingPanel", naming.gameObject), ("facebookButton", new GameObject("Facebook")), ("uiCanvas", new GameObject("Canvas")) })
                TestGame.Set(title, field, part);
            // The title wakes only now that its fields are set; one frame runs its Start.
            title.gameObject.SetActive(true);
            TestGame.Frames(1);

            // A tap on the title for a first run opens the closet and waits for the gender choice.
            title.OnTap();
            TestGame.RunUntil(() => TestGame.Get<bool>(closet, "m_IsReady"));
            // Choosing male rebuilds the doll, and the test waits until the new doll exists.
            Tap(() => closet.OnSetGender((int)TitleScreen.Gender.Male)); // the male button
            TestGame.RunUntil(() => TestGame.Get<CharacterComposite>(closet, "m_Character") != null);
            // Choosing the same gender a second time must leave the male outfit in place.
            Tap(() => closet.OnSetGender((int)TitleScreen.Gender.Male)); // and again
            closet.CloseButton.GetComponent<Button>().onClick.Invoke();
            // Closing the closet opens naming; confirming the name enters the room named by
            // nextScene.
            naming.confirmButton.GetComponent<Button>().onClick.Invoke();
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom.name == "Quad");

            Assert.True(TELNELINGateway.instance.IsPlayerMale());
            // The male default's Polo is saved for Player_Male, and the clothing manager takes it
            // as the default shirt.
            Assert.Equal("Polo", SaveManager.Load<string>("Clothing_Player_Male_" + (int)ItemData.CustomizationSlot.Shirt, "savefile"));
            Assert.Equal("Polo", World.instance.clothingManager.GetDefaultItem(ItemData.CustomizationSlot.Shirt));
            CharacterComposite player = World.instance.currentRoom.GetComponentInChildren<CharacterComposite>();
            Assert.Equal("Player_Male", player.charID);
            // No compositing may be left running once the first room has been entered.
            Assert.False(CharacterComposite.ActualCompositeInProgress);
        }

        [Fact]
        public void NpcPlacedByQuestsStandsAtItsSpotInItsOutfitAndMovesUnderAClearingFade()
        {
            StartGame();
            // MAL is a generic character on the NPC prefab, in an outfit with only a Blouse shirt.
            TestGame.Write("MAL.json", "{\"genericCharacter\":true,\"outfit\":\"MAL_Outfit\",\"prefab\":\"NPC\"}");
            TestGame.Write("MAL_Outfit.json", "{\"clothingIDs\":[" + string.Join(",", Enumerable.Range(0, Slots).Select(i => i == (int)ItemData.CustomizationSlot.Shirt ? "\"Blouse\"" : "\"NONE\"")) + "],\"clothingColors\":[{},{},{},{},{}]}");
            // The first placement happens before the restart, so the test shows that the placement
            // persists through save data.
            Place("MAL", "Quad_Bench");
            server.Stop();

            StartGame(restart: true, firstRoom: "Quad");
            TestGame.RunUntil(() => World.instance.isReady && World.instance.currentRoom?.name == "Quad");
            CharacterSpawn bench = World.instance.currentRoom.transform.Find("Quad_Bench").GetComponent<CharacterSpawn>();
            CharacterSpawn stage = World.instance.currentRoom.transform.Find("Quad_Stage").GetComponent<CharacterSpawn>();
            // After the restart, the bench spawn holds MAL in its own outfit.
            Assert.Equal("MAL", bench.spawnedNPC);
            Assert.Equal("Blouse", bench.spawnedCharacter.GetComponent<CharacterComposite>().outfitData.GetItemInSlot(ItemData.CustomizationSlot.Shirt));

            // Moving MAL to the stage while the room is shown must despawn it at the bench and
            // spawn it at the stage.
            Place("MAL", "Quad_Stage");
            TestGame.RunUntil(() => stage.spawnedNPC == "MAL");
            // The frames let the fade that covers the move run to its end.
            TestGame.Frames(100);

            Assert.Null(bench.spawnedCharacter);
            Assert.Equal("Blouse", stage.spawnedCharacter.GetComponent<CharacterComposite>().outfitData.GetItemInSlot(ItemData.CustomizationSlot.Shirt));
            // Exactly one MAL may remain in the room after the move.
            Assert.Single(World.instance.currentRoom.GetComponentsInChildren<CharacterBase>(), c => c.characterID == "MAL");
            // A fader alpha of 0 means the fade has fully cleared after the move.
            Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<ScreenFader>().GetComponent<Image>().color.a);
        }

        // A quest task's results placing a character, as the quest fires them.
        static void Place(string character, string spawnID)
        {
            // The character is enabled first, then positioned, in the order a quest task fires
            // these two results.
            new Result("Quest00010", "Enable Character", character).FireResult();
            new Result("Quest00010", "Set NPC Position", spawnID).FireResult();
        }

        [Fact]
        public void SkeletonDataComesFromTheBinaryFileOrWithItsSecondaryAnimations()
        {
            // No data argument: this test writes only the skeleton files it needs.
            TestGame.Reset();
            var bytes = new MemoryStream();
            // BinaryWriter writes the int count 2, then two length-prefixed strings, the animation
            // names the loader is expected to read.
            using (var writer = new BinaryWriter(bytes)) { writer.Write(2); writer.Write("idle"); writer.Write("walk"); }
            // The bytes go into Hero.bytes, the file that HeroBinary's _binaryFile names.
            File.WriteAllBytes(Path.Combine(Engine.resourcesPath, "Hero.bytes"), bytes.ToArray());
            TestGame.Write("Atlas.json", "{}");
            TestGame.Write("Dance.json", "{\"animationNames\":[\"dance\"]}");
            TestGame.Write("HeroInfo.json", "{\"animationNames\":[\"idle\"],\"secondaryAnimations\":[\"Dance\"]}");
            TestGame.Write("HeroBinary.json", "{\"atlasAsset\":\"Atlas\",\"_binaryFile\":{\"file\":\"Hero\"},\"fromAnimation\":[]}");
            // HeroInfoSkeleton takes its skeleton from the HeroInfo asset rather than from a
            // binary file.
            TestGame.Write("HeroInfoSkeleton.json", "{\"atlasAsset\":\"Atlas\",\"skeletonBinary\":\"HeroInfo\",\"fromAnimation\":[]}");

            // HeroBinary must list the names from the bytes. HeroInfoSkeleton must list its own
            // "idle" followed by "dance" from its secondary Dance asset.
            foreach (var (asset, expected) in new[] { ("HeroBinary", "idle walk"), ("HeroInfoSkeleton", "idle dance") })
            {
                // The callback may arrive later or on another thread, so a wait handle signals
                // that it ran.
                var loaded = new ManualResetEventSlim();
                string names = null;
                Resources.Load<SkeletonDataAsset>(asset).GetSkeletonData(false, data =>
                {
                    names = string.Join(" ", data.Animations.Select(a => a.Name));
                    loaded.Set();
                });
                // The 5-second limit turns a missing callback into a failure rather than a hang.
                Assert.True(loaded.Wait(TimeSpan.FromSeconds(5)), asset + " never called back");
                Assert.Equal(expected, names);
            }
        }
    }
}
