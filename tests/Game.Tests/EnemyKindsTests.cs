/*
 * Tests each enemy kind on a LevelScene level, reusing EnemyTests' helpers through the static
 * import: Wait, Is, Enemy, Spawner, Hero and the named positions. Play builds a level with one
 * enemy prefab and its spawn point, lets a callback configure both, starts the level and returns
 * the level, the single spawned enemy of that type and the only worker. Tests then wait on the
 * state machines of the enemy and worker and assert on side effects: object interactivity, prices,
 * resources, visibility, speed and the list of active enemies.
 */
using System.Linq;
using game;
using Interactable;
using UnityEngine;
using Xunit;
using static Example.LevelScene;
using static game.E_PEOPLE_TYPE;
using static game.EnemyType;
using static Game.Tests.EnemyTests;

namespace Game.Tests
{
    // Each kind of enemy on a LevelScene level, the worker idle at (2, 0).
    [Collection("engine")]
    public class EnemyKindsTests : EngineTest
    {
        /// <summary>
        /// The route defaults to the spawn point alone, so the enemy stays where it appears.
        /// configure runs after the spawner is made and gets the enemy prefab, not the spawned
        /// enemy. Single throws unless exactly one active enemy of type T and exactly one worker
        /// exist.
        /// </summary>
        private static (Level, T, CWorker) Play<T>(game.EnemyType type, Vector3 at, System.Action<Level, T> configure, params Vector3[] route) where T : CEnemy
        {
            T prefab = null;
            var l = Build(c =>
            {
                // A 1000 s idle wait holds the worker idle at its spot for the whole test.
                c.WorkerPrefab.IdleWaitTime = 1000f;
                prefab = Enemy<T>(c, type, 1.5f);
                Spawner(c, prefab, at, route.Length > 0 ? route : new[] { at });
                configure?.Invoke(c, prefab);
            });
            StartLevel();
            return (l, (T)Enemies(l).Single(e => e is T), l.Units.GetWorkers().Single());
        }

        // An object prefab that one timed state ends (stun, stone).
        private static InteractableObject TimedPrefab(Level l, string name)
        {
            // The single "wait" state lasts 1 s and ends by time (E_TIME), which is what ends the
            // stun or stone.
            var obj = AddObject(l, name, name, Vector3.zero, State("wait", 1f, Res(), Res(), E_TIME));
            obj.transform.SetParent(l.Prefabs);
            // A nonzero danger weight blocks workers, as the rock in EnemyTests shows; 0 keeps
            // this object from stopping anyone.
            Set(obj, "_dangerWeight", 0);
            return obj;
        }

        [Fact]
        public void GoblinKicksWorkerIntoCaveAndIsHeldByHero()
        {
            GoblinBase cave = null;
            GameObject icon = null;
            CWorker hp = null;
            var (l, goblin, worker) = Play<Goblin>(SKELETON, Fork, (c, p) =>
            {
                p.DetentionTime = 2f;
                hp = Hero(c);
                // While free the cave costs 2 food; it is built with its icon hidden, and the
                // asserts below track both.
                var obj = AddObject(c, "Cave", "cave", Top, State("free", 1f, Res((c.Food, 2)), Res(), E_WORKER));
                cave = obj.gameObject.AddComponent<GoblinBase>();
                cave.WorkerIcon = icon = Child("icon", obj.transform);
                icon.SetActive(false);
            }, Fork, Near);
            var caveObj = cave.GetComponent<InteractableObject>();
            // The cave is not interactive until it holds a captured worker.
            Assert.True(caveObj.MouseEvents.IsInteractionDisabled);
            Wait<GoblinKickState>(goblin);
            Is<WorkerAnimationWaitState>(worker);
            Wait<CapturedByGoblinState>(worker);
            // Once the icon shows, the worker is hidden, the cave can be clicked and its price is
            // emptied.
            Until(() => icon.activeSelf);
            Assert.False(worker.IsVisible);
            Assert.False(caveObj.MouseEvents.IsInteractionDisabled);
            Assert.True(caveObj.CurrentStateData.Price.Resources.IsEmpty());
            Wait<EnemyPatrolState>(goblin);

            // Freeing the workers hides the icon and brings the cave's price back to 2 food.
            cave.FreeWorkers();
            Is<WorkerFreedFromCaveState>(worker);
            Assert.False(icon.activeSelf);
            Assert.Equal(2, caveObj.CurrentStateData.Price.Resources[l.Food]);
            Wait<HomeIdleState>(worker);

            var hero = Object.Instantiate(hp);
            // The instantiated hero gets one frame before the goblin is told it was reached.
            Host.Frame();
            // Detained, the goblin cannot be targeted; after its 2 s DetentionTime it patrols
            // again and the hero is free.
            goblin.ReachedByHero(hero);
            Is<GoblinDetainedState>(goblin);
            Assert.False(goblin.CanBeTarget());
            Wait<EnemyPatrolState>(goblin);
            Assert.True(hero.IsFree());
        }

        [Fact]
        public void GoblinThiefStealsWorkAndPanicsWhenHeld()
        {
            CWorker hp = null;
            var (l, thief, worker) = Play<GoblinThief>(SKELETON, Top, (c, p) =>
            {
                p.Targets = new System.Collections.Generic.List<InteractableObject> { c.Tree };
                p.InitialDelay = 1f;
                p.CycleCooldown = 1f;
                p.DetentionTime = 1f;
                p.Config.ThreatZoneCollider = null;
                hp = Hero(c);
            });
            var tree = l.Tree;
            Wait<GoblinThiefMoveToTarget>(thief);
            Wait<GoblinThiefWorkState>(thief);
            // Half a second into its work the thief has locked the tree; it is released once the
            // tree reaches "uproot", and the player gains no wood.
            Host.Run(0.5f);
            Assert.True(tree.MouseEvents.IsInteractionDisabled);
            Until(() => tree.CurrentStateData.StateName == "uproot");
            Host.Frame();
            Assert.False(tree.MouseEvents.IsInteractionDisabled);
            Assert.Equal(0, l.Controller.GetResourceCount(l.Wood));
            Wait<GoblinThiefWaitState>(thief);

            var hero = Object.Instantiate(hp);
            Wait<GoblinThiefWorkState>(thief);
            Host.Frame();
            var speed = thief.Speed;
            // Being reached frees the tree at once; after 1.1 s, past the 1 s DetentionTime, the
            // thief panics with its speed raised by 2, and the speed returns to normal in its wait
            // state.
            thief.ReachedByHero(hero);
            Assert.False(tree.MouseEvents.IsInteractionDisabled);
            Host.Run(1.1f);
            Is<GoblinThiefPanicState>(thief);
            Assert.Equal(speed + 2f, thief.Speed);
            Wait<GoblinThiefWaitState>(thief);
            Assert.Equal(speed, thief.Speed);
        }

        [Fact]
        public void WolfScaresAWorkingWorkerAndSummons()
        {
            var (l, wolf, worker) = Play<Wolf>(WOLF, House, (c, p) =>
            {
                // A 30 s cut that yields 6 wood keeps the worker working long enough for the wolf
                // to arrive.
                c.Tree.GetComponent<StateController>().States[0] = State("cut", 30f, Res(), Res((c.Wood, 6)), E_WORKER);
                p.Config.ThreatZoneCollider = null;
                p.Config.VisionZoneCollider.radius = 3f;
                p.SummonPrefab = Enemy<Wolf>(c, WOLF);
                p.SummonCount = 2;
            });
            Click(l.Tree.gameObject);
            Wait<WorkingState>(worker);
            Wait<ScaredState>(worker);
            // The tree's progress is read once the worker is scared and must be unchanged after
            // the summons, so it does not advance meanwhile.
            var progress = l.Tree.CurrentStateData.Transition.Progress;
            // Two summons plus the wolf make 3 active enemies, and all but the wolf are flagged
            // IsSummoned.
            Until(() => Enemies(l).Count == 3);
            Assert.All(Enemies(l).Where(e => e != wolf), e => Assert.True(e.IsSummoned));
            Assert.Equal(progress, l.Tree.CurrentStateData.Transition.Progress);
            // Its second hunt summons no more.
            Click(l.Tree.gameObject);
            Wait<WorkingState>(worker);
            Wait<ScaredState>(worker);
            Host.Run(5f);
            Assert.Equal(3, Enemies(l).Count);
        }

        [Fact]
        public void BoarBlocksAFieldInCollect()
        {
            InteractableObject field = null;
            var (l, boar, _) = Play<Boar>(BOAR, House, (c, p) =>
            {
                // With the tree gone, the only object is the field, tagged "Field", with a
                // "collect" and a "blocked" state.
                Object.Destroy(c.Tree.gameObject);
                field = AddObject(c, "Field", "f", new Vector3(4, 2),
                    State("collect", 1f, Res(), Res(), E_WORKER), State("blocked", 1f, Res(), Res(), E_WORKER));
                field.gameObject.tag = "Field";
            });
            Until(() => field.CurrentStateData.StateName == "blocked");
            // When the field is blocked the boar stands at (4, 0).
            Assert.Equal(new Vector2(4, 0), (Vector2)boar.transform.position);
        }

        [Fact]
        public void ScorpionStunsAWorker()
        {
            // The route runs from Fork to Near, where the worker idles; the stun ends with the 1 s
            // state of TimedPrefab.
            var (l, scorpion, worker) = Play<Scorpion>(SKELETON, Fork, (c, p) => p.StunPrefab = TimedPrefab(c, "Stun"), Fork, Near);
            Wait<ScorpionStunWorkerState>(scorpion);
            Wait<StunnedState>(worker);
            // A stunned worker drops out of GetWorkers and is back once the stun state ends.
            Assert.DoesNotContain(worker, l.Units.GetWorkers());
            Until(() => !In<StunnedState>(worker));
            Assert.Contains(worker, l.Units.GetWorkers());
        }

        [Fact]
        public void SpiritTurnsAWorkerToStone()
        {
            var (l, spirit, worker) = Play<Spirit>(SPIRIT, Fork, (c, p) =>
            {
                c.Controller.StonedInteractablePrefab = TimedPrefab(c, "Stone");
                // Adds the worker prefab a child named "stoned_pos".
                Child("stoned_pos", c.WorkerPrefab.transform);
            }, Fork, Near);
            Wait<PutWorkerIntoStone>(spirit);
            Wait<WorkerStonedState>(worker);
            // The worker's Animator is off while stoned and on again once it is idle.
            Assert.False(worker.Animator.enabled);
            Wait<IdleState>(worker);
            Assert.True(worker.Animator.enabled);
        }

        [Fact]
        public void SuccubusCharmsAfterCastAndBonusPause()
        {
            var (l, succubus, worker) = Play<Succubus>(SUCCUBUS, Top, (c, p) =>
            {
                p.CharmCastingTime = 1f;
                p.Config.ThreatZoneCollider = null;
                c.Game.Profile.ActivateBonus(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN);
                // The bonus is activated in the profile and also given an effect with a 1 s
                // succubus animation pause.
                c.Controller.GetComponent<BonusesController>().Bonuses.Add(new BonusesController.BonusEffect
                    { Type = BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN, SuccubusAnimationPause = 1f });
            });
            Wait<SuccubusCastCharm>(succubus);
            var cast = Time.time;
            Wait<WorkerCharmedState>(worker);
            // 1 s of CharmCastingTime plus the 1 s bonus pause: the charm lands 2 to 2.1 s after
            // the cast begins.
            Assert.InRange(Time.time - cast, 2f, 2.1f);
            Assert.Same(worker, succubus.CharmedWorkers.Single());
            // Once the succubus dies or walks back, the worker is no longer charmed and returns to
            // IdleState.
            Until(() => In<EnemyDieState>(succubus) || In<EnemyMoveBackState>(succubus));
            Assert.False(In<WorkerCharmedState>(worker));
            Wait<IdleState>(worker);
        }

        [Fact]
        public void ShroomWalksOnceThenShowsItsCloud()
        {
            var (l, shroom, _) = Play<Shroom>(SKELETON, Fork, (c, p) =>
            {
                p.Config.ThreatZoneCollider = null;
                // The poison cloud starts inactive with its radar sprite, particles and progress
                // bar set through private fields.
                var cloud = Child("cloud", p.transform).AddComponent<PoisonCloudSpell>();
                var radar = Child("radar", cloud.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                radar.sprite = new Sprite();
                Set(cloud, "_radarImage", radar);
                Set(cloud, "_poisonParticles", cloud.gameObject.AddComponent<ParticleSystem>());
                var bar = cloud.gameObject.AddComponent<CProgressBar>();
                bar.FillImage = cloud.gameObject.AddComponent<UnityEngine.UI.Image>();
                Set(cloud, "_progressBar", bar);
                cloud.gameObject.SetActive(false);
            }, Fork, Near, Door);
            var cloudObj = shroom.GetComponentInChildren<PoisonCloudSpell>(true).gameObject;
            Until(() => cloudObj.activeSelf);
            // The route is Fork, Near, Door, and the shroom is at Door when the cloud shows.
            Assert.Equal(Door, shroom.transform.position);
        }

        [Fact]
        public void LivingScrollIsTargetedOnlyWithItsResource()
        {
            var scroll = new Sprite();
            CWorker hp = null;
            var (l, enemy, worker) = Play<LivingScroll>(EVIL_SCROLL, Fork, (c, p) =>
            {
                p.SpecialRequirementsSprite = scroll;
                hp = Hero(c);
            }, Fork, Near);
            // With a hero present the scroll can be targeted at all; targeting still needs the
            // scroll resource.
            Object.Instantiate(hp);
            Wait<EnemyAnimatedScareState>(enemy);
            Wait<EnemyPatrolState>(enemy);

            Host.SendMouse(enemy.gameObject, "OnMouseEnter");
            // Hovering fills the bubble title with some text.
            Assert.NotEqual("", l.Bubble.Title.text);
            // Without the scroll resource a click does not make the enemy a work target; after one
            // scroll is added, it does.
            MouseClick(enemy.gameObject);
            Assert.False(enemy.IsWorkTarget);
            l.Controller.AddResources(Res((scroll, 1)));
            MouseClick(enemy.gameObject);
            Assert.True(enemy.IsWorkTarget);
        }

        [Fact]
        public void PaperGolemWalksAndLivingArmorWhenTold()
        {
            LivingArmor armor = null;
            PaperGolem golem = null;
            // Builds a moving character with its route stored as offsets from its start, as
            // Spawner does for enemies.
            T Walker<T>(Level c, Vector3 at, params Vector3[] points) where T : CMovingCharacter
            {
                var go = Root(c, typeof(T).Name, typeof(SphereCollider), typeof(CharacterStateMachine), typeof(Graph));
                go.transform.position = at;
                Child("image", go.transform, typeof(Animator));
                foreach (var p in points)
                    go.GetComponent<Graph>().Points.Add(new Graph.GraphPoint { Point = p - at });
                return go.AddComponent<T>();
            }
            var l = Build(c =>
            {
                golem = Walker<PaperGolem>(c, Top, Door, Near);
                armor = Walker<LivingArmor>(c, Top, Door, Fork);
            });
            // After 5 s the golem has walked on its own and stands at Door, while the armor is
            // still at Top's height.
            Host.Run(5f);
            Is<StandIdleState>(golem);
            Assert.Equal(Door, golem.transform.position);
            Assert.Equal(Top.y, armor.transform.position.y);
            // The armor moves only when told, and once it is idle it stands at Near's x.
            armor.MoveToPoint();
            Wait<StandIdleState>(armor);
            Assert.Equal(Near.x, armor.transform.position.x);
        }

        [Fact]
        public void TrapHoldsAWorkerUntilWorkedOff()
        {
            InteractableObject trapObj = null;
            var l = Build(c =>
            {
                c.WorkerPrefab.IdleWaitTime = 1000f;
                var trap = Root(c, "Trap").AddComponent<Trap>();
                trap.transform.position = Near;
                // The trap's object opens by a 1 s E_TIME state; it starts inactive under the trap
                // and is taken off the level's root list.
                trapObj = AddObject(c, "TrapIO", "trap", Near, State("open", 1f, Res(), Res(), E_TIME));
                Set(trapObj, "_dangerWeight", 0);
                trapObj.transform.SetParent(trap.transform);
                trapObj.gameObject.SetActive(false);
                c.Roots.Remove(trapObj.gameObject);
                Set(trap, "TrapInteractable", trapObj);
            });
            StartLevel();
            var worker = Object.FindObjectOfType<CWorker>();
            // Trapped, the worker shows the trap object and has its collider off; the collider is
            // back in AwakeAnimationState.
            Wait<WorkerTrappedState>(worker);
            Assert.True(trapObj.gameObject.activeSelf);
            Assert.False(worker.Collider.enabled);
            Wait<AwakeAnimationState>(worker);
            Assert.True(worker.Collider.enabled);
        }

        [Fact]
        public void MummyHidesInABuildingThenDies()
        {
            YankeeBuilding building = null;
            InteractableObject hideout = null;
            var (l, mummy, _) = Play<Mummy>(MUMMY, Top, (c, p) =>
            {
                var home = Obj(c, "Home", House, State("use", 1f, Res(), Res(), E_WORKER));
                var work = Obj(c, "Work", House, State("work", 1f, Res(), Res(), E_WORKER));
                work.gameObject.AddComponent<BuildingWorkerController>();
                building = Child("yankee", home.transform).AddComponent<YankeeBuilding>();
                var bar = Child("bar", building.transform).AddComponent<CProgressBar>();
                bar.FillImage = bar.gameObject.AddComponent<UnityEngine.UI.Image>();
                Set(building, "_workplace", work.GetComponent<BuildingWorkerController>());
                Set(building, "_buildingIO", home);
                // The hideout is named by the mummy's IntercatableObjectName, starts inactive
                // under the home, and leaves by a 2 s E_TIME_MANUAL state.
                hideout = Obj(c, p.IntercatableObjectName, House, State("leave", 2f, Res(), Res(), E_TIME_MANUAL));
                hideout.gameObject.AddComponent<WorkerController>();
                hideout.transform.SetParent(home.transform);
                c.Roots.Remove(hideout.gameObject);
                hideout.gameObject.SetActive(false);
            });
            Is<MummyBehaviorState>(mummy);
            Wait<MummyBuildingState>(mummy);
            // In the building the mummy is hidden, the building is captured and the hideout is
            // shown.
            Assert.True(building.IsCaptured);
            Assert.False(mummy.IsVisible);
            Assert.True(hideout.gameObject.activeSelf);
            // At 1.5 s, inside the hideout's 2 s, the mummy is still in the building; then it
            // dies, the building is freed, the hideout hides and the mummy is deactivated.
            Host.Run(1.5f);
            Is<MummyBuildingState>(mummy);
            Wait<EnemyDieState>(mummy);
            Assert.False(building.IsCaptured);
            Assert.False(hideout.gameObject.activeSelf);
            Until(() => !mummy.gameObject.activeSelf);
        }
    }
}
