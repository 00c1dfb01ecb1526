/*
 * Builds each extras scene by hand and then drives it with frames, clicks, key presses and pointer
 * events, asserting on both the UI and the player profile. Ui, MakePanel and MakeButton make the
 * objects. Load hooks sceneLoaded so that the build callback fills an inactive root once the named
 * scene arrives, then activates it. The constructor gives every test a fresh game controller with
 * one "Player" profile. SetStats and profile flags must be written before Load or before
 * activation, because the assertions made right after activation already expect the scene to
 * reflect them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The extras scenes, each built as its scene file holds it: objects made inactive, fields set, then activated.
    [Collection("engine")]
    public class ExtrasTests : EngineTest
    {
        private readonly GameController _game;
        /// <summary>
        /// Expression-bodied, so every access reads the profile the controller holds at that moment
        /// rather than a copy taken in the constructor.
        /// </summary>
        private IPlayerProfile Profile => _game.Profile;

        /// <summary>
        /// Runs after the base constructor has reset Host, so the controller is created on a fresh
        /// engine. It creates the profile that Profile, SetStats and the flag calls act on.
        /// </summary>
        public ExtrasTests()
        {
            _game = LevelScene.CreateGameController();
            _game.GetProfileManager().CreateProfile("Player");
        }

        private static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            // The RectTransform is passed to the constructor, so the object is a UI object from
            // creation rather than getting its transform swapped later.
            var go = new GameObject(name, typeof(RectTransform));
            // SetParent keeps world position by default; objects made under an inactive root stay
            // inactive in the hierarchy, so their Awake and OnEnable wait until the root is
            // activated.
            go.transform.SetParent(parent);
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }

        private static T MakePanel<T>(string name, Transform parent, Panel parentPanel) where T : Panel
        {
            // The private _parent field is looked up on typeof(Panel), so the same reflection
            // works for any subclass T. If the field is renamed, GetField returns null and
            // SetValue throws a NullReferenceException.
            var panel = Ui(name, parent).AddComponent<T>();
            typeof(Panel).GetField("_parent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, parentPanel);
            return panel;
        }

        private static Button MakeButton(string name, Transform parent, Action onClick = null)
        {
            // The Image is added before the Button, so the button has a graphic to target; the
            // tests also read the sprite the scene assigns to this Image.
            var button = Ui(name, parent, typeof(Image)).AddComponent<Button>();
            // A listener is only added when an action is given; buttons whose behaviour the scene
            // wires up itself pass none.
            if (onClick != null)
                button.onClick.AddListener(() => onClick());
            return button;
        }

        // Loads a scene whose objects build makes under an inactive root, activated once built.
        private static void Load(string scene, Action<Transform> build, Action load = null)
        {
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (s, mode) =>
            {
                // sceneLoaded fires for every scene that loads, so a different scene arriving in
                // the same frame is left untouched.
                if (s.name != scene)
                    return;
                var root = new GameObject(scene, typeof(RectTransform));
                // The root is inactive while build sets fields, so the components' Awake and
                // OnEnable only run at activation and see every field already set.
                root.SetActive(false);
                build(root.transform);
                root.SetActive(true);
            };
            SceneManager.sceneLoaded += onLoaded;
            (load ?? (() => SceneManager.LoadScene(scene)))();
            // The load is expected to finish within this one frame; the handler is removed right
            // after, so a later load of the same scene is not built again.
            Host.Frame();
            SceneManager.sceneLoaded -= onLoaded;
        }

        private void SetStats(int level, int medal, int score = 0)
        {
            // Replaces the whole statistics entry for the level. A call without score leaves
            // BestScore at 0, which adds nothing to the score totals the bonus tests read.
            Profile.SetLevelStats(level, new LevelStatistics(level) { Medal = medal, BestScore = score });
        }

        private static AwardInfo Award(AwardType type, string key)
        {
            var info = ScriptableObject.CreateInstance<AwardInfo>();
            info.Name = type;
            info.TranslationKey = key;
            // Each sprite is named by its key, so a test can tell from the name alone which sprite
            // ended up in an icon.
            info.AwardSprite = new Sprite { name = key };
            return info;
        }

        [Fact]
        public void AwardsShowEarnedOnesAndTheirInfo()
        {
            // Silver or better on every level up to 45; three of the four card games won.
            for (var level = 1; level <= 45; level++)
                SetStats(level, level == 7 ? 3 : 2);
            // Medal 1 on levels 101 to 103 only; the fourth card game never gets stats.
            for (var level = 101; level <= 103; level++)
                SetStats(level, 1);
            // One lock sprite goes on every icon at build time, so an icon whose sprite is still
            // named "lock" after activation is one the scene left locked.
            var lockSprite = new Sprite { name = "lock" };
            var awards = new[] { Award(AwardType.ALL_LEVELS_SILVER, "silver"), Award(AwardType.ALL_LEVELS_GOLD, "gold"), Award(AwardType.X_CARD_GAMES, "cards") };
            var objects = new Dictionary<AwardType, GameObject>();
            GameObject hint = null;
            Load("AwardsScene", root =>
            {
                var scene = root.gameObject.AddComponent<AwardScene>();
                var dict = new AwardObjectToInfoDict();
                foreach (var info in awards)
                {
                    var go = Ui(info.TranslationKey, root, typeof(PointerInterface));
                    Ui("icon", go.transform, typeof(Image)).GetComponent<Image>().sprite = lockSprite;
                    // The assignment expression both records the award object in objects and uses
                    // it as the dictionary key the scene maps to its info.
                    dict.Add(objects[info.Name] = go, info);
                }
                hint = Ui("hint", root);
                Ui("title", hint.transform, typeof(Text));
                Ui("text", hint.transform, typeof(Text));
                // Hidden at first; the test expects the scene to show it only while an award is
                // pointed at.
                hint.SetActive(false);
                LevelScene.Set(scene, "_awardObjectToInfoDict", dict);
                LevelScene.Set(scene, "_awardLockSprite", lockSprite);
                LevelScene.Set(scene, "_awardHint", hint);
            });

            // Every level has medal 2 except level 7, so silver is reached for all 45 but gold is
            // not. Only three card games have stats, which keeps X_CARD_GAMES incomplete.
            Assert.True(Profile.IsAwardCompleted(AwardType.ALL_LEVELS) && Profile.IsAwardCompleted(AwardType.ALL_LEVELS_SILVER));
            Assert.False(Profile.IsAwardCompleted(AwardType.ALL_LEVELS_GOLD) || Profile.IsAwardCompleted(AwardType.X_CARD_GAMES));
            Sprite Icon(AwardType t) => objects[t].transform.Find("icon").GetComponent<Image>().sprite;
            // Only the completed silver award has its lock replaced by its own sprite; gold and
            // cards keep "lock".
            Assert.Equal(new[] { "silver", "lock", "lock" }, new[] { Icon(AwardType.ALL_LEVELS_SILVER), Icon(AwardType.ALL_LEVELS_GOLD), Icon(AwardType.X_CARD_GAMES) }.Select(s => s.name));

            // Pointing at an award shows its name and text beside it; the hint follows it and hides near the top.
            var gold = objects[AwardType.ALL_LEVELS_GOLD];
            // The position is set before the pointer enters, because the hint is expected to take
            // the award's position, here (100, 200).
            gold.transform.position = new Vector3(100, 200);
            Host.PointerEnter(gold);
            Host.Frame();
            Assert.True(hint.activeSelf);
            // The expected title is the translation key plus "_name" and the expected text is the
            // key itself, for the "gold" key.
            Assert.Equal(("gold_name", "gold"), (hint.transform.Find("title").GetComponent<Text>().text, hint.transform.Find("text").GetComponent<Text>().text));
            Assert.Equal(new Vector3(100, 200), hint.transform.position);
            // The hint tracks the award each frame: shown at y 300, hidden at y 350, so the cutoff
            // lies between those two heights.
            gold.transform.position = new Vector3(100, 350);
            Host.Frame();
            Assert.False(hint.activeSelf);
            gold.transform.position = new Vector3(100, 300);
            Host.Frame();
            Assert.True(hint.activeSelf);
            // Leaving hides the hint at once, with no frame in between.
            Host.PointerExit(gold);
            Assert.False(hint.activeSelf);

            // PressKey spends two frames, one pressed and one released, which is enough for the
            // scene change to take effect.
            PressKey(KeyCode.Escape);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Filled inside the Load callback, so its fields only hold objects once LoadBonusScene has
        /// returned.
        /// </summary>
        private class BonusRoom
        {
            public BonusScene Scene;
            public List<BonusItem> Items = new List<BonusItem>();
            public List<Button> Choices = new List<Button>();
        }

        // The bonus scene: a choice panel of two slots and two bonus items for each of the five bonus levels.
        private BonusRoom LoadBonusScene(Action load = null)
        {
            var r = new BonusRoom();
            Load("BonusScene", root =>
            {
                // The root Panel is the parent given to the select panel.
                var main = root.gameObject.AddComponent<Panel>();
                root.gameObject.AddComponent<AudioSource>();
                r.Scene = root.gameObject.AddComponent<BonusScene>();
                var select = MakePanel<BonusSelectPanel>("BonusSelectPanel", root, main);
                var panel = select.gameObject;
                for (var i = 0; i < 2; i++)
                {
                    // The loop variable is copied, because every lambda would otherwise capture
                    // the same i and call Select(2) after the loop ends.
                    var index = i;
                    var choice = MakeButton("choice" + i, panel.transform, () => select.Select(index));
                    // The frame is child 0 of each choice; the test reads it as the selection
                    // marker.
                    Ui("frame", choice.transform);
                    r.Choices.Add(choice);
                }
                select.ChoiceButtons = r.Choices;
                select.Description = Ui("Description", panel.transform, typeof(Text)).GetComponent<Text>();
                select.SelectButton = MakeButton("Select", panel.transform, select.ConfirmSelection);
                // Left inactive; the scene is expected to open it only when a bonus level is
                // pending.
                panel.SetActive(false);
                r.Scene.BonusSelectPanel = select;
                r.Scene.BonusActivationEffect = Ui("effect", root);
                r.Scene.BonusActivationEffect.SetActive(false);
                r.Scene.BonusHint = Ui("hint", root);
                Ui("text", r.Scene.BonusHint.transform, typeof(Text));
                r.Scene.BonusHint.SetActive(false);
                r.Scene.ProgressBar = Ui("bar", root, typeof(Image)).GetComponent<Image>();
                r.Scene.ProgressBatText = Ui("barText", root, typeof(Text)).GetComponent<Text>();
                for (var i = 0; i < 10; i++)
                {
                    var item = Ui("bonus" + i, root).AddComponent<BonusItem>();
                    item.Type = BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN;
                    // Integer division puts two items in each group from 1 to 5: i = 0 and 1 go to
                    // group 1, i = 8 and 9 to group 5.
                    item.BonusGroup = i / 2 + 1;
                    item.DescriptionKey = "Level_1_text";
                    item.InterfaceIcon = new Sprite { name = "icon" + i };
                    // Alpha 0 at start; the test expects it to reach 1 after the activation delay,
                    // which shows the chosen item fading in.
                    Ui("image", item.transform, typeof(Image)).GetComponent<Image>().color = new Color(1, 1, 1, 0);
                    // The hint is expected at this child's position, (0, 50), when the item is
                    // pointed at.
                    Ui("hint_pos", item.transform).transform.localPosition = new Vector3(0, 50);
                    item.GlowImage = Ui("glow", item.transform, typeof(Image)).GetComponent<Image>();
                    r.Items.Add(item);
                }
            }, load);
            return r;
        }

        [Fact]
        public void BonusIsChosenWhenTheScoreReachesItsLevelAndSpeedsTheWorkers()
        {
            // Best scores 7000 + 5000 make the 12000 total. It passes the first threshold of
            // 10000, so the fill is clamped from 1.2 to 1.
            SetStats(1, 2, 7000);
            SetStats(2, 1, 5000);
            var r = LoadBonusScene();
            var panel = r.Scene.BonusSelectPanel;
            Assert.Equal(("12000/10000", 1f), (r.Scene.ProgressBatText.text, r.Scene.ProgressBar.fillAmount));
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(("Choose a new bonus", false), (panel.Description.text, panel.SelectButton.interactable));
            // Choices show the icons of group 1, items 0 and 1.
            Assert.Equal(new[] { "icon0", "icon1" }, r.Choices.Select(c => c.GetComponent<Image>().sprite.name));
            Assert.All(r.Items, item => Assert.False(item.gameObject.activeSelf));

            // Selecting turns on only the chosen frame and enables Select. The description comes
            // from the item's DescriptionKey.
            LevelScene.Click(r.Choices[1].gameObject);
            Assert.Equal(new[] { true, false }, r.Choices.Select(c => c.transform.GetChild(0).gameObject.activeSelf));
            Assert.Equal(("Gather food and wood, and build a house before the time runs out.", true), (panel.Description.text, panel.SelectButton.interactable));
            LevelScene.Click(panel.SelectButton.gameObject);
            Assert.False(panel.gameObject.activeSelf);
            // Confirming raises the bonus level to 1 and moves the next threshold to 30000.
            Assert.Equal((1, true), (Profile.BonusLevel, Profile.IsBonusActive(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN)));
            Assert.Equal("12000/30000", r.Scene.ProgressBatText.text);
            // The chosen bonus appears with its effect.
            var chosen = r.Items[1];
            Assert.True(chosen.gameObject.activeSelf && r.Scene.BonusActivationEffect.activeSelf && !r.Items[0].gameObject.activeSelf);
            // 2.1 seconds lets the effect and the fade-in finish.
            Host.Run(2.1f);
            Assert.Equal(1f, chosen.transform.Find("image").GetComponent<Image>().color.a);
            Assert.False(r.Scene.BonusActivationEffect.activeSelf || panel.gameObject.activeSelf);

            // Pointing at it shows its hint.
            chosen.OnPointerEnter();
            Assert.True(chosen.GlowImage.enabled && r.Scene.BonusHint.activeSelf);
            Assert.Equal(panel.Description.text, r.Scene.BonusHint.GetComponentInChildren<Text>().text);
            Assert.Equal(new Vector3(0, 50), r.Scene.BonusHint.transform.position);
            chosen.OnPointerExit();
            Assert.False(chosen.GlowImage.enabled || r.Scene.BonusHint.activeSelf);

            // On a level the active bonus makes the workers faster.
            var l = LevelScene.Build(c => c.Controller.GetComponent<BonusesController>().Bonuses.Add(
                new BonusesController.BonusEffect { Type = BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN, WorkerSpeedPercent = 10 }));
            Host.Run(0.5f);
            Assert.Equal(10f, l.Units.GetWorkers().Single().SpeedPercentBuff);
        }

        [Fact]
        public void BonusCheatGivesTheScoreOfEveryBonusLevel()
        {
            // No stats, so the score is 0 and the panel stays hidden below the 10000 threshold.
            var r = LoadBonusScene();
            Assert.Equal("0/10000", r.Scene.ProgressBatText.text);
            Assert.False(r.Scene.BonusSelectPanel.gameObject.activeSelf);

            // The scene reloads through the loading scene, which loads the next scene and activates it.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loading = (s, mode) =>
            {
                if (s.name == "LoadingScene")
                    _game.GetSceneManager().StartLoading();
            };
            SceneManager.sceneLoaded += loading;
            // KeypadEnter is expected to set the total score to 10000000 and reload through the
            // loading scene.
            PressKey(KeyCode.KeypadEnter);
            SceneManager.sceneLoaded -= loading;
            Assert.Equal(("LoadingScene", 10000000), (SceneManager.GetActiveScene().name, Profile.TotalScore));
            // Unity's bool conversion of an object reads false once it is destroyed, so the old
            // scene's component is gone.
            Assert.False(r.Scene);
            // ActivateScene replaces Load's default LoadScene, because the loading scene has
            // already started loading BonusScene.
            r = LoadBonusScene(_game.GetSceneManager().ActivateScene);
            Assert.Equal("10000000/10000", r.Scene.ProgressBatText.text);
            var panel = r.Scene.BonusSelectPanel;
            Assert.True(panel.gameObject.activeSelf);

            // While bonuses are pending the panel comes back with the next level's choices.
            LevelScene.Click(r.Choices[0].gameObject);
            LevelScene.Click(panel.SelectButton.gameObject);
            // After the first bonus the panel reopens with group 2's icons 2 and 3. The threshold
            // shows 30000, one level above the one just confirmed.
            Host.Run(2.1f);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(new[] { "icon2", "icon3" }, r.Choices.Select(c => c.GetComponent<Image>().sprite.name));
            Assert.Equal("10000000/30000", r.Scene.ProgressBatText.text);
        }

        [Fact]
        public void CharacterButtonOpensItsOverviewAndEscapeReturnsToTheExtras()
        {
            Panel overview = null;
            var buttons = new List<Button>();
            Load("CharactersScene", root =>
            {
                var scene = root.gameObject.AddComponent<CharactersScene>();
                var main = root.gameObject.AddComponent<Panel>();
                // Two characters. The wife's DescKey reuses Level_1_text, whose translated text
                // the test already knows.
                foreach (var name in new[] { "john", "wife" })
                {
                    var holder = Ui(name, root).AddComponent<CharacterItemHolder>();
                    var item = ScriptableObject.CreateInstance<CharacterItem>();
                    item.NameKey = name;
                    item.DescKey = name == "wife" ? "Level_1_text" : "john_desc";
                    LevelScene.Set(holder, "_characterItem", item);
                    LevelScene.Set(holder, "_characterImage", Ui("image", holder.transform, typeof(Image)).GetComponent<Image>());
                    var button = MakeButton("button", holder.transform);
                    LevelScene.Set(holder, "_buttonText", Ui("text", button.transform, typeof(Text)).GetComponent<Text>());
                    buttons.Add(button);
                }
                overview = MakePanel<Panel>("overview", root, main);
                scene.CharacterOverviewPanel = overview;
                scene.CharacterOverviewText = Ui("text", overview.transform, typeof(Text)).GetComponent<Text>();
                overview.gameObject.SetActive(false);
            });

            // The second button is expected to open the overview with that holder's description.
            LevelScene.Click(buttons[1].gameObject);
            Assert.True(overview.gameObject.activeSelf);
            var text = overview.GetComponentInChildren<Text>();
            Assert.Equal("Gather food and wood, and build a house before the time runs out.", text.text);
            // Escape first closes the overview, then leaves for the main menu, which opens its extras.
            PressKey(KeyCode.Escape);
            Assert.False(overview.gameObject.activeSelf);
            Assert.Equal("CharactersScene", SceneManager.GetActiveScene().name);
            LevelScene.Click(buttons[0].gameObject);
            Assert.Equal("john_desc", text.text);
            // This Escape closes the reopened overview; the Escape passed to Load below leaves the
            // scene.
            PressKey(KeyCode.Escape);
            Panel extras = null;
            Load("MainMenuScene", root =>
            {
                var menu = root.gameObject.AddComponent<CMainMenuScene>();
                // ExtrasPanel's parent is a second Panel on the menu root; arriving from the
                // characters scene is expected to open it.
                menu.ExtrasPanel = extras = MakePanel<Panel>("Extras", root, root.gameObject.AddComponent<Panel>());
                extras.gameObject.SetActive(false);
            }, () => PressKey(KeyCode.Escape));
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
            Assert.True(extras.gameObject.activeSelf);
        }

        [Fact]
        public void WallpaperPreviewOpensItsWallpaper()
        {
            // Built directly rather than through a scene load; the root stays inactive until every
            // preview is wired.
            var root = new GameObject("Extras", typeof(RectTransform));
            root.SetActive(false);
            var main = root.AddComponent<Panel>();
            var viewPanel = MakePanel<Panel>("WallpaperView", root.transform, main);
            var view = viewPanel.gameObject.AddComponent<WallpaperView>();
            view.WallpaperImage = Ui("image", viewPanel.transform, typeof(Image)).GetComponent<Image>();
            viewPanel.gameObject.SetActive(false);
            // Select is lazy, but ToList forces every preview to be made before the root is
            // activated.
            var previews = new[] { "forest", "castle" }.Select(name =>
            {
                var item = ScriptableObject.CreateInstance<WallpaperItem>();
                item.Preview = new Sprite { name = name };
                var preview = Ui(name, root.transform, typeof(Image)).AddComponent<WallpaperPreview>();
                preview.WallpaperItem = item;
                preview.WallpaperView = view;
                preview.gameObject.AddComponent<Button>().onClick.AddListener(preview.OpenWallpaperView);
                return preview;
            }).ToList();
            root.SetActive(true);
            Host.Frame();

            LevelScene.Click(previews[1].gameObject);
            Assert.True(viewPanel.gameObject.activeSelf);
            Assert.Equal("castle", view.WallpaperImage.sprite.name);
            // Escape is expected to close the open view panel.
            PressKey(KeyCode.Escape);
            Assert.False(viewPanel.gameObject.activeSelf);
            // Reopening with the other preview swaps the sprite to "forest".
            LevelScene.Click(previews[0].gameObject);
            Assert.Equal("forest", view.WallpaperImage.sprite.name);
        }

        [Fact]
        public void PuzzlePiecesAreDraggedAndSnapIntoPlace()
        {
            // Pieces a and b are found (b already placed), piece c not yet.
            foreach (var flag in new[] { "a", "b", "b_placed" })
                Profile.SetFlag(PuzzlePieceUI.PuzzlePiecePrefix + flag);
            var root = new GameObject("Puzzle", typeof(RectTransform));
            root.SetActive(false);
            var spawn = Ui("spawn", root.transform).GetComponent<RectTransform>();
            // With the root at the origin, the spawn zone spans x -700 to -500 and y -200 to 200,
            // which are the ranges asserted for piece a.
            spawn.localPosition = new Vector3(-600, 0);
            spawn.sizeDelta = new Vector2(200, 400);
            var move = Ui("move", root.transform).GetComponent<RectTransform>();
            move.sizeDelta = new Vector2(1600, 800);
            var board = Ui("board", root.transform);
            // The board sits at x 200, so each piece's place in world space is its local position
            // plus 200 on x.
            board.transform.localPosition = new Vector3(200, 0);
            var pieces = new[] { "a", "b", "c" }.Select((name, i) =>
            {
                var piece = Ui(name, board.transform, typeof(Image)).AddComponent<PuzzlePieceUI>();
                // Home positions: a at (0, 50), b at (100, 50), c at (200, 50).
                piece.transform.localPosition = new Vector3(100 * i, 50);
                piece.PuzzleSpawnZone = spawn;
                piece.PuzzleMoveZone = move;
                return piece;
            }).ToArray();
            root.SetActive(true);
            Host.Frame();

            var (a, b, c) = (pieces[0], pieces[1], pieces[2]);
            // c has no found flag, so it is hidden.
            Assert.False(c.gameObject.activeSelf);
            Assert.Equal(new Vector3(100, 50), b.transform.localPosition);
            // A placed piece sits at its home with raycastTarget off, so it cannot be picked up
            // again.
            Assert.False(b.GetComponent<Image>().raycastTarget);
            Assert.InRange(a.transform.position.x, -700f, -500f);
            Assert.InRange(a.transform.position.y, -200f, 200f);

            // A drag from the spawn zone: the piece follows the mouse inside the move zone and snaps near its place.
            var data = new PointerEventData { pointerDrag = a.gameObject };
            ExecuteEvents.Execute<IBeginDragHandler>(a.gameObject, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
            // Beginning the drag moves a to the last sibling, so it is drawn above the other
            // pieces.
            Assert.Equal(b.transform.parent.childCount - 1, a.transform.GetSiblingIndex());
            void DragTo(float x, float y)
            {
                Host.SetMousePosition(new Vector3(x, y));
                Host.Frame();
                // Once a snaps, pointerDrag is cleared and no further drag events are sent.
                if (data.pointerDrag == a.gameObject)
                    ExecuteEvents.Execute<IDragHandler>(a.gameObject, data, (h, d) => h.OnDrag((PointerEventData)d));
            }
            DragTo(1000, -900);
            // The mouse at (1000, -900) is held inside the 1600 x 800 move zone centred on the
            // origin, so it clamps to (800, -400).
            Assert.Equal(new Vector3(800, -400), a.transform.position);
            DragTo(190, 40);
            // World (190, 40) minus the board's 200 gives local (-10, 40). That is about 14.1 from
            // home, so the piece does not snap.
            Assert.Equal(new Vector3(-10, 40), a.transform.localPosition);
            DragTo(203, 52);
            // World (203, 52) gives local (3, 52), about 3.6 from home, so the piece snaps to (0,
            // 50). The snap distance therefore lies between 3.6 and 14.1.
            Assert.Equal(new Vector3(0, 50), a.transform.localPosition);
            Assert.Null(data.pointerDrag);
            Assert.True(Profile.HasFlag("puzzle_piece_a_placed"));
            // A placed piece drops to the first sibling and stops taking raycasts.
            Assert.Equal(0, a.transform.GetSiblingIndex());
            Assert.False(a.GetComponent<Image>().raycastTarget);
            // A stray drag event after snapping leaves the piece where it is.
            ExecuteEvents.Execute<IDragHandler>(a.gameObject, data, (h, d) => h.OnDrag((PointerEventData)d));
            Assert.Equal(new Vector3(0, 50), a.transform.localPosition);
        }

        [Fact]
        public void WalkthroughTextGathersTheLevelsGuide()
        {
            var item = ScriptableObject.CreateInstance<WalkthroughItem>();
            item.LevelNumber = 1;
            // The objective goal_houses with count 2 gives the " - Build 2 houses" line under
            // Goals.
            item.LevelObjectives = new ObjectivesDictionary { { "goal_houses", 2 } };
            var nl = Environment.NewLine;
            var expected = string.Join(nl, "Episode 1", "", "Goals:", " - Build 2 houses", "", "Advice:", "Cut the tree first: the house needs its wood.", "",
                "Hint:", "Upgrade the house for gold.", "", "Strategy:", "1) Send a worker to the tree.", "2) Build the house.", "");
            Assert.Equal(expected, item.GetWalkthroughText());

            // A level without objectives and guide strings has its name only.
            item = ScriptableObject.CreateInstance<WalkthroughItem>();
            item.LevelNumber = 2;
            item.LevelObjectives = new ObjectivesDictionary();
            // Without objectives or guide strings, the untranslated name key stands alone,
            // followed by the empty section breaks.
            Assert.Equal(string.Join(nl, "Level_2_name", "", "", ""), item.GetWalkthroughText());

            // Texts with one guide string for the level give its advice only.
            var texts = _game.GetTextReplaceController();
            // Both the text table and the key list are written, so the added key is found by
            // either lookup.
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            ((Dictionary<string, string>)typeof(TextReplaceController).GetField("_texts", flags).GetValue(texts))["guide_2_advice"] = "Mind the wolves.";
            ((List<string>)typeof(TextReplaceController).GetField("_keys", flags).GetValue(texts)).Add("guide_2_advice");
            item = ScriptableObject.CreateInstance<WalkthroughItem>();
            item.LevelNumber = 2;
            item.LevelObjectives = new ObjectivesDictionary();
            Assert.Equal(string.Join(nl, "Level_2_name", "", "", "Advice:", "Mind the wolves.", "", ""), item.GetWalkthroughText());
        }

        [Fact]
        public void BirdFliesRandomPassesAcrossTheScreen()
        {
            // A fixed seed makes the flight path, and so the pass count, the same on every run.
            UnityEngine.Random.InitState(3);
            // The tag is what lets the bird find this camera as the main camera.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var bird = new GameObject("Bird").AddComponent<CBird3D>();
            Host.Frame();
            // The screen is 17.8 x 10 units around the camera; passes start 1 unit beyond it and end there (the last
            // step of a pass is not shown).
            bool OnBorder(Vector3 p, float d = 0.01f) => Mathf.Abs(Mathf.Abs(p.x) - 9.89f) < d || Mathf.Abs(Mathf.Abs(p.y) - 6f) < d;
            var last = bird.transform.position;
            Assert.True(OnBorder(last));
            int passes = 0, inside = 0;
            for (var i = 0; i < 1000; i++)
            {
                Host.Frame(0.02f);
                var p = bird.transform.position;
                // Every frame keeps the bird at z -20.
                Assert.Equal(-20f, p.z);
                // At 0.02 seconds per frame, a step above 0.21 can only be a jump to a new pass.
                // The previous point must then lie near the border and the new point on it.
                if ((p - last).magnitude > 0.21f)
                {
                    Assert.True(OnBorder(last, 0.21f) && OnBorder(p));
                    passes++;
                }
                else if (Mathf.Abs(p.x) < 8.89f && Mathf.Abs(p.y) < 5f)
                    inside++;
                last = p;
            }
            // 1000 frames cover 20 seconds, which are expected to hold between 3 and 20 passes.
            Assert.InRange(passes, 3, 20);
            Assert.True(inside > 100);
        }
    }
}
