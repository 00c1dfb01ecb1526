using System.Collections.Generic;
using System.Linq;
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    // A level's tutorial as its scene holds it: a canvas with the control, one hint a child (its panel hidden) with
    // its triggers beside it, and an arrow prefab.
    [Collection("engine")]
    public class TutorialTests : EngineTest
    {
        private CTutorialControl _tutorial;
        private readonly List<CTutorialHint> _hints = new List<CTutorialHint>();
        private readonly List<int> _done = new List<int>();

        private Level BuildTutorial(System.Action<Level> configure, int hints)
        {
            return Build(c =>
            {
                var arrow = Child("Arrow", c.Prefabs).AddComponent<CTutorialArrow>();
                _tutorial = Root(c, "Tutorial", typeof(Canvas)).AddComponent<CTutorialControl>();
                for (var i = 0; i < hints; i++)
                {
                    var hint = Child("Hint", _tutorial.transform).AddComponent<CTutorialHint>();
                    Child("panel", hint.transform, typeof(Text)).SetActive(false);
                    hint.TutorialArrowPrefab = arrow;
                    var n = i + 1;
                    hint.OnHintCompletedEvent.AddListener(() => _done.Add(n));
                    _hints.Add(hint);
                }
                configure(c);
            });
        }

        private bool Showing(int n) => _hints[n - 1].transform.GetChild(0).gameObject.activeInHierarchy;

        private CTutorialArrow[] Arrows() => _tutorial.GetComponentsInChildren<CTutorialArrow>();

        private static void StartLevel()
        {
            Host.Run(0.5f);
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
        }

        [Fact]
        public void Tutorial_ShowsReadyHintsInOrder_PointsItsArrow_HidesOnTriggerOrTime_Ends()
        {
            // 1: the tree, until its cutting starts; 2: the house once 5 wood are held, for 3 s; 3: the worker
            // found cutting, for the message time (10 s).
            var l = BuildTutorial(c =>
            {
                _hints[0].SetObjectToPoint(c.Tree.gameObject);
                var cut = _hints[0].gameObject.AddComponent<StateStartedEventTrigger>();
                (cut.Object, cut.StateName, cut.HideTrigger) = (c.Tree, "cut", true);
                _hints[1].SetObjectToPoint(c.House.gameObject);
                _hints[1].CustomShowTime = 3f;
                _hints[1].gameObject.AddComponent<EnoughResourcesEventTrigger>().ResourceList = Res((c.Wood, 5));
                _hints[2].PointToDynamicObject = true;
                var working = _hints[2].gameObject.AddComponent<CharacterStateDynamicEventTrigger>();
                (working.Type, working.StateClassName) = (E_PEOPLE_TYPE.E_WORKER, typeof(WorkingState).ToString());
            }, 3);
            Host.Run(0.5f);
            Assert.False(Showing(1)); // the tutorial waits for the level to start
            Click(l.Tree.gameObject);
            Assert.True(Showing(1) && !Showing(2));
            Assert.Equal("Tutorial1_1", _hints[0].GetComponentInChildren<Text>().text);
            // The tutorial's canvas draws over the level, and lower while the game is paused.
            var canvas = _tutorial.GetComponent<Canvas>();
            Assert.Equal(2, canvas.sortingOrder);
            Time.timeScale = 0;
            Host.Frame();
            Assert.Equal(1, canvas.sortingOrder);
            Time.timeScale = 1;
            Assert.Equal(l.Tree.transform.position + new Vector3(0, 0, -2), Arrows().Single().transform.position);

            while (!l.Tree.CurrentStateData.Transition.InProgress)
                Host.Frame();
            Host.Frame();
            Assert.False(Showing(1));
            Assert.Equal(new[] { 1 }, _done);
            Assert.Empty(Arrows());

            // After the cycle's pause the house's hint waits for wood; the next one, ready, points at the worker.
            Host.Run(2.5f);
            Assert.True(Showing(3) && !Showing(2) && l.Controller.GetResourceCount(l.Wood) == 0);
            Assert.Equal("Tutorial1_3", _hints[2].GetComponentInChildren<Text>().text);
            Host.Run(1f);
            var worker = l.Units.GetWorkers().Single();
            Assert.Equal(worker.transform.position + new Vector3(0, 0, -2), Arrows().Single().transform.position);
            Host.Run(9.2f);
            Assert.False(Showing(3));
            Assert.Equal(new[] { 1, 3 }, _done);

            // The waiting hint, ready now, comes next and closes after its own time; then the tutorial is over.
            Host.Run(2.2f);
            Assert.True(Showing(2));
            Assert.Equal(l.House.transform.position + new Vector3(0, 0, -2), Arrows().Single().transform.position);
            Host.Run(3f);
            Assert.Equal(new[] { 1, 3, 2 }, _done);
            Assert.True(_hints.All(h => h.IsShown) && Arrows().Length == 0);
        }

        [Fact]
        public void Tutorial_RespectsTheHintsSettingAndEasyDifficulty()
        {
            // Easy: a hint meant only for harder levels closes at once, and the next one shows.
            var l = BuildTutorial(c =>
            {
                ((PlayerProfile)c.Game.Profile).Difficulty = Difficulty.Easy;
                _hints[0].SetObjectToPoint(c.Tree.gameObject);
                _hints[0].DisableForEasyMode = true;
                _hints[1].SetObjectToPoint(c.House.gameObject);
            }, 3);
            StartLevel();
            Host.Frame();
            Assert.Equal(new[] { 1 }, _done);
            Host.Run(2f);
            Assert.True(Showing(2) && Arrows().Length == 1);

            // The player turns hints off from the tutorial: the shown hint closes, and no other shows.
            _tutorial.OffTutorial();
            Assert.False(l.Game.Profile.IsHintsEnabled);
            Assert.True(!Showing(2) && Arrows().Length == 0);
            Host.Run(15f);
            Assert.False(_hints[2].transform.GetChild(0).gameObject.activeSelf);

            // With hints off the next level's tutorial turns off at once.
            _hints.Clear();
            BuildTutorial(c => { }, 1);
            Host.Frame();
            StartLevel();
            Host.Frame();
            Assert.False(_tutorial.gameObject.activeSelf);
            Assert.False(_hints[0].IsShown);
        }
    }
}
