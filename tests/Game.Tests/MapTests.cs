using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The map of levels built by the start's MapScene, the loading scene between scenes, and the cartoons.
    [Collection("engine")]
    public class MapTests : EngineTest
    {
        private readonly List<string> _loaded = new List<string>();
        private CCartoonScene _cartoon;

        private static IPlayerProfile Profile => GameController.Instance.Profile;
        private static CSceneManager Scenes => GameController.Instance.GetSceneManager();

        // The engine's part: registers the map and loading scenes, saves the medals as a level's end saves them,
        // builds each cartoon scene when it loads and records the scenes loaded.
        private MapScene.Loader Register(int standard, int collector = 0, Action<MapScene.Map> configure = null,
            string mapScene = MapScene.SceneName, params (int level, int medal)[] medals)
        {
            var loader = MapScene.Register(standard, collector, configure, mapScene);
            foreach (var (level, medal) in medals)
                Profile.SetLevelStats(level, new LevelStatistics(level) { Medal = medal });
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                _loaded.Add(scene.name);
                if (scene.name.StartsWith("Cartoon") || scene.name == "AllCartoons")
                    _cartoon = BuildCartoon();
            };
            return loader;
        }

        private static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Host.Frame();
            Host.Frame();
        }

        private static void RunUntilScene(string scene)
        {
            Host.Frame();
            for (var i = 0; i < 20 && Scenes.GetActiveSceneName() != scene; i++)
                Host.Frame();
            Host.Frame();
            Assert.Equal(scene, Scenes.GetActiveSceneName());
        }

        private static string Shown(MapButton b) => b.gameObject.activeSelf ? b.GetComponent<Image>().sprite.name : null;

        [Fact]
        public void MapShowsMedalsOpensTheNextLevelDrawsTheRoadAndPlaysIt()
        {
            var loader = Register(4, medals: new[] { (1, 3), (2, 1) });
            Load(MapScene.SceneName);
            var map = loader.Map;

            // Medals from the profile; level 3 opens after the two done, level 4 stays locked.
            Assert.Equal(new[] { "gold", "bronze", "new", null }, map.Levels.Select(Shown));
            Assert.Equal(("2/4", true, false, false), (map.CompleteSe.text, map.CompleteSe.gameObject.activeSelf,
                map.CompleteCe.gameObject.activeSelf, map.SwitchLevels.gameObject.activeSelf));

            // The map centres on the new level, the finger points at it and it pops in once.
            var level3 = map.Level(3);
            Assert.Equal(new Vector2(-200, 0), map.Content.anchoredPosition);
            Assert.Equal(level3.transform.position, map.Finger.transform.position);
            Assert.Equal(Vector3.zero, level3.transform.localScale);
            Host.Run(2f);
            Assert.Equal(Vector3.one, level3.transform.localScale);
            Assert.True(Profile.HasFlag("level3_first_time") && map.Controller.GetComponent<AudioSource>().isPlaying);

            // The road: every 30 units to level 2 at once (4 points), then on over 2 s towards level 3 (3 more).
            var points = map.RoadSe.RoadPointsHolder.transform;
            Assert.Equal(7, points.childCount);
            Assert.InRange(points.GetChild(6).localPosition.x, 170f, 200f);
            Assert.Equal(map.RoadSe.PathCreator.path.GetPointAtDistance(90), points.GetChild(3).position);

            // Pointing at a level shows its name in the bubble over it, on the map.
            Host.PointerEnter(map.Level(1).gameObject);
            Assert.True(map.Bubble.activeSelf);
            Assert.Equal(("Episode 1", map.Content.transform), (map.Bubble.GetComponentInChildren<Text>().text, map.Bubble.transform.parent));
            Assert.Equal(map.Level(1).transform.position, map.Bubble.transform.position);
            Host.PointerExit(map.Level(1).gameObject);
            Assert.False(map.Bubble.activeSelf);

            // The map's scroll speed is raised once; the scroll panel names a level; the animated rak and cloud move.
            Assert.Equal(25f, map.Scroll.scrollSensitivity);
            Assert.Null(map.Scroll.GetComponent<ScrollViewSettings>());
            // On a Mac it takes the Mac factor.
            Host.Platform = RuntimePlatform.OSXPlayer;
            var macScroll = new GameObject("MacScroll", typeof(RectTransform), typeof(ScrollRect), typeof(ScrollViewSettings)).GetComponent<ScrollRect>();
            Host.Frame();
            Assert.Equal(1f, macScroll.scrollSensitivity);
            var panel = map.Controller.GetComponentInChildren<ScrollPanelMap>(true);
            panel.SetText("Level_1");
            Assert.Equal("Gather food and wood, and build a house before the time runs out.", panel.transform.Find("Text").GetComponent<Text>().text);
            var rak = map.Content.GetComponentInChildren<MapRakPosition>();
            rak.nextPosition();
            Assert.Equal(new Vector2(50, 20), ((RectTransform)rak.transform).anchoredPosition);
            rak.nextPosition();
            Assert.Equal(Vector2.zero, ((RectTransform)rak.transform).anchoredPosition);
            var cloud = map.Content.GetComponentInChildren<MapCloudPosition>();
            cloud.nextPosition();
            Assert.InRange(cloud.transform.localPosition.y, 100f, 200f);

            // Play plays the first level without a medal, through the loading scene.
            LevelScene.Click(map.Play.gameObject);
            Assert.Equal(3, Profile.GetIntParam("last_loaded_level"));
            RunUntilScene("Level_3");
        }

        [Fact]
        public void CollectorLevelsOpenWithATutorialAndTheViewSwitches()
        {
            var loader = Register(2, 2, medals: new[] { (1, 2), (2, 3) });
            GameController.Instance.GameConfig.IsCollection = true;
            Load(MapScene.SceneName);
            var m = loader.Map;

            // The first time the collector levels open: their view, with the tutorial; the switch offers the standard ones.
            Assert.True(m.CollectorTutor.activeSelf && m.ContentCe.activeSelf && !m.ContentSe.activeSelf);
            Assert.Equal(new[] { null, null, "new", null }, m.Levels.Select(Shown));
            Assert.Equal(("Standard levels", "0/2"), (m.SwitchLevels.GetComponentInChildren<Text>().text, m.CompleteCe.text));
            Host.PointerEnter(m.SwitchLevels.gameObject);
            Assert.Equal("Show the standard levels", m.Bubble.GetComponentInChildren<Text>().text);
            LevelScene.Click(m.CloseTutor.gameObject);
            Assert.True(!m.CollectorTutor.activeSelf && Profile.HasFlag("collector_tutor_disabled"));
            LevelScene.Click(m.SwitchLevels.gameObject);
            Assert.True(m.ContentSe.activeSelf && m.CompleteSe.gameObject.activeSelf && !m.CompleteCe.gameObject.activeSelf);
            Assert.Equal(("Collector's levels", "2/2"), (m.SwitchLevels.GetComponentInChildren<Text>().text, m.CompleteSe.text));

            // Back on the map, the last level loaded picks the view and, all levels done, the map centres on it.
            Profile.SetIntParam("last_loaded_level", 1);
            Load(MapScene.SceneName);
            m = loader.Map;
            Assert.True(m.ContentSe.activeSelf && !m.CollectorTutor.activeSelf);
            Assert.Equal(Vector2.zero, m.Content.anchoredPosition);
            Assert.Equal(m.Level(1).transform.position, m.Finger.transform.position);
            Profile.SetIntParam("last_loaded_level", 47);
            Load(MapScene.SceneName);
            Assert.True(loader.Map.ContentCe.activeSelf);

            // The bonus chapter stays locked until level 50 has a medal; a click shows why for 3 s.
            var bonus = loader.Map.BonusChapter;
            Assert.False(bonus.GetComponent<Button>().interactable);
            Host.Click(bonus.gameObject);
            Assert.True(loader.Map.BonusTooltip.activeSelf);
            Host.Run(3.1f);
            Assert.False(loader.Map.BonusTooltip.activeSelf);
            Profile.SetLevelStats(50, new LevelStatistics(50) { Medal = 1 });
            bonus.gameObject.SetActive(false);
            bonus.gameObject.SetActive(true);
            Assert.Equal((true, Color.white), (bonus.GetComponent<Button>().interactable, bonus.GetComponent<Image>().color));
        }

        [Fact]
        public void ALevelChosenOnTheMapIsLoadedRestartedAndLeadsBackToItsMap()
        {
            var loader = Register(2, mapScene: "Map_2");
            var level = LevelScene.BuildOnLoad();
            Load("Map_2");

            // The level clicked on the map comes through the loading scene, which activates it once loaded.
            LevelScene.Click(loader.Map.Level(1).gameObject);
            RunUntilScene(LevelScene.SceneName);
            Assert.True(level.Built);
            Assert.Equal(new[] { "Map_2", "LoadingScene", "Level_1" }, _loaded);

            // A restart comes the same way.
            var restarted = LevelScene.BuildOnLoad();
            Scenes.RestartCurrentScene();
            RunUntilScene(LevelScene.SceneName);
            Assert.True(restarted.Built && !level.Controller);

            // The level's end saves its medal; Continue goes back to the map it was chosen on, which shows it.
            restarted.Controller.SetLevelComplete();
            Host.Run(3.1f);
            restarted.Result.Continue();
            RunUntilScene("Map_2");
            Assert.Equal(new[] { "gold", "new" }, loader.Map.Levels.Select(Shown));
            Assert.Equal(new[] { "LoadingScene", "Level_1", "LoadingScene", "Map_2" }, _loaded.Skip(3));
        }

        [Fact]
        public void CartoonsShowTheirFramesAndGoWhereTheirCodeSays()
        {
            var loader = Register(2, configure: m =>
            {
                m.Level(1).CartoonName = "Cartoon_1";
                m.Level(1).AfterLevelCartoonName = "Cartoon_2";
            });
            Load(MapScene.SceneName);
            Assert.False(loader.Map.Cartoon.gameObject.activeSelf);

            // A level with an intro cartoon plays it first: frame 1 with its text and a bubble at its place.
            LevelScene.Click(loader.Map.Level(1).gameObject);
            RunUntilScene("Cartoon_1");
            var image = _cartoon.CartoonImage;
            Assert.Equal(("A", "Episode 1"), (image.sprite.name, _cartoon.Text.text));
            var bubble = (RectTransform)image.transform.GetChild(0);
            Assert.Equal(("BubbleLeft(Clone)", new Vector2(200, 300)), (bubble.name, bubble.anchoredPosition));

            // Frame 2 after 10 s, on the same image without its bubble; Skip shows frame 3, fading to the new image.
            Host.Run(10f);
            Assert.Equal(("A", "Goals:", 0), (image.sprite.name, _cartoon.Text.text, image.transform.childCount));
            _cartoon.Skip();
            Host.Run(0.2f);
            Assert.Equal("A", image.sprite.name);
            Assert.True(image.color.r < 0.5f);
            // Skipped again mid-fade: frame 3's B at full brightness, which fades to frame 4's A.
            _cartoon.Skip();
            Assert.Equal(("B", 1f), (image.sprite.name, image.color.r));
            Host.Run(0.6f);
            Assert.Equal(("A", 1f), (image.sprite.name, image.color.r));

            // After the last frame: the level; the cartoon is now the profile's.
            Host.Run(10f);
            RunUntilScene("Level_1");
            Assert.True(Profile.IsCartoonShown("Cartoon_1"));

            // The cartoon after the level, skipped with Escape, leads back to the map.
            Assert.Equal("Cartoon_2", Scenes.AfterLevelCartoonScene);
            Scenes.MoveToScene("Cartoon_2", false);
            RunUntilScene("Cartoon_2");
            PressKey(KeyCode.Escape);
            RunUntilScene(MapScene.SceneName);

            // The map's cartoon button now shows, names itself in the bubble and opens the cartoon at once.
            var button = loader.Map.Cartoon;
            Assert.True(button.gameObject.activeSelf);
            Host.PointerEnter(button.gameObject);
            var mapBubble = MapSceneBubble.Instance;
            Assert.Equal(("Watch the cartoon again", button.transform.position), (mapBubble.GetComponentInChildren<Text>().text, mapBubble.transform.position));
            LevelScene.Click(button.gameObject);
            Host.Frame();
            Assert.Equal("Cartoon_1", Scenes.GetActiveSceneName());

            // From the main menu's cartoons, skipping goes back to the main menu with the extras open.
            Scenes.MoveToScene("AllCartoons", true);
            Host.Frame();
            PressKey(KeyCode.Escape);
            Assert.Equal("MainMenuScene", Scenes.GetActiveSceneName());
            Assert.True(CMainMenuScene.OpenExtrasOnLoad);
            CMainMenuScene.OpenExtrasOnLoad = false;
        }

        [Fact]
        public void CartoonImagesStepWithinTheirListAndTheMiddleImageTurnsToItsState()
        {
            // An image holder shows its first sprite, steps without wrapping, wraps with NextSpriteC, and steps on by time.
            var sprites = new[] { "a", "b", "c" }.Select(n => new Sprite { name = n }).ToList();
            var root = new GameObject("Cartoon");
            root.SetActive(false);
            var image = LevelScene.Child("Image", root.transform, typeof(Image)).GetComponent<Image>();
            var holder = image.gameObject.AddComponent<CImageHolder>();
            holder.Sprites = sprites;
            var nav = LevelScene.Child("Nav", root.transform);
            LevelScene.Child("Button<", nav.transform).transform.position = new Vector3(-2, 0);
            LevelScene.Child("Button|", nav.transform).transform.position = new Vector3(2, 0);
            var middle = LevelScene.Child("Middle", nav.transform, typeof(SpriteRenderer));
            var material = middle.GetComponent<SpriteRenderer>().material = new Material();
            LevelScene.Child("left", middle.transform);
            LevelScene.Child("right", middle.transform);
            var animator = middle.AddComponent<MiddleImageAnimator>();
            LevelScene.Set(animator, "RotationSpeed", 1f);
            root.SetActive(true);
            Assert.Equal("a", image.sprite.name);
            Assert.True(holder.NextSprite() && holder.NextSprite());
            Assert.False(holder.NextSprite());
            holder.NextSpriteC();
            Assert.Equal("a", image.sprite.name);
            Assert.False(holder.PrivSprite());
            holder.AutoUpdate(2f);
            Host.Run(1.05f);
            Assert.Equal("b", image.sprite.name);
            Host.Run(1f);
            Assert.Equal("c", image.sprite.name);

            // The middle image turns to the state set, its shader angle follows, and it drifts within 0.1 of its place.
            animator.SetFirstState(0);
            animator.SetFirstState(5);
            Host.Run(3f);
            Assert.Equal(45f, middle.transform.rotation.eulerAngles.z, 2);
            Assert.Equal(Mathf.PI, material.GetFloat(Shader.PropertyToID("_R")), 2);
            Assert.InRange(middle.transform.position.magnitude, 0.09f, 0.11f);
            Assert.InRange(material.GetColor("_TintColor").a, 0.4f, 1f);
        }

        // A cartoon scene as its file holds it: frames A (with a left bubble), A, B, then A; bubble prefabs.
        private static CCartoonScene BuildCartoon()
        {
            var root = new GameObject("Cartoon");
            root.SetActive(false);
            var prefabs = LevelScene.Child("Prefabs", root.transform);
            prefabs.SetActive(false);
            var scene = root.AddComponent<CCartoonScene>();
            scene.CartoonImage = LevelScene.Child("Image", root.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            ((RectTransform)scene.CartoonImage.transform).sizeDelta = new Vector2(800, 600);
            scene.Text = LevelScene.Child("Text", root.transform, typeof(Text)).GetComponent<Text>();
            foreach (var type in new[] { CCartoonScene.BubbleType.DEFAULT_LEFT, CCartoonScene.BubbleType.DEFAULT_RIGHT })
                scene.BubbleDict[type] = LevelScene.Child(type == CCartoonScene.BubbleType.DEFAULT_LEFT ? "BubbleLeft" : "BubbleRight", prefabs.transform, typeof(RectTransform));
            Sprite a = new Sprite { name = "A" }, b = new Sprite { name = "B" };
            CartoonFrame Frame(Sprite image, string key) => new CartoonFrame { Image = image, TranslationKey = key, Bubbles = new Vector2ToBubbleTypeDictionary() };
            var first = Frame(a, "Level_1_name");
            first.Bubbles[new Vector2(0.25f, 0.5f)] = CCartoonScene.BubbleType.DEFAULT_LEFT;
            scene.FramesAssets = new List<CartoonFrames> { Frames(first, Frame(a, "Goals")), Frames(Frame(b, "Level_1_text"), Frame(a, "Goals")) };
            root.SetActive(true);
            return scene;
        }

        private static CartoonFrames Frames(params CartoonFrame[] frames)
        {
            var asset = ScriptableObject.CreateInstance<CartoonFrames>();
            asset.Frames = frames.ToList();
            return asset;
        }
    }
}
