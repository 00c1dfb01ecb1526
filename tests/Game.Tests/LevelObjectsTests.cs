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

        [Fact]
        public void ClickObjectAdvancesByClicksButNotWhileItsTimeRuns()
        {
            InteractableObject bush = null;
            var l = Build(c => bush = AddObject<ClickWorkerController>(c, "Bush", "bush", new Vector3(0, 2),
                State("ripen", 2f, Res(), Res((c.Food, 2)), E_PEOPLE_TYPE.E_TIME),
                State("pick", 1f, Res(), Res()),
                State("dig", 1f, Res(), Res())));
            Host.Run(0.5f);
            var ripen = bush.CurrentStateData;
            Assert.True(ripen.Transition.InProgress);

            // While the time runs, a click adds nothing and the bubble stays hidden.
            Click(bush.gameObject);
            Assert.Same(ripen, bush.CurrentStateData);
            Assert.True(ripen.Transition.Progress < 0.5f);
            Until(() => bush.CurrentStateData.StateName == "pick");
            Assert.Equal(5, l.Controller.GetResourceCount(l.Food));

            // Each click then finishes a stage.
            Click(bush.gameObject);
            Assert.Equal("dig", bush.CurrentStateData.StateName);
            Click(bush.gameObject);
            Assert.Null(bush.CurrentStateData);
        }

        // A quest on the spot above the door with two workplaces: its stage costs 4 food paid step by step.
        private static QuestWorkerController Quest(Level l, int workers = 2)
        {
            var w = E_PEOPLE_TYPE.E_WORKER;
            var quest = AddObject<QuestWorkerController>(l, "Quest", "quest", new Vector3(0, 2),
                State("feed", 2f, Res((l.Food, 4)), Res((l.Gold, 3)), w, w),
                State("thank", 1f, Res((l.Food, 1)), Res(), w)).GetComponent<QuestWorkerController>();
            l.Config.InitialWorkersCount = workers;
            l.Config.start_resorce.AddResource(l.Food, 5);
            quest.WorkplaceIconPrefab = Child("Workplace", l.Prefabs, typeof(SpriteRenderer)).AddComponent<WorkplaceIcon>();
            quest.WorkplaceIconPrefab.Darken();
            Child("offset1", quest.transform).transform.localPosition = new Vector3(-0.5f, 0);
            Child("offset2", quest.transform).transform.localPosition = new Vector3(0.5f, 0);
            return quest;
        }

        private static Color[] Icons(QuestWorkerController quest)
        {
            return quest.GetComponentsInChildren<WorkplaceIcon>().Select(i => i.GetComponent<SpriteRenderer>().color).ToArray();
        }

        [Fact]
        public void QuestWorkersFillSlotsAndPayStepByStep()
        {
            QuestWorkerController quest = null;
            var l = Build(c => quest = Quest(c));
            Host.Run(0.5f);
            var go = quest.gameObject;
            var icon = quest.WorkplaceIconPrefab;
            int Food() => l.Controller.GetResourceCount(l.Food);
            var feed = quest.GetComponent<InteractableObject>().CurrentStateData;

            // One worker per click takes the first slot and pays 1 food a second: a quarter of the stage.
            Click(go);
            Until(() => Icons(quest)[0].Equals(icon.LightenColor));
            Assert.Equal(icon.DarkenColor, Icons(quest)[1]);
            Assert.Equal(8, Food());
            Host.Run(1.05f);
            Assert.Equal(7, Food());
            Assert.Equal(0.25f, feed.Transition.Progress);

            // Right click frees the last slot taken.
            RightClick(go);
            Assert.Equal(new[] { icon.DarkenColor, icon.DarkenColor }, Icons(quest));
            Assert.True(l.Units.GetWorkers().All(w => w.IsFree()));
            Host.Run(1.05f);
            Assert.Equal(7, Food());

            // Both slots: two payments a step, until the price is paid; the workers go and the income comes.
            Click(go);
            Host.Frame();
            Click(go);
            Until(() => Icons(quest).All(c => c.Equals(icon.LightenColor)));
            Until(() => l.Controller.GetResourceCount(l.Gold) == 3);
            Assert.Equal(4, Food());
            Assert.Equal("thank", quest.GetComponent<InteractableObject>().CurrentStateData.StateName);
            Host.Frame();
            Assert.True(l.Units.GetWorkers().All(w => w.IsFree()));
        }

        [Fact]
        public void QuestOnWorkTimeAndItsRefusals()
        {
            QuestWorkerController quest = null;
            var l = Build(c =>
            {
                quest = Quest(c, 3);
                quest.UseWorkTime = true;
            });
            Host.Run(0.5f);
            var go = quest.gameObject;
            var obj = go.GetComponent<InteractableObject>();
            int Food() => l.Controller.GetResourceCount(l.Food);
            bool Waiting() => l.Units.GetWorkers().Any(w => !w.IsFree());
            var refused = 0;
            obj.FailedInteractionDelegates.Add(() => refused++);

            // Two slots take two workers; a third click finds no slot and the third worker stays.
            Click(go);
            Host.Frame();
            Click(go);
            Host.Frame();
            Click(go);
            Host.Frame();
            Assert.Equal(1, refused);
            Assert.Single(l.Units.GetWorkers(), w => w.IsFree());

            // On work time two workers end the 2 s stage in a second, without paying.
            var feed = obj.CurrentStateData;
            Until(() => Icons(quest).All(c => c.Equals(quest.WorkplaceIconPrefab.LightenColor)));
            var progress = feed.Transition.Progress;
            Host.Run(0.25f);
            Assert.InRange(feed.Transition.Progress - progress, 0.24f, 0.28f);
            Until(() => obj.CurrentStateData != feed);
            Assert.Equal(8, Food());
            Host.Frame();
            Assert.False(Waiting());

            // No food for a step, then no worker: the click is refused.
            l.Controller.PayPrice(Res((l.Food, 8)));
            Click(go);
            Assert.Equal(2, refused);
            l.Controller.AddResources(Res((l.Food, 1)));
            foreach (var worker in l.Units.GetWorkers().ToArray())
                l.Units.UnregisterWorker(worker);
            Click(go);
            Assert.Equal(3, refused);
        }
    }
}
