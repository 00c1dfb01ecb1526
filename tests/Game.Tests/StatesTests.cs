using System;
using System.IO;
using System.Linq;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("engine")]
    public class StatesTests : IDisposable
    {
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "StatesTests_" + Guid.NewGuid().ToString("N"));
        private readonly Sprite _wood = new Sprite { name = "wood" };
        private readonly Sprite _gold = new Sprite { name = "gold" };
        private readonly Sprite _food = new Sprite { name = "food" };
        private CLevelController _level;

        public StatesTests()
        {
            Host.Reset();
            Host.DataPath = _dataPath;
            CommonIncludes.LastClickFrameNumber = -1;
        }

        public void Dispose()
        {
            Host.Reset();
            Directory.Delete(_dataPath, true);
        }

        private static GameObject Child(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent);
            return go;
        }

        private ResourceList Res(params (Sprite, int)[] counts)
        {
            var list = new ResourceList();
            foreach (var (sprite, count) in counts)
                list.AddResource(sprite, count);
            return list;
        }

        // A level as its scene holds it: game services, a road of three points from the door, the unit
        // controller, the level config with its start resources, and the level controller with its UI.
        private void BuildLevel(ResourceList startResources)
        {
            var gc = new GameObject("GameController");
            gc.SetActive(false);
            var game = gc.AddComponent<GameController>();
            game.GameConfig = ScriptableObject.CreateInstance<GameControllerConfig>();
            game.SoundConfig = ScriptableObject.CreateInstance<SoundManagerConfig>();
            game.SoundConfig.LevelsSounds = new SfxDictionary();
            game.SoundConfig.SoundEffects = new SfxDictionary();
            game.AwardsAsset = ScriptableObject.CreateInstance<AwardsConfig>();
            gc.SetActive(true);

            var roads = new GameObject("Waypoints");
            roads.SetActive(false);
            var graph = roads.AddComponent<Graph>();
            for (var i = 0; i < 3; i++)
                graph.Points.Add(new Graph.GraphPoint { Point = new Vector3(i * 2, 0, 0) });
            graph.Edges.Add(new Graph.GraphEdge { Start = 0, End = 1 });
            graph.Edges.Add(new Graph.GraphEdge { Start = 1, End = 2 });
            roads.AddComponent<CWaypoints>();
            roads.SetActive(true);

            new GameObject("Units").AddComponent<CUnitController>();

            var config = new GameObject("Config").AddComponent<CLevelConfig>();
            config.InitialWorkersCount = 0;
            config.start_resorce = startResources;
            config.MusicClipName = "none";
            config.StartLevelEvent = new UnityEvent();

            // Prefabs sit under an inactive holder, so only their copies live.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var incomeText = Child("IncomeText", prefabs.transform).AddComponent<CIncomeText>();
            incomeText.CountText = Child("Count", incomeText.transform).AddComponent<Text>();
            incomeText.ResourceImage = Child("Icon", incomeText.transform).AddComponent<Image>();

            var ui = new GameObject("Level");
            ui.SetActive(false);
            ui.AddComponent<Canvas>();
            ui.AddComponent<BonusesController>();
            _level = ui.AddComponent<CLevelController>();
            _level.IncomeTextPrefab = incomeText;
            _level.DefaultCheckMark = Child("CheckMark", prefabs.transform);
            _level.OnResourceCountChange = new UnityEvent();
            _level.OnRoadDangerChange = new UnityEvent();
            _level.OnLevelStarted = new UnityEvent();
            Child("Result", ui.transform).AddComponent<CLevelResult>();
            var bubble = Child("Bubble", ui.transform, typeof(RectTransform)).AddComponent<CBubble>();
            bubble.NeedRow = Child("Need", bubble.transform);
            bubble.IncomeRow = Child("Income", bubble.transform);
            foreach (var row in new[] { bubble.NeedRow, bubble.IncomeRow })
                for (var i = 0; i < 2; i++)
                    Child("Text", row.transform).AddComponent<Text>();
            ui.SetActive(true);

            // The start resources come after the start dialog's pause.
            Host.Run(0.2f);
        }

        private static StateData State(string name, float workTime, ResourceList price = null, params E_PEOPLE_TYPE[] workers)
        {
            return new StateData
            {
                StateName = name,
                WorkTime = workTime,
                Price = new StatePrice { Resources = price ?? new ResourceList() },
                Income = new StateIncome(),
                RequiredWorkers = workers.Select(w => new RequiredWorker { WorkerType = w }).ToList()
            };
        }

        // An object at the road's far end, its components in the scene's order.
        private static InteractableObject BuildObject(params StateData[] states)
        {
            var go = new GameObject("Object");
            go.SetActive(false);
            go.transform.position = new Vector3(4, 0, 0);
            go.AddComponent<Collider2D>();
            go.AddComponent<InteractionController>();
            go.AddComponent<StateController>().States.AddRange(states);
            var obj = go.AddComponent<InteractableObject>();
            go.AddComponent<WorkerController>();
            go.SetActive(true);
            Host.Frame();
            return obj;
        }

        private static void Click(InteractableObject obj)
        {
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.Frame();
            Host.PointerUp(obj.gameObject);
        }

        [Fact]
        public void TransitionFinishesAfterWorkTimeAndMovesToNextState()
        {
            BuildLevel(new ResourceList());
            var tree = BuildObject(State("grow", 1f, null, E_PEOPLE_TYPE.E_TIME), State("ripe", 1f, null, E_PEOPLE_TYPE.E_WORKER));
            var grow = tree.CurrentStateData;
            StateInfo newState = null;
            tree.StatesApi.OnNewCurrentState.AddListener(info => newState = info);

            Host.Run(0.9f);
            Assert.Same(grow, tree.CurrentStateData);
            Assert.True(grow.Transition.InProgress);

            Host.Run(0.2f);
            Assert.True(grow.Transition.Finished);
            Assert.Equal("ripe", tree.CurrentStateData.StateName);
            Assert.Equal(1, newState.StateIndex);
            Assert.False(tree.CurrentStateData.Transition.InProgress);
        }

        [Fact]
        public void AllStatesFinishedAfterTheLastState()
        {
            BuildLevel(new ResourceList());
            var obj = BuildObject(State("first", 0.5f, null, E_PEOPLE_TYPE.E_TIME), State("last", 0.5f, null, E_PEOPLE_TYPE.E_TIME));
            var finished = 0;
            obj.StatesApi.OnAllStatesFinished.AddListener(() => finished++);

            Host.Run(0.7f);
            Assert.Equal("last", obj.CurrentStateData.StateName);
            Assert.Equal(0, finished);

            Host.Run(1f);
            Assert.Equal(1, finished);
            Assert.Null(obj.CurrentStateData);
            Assert.True(obj.MouseEvents.IsInteractionDisabled);
        }

        [Fact]
        public void PriceIsPaidOnlyWhenItAllCanBe()
        {
            BuildLevel(Res((_wood, 5), (_gold, 1)));
            var house = BuildObject(State("build", 0.5f, Res((_wood, 3), (_gold, 2))), State("built", 1f, null, E_PEOPLE_TYPE.E_WORKER));
            house.CurrentStateData.Income.Resources.AddResource(_food, 4);

            Click(house);
            Host.Run(1f);
            Assert.Equal(5, _level.GetResourceCount(_wood));
            Assert.Equal(1, _level.GetResourceCount(_gold));
            Assert.Equal("build", house.CurrentStateData.StateName);
            Assert.False(house.CurrentStateData.Transition.InProgress);

            _level.AddResources(Res((_gold, 1)));
            Click(house);
            Assert.Equal(2, _level.GetResourceCount(_wood));
            Assert.Equal(0, _level.GetResourceCount(_gold));
            Host.Run(0.6f);
            Assert.Equal("built", house.CurrentStateData.StateName);
            Assert.Equal(4, _level.GetResourceCount(_food));
        }
    }
}
