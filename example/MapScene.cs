/*
 * Builds in code the objects the map scene holds and attaches the loading scene's script, each
 * time Unity loads those scenes. Register subscribes to SceneManager.sceneLoaded for good and
 * stores the newest map and loading script in the returned Loader. Build creates an inactive
 * canvas root and fills it with the scroll content, the level buttons and roads from Content,
 * bubbles, the tutor panel and buttons. It then wires MapSceneController to them, lets configure
 * adjust things and activates the root. Standard level buttons are numbered from 1 and collector
 * ones from 46, all kept in Map.Levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using PathCreation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The engine's part for the scenes around the levels: the map of levels as its scene file holds it (objects
    // made inactive with their serialized fields set, then woken), and the loading scene with its script.
    public static class MapScene
    {
        /// <summary>
        /// The default scene name for Register.
        /// </summary>
        public const string SceneName = "MapScene";
        /// <summary>
        /// Register compares loaded scenes with this name to attach CLoadingScene.
        /// </summary>
        public const string LoadingSceneName = "LoadingScene";

        public class Map
        {
            public MapSceneController Controller;
            public RectTransform Content;
            public GameObject ContentSe, ContentCe, Bubble, Finger, CollectorTutor, BonusTooltip;
            public Text CompleteSe, CompleteCe;
            public MapRoad RoadSe, RoadCe;
            // Standard levels 1, 2, ... then collector levels 46, 47, ...
            public readonly List<MapButton> Levels = new List<MapButton>();
            public Button SwitchLevels, Play, CloseTutor;
            public BonusChapterButton BonusChapter;
            public MapCartoonButton Cartoon;
            public ScrollRect Scroll;
            /// <summary>
            /// Index 0 is "new", then bronze, silver and gold; Content gives every button all four,
            /// and ShowMap prints the name of the sprite a button shows.
            /// </summary>
            public readonly Sprite[] Medals = new[] { "new", "bronze", "silver", "gold" }.Select(n => new Sprite { name = n }).ToArray();
            public readonly List<GameObject> Roots = new List<GameObject>();

            /// <summary>
            /// First throws if no button has that number, for example Level(4) with 3 standard and
            /// no collector levels.
            /// </summary>
            public MapButton Level(int number) => Levels.First(b => b.LevelNumber == number);
        }

        // The scenes the engine has built since Register: the last map and the last loading scene.
        public class Loader
        {
            /// <summary>
            /// Replaced on every load, so these always refer to the latest scene built.
            /// </summary>
            public Map Map;
            public CLoadingScene Loading;
        }

        // From now on each load of the map scene (of that name) builds the map (configure sees it before it wakes),
        // and each load of the loading scene its script. The GameController and the player's profile are there, as
        // the main menu leaves them.
        public static Loader Register(int standardLevels, int collectorLevels = 0, Action<Map> configure = null, string sceneName = SceneName)
        {
            // Makes sure the controller and profile exist before any scene loads.
            LevelScene.Services();
            var loader = new Loader();
            // The handler is never removed, so every later load rebuilds; Program reads scenes.Map
            // again after Continue returns to the map.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == sceneName)
                    loader.Map = Build(standardLevels, collectorLevels, configure);
                else if (scene.name == LoadingSceneName)
                    loader.Loading = new GameObject("Loading").AddComponent<CLoadingScene>();
            };
            return loader;
        }

        /// <summary>
        /// Creates every map object under one inactive canvas root, wires the controller, runs
        /// configure and then wakes the root.
        /// </summary>
        private static Map Build(int standardLevels, int collectorLevels, Action<Map> configure)
        {
            var m = new Map();
            var prefabs = new GameObject("Prefabs").transform;
            // Template holder that stays inactive; the road-point template lives under it.
            prefabs.gameObject.SetActive(false);
            var canvas = Root(m, "Canvas", typeof(RectTransform), typeof(Canvas), typeof(AudioSource));
            var scroll = Child("Scroll", canvas.transform, typeof(RectTransform), typeof(ScrollRect), typeof(ScrollViewSettings));
            m.Scroll = scroll.GetComponent<ScrollRect>();
            m.Content = (RectTransform)Child("Map", scroll.transform, typeof(RectTransform)).transform;
            var roadPoint = Child("RoadPoint", prefabs);
            // Enumerable.Range(1, 3) gives levels 1, 2 and 3; the collector call uses Range(46, 0)
            // when there are no collector levels, so ContentCE holds only its road.
            m.RoadSe = Content(m, "ContentSE", Enumerable.Range(1, standardLevels), true, roadPoint, out m.ContentSe);
            m.RoadCe = Content(m, "ContentCE", Enumerable.Range(46, collectorLevels), false, roadPoint, out m.ContentCe);
            m.Finger = Child("Finger", m.Content);
            Child("Image", m.Finger.transform, typeof(Image));
            m.Cartoon = Child("Cartoon_1", m.Content, typeof(Image), typeof(Button), typeof(MapCartoonButton)).GetComponent<MapCartoonButton>();
            var cloud = Child("Cloud", m.Content, typeof(RectTransform), typeof(MapCloudPosition)).GetComponent<MapCloudPosition>();
            cloud.min_value = 100;
            cloud.max_value = 200;
            Child("Rak", m.Content, typeof(RectTransform), typeof(MapRakPosition)).GetComponent<MapRakPosition>().pos = new[] { new Vector2(0, 0), new Vector2(50, 20) };

            m.Bubble = Child("Bubble", canvas.transform, typeof(RectTransform));
            Child("Text", m.Bubble.transform, typeof(Text));
            // Hidden at first, like the collector tutor, tooltip and scroll panel below.
            m.Bubble.SetActive(false);
            var cartoonBubble = Child("CartoonBubble", canvas.transform, typeof(RectTransform), typeof(MapSceneBubble));
            Child("Text", cartoonBubble.transform, typeof(Text));
            Child("Image", cartoonBubble.transform, typeof(Image));
            m.CompleteSe = Child("CompleteSE", canvas.transform, typeof(Text)).GetComponent<Text>();
            m.CompleteCe = Child("CompleteCE", canvas.transform, typeof(Text)).GetComponent<Text>();
            m.CollectorTutor = Child("CollectorTutor", canvas.transform, typeof(RectTransform));
            m.CloseTutor = Child("Close", m.CollectorTutor.transform, typeof(Button)).GetComponent<Button>();
            m.CollectorTutor.SetActive(false);
            var switchButton = Child("SwitchLevelsButton", canvas.transform, typeof(Image), typeof(Button), typeof(SwitchLevelsButton));
            Child("Text", switchButton.transform, typeof(Text));
            m.SwitchLevels = switchButton.GetComponent<Button>();
            m.Play = Child("Play", canvas.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            m.BonusChapter = Child("BonusChapter", canvas.transform, typeof(Image), typeof(Button)).AddComponent<BonusChapterButton>();
            // The same tooltip object is stored in Map and in BonusChapterButton.
            m.BonusTooltip = m.BonusChapter.BonusChapterRequirementsTooltip = Child("Tooltip", m.BonusChapter.transform);
            m.BonusTooltip.SetActive(false);
            var scrollPanel = Child("ScrollPanel", canvas.transform, typeof(ScrollPanelMap));
            Child("Header", scrollPanel.transform, typeof(Text));
            Child("Text", scrollPanel.transform, typeof(Text));
            scrollPanel.SetActive(false);

            // Added last, once every object it refers to exists.
            var c = m.Controller = canvas.AddComponent<MapSceneController>();
            c.MoveRect = m.Content;
            c.Map = m.Content.gameObject;
            c.Bubble = m.Bubble;
            c.CompleteSeText = m.CompleteSe;
            c.CompleteCeText = m.CompleteCe;
            c.CollectLevelsTutor = m.CollectorTutor;
            c.Finger = m.Finger;
            c.SwitchViewButtons = new List<GameObject> { switchButton };
            c.ContentSE = m.ContentSe;
            c.ContentCE = m.ContentCe;
            // Levels lists standard buttons first, so with 3 standard levels this is Level_3;
            // LastOrDefault gives null if there are none.
            c.LastSeLevelButton = m.Levels.LastOrDefault(b => b.IsStandardEdition);
            m.SwitchLevels.onClick.AddListener(c.SwitchLevels);
            m.Play.onClick.AddListener(c.PlayLastAvailableLevel);
            m.CloseTutor.onClick.AddListener(c.DisableCollectorTutor);

            // configure runs while the canvas is still inactive, so its changes are in place when
            // the controller wakes.
            configure?.Invoke(m);
            foreach (var go in m.Roots)
                go.SetActive(true);
            return m;
        }

        // A view's content: its level buttons, 100 apart in a zigzag, and its road through them.
        private static MapRoad Content(Map m, string name, IEnumerable<int> levels, bool standard, GameObject roadPoint, out GameObject content)
        {
            content = Child(name, m.Content, typeof(RectTransform));
            var road = Child("Road", content.transform, typeof(PathCreator)).AddComponent<MapRoad>();
            road.PathCreator = road.GetComponent<PathCreator>();
            road.RoadPointPrefab = roadPoint;
            road.RoadPointsHolder = Child("Points", road.transform);
            road.spacing = 30;
            var points = new List<Vector3>();
            foreach (var number in levels)
            {
                var button = Child("Level_" + number, content.transform, typeof(RectTransform), typeof(Image), typeof(Button)).AddComponent<MapButton>();
                button.LevelNumber = number;
                button.IsStandardEdition = standard;
                button.SelectionSprite = m.Medals[0];
                for (var medal = 0; medal < m.Medals.Length; medal++)
                    button.MedalToSprite[medal] = m.Medals[medal];
                // Button k of this view (counting from 0) goes to x = 100k, with y = 60 when k is
                // odd: levels 1, 2 and 3 sit at (0, 0), (100, 60) and (200, 0). points is local,
                // so each view starts at x = 0.
                button.transform.localPosition = new Vector3(100 * points.Count, 60 * (points.Count % 2));
                points.Add(button.transform.localPosition);
                m.Levels.Add(button);
            }
            // The path follows the button positions in order, so the road passes through every
            // button.
            road.PathCreator.path = new VertexPath(points, road.transform);
            return road;
        }

        private static GameObject Child(string name, Transform parent, params Type[] components) => LevelScene.Child(name, parent, components);

        /// <summary>
        /// Same as LevelScene.Root, but it collects into Map.Roots.
        /// </summary>
        private static GameObject Root(Map m, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components)
                go.AddComponent(type);
            m.Roots.Add(go);
            return go;
        }
    }
}
