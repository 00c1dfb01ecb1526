using System;
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    // Level objects beyond gathering, on a level built by LevelScene: workshops, click objects, quest workplaces,
    // the bonfire, what follows an object's states, and the HUD.
    [Collection("engine")]
    public class LevelObjectsTests : EngineTest
    {
        private static void Until(Func<bool> done)
        {
            for (var i = 0; i < 2000 && !done(); i++)
                Host.Frame();
            Assert.True(done());
        }

        private static void RightClick(GameObject target)
        {
            Host.SetMouseButton(1, true);
            Host.Frame();
            Host.SetMouseButton(1, false);
            Host.Frame();
            Host.PointerUp(target, 1);
        }

        // A workshop on the spot above the door (road point 5), worked by one worker.
        private static BuildingWorkerController Workshop(Level l, string name = "Workshop", float x = 0, float y = 2)
        {
            return AddObject<BuildingWorkerController>(l, name, "workshop", new Vector3(x, y),
                State("work", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER)).GetComponent<BuildingWorkerController>();
        }

        [Fact]
        public void WorkshopTakesOneWorkerUntilClickedAgain()
        {
            BuildingWorkerController shop = null;
            BuildingWorkEventTrigger started = null;
            BuildingWorkFinishedEventTrigger stopped = null;
            var l = Build(c =>
            {
                shop = Workshop(c);
                started = shop.gameObject.AddComponent<BuildingWorkEventTrigger>();
                started.BuildingWorkerController = shop;
                stopped = shop.gameObject.AddComponent<BuildingWorkFinishedEventTrigger>();
                stopped.BuildingWorkerController = shop;
            });
            started.Init();
            stopped.Init();
            Host.Run(0.5f);
            var worker = l.Units.GetWorkers().Single();
            var go = shop.gameObject;
            string Title()
            {
                Host.PointerEnter(go);
                var title = l.Bubble.Title.text;
                Host.PointerExit(go);
                return title;
            }
            Assert.Equal("add_worker", Title());

            // A left click brings the worker, who works inside, hidden.
            Click(go);
            Until(() => worker.StateMachine.CurrentState is BuildingWorkingState);
            Assert.True(started.IsTriggered);
            Assert.False(stopped.IsTriggered);
            Assert.Equal("stop_working", Title());

            // Another click stops the work.
            Click(go);
            Host.Frame();
            Assert.True(stopped.IsTriggered);
            Assert.True(worker.IsFree());
            Assert.Equal("add_worker", Title());

            // A right click drops a pending request: the worker stays free.
            Click(go);
            RightClick(go);
            Host.Run(2f);
            Assert.True(worker.IsFree());
            Assert.Equal("add_worker", Title());
        }

        // A road point 6 left of the door, for another object.
        private static void Road(Level l, float x, float y, int from)
        {
            l.Graph.Points.Add(new Graph.GraphPoint { Point = new Vector3(x, y) });
            l.Graph.Edges.Add(new Graph.GraphEdge { Start = from, End = l.Graph.Points.Count - 1 });
        }

        [Fact]
        public void YankeeBuildingTurnsDroppedResourcesIntoBonusWhileWorked()
        {
            BuildingWorkerController shop = null;
            YankeeBuilding mill = null;
            var l = Build(c =>
            {
                c.Config.InitialWorkersCount = 2;
                Road(c, -2, 0, 0);
                shop = Workshop(c);
                var building = AddObject(c, "Mill", "mill", new Vector3(-2, 0), State("mill", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER));
                mill = Child("yankee", building.transform).AddComponent<YankeeBuilding>();
                var bar = Child("timebar", mill.transform).AddComponent<CProgressBar>();
                bar.FillImage = Child("fill", bar.transform, typeof(Image)).GetComponent<Image>();
                mill.BonusResourceSprite = c.Wood;
                mill.WorkCycleLength = 2;
                mill.BonusCycleLength = 3;
                mill.BonusResourcesCount = 1;
                Set(mill, "_workplace", shop);
                Set(mill, "_buildingIO", building);
            });
            Host.Run(0.5f);
            int Wood() => l.Controller.GetResourceCount(l.Wood);
            var bar = mill.GetComponentInChildren<CProgressBar>(true);

            // Nobody works there: the tree's wood goes home to the door.
            Click(l.Tree.gameObject);
            Until(() => Wood() == 6);
            Assert.False(mill.IsWorking);

            // A worker in the workshop: every 3 s a bonus wood comes at the mill.
            Click(shop.gameObject);
            Until(() => mill.IsWorking);
            Host.Run(3.1f);
            Assert.Equal(7, Wood());

            // The uprooted tree's 2 wood go to the mill and come out as 3 after its work cycle; a bonus comes meanwhile.
            Click(l.Tree.gameObject);
            var counts = new List<int> { Wood() };
            l.Controller.OnResourceCountChange.AddListener(() => counts.Add(Wood()));
            Until(() => bar.gameObject.activeSelf);
            Host.Run(1f);
            Assert.True(bar.FillImage.fillAmount > 0.4f);
            Until(() => !bar.gameObject.activeSelf);
            Assert.Equal(new[] { 7, 8, 11 }, counts);

            // Captured: the work stops, the timers stand and clicks are off; freed, clicks come back.
            mill.CaptureBuilding();
            Host.Frame();
            Assert.False(mill.IsWorking);
            Assert.True(shop.GetComponent<InteractionController>().IsInteractionDisabled);
            var held = Wood();
            Host.Run(4f);
            Assert.Equal(held, Wood());
            mill.FreeBuilding();
            Assert.False(shop.GetComponent<InteractionController>().IsInteractionDisabled);
            Assert.False(mill.IsCaptured);
        }
    }
}
