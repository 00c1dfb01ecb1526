using System.Linq;
using Example;
using game;
using Interactable;
using UnityEngine;
using Xunit;
using static Example.LevelScene;
using static Game.Tests.EnemyTests;

namespace Game.Tests
{
    // Each kind of enemy on a LevelScene level, with the worker standing idle at (2, 0) beside the door.
    [Collection("engine")]
    public class EnemyKindsTests : EngineTest
    {
        private static readonly Vector3 Door = Vector3.zero, Near = new Vector3(2, 0), Fork = new Vector3(4, 0), Top = new Vector3(0, 2);

        private static (Level, T, CWorker) Play<T>(EnemyType type, Vector3 at, System.Action<Level, T> configure, params Vector3[] route) where T : CEnemy
        {
            T prefab = null;
            var l = Build(c =>
            {
                c.WorkerPrefab.IdleWaitTime = 1000f;
                prefab = Enemy<T>(c, type, 10f, 1.5f);
                Spawner(c, prefab, at, route.Length > 0 ? route : new[] { at });
                configure?.Invoke(c, prefab);
            });
            StartLevel();
            return (l, (T)l.Units.GetActiveEnemies().Single(e => e is T), l.Units.GetWorkers().Single());
        }

        // An object prefab whose one timed state ends it, as the stun and stone prefabs are.
        private static InteractableObject TimedPrefab(Level l, string name)
        {
            var obj = AddObject(l, name, name, Vector3.zero, State("wait", 1f, Res(), Res(), E_PEOPLE_TYPE.E_TIME));
            obj.transform.SetParent(l.Prefabs);
            Set(obj, "_dangerWeight", 0);
            return obj;
        }

        [Fact]
        public void GoblinKicksAWorkerIntoTheCaveUntilItIsOpenedAndAHeroHoldsIt()
        {
            GoblinBase cave = null;
            GameObject icon = null;
            CWorker heroPrefab = null;
            var (l, goblin, worker) = Play<Goblin>(EnemyType.SKELETON, Fork, (c, p) =>
            {
                p.DetentionTime = 2f;
                heroPrefab = Hero(c);
                var obj = AddObject(c, "Cave", "cave", Top, State("free", 1f, Res((c.Food, 2)), Res(), E_PEOPLE_TYPE.E_WORKER));
                cave = obj.gameObject.AddComponent<GoblinBase>();
                cave.WorkerIcon = icon = Child("icon", obj.transform);
                icon.SetActive(false);
            }, Fork, Near);
            var caveObj = cave.GetComponent<InteractableObject>();
            Assert.True(caveObj.MouseEvents.IsInteractionDisabled);
            Until(() => goblin.StateMachine.CurrentState is GoblinKickState);
            Assert.IsType<WorkerAnimationWaitState>(worker.StateMachine.CurrentState);
            Until(() => worker.StateMachine.CurrentState is CapturedByGoblinState);
            Until(() => icon.activeSelf);
            Assert.False(worker.IsVisible);
            Assert.Equal(Top.x, worker.transform.position.x, 3);
            Assert.False(caveObj.MouseEvents.IsInteractionDisabled);
            // The last worker taken: opening the cave costs nothing.
            Assert.True(caveObj.CurrentStateData.Price.Resources.IsEmpty());
            Until(() => goblin.StateMachine.CurrentState is EnemyPatrolState);

            cave.FreeWorkers();
            Assert.IsType<WorkerFreedFromCaveState>(worker.StateMachine.CurrentState);
            Assert.True(worker.IsVisible);
            Assert.False(icon.activeSelf);
            Assert.Equal(2, caveObj.CurrentStateData.Price.Resources[l.Food]);
            Until(() => worker.StateMachine.CurrentState is HomeIdleState);
            Assert.Equal(Door, worker.transform.position);

            var hero = Object.Instantiate(heroPrefab);
            Host.Frame();
            goblin.ReachedByHero(hero);
            Assert.IsType<GoblinDetainedState>(goblin.StateMachine.CurrentState);
            Assert.False(goblin.CanBeTarget());
            Host.Run(1.9f);
            Assert.IsType<GoblinDetainedState>(goblin.StateMachine.CurrentState);
            Host.Run(0.2f);
            Assert.IsType<EnemyPatrolState>(goblin.StateMachine.CurrentState);
            Assert.True(hero.IsFree());
        }

        [Fact]
        public void GoblinThiefStealsATreesWorkAndRunsHomeInPanicWhenHeld()
        {
            CWorker heroPrefab = null;
            var (l, thief, worker) = Play<GoblinThief>(EnemyType.SKELETON, Top, (c, p) =>
            {
                p.Targets = new System.Collections.Generic.List<InteractableObject> { c.Tree };
                p.InitialDelay = 1f;
                p.CycleCooldown = 1f;
                p.DetentionTime = 1f;
                p.Config.ThreatZoneCollider = null;
                heroPrefab = Hero(c);
            });
            var tree = l.Tree;
            Host.Run(1.5f);
            Assert.IsType<GoblinThiefWaitState>(thief.StateMachine.CurrentState);
            Until(() => thief.StateMachine.CurrentState is GoblinThiefMoveToTarget);
            Until(() => thief.StateMachine.CurrentState is GoblinThiefWorkState);
            Host.Run(0.5f);
            Assert.True(tree.MouseEvents.IsInteractionDisabled);
            Assert.True(tree.CurrentStateData.Transition.Progress > 0f);
            // The tree's work is the thief's: the next stage comes and no wood reaches the player.
            Until(() => tree.CurrentStateData.StateName == "uproot");
            Host.Frame();
            Assert.False(tree.MouseEvents.IsInteractionDisabled);
            Assert.Equal(0, l.Controller.GetResourceCount(l.Wood));
            Until(() => thief.StateMachine.CurrentState is GoblinThiefWaitState);
            Assert.Equal(Door, thief.transform.position);

            // Held by a hero at its next theft, it lets the tree go and runs home in panic.
            var hero = Object.Instantiate(heroPrefab);
            Until(() => thief.StateMachine.CurrentState is GoblinThiefWorkState);
            Host.Frame();
            var speed = thief.Speed;
            thief.ReachedByHero(hero);
            Assert.False(tree.MouseEvents.IsInteractionDisabled);
            Host.Run(1.1f);
            Assert.IsType<GoblinThiefPanicState>(thief.StateMachine.CurrentState);
            Assert.Equal(speed + 2f, thief.Speed);
            Until(() => thief.StateMachine.CurrentState is GoblinThiefWaitState);
            Assert.Equal(speed, thief.Speed);
        }

        [Fact]
        public void WolfHuntsAWorkingWorkerScaresItAndSummonsItsPack()
        {
            var (l, wolf, worker) = Play<Wolf>(EnemyType.WOLF, new Vector3(6, 0), (c, p) =>
            {
                c.Tree.GetComponent<StateController>().States[0] = State("cut", 30f, Res(), Res((c.Wood, 6)), E_PEOPLE_TYPE.E_WORKER);
                p.Config.ThreatZoneCollider = null;
                p.Config.VisionZoneCollider.radius = 3f;
                p.SummonPrefab = Enemy<Wolf>(c, EnemyType.WOLF);
                p.SummonCount = 2;
            });
            Click(l.Tree.gameObject);
            Until(() => worker.StateMachine.CurrentState is WorkingState);
            Until(() => worker.StateMachine.CurrentState is ScaredState);
            var progress = l.Tree.CurrentStateData.Transition.Progress;
            Until(() => l.Units.GetActiveEnemies().Count == 3);
            Assert.All(l.Units.GetActiveEnemies().Where(e => e != wolf), e => Assert.True(e.IsSummoned));
            Assert.Equal(progress, l.Tree.CurrentStateData.Transition.Progress);
        }

        [Fact]
        public void BoarRunsToAFieldInCollectAndBlocksIt()
        {
            InteractableObject field = null;
            var (l, boar, _) = Play<Boar>(EnemyType.BOAR, new Vector3(6, 0), (c, p) =>
            {
                Object.Destroy(c.Tree.gameObject);
                field = AddObject(c, "Field", "field", new Vector3(4, 2),
                    State("collect", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER), State("blocked", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER));
                field.gameObject.tag = "Field";
            });
            Assert.IsType<BoarBehaviorState>(boar.StateMachine.CurrentState);
            Until(() => field.CurrentStateData.StateName == "blocked");
            Assert.Equal(new Vector2(4, 0), (Vector2)boar.transform.position);
        }

        [Fact]
        public void ScorpionStunsAWorkerUntilTheStunIsWorkedOff()
        {
            var (l, scorpion, worker) = Play<Scorpion>(EnemyType.SKELETON, Fork, (c, p) => p.StunPrefab = TimedPrefab(c, "Stun"), Fork, Near);
            Until(() => scorpion.StateMachine.CurrentState is ScorpionStunWorkerState);
            Until(() => worker.StateMachine.CurrentState is StunnedState);
            Host.Frame();
            Assert.NotNull(worker.GetComponentInChildren<InteractableObject>());
            Assert.DoesNotContain(worker, l.Units.GetWorkers());
            Until(() => !(worker.StateMachine.CurrentState is StunnedState));
            Assert.Contains(worker, l.Units.GetWorkers());
        }

        [Fact]
        public void SpiritTurnsAWorkerToStoneUntilTheStoneIsWorkedOff()
        {
            var (l, spirit, worker) = Play<Spirit>(EnemyType.SPIRIT, Fork, (c, p) =>
            {
                c.Controller.StonedInteractablePrefab = TimedPrefab(c, "Stone");
                Child("stoned_pos", c.WorkerPrefab.transform);
            }, Fork, Near);
            Until(() => spirit.StateMachine.CurrentState is PutWorkerIntoStone);
            Until(() => worker.StateMachine.CurrentState is WorkerStonedState);
            Assert.False(worker.Animator.enabled);
            Host.Frame();
            Assert.NotNull(worker.GetComponentInChildren<InteractableObject>());
            Until(() => worker.StateMachine.CurrentState is IdleState);
            Assert.True(worker.Animator.enabled);
        }

        [Fact]
        public void SuccubusCharmsAWorkerForHerCastAndTheBonusPauseThenTakesItHome()
        {
            var (l, succubus, worker) = Play<Succubus>(EnemyType.SUCCUBUS, Top, (c, p) =>
            {
                p.CharmCastingTime = 1f;
                p.Config.ThreatZoneCollider = null;
                c.Game.Profile.ActivateBonus(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN);
                c.Controller.GetComponent<BonusesController>().Bonuses.Add(new BonusesController.BonusEffect
                    { Type = BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN, SuccubusAnimationPause = 1f });
            });
            Until(() => succubus.StateMachine.CurrentState is SuccubusCastCharm);
            Assert.IsType<WorkerAnimationWaitState>(worker.StateMachine.CurrentState);
            var cast = Time.time;
            Until(() => worker.StateMachine.CurrentState is WorkerCharmedState);
            Assert.InRange(Time.time - cast, 2f, 2.1f);
            Assert.Same(worker, succubus.CharmedWorkers.Single());
            Until(() => succubus.StateMachine.CurrentState is EnemyDieState || succubus.StateMachine.CurrentState is EnemyMoveBackState);
            Assert.False(worker.StateMachine.CurrentState is WorkerCharmedState);
            Until(() => worker.StateMachine.CurrentState is IdleState);
        }

        [Fact]
        public void ShroomWalksItsPathOnceThenShowsItsPoisonCloud()
        {
            var (l, shroom, _) = Play<Shroom>(EnemyType.SKELETON, Fork, (c, p) =>
            {
                p.Config.ThreatZoneCollider = null;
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
            Assert.Equal(new Vector2(0, 0), (Vector2)shroom.transform.position);
        }

        [Fact]
        public void LivingScrollCanBeTargetedOnlyWithItsResourceAndScaresWorkers()
        {
            var scroll = new Sprite { name = "scroll" };
            CWorker heroPrefab = null;
            var (l, enemy, worker) = Play<LivingScroll>(EnemyType.EVIL_SCROLL, Fork, (c, p) =>
            {
                p.SpecialRequirementsSprite = scroll;
                heroPrefab = Hero(c);
            }, Fork, Near);
            Object.Instantiate(heroPrefab);
            Until(() => enemy.StateMachine.CurrentState is EnemyAnimatedScareState);
            Until(() => worker.StateMachine.CurrentState is ScaredState);
            Until(() => enemy.StateMachine.CurrentState is EnemyPatrolState);

            Host.SendMouse(enemy.gameObject, "OnMouseEnter");
            Assert.Equal(scroll, l.Bubble.GetType().GetField("_bubbleInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(l.Bubble) is BubbleInfo info ? info.RequiredRes.Single() : null);
            MouseClick(enemy.gameObject);
            Assert.False(enemy.IsWorkTarget);
            l.Controller.AddResources(Res((scroll, 1)));
            MouseClick(enemy.gameObject);
            Assert.True(enemy.IsWorkTarget);
        }

        [Fact]
        public void PaperGolemWalksToItsLastPointAndLivingArmorOnlyWhenTold()
        {
            LivingArmor armor = null;
            PaperGolem golem = null;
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
            // Both stop a point short of the last, as MoveToPointState walks.
            Host.Run(5f);
            Assert.IsType<StandIdleState>(golem.StateMachine.CurrentState);
            Assert.Equal(new Vector2(0, 0), (Vector2)golem.transform.position);
            Assert.Equal(new Vector2(0, 2), (Vector2)armor.transform.position);
            armor.MoveToPoint();
            Until(() => armor.StateMachine.CurrentState is StandIdleState);
            Assert.Equal(new Vector2(2, 0), (Vector2)armor.transform.position);
        }

        [Fact]
        public void TrapHoldsTheFirstWorkerOnItUntilTheTrapIsWorkedOff()
        {
            InteractableObject trapObj = null;
            var l = Build(c =>
            {
                c.WorkerPrefab.IdleWaitTime = 1000f;
                var trap = Root(c, "Trap").AddComponent<Trap>();
                trap.transform.position = Near;
                trapObj = AddObject(c, "TrapIO", "trap", Near, State("open", 1f, Res(), Res(), E_PEOPLE_TYPE.E_TIME));
                Set(trapObj, "_dangerWeight", 0);
                trapObj.transform.SetParent(trap.transform);
                trapObj.gameObject.SetActive(false);
                c.Roots.Remove(trapObj.gameObject);
                Set(trap, "TrapInteractable", trapObj);
            });
            StartLevel();
            var worker = Object.FindObjectOfType<CWorker>();
            Until(() => worker.StateMachine.CurrentState is WorkerTrappedState);
            Assert.True(trapObj.gameObject.activeSelf);
            Assert.False(worker.Collider.enabled);
            Until(() => worker.StateMachine.CurrentState is AwakeAnimationState);
            Assert.True(worker.Collider.enabled);
        }
    }
}
