/*
 * Builds in code the objects a Unity level scene would hold: a persistent GameController with its
 * configs and a player profile, a road graph, the level config, units, UI pieces and two
 * interactable objects. Build and BuildOnLoad hook SceneManager.sceneLoaded so the level is put
 * together once the scene named SceneName loads. Each top-level object is made inactive through
 * Root and filled in, then handed to the optional configure callback, and only then activated, so
 * its components wake with their fields already set. The helpers Child, Root, Set, State, Res and
 * Click are also used by MapScene and Program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The engine's part of the start: the persistent GameController with its services, and the level scene as the
    // scene loader builds it — objects made inactive with their serialized fields set, then woken in script order.
    public static class LevelScene
    {
        /// <summary>
        /// The handler in BuildOnLoad matches loaded scenes by this exact name, and Build loads it.
        /// </summary>
        public const string SceneName = "Level_1";

        /// <summary>
        /// Holds a reference to each object BuildLevel creates, so callers can drive and inspect
        /// the level after it wakes.
        /// </summary>
        public class Level
        {
            /// <summary>
            /// These sprite instances are the keys of every ResourceList built here (Res passes
            /// them to AddResource) and the controller's BaseResources.
            /// </summary>
            public Sprite Food, Wood, Gold, Mana;
            public GameController Game;
            public Graph Graph;
            public CWaypoints Waypoints;
            public CLevelConfig Config;
            public PlayableDirector Cutscene;
            public CUnitController Units;
            public CWorker WorkerPrefab;
            public CLevelController Controller;
            public CLevelTiming Timing;
            public CDialog Dialog;
            public Button DialogNext;
            public CLevelResult Result;
            public CBubble Bubble;
            public GameObject UiLock;
            public Button SkipCutsceneButton;
            public InteractableObject Tree, House;
            public Transform Prefabs;
            /// <summary>
            /// Set only at the very end of BuildLevel; AddObject checks it, so objects added
            /// afterwards wake at once while those added inside configure wait for the bulk
            /// activation.
            /// </summary>
            public bool Built;
            /// <summary>
            /// Every object made by Root; BuildLevel activates them in the order they were added,
            /// after configure has run.
            /// </summary>
            public readonly List<GameObject> Roots = new List<GameObject>();
        }

        // Loads the level scene; configure sees every object before it wakes (change the config, add objects).
        public static Level Build(Action<Level> configure = null)
        {
            // Services runs first so GameController.Instance exists when BuildOnLoad copies it
            // into Level.Game.
            Services();
            // The handler is registered before LoadScene so that this load is caught.
            var l = BuildOnLoad(configure);
            SceneManager.LoadScene(SceneName);
            // Unity finishes LoadScene on the next frame, which Host.Frame is called for; until
            // the sceneLoaded handler runs, the Level holds only its sprites and Game.
            Host.Frame();
            return l;
        }

        // The level as the engine builds it when its scene is loaded later (chosen on the map, through the loading
        // scene): the next load of the level scene builds it.
        public static Level BuildOnLoad(Action<Level> configure = null)
        {
            // Statics start as in a fresh process.
            CommonIncludes.LastClickFrameNumber = CommonIncludes.LastMouseEnterFrameNumber = -1;
            // Game is read now, so it stays null if no GameController exists yet; Build calls
            // Services first, and Program has MapScene.Register do so.
            var l = new Level { Food = Sprite("food"), Wood = Sprite("wood"), Gold = Sprite("gold"), Mana = Sprite("mana"), Game = GameController.Instance };
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            UnityAction<Scene, LoadSceneMode> onLoaded = null;
            onLoaded = (scene, mode) =>
            {
                // Other scenes, such as the map or the loading scene, pass through without
                // building anything.
                if (scene.name != SceneName)
                    return;
                // Unsubscribing before the build means only the first load of the level scene
                // after this call builds it; a later reload needs another BuildOnLoad.
                SceneManager.sceneLoaded -= onLoaded;
                BuildLevel(l, configure);
            };
            SceneManager.sceneLoaded += onLoaded;
            return l;
        }

        // The GameController and the player's profile, as the main menu leaves them loaded.
        public static GameController Services()
        {
            // An existing controller is reused, so repeated calls from Build and MapScene.Register
            // share one.
            var game = GameController.Instance ? GameController.Instance : CreateGameController();
            // A profile is created only when none is loaded, so a second call keeps the current
            // player's progress.
            if (!game.GetProfileManager().IsProfileLoaded)
                game.GetProfileManager().CreateProfile("Player");
            return game;
        }

        // The persistent object as the main menu scene brings it, with its configs.
        public static GameController CreateGameController(List<AwardInfo> awards = null)
        {
            var go = new GameObject("GameController");
            // The object is inactive while the configs are assigned, so GameController's Awake and
            // OnEnable are deferred until SetActive(true) and see them set.
            go.SetActive(false);
            var game = go.AddComponent<GameController>();
            game.GameConfig = ScriptableObject.CreateInstance<GameControllerConfig>();
            game.GameConfig.GameCursor = new Texture2D(32, 32);
            game.SoundConfig = ScriptableObject.CreateInstance<SoundManagerConfig>();
            // A one-second mono clip (44100 samples at 44100 Hz) stored under "theme", the key
            // that BuildLevel puts in Config.MusicClipName.
            game.SoundConfig.LevelsSounds = new SfxDictionary { { "theme", AudioClip.Create("theme", 44100, 1, 44100, false) } };
            game.SoundConfig.SoundEffects = new SfxDictionary();
            game.AwardsAsset = ScriptableObject.CreateInstance<AwardsConfig>();
            // Passing null for the awards gives an empty list.
            game.AwardsAsset.Awards = awards ?? new List<AwardInfo>();
            go.SetActive(true);
            return game;
        }

        /// <summary>
        /// Creates every level object under inactive roots in a fixed order, wires them to each
        /// other, runs configure and then wakes them all.
        /// </summary>
        private static void BuildLevel(Level l, Action<Level> configure)
        {
            // Road: door 0 - 1 - 2; the tree's place 3 above 2, the house's place 4 right of 2, a spot 5 above the door.
            var roads = Root(l, "Waypoints");
            l.Graph = roads.AddComponent<Graph>();
            // Index i in this array is point i, so the tree's position (4, 2) is point 3 and the
            // house's (6, 0) is point 4.
            foreach (var (x, y) in new[] { (0, 0), (2, 0), (4, 0), (4, 2), (6, 0), (0, 2) })
                l.Graph.Points.Add(new Graph.GraphPoint { Point = new Vector3(x, y) });
            // Edges refer to points by index; points 3 and 4 each have a single edge, from point
            // 2.
            foreach (var (a, b) in new[] { (0, 1), (1, 2), (2, 3), (2, 4), (0, 5) })
                l.Graph.Edges.Add(new Graph.GraphEdge { Start = a, End = b });
            l.Waypoints = roads.AddComponent<CWaypoints>();

            l.Config = Root(l, "Config").AddComponent<CLevelConfig>();
            // Thresholds in seconds for gold, silver and bronze; Program prints the medal that
            // CLevelTiming reports.
            l.Config.timing = new LevelTimingData { goldTime = 60, silverTime = 90, bronzeTime = 150 };
            // The 3 starting food are exactly what the scripted play spends: 1 each for cut,
            // uproot and the house's upgrade.
            l.Config.start_resorce = Res((l.Food, 3));
            l.Config.MusicClipName = "theme";
            // A level with a cutscene sets Config.CutsceneDirector to it.
            l.Cutscene = Root(l, "Cutscene").AddComponent<PlayableDirector>();

            // Prefabs is not a Root, so BuildLevel never activates it, and the templates under it
            // stay inactive.
            l.Prefabs = new GameObject("Prefabs").transform;
            l.Prefabs.gameObject.SetActive(false);
            l.Units = Root(l, "Units").AddComponent<CUnitController>();
            Child("waypoint", l.Units.transform);
            var worker = Child("Worker", l.Prefabs, typeof(SphereCollider), typeof(CharacterStateMachine));
            // The worker's animations: its work, and its cheer at the level's end.
            var animator = Child("image", worker.transform, typeof(Animator)).GetComponent<Animator>();
            animator.SetStateLength("work", 1f);
            animator.SetStateLength("happy", 1f);
            // The same worker component is stored both in Level and in CUnitController.
            l.WorkerPrefab = l.Units.WorkerPrefab = worker.AddComponent<CWorker>();
            l.WorkerPrefab.WorkerType = E_PEOPLE_TYPE.E_WORKER;

            var ui = Root(l, "Level", typeof(RectTransform), typeof(Canvas), typeof(BonusesController));
            // The level's canvas spans the screen, so a bubble stays by its object.
            ui.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            l.UiLock = Child("ui_lock", ui.transform);
            // Hidden at first; Program reads activeSelf during the start animation.
            l.UiLock.SetActive(false);
            l.SkipCutsceneButton = Child("SkipCutscene", ui.transform, typeof(Button)).GetComponent<Button>();
            // Hidden at first; Program reads activeSelf while the cutscene plays.
            l.SkipCutsceneButton.gameObject.SetActive(false);
            BuildDialog(l, ui.transform);
            BuildBubble(l, ui.transform);
            BuildResult(l, ui.transform);
            var incomeText = Child("IncomeText", l.Prefabs).AddComponent<CIncomeText>();
            incomeText.CountText = Child("Count", incomeText.transform, typeof(Text)).GetComponent<Text>();
            incomeText.ResourceImage = Child("Icon", incomeText.transform, typeof(Image)).GetComponent<Image>();
            l.Controller = ui.AddComponent<CLevelController>();
            l.Controller.BaseResources = new[] { l.Food, l.Wood, l.Gold, l.Mana };
            // Called by hand, after BaseResources is set, in place of the serialization callback
            // that loading a scene file would trigger.
            l.Controller.OnAfterDeserialize();
            l.Controller.IncomeTextPrefab = incomeText;
            l.Controller.IncomeParent = ui.transform;
            l.Controller.DefaultCheckMark = Child("CheckMark", l.Prefabs);
            l.Controller.SkipCutsceneButton = l.SkipCutsceneButton.gameObject;
            l.SkipCutsceneButton.onClick.AddListener(l.Controller.SkipCutscene);

            l.Timing = Root(l, "Clock").AddComponent<CLevelTiming>();

            var w = E_PEOPLE_TYPE.E_WORKER;
            // Wood balances too: cut gives 6 and uproot 2, that is 8, which is what build (5) and
            // upgrade (3) cost together.
            l.Tree = AddObject(l, "Tree", "tree", new Vector3(4, 2),
                State("cut", 2f, Res((l.Food, 1)), Res((l.Wood, 6)), w),
                State("uproot", 1f, Res((l.Food, 1)), Res((l.Wood, 2)), w));
            l.House = AddObject(l, "House", "house", new Vector3(6, 0),
                State("build", 3f, Res((l.Wood, 5)), Res(), w),
                State("upgrade", 3f, Res((l.Wood, 3), (l.Food, 1)), Res((l.Gold, 2)), w));

            // Every root is still inactive here, so configure can change fields or add objects
            // (AddObject leaves them inactive while Built is false).
            configure?.Invoke(l);
            // ToArray takes a snapshot so that enumeration cannot fail if the list grows during
            // activation.
            foreach (var go in l.Roots.ToArray())
                go.SetActive(true);
            // From now on AddObject activates each new object straight away.
            l.Built = true;
        }

        /// <summary>
        /// CDialog's panel, portrait and text fields are private, so Set fills them by name; for
        /// "Left" the names are _leftPanel, _persLeft and _textLeft.
        /// </summary>
        private static void BuildDialog(Level l, Transform parent)
        {
            var dialog = Child("Dialog", parent);
            var panel = Child("panel", dialog.transform);
            l.Dialog = dialog.AddComponent<CDialog>();
            foreach (var side in new[] { "Left", "Right" })
            {
                var sidePanel = Child(side, panel.transform, typeof(RectTransform));
                Set(l.Dialog, "_" + side.ToLower() + "Panel", sidePanel);
                Set(l.Dialog, "_pers" + side, Child("pers", sidePanel.transform, typeof(Image)).GetComponent<Image>());
                Set(l.Dialog, "_text" + side, Child("text", sidePanel.transform, typeof(Text)).GetComponent<Text>());
            }
            l.DialogNext = Child("next", panel.transform, typeof(Button)).GetComponent<Button>();
            l.DialogNext.onClick.AddListener(l.Dialog.Next);
        }

        private static void BuildBubble(Level l, Transform parent)
        {
            var bubble = Child("Bubble", parent, typeof(RectTransform)).AddComponent<CBubble>();
            Text AddText(string name) => Child(name, bubble.transform, typeof(Text)).GetComponent<Text>();
            bubble.Title = AddText("Title");
            bubble.AdditionalText = AddText("Additional");
            bubble.PostfixText = AddText("Postfix");
            bubble.Pictures = Child("Pictures", bubble.transform);
            bubble.NeedRow = Child("Need", bubble.transform);
            bubble.IncomeRow = Child("Income", bubble.transform);
            foreach (var row in new[] { bubble.NeedRow, bubble.IncomeRow })
            {
                Child("label", row.transform, typeof(Text));
                // Four slots per row, each holding an icon and a count; Program reads a row's Text
                // components and skips the first, which is the label.
                for (var i = 0; i < 4; i++)
                {
                    var slot = Child("slot", row.transform);
                    Child("icon", slot.transform, typeof(Image));
                    Child("count", slot.transform, typeof(Text));
                }
            }
            l.Bubble = bubble;
        }

        private static void BuildResult(Level l, Transform parent)
        {
            var result = Child("Result", parent);
            l.Result = result.AddComponent<CLevelResult>();
            Text AddText(string name) => Child(name, result.transform, typeof(Text)).GetComponent<Text>();
            l.Result.ResourcesText = AddText("Resources");
            l.Result.BuildingsText = AddText("Buildings");
            l.Result.TimeText = AddText("Time");
            l.Result.ScoreText = AddText("Score");
            // Medal objects in the order bronze, silver, gold.
            l.Result.Medals = new[] { "bronze", "silver", "gold" }.Select(n => Child(n, result.transform)).ToArray();
            // Kept inactive so it stays hidden when the level wakes; Program waits for it to
            // become active.
            result.SetActive(false);
        }

        // A level object on the road (at a road's end, since an object makes its place dangerous): clicks through
        // its InteractionController, states, a worker controller and an image.
        public static InteractableObject AddObject(Level l, string name, string tag, Vector3 position, params StateData[] states)
        {
            // Uses the base WorkerController.
            return AddObject<WorkerController>(l, name, tag, position, states);
        }

        // The same with another worker controller (a workshop, a quest, a bonfire...).
        public static InteractableObject AddObject<T>(Level l, string name, string tag, Vector3 position, params StateData[] states) where T : WorkerController
        {
            var go = Root(l, name, typeof(Collider2D), typeof(InteractionController), typeof(StateController));
            go.transform.position = position;
            // States are added in the order the caller passes them.
            go.GetComponent<StateController>().States.AddRange(states);
            var obj = go.AddComponent<InteractableObject>();
            // _tag and _nameTitle are private fields of InteractableObject, so they are set by
            // reflection.
            Set(obj, "_tag", tag);
            Set(obj, "_nameTitle", name);
            go.AddComponent<T>();
            var image = Child("image", go.transform, typeof(SpriteRenderer));
            image.GetComponent<SpriteRenderer>().material = new Material { name = "hit_material" };
            image.AddComponent<HitImage>();
            // While the level is still being built, the object waits for BuildLevel to activate
            // the roots.
            if (l.Built)
                go.SetActive(true);
            return obj;
        }

        /// <summary>
        /// Each entry in workers becomes one RequiredWorker that plays "work", the state the worker
        /// prefab's animator has a length for; State("cut", 2f, ..., w) needs one worker.
        /// </summary>
        public static StateData State(string name, float workTime, ResourceList price, ResourceList income, params E_PEOPLE_TYPE[] workers)
        {
            var state = new StateData
            {
                StateName = name, WorkTime = workTime, Price = new StatePrice { Resources = price }, Income = new StateIncome { Resources = income },
                RequiredWorkers = workers.Select(t => new RequiredWorker { WorkerType = t, Animation = "work" }).ToList()
            };
            // Called by hand once every field is set, as it would be after deserialization.
            state.OnAfterDeserialize();
            return state;
        }

        /// <summary>
        /// With no arguments it returns an empty list, as the house's build income uses.
        /// </summary>
        public static ResourceList Res(params (Sprite, int)[] counts)
        {
            var list = new ResourceList();
            foreach (var (sprite, count) in counts)
                list.AddResource(sprite, count);
            return list;
        }

        // A player's left click on an object or a button: press, release, and the pointer events of the release.
        public static void Click(GameObject target)
        {
            // The button is held for one frame before PointerDown and released for one frame
            // before PointerUp and Click, in the order a real click produces.
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.PointerDown(target);
            Host.SetMouseButton(0, false);
            Host.Frame();
            Host.PointerUp(target);
            Host.Click(target);
        }

        public static GameObject Child(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            // worldPositionStays is false, so the new object keeps its zero local transform under
            // the parent; Child does not add to Roots, so the object wakes with its parent.
            go.transform.SetParent(parent, false);
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }

        public static GameObject Root(Level l, string name, params Type[] components)
        {
            var go = new GameObject(name);
            // Made inactive before any component is added, so each component's Awake waits until
            // BuildLevel activates the root.
            go.SetActive(false);
            foreach (var type in components)
                go.AddComponent(type);
            l.Roots.Add(go);
            return go;
        }

        // A serialized private field, as the scene file sets it.
        public static void Set(object target, string field, object value)
        {
            // GetField finds only private fields declared on the runtime type itself, not private
            // ones from a base class; with a wrong name it returns null and the SetValue call
            // throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static Sprite Sprite(string name)
        {
            // A bare sprite with only a name; each call makes a new instance.
            return new Sprite { name = name };
        }
    }
}
