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
        private static void RightClick(GameObject target)
        {
            Host.SetMouseButton(1, true);
            Host.Frame();
            Host.SetMouseButton(1, false);
            Host.Frame();
            Host.PointerUp(target, 1);
        }

        // A workshop on the spot above the door (road point 5), worked by one worker.
        private static BuildingWorkerController Workshop(Level l)
        {
            return AddObject<BuildingWorkerController>(l, "Workshop", "workshop", new Vector3(0, 2),
                State("work", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER)).GetComponent<BuildingWorkerController>();
        }

        [Fact]
        public void WorkshopTakesOneWorkerUntilClickedAgain()
        {
            BuildingWorkerController shop = null;
            BuildingWorkEventTrigger started = null;
            BuildingWorkFinishedEventTrigger stopped = null;
            BuildingIcon icon = null;
            var l = Build(c =>
            {
                shop = Workshop(c);
                started = shop.gameObject.AddComponent<BuildingWorkEventTrigger>();
                started.BuildingWorkerController = shop;
                stopped = shop.gameObject.AddComponent<BuildingWorkFinishedEventTrigger>();
                stopped.BuildingWorkerController = shop;
                icon = Child("icon", shop.transform, typeof(SpriteRenderer)).AddComponent<BuildingIcon>();
            });
            Color Icon() => icon.GetComponent<SpriteRenderer>().color;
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
            Assert.Equal(icon.DarkenColor, Icon());

            // A left click brings the worker, who works inside; the icon lights up.
            Click(go);
            Until(() => worker.StateMachine.CurrentState is BuildingWorkingState);
            Assert.True(started.IsTriggered);
            Assert.False(stopped.IsTriggered);
            Assert.Equal("stop_working", Title());
            Assert.Equal(icon.LightenColor, Icon());

            // Another click stops the work.
            Click(go);
            Host.Frame();
            Assert.True(stopped.IsTriggered);
            Assert.True(worker.IsFree());
            Assert.Equal("add_worker", Title());
            Assert.Equal(icon.DarkenColor, Icon());

            // A right click drops a pending request: the worker stays free.
            Click(go);
            RightClick(go);
            Host.Run(2f);
            Assert.True(worker.IsFree());
            Assert.Equal("add_worker", Title());
            Assert.Equal(icon.DarkenColor, Icon());
        }

        // Job 8: an object's image and its bubble sit on the object.
        [Fact]
        public void ObjectsImageAndBubbleSitOnTheObject()
        {
            var l = Build();
            Host.Run(0.5f);
            Assert.Equal(new Vector3(4, 2), l.Tree.MainImage.transform.position);
            Host.PointerEnter(l.Tree.gameObject);
            Host.Frame();
            Assert.Equal(new Vector3(4, 2, -25), l.Bubble.transform.position);

            // A bubble that follows an object moves with it.
            var walker = new GameObject("walker");
            l.Bubble.ShowBubble(new BubbleInfo("walker", new Vector2(4, 2)) { FollowGameObject = walker });
            walker.transform.position = new Vector3(2, 0);
            Host.Frame();
            Assert.Equal(new Vector3(2, 0, -25), l.Bubble.transform.position);
        }

        // A new road point joined to point `from`, for another object.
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

            // Captured: the work stops, no more wood comes and clicks are off; freed, clicks come back.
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

            // While the time runs, a click adds nothing; the time's income comes by itself.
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

            // One worker per click takes the first slot and pays 1 food a second: a quarter of the stage; 3 food to go.
            Click(go);
            Until(() => Icons(quest)[0].Equals(icon.LightenColor));
            Assert.Equal(icon.DarkenColor, Icons(quest)[1]);
            Assert.Equal(8, Food());
            Host.Run(1.05f);
            Assert.Equal(7, Food());
            Assert.Equal(0.25f, feed.Transition.Progress);
            Host.PointerEnter(go);
            Assert.Equal("Stage 1", l.Bubble.AdditionalText.text);
            Assert.Equal("3", l.Bubble.NeedRow.GetComponentsInChildren<Text>()[1].text);
            Host.PointerExit(go);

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

        [Fact]
        public void BonfireBurnsWoodWhileAWorkerTendsIt()
        {
            BonfireWorkerController fire = null;
            BuildingIcon icon = null;
            var l = Build(c =>
            {
                var weather = new GameObject("Weather");
                weather.SetActive(false);
                weather.AddComponent<WeatherController>().WeatherTimebar = Child("bar", weather.transform, typeof(Image)).GetComponent<Image>();
                weather.GetComponent<WeatherController>().WeatherData = new WeathersDictionary();
                var camp = new GameObject("Camp");
                camp.SetActive(false);
                c.Roots.Add(weather);
                c.Roots.Add(camp);
                Child("fire_halo", camp.transform, typeof(Animator));
                fire = AddObject<BonfireWorkerController>(c, "Bonfire", "bonfire", new Vector3(0, 2),
                    State("burn", 1f, Res((c.Wood, 1)), Res(), E_PEOPLE_TYPE.E_WORKER)).GetComponent<BonfireWorkerController>();
                fire.transform.SetParent(camp.transform);
                fire.AttackRadius = 2;
                fire.PayTimeout = 1;
                fire.BorderRenderer = Child("border", fire.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                fire.BonfireHotzone = Child("hotzone", fire.transform, typeof(Collider2D)).AddComponent<MouseEvents>();
                fire.HitCircle = Child("circle", fire.transform, typeof(SpriteRenderer)).AddComponent<HitCircle>();
                icon = Child("icon", fire.transform, typeof(SpriteRenderer)).AddComponent<BuildingIcon>();
                c.Config.start_resorce.AddResource(c.Wood, 2);
                EnemyTests.Spawner(c, EnemyTests.Enemy<CEnemy>(c, EnemyType.SPIRIT), new Vector3(0, 2), new Vector3(0, 2));
            });
            Host.Run(0.5f);
            var worker = l.Units.GetWorkers().Single();
            var go = fire.gameObject;
            var spent = new List<int>();
            fire.OnWorkStarted.AddListener(() => spent.Add(0));

            // Pointing at its hot zone shows the range and what it burns a second.
            Host.SendMouse(fire.BonfireHotzone.gameObject, "OnMouseEnter");
            Assert.True(fire.BorderRenderer.enabled);
            Assert.Equal(new Vector2(4, 4), fire.BorderRenderer.size);
            Assert.Equal("bonfire", l.Bubble.Title.text);
            Host.SendMouse(fire.BonfireHotzone.gameObject, "OnMouseExit");
            Assert.False(fire.BorderRenderer.enabled);

            // A click calls a worker; while he tends it the fire burns 1 wood a second, until none is left.
            Click(go);
            Until(() => worker.StateMachine.CurrentState is WorkingState);
            Assert.Single(spent);
            // A spirit in its range dies while the fire burns.
            Until(() => l.Units.GetActiveEnemies().Count == 1);
            var spirit = l.Units.GetActiveEnemies().Single();
            Host.Frame();
            Assert.True(spirit.CurrentHp <= 0);
            Assert.Equal(icon.LightenColor, icon.GetComponent<SpriteRenderer>().color);
            Host.Run(1.1f);
            Assert.Equal(1, l.Controller.GetResourceCount(l.Wood));
            Until(() => worker.IsFree());
            Assert.Equal(0, l.Controller.GetResourceCount(l.Wood));
            Assert.Equal(icon.DarkenColor, icon.GetComponent<SpriteRenderer>().color);
        }

        [Fact]
        public void SignsFollowWhetherTheHousesPriceCanBePaid()
        {
            Sprite enough = new Sprite(), lack = new Sprite(), green = new Sprite();
            SpriteRenderer sign = null, ground = null;
            StateEnoughResourcesTrigger trigger = null;
            var l = Build(c =>
            {
                var h = c.House.transform;
                sign = Child("sign", h, typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
                var swap = sign.gameObject.AddComponent<OnEnoughResourcesSpriteSwap>();
                swap.EnoughResourcesSprite = enough;
                swap.LackResourcesSprite = lack;
                trigger = Child("hint", h).AddComponent<StateEnoughResourcesTrigger>();
                trigger.InteractableObject = c.House;
                trigger.TargetStateName = "build";
                trigger.TriggerOn = new UnityEngine.Events.UnityEvent();
                trigger.TriggerOff = new UnityEngine.Events.UnityEvent();
                ground = Child("ground", h, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                var grounds = new GroundTypeToSpriteDict { { BuildingGround.GroundTypes.GREEN, green } };
                Set(ground.gameObject.AddComponent<BuildingGround>(), "_groundTypeToSprite", grounds);
            });
            var on = new List<bool>();
            trigger.TriggerOn.AddListener(() => on.Add(true));
            trigger.TriggerOff.AddListener(() => on.Add(false));
            Host.Run(0.5f);
            Assert.Same(lack, sign.sprite);

            // 5 wood pay the building: the sign turns and the hint's trigger fires once.
            l.Controller.AddResources(Res((l.Wood, 5)));
            l.Controller.AddResources(Res((l.Wood, 3)));
            Assert.Same(enough, sign.sprite);
            Assert.Equal(new[] { true }, on);

            // Building pays it: 3 wood left, the sign and the hint turn back.
            Click(l.House.gameObject);
            Assert.Same(lack, sign.sprite);
            Assert.Equal(new[] { true, false }, on);
            // The upgrade's 3 wood and 1 food can be paid: the sign turns as the house moves on to it.
            Until(() => l.House.CurrentStateData.StateName == "upgrade");
            Assert.Same(enough, sign.sprite);
            Click(l.House.gameObject);

            // With all states done the sign goes.
            Until(() => l.House.CurrentStateData == null);
            Assert.False(sign.gameObject.activeSelf);

            // The ground takes the level's ground type as the level's config gives it; an unknown one keeps it.
            var b = ground.GetComponent<BuildingGround>();
            b.SetGroundSprite(BuildingGround.GroundTypes.GREEN);
            b.SetGroundSprite(BuildingGround.GroundTypes.BLUE);
            Assert.Same(green, ground.sprite);
        }

        private static Text Holder(Transform row, int i) => row.GetChild(i).GetComponent<InventoryObject>().CountText;

        [Fact]
        public void HudShowsCountsTooltipsAndSpawnsWorkers()
        {
            Sprite clock = new Sprite { name = "clock" }, workerIcon = new Sprite();
            Transform bases = null, items = null, heroes = null;
            Tooltip tip = null;
            ButtonBubble button = null;
            WorkerSpawnPoint spawn = null;
            var l = Build(c =>
            {
                c.Config.start_resorce.AddResource(clock, 1);
                var hud = new GameObject("Hud");
                hud.SetActive(false);
                c.Roots.Add(hud);
                var item = Child("Item", c.Prefabs).AddComponent<InventoryObject>();
                item.Icon = Child("icon", item.transform, typeof(Image)).GetComponent<Image>();
                item.CountText = Child("count", item.transform, typeof(Text)).GetComponent<Text>();
                var panel = Child("Resources", hud.transform).AddComponent<ResourcesPanel>();
                (bases, items, heroes) = (Child("base", panel.transform).transform, Child("items", panel.transform).transform, Child("heroes", panel.transform).transform);
                Set(panel, "_inventoryObjectPrefab", item);
                Set(panel, "_baseResourcesTransform", bases);
                Set(panel, "_inventoryTransform", items);
                Set(panel, "_heroesTransform", heroes);
                panel.PeopleTypesToShow = new PeopleTypeToSpriteDict { { E_PEOPLE_TYPE.E_WORKER, workerIcon } };
                panel.ApplicableResources = new SpriteToActionDict { { clock, "ApplyTimeFreeze" } };
                panel.NonSpendableResources = new SpriteToActionDict();
                var sign = Child("sign", hud.transform, typeof(Collider2D), typeof(InteractionController));
                sign.transform.position = new Vector3(2, 1);
                tip = sign.AddComponent<Tooltip>();
                Set(tip, "tooltipTitle", "sign");
                button = Child("button", hud.transform, typeof(Button)).AddComponent<ButtonBubble>();
                Set(button, "title", "menu");
                spawn = Child("spawn", hud.transform).AddComponent<WorkerSpawnPoint>();
                spawn.transform.position = new Vector3(4, 0.5f);
                spawn.CharacterToSpawn = c.WorkerPrefab;
            });
            Host.Run(0.5f);

            // The panel holds the base resources and the clock apart, and the workers; each count follows.
            Assert.Equal(new[] { "3", "0", "0", "0" }, bases.Cast<Transform>().Select(t => t.GetComponent<InventoryObject>().CountText.text));
            Assert.Equal("1", Holder(items, 0).text);
            Assert.Equal("1", Holder(heroes, 0).text);
            l.Controller.AddResources(Res((l.Wood, 6)));
            Assert.Equal("6", Holder(bases, 1).text);
            Host.Click(items.GetChild(0).gameObject);
            Assert.Equal("0", Holder(items, 0).text);

            // A spawned worker stands on the free road point nearest to the spawn point, and is counted.
            spawn.Spawn();
            Host.Run(0.5f);
            var worker = l.Units.GetWorkers().Last();
            Assert.Equal(2, l.Units.GetWorkers().Count);
            Assert.Equal(l.Waypoints.Points[2], worker.HomePoint);
            Assert.Same(worker.StayIdlePoint, worker.CurrentRoadPoint);
            Assert.Contains(worker.CurrentRoadPoint, new[] { 1, 3, 4 }.Select(i => l.Waypoints.Points[i]));
            Assert.Equal("2", Holder(heroes, 0).text);
            foreach (var w in l.Units.GetWorkers().ToArray())
                l.Units.UnregisterWorker(w);
            Host.Frame();
            Assert.Equal(0, heroes.childCount);

            // A tooltip shows its title over its object while pointed at, or for a while when asked.
            Host.PointerEnter(tip.gameObject);
            Host.Frame();
            Assert.Equal("sign", l.Bubble.Title.text);
            Assert.Equal(new Vector3(2, 1, -25), l.Bubble.transform.position);
            Host.PointerExit(tip.gameObject);
            Assert.Equal(-100, l.Bubble.transform.position.z);
            tip.ShowManually(1f);
            Host.Run(0.5f);
            Assert.Equal(-25, l.Bubble.transform.position.z);
            Host.Run(0.6f);
            Assert.Equal(-100, l.Bubble.transform.position.z);

            // A button's bubble follows a title changed while it is shown.
            button.ShowBubble();
            button.Title = "back";
            Assert.Equal("back", l.Bubble.Title.text);
            button.HideBubble();
            button.Title = "menu";
            Assert.Equal("back", l.Bubble.Title.text);
        }
    }
}
