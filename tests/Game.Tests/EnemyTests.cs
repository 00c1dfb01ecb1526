using System;
using System.Linq;
using Example;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    // Enemies on a LevelScene level: spawning, an enemy's life and states, and the fights.
    [Collection("engine")]
    public class EnemyTests : EngineTest
    {
        internal static void Until(Func<bool> done, int frames = 3000)
        {
            for (var i = 0; i < frames && !done(); i++)
                Host.Frame();
            Assert.True(done());
        }

        // The level starts with the player's first left click.
        internal static void StartLevel()
        {
            Host.Run(0.5f);
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.Frame();
        }

        // A left or right click on an object with MouseEvents.
        internal static void MouseClick(GameObject target, int button = 0)
        {
            Host.SetMouseButton(button, true);
            Host.Frame();
            Host.SetMouseButton(button, false);
            Host.Frame();
            Host.SendMouse(target, "OnMouseOver");
        }

        // An enemy prefab as its prefab file holds it: collider, state machine, mouse events, an animated image,
        // a hit circle, an HP bar and its threat and vision zones.
        internal static T Enemy<T>(Level l, EnemyType type, float hp = 10f, float zone = 1f) where T : CEnemy
        {
            var go = Child(typeof(T).Name, l.Prefabs, typeof(SphereCollider), typeof(CharacterStateMachine), typeof(Collider2D), typeof(MouseEvents));
            Child("image", go.transform, typeof(Animator), typeof(SpriteRenderer));
            Child("hit", go.transform, typeof(SpriteRenderer), typeof(HitCircle));
            var bar = Child("hp", go.transform, typeof(CProgressBar)).GetComponent<CProgressBar>();
            bar.FillImage = Child("fill", bar.transform, typeof(Image)).GetComponent<Image>();
            SphereCollider Zone(string name)
            {
                var z = Child(name, go.transform, typeof(SphereCollider)).GetComponent<SphereCollider>();
                z.radius = zone;
                return z;
            }
            var enemy = go.AddComponent<T>();
            enemy.Config = new EnemyConfig
            {
                Type = type, BaseHp = hp, CanBeTargetedBy = E_PEOPLE_TYPE.E_HERO, SetTargetPrice = new ResourceList(),
                ThreatZoneCollider = Zone("threat"), VisionZoneCollider = Zone("vision")
            };
            return enemy;
        }

        // A spawn point at a road point with the enemy's patrol route (world points).
        internal static EnemySpawnPoint Spawner(Level l, CEnemy prefab, Vector3 at, params Vector3[] route)
        {
            var go = Root(l, "Spawn");
            go.transform.position = at;
            var spawn = go.AddComponent<EnemySpawnPoint>();
            spawn.EnemyPrefab = prefab;
            spawn.MovingGraph = Child("route", go.transform, typeof(Graph)).GetComponent<Graph>();
            spawn.MovingGraph.transform.position = Vector3.zero;
            foreach (var p in route)
                spawn.MovingGraph.Points.Add(new Graph.GraphPoint { Point = p });
            return spawn;
        }

        // A hero prefab: a worker of the hero type with a weapon.
        internal static CWorker Hero(Level l, float damage = 5f)
        {
            var go = Child("Hero", l.Prefabs, typeof(SphereCollider), typeof(CharacterStateMachine));
            Child("image", go.transform, typeof(Animator));
            var weapon = go.AddComponent<FightingWeapon>();
            weapon.Damage = damage;
            weapon.AttackCooldown = 0.5f;
            var hero = go.AddComponent<CWorker>();
            hero.WorkerType = E_PEOPLE_TYPE.E_HERO;
            return hero;
        }

        [Fact]
        public void SpawnPointSpawnsAfterTheStartThenOnCooldownUpToItsLimits()
        {
            EnemySpawnPoint spawn = null, second = null;
            var l = Build(c =>
            {
                var prefab = Enemy<CEnemy>(c, EnemyType.SKELETON);
                spawn = Spawner(c, prefab, new Vector3(0, 2), new Vector3(0, 2), new Vector3(2, 0));
                spawn.StartDelay = 1f;
                spawn.SpawnCooldown = 2f;
                spawn.MaxConcurrentEnemies = 2;
                spawn.EnemiesLevelLimit = 3;
                // A second point starts when the first spawns: its trigger points the first enemy out.
                second = Spawner(c, prefab, new Vector3(6, 0), new Vector3(6, 0));
                second.gameObject.AddComponent<EnemySpawnEventTrigger>().SpawnPoint = spawn;
                second.EnemiesLevelLimit = 1;
            });
            var spawned = 0;
            spawn.OnEnemySpawned.AddListener(e => spawned++);
            var trigger = second.GetComponent<EnemySpawnEventTrigger>();
            Host.Run(2f);
            Assert.Equal(0, spawned);
            StartLevel();
            Host.Run(0.9f);
            Assert.Equal(0, spawned);
            Until(() => spawned == 1, 10);
            var first = l.Units.GetActiveEnemies().Single(e => e.SpawnPoint == spawn);
            Assert.Same(first.gameObject, trigger.GetDynamicObject());
            Assert.Single(l.Units.GetActiveEnemies(), e => e.SpawnPoint == second);
            Host.Frame();
            Assert.IsType<EnemyPatrolState>(first.StateMachine.CurrentState);

            // Then one each cooldown while fewer than two are out; the level's limit is three.
            Host.Run(1.9f);
            Assert.Equal(1, spawned);
            Host.Run(0.2f);
            Assert.Equal(2, spawned);
            Host.Run(4f);
            Assert.Equal(2, spawned);
            first.DealDamage(10);
            Host.Run(4.5f);
            // The third is the first one again, taken whole from the pool.
            Assert.Equal(3, spawned);
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(10f, first.CurrentHp);
            Host.Run(10f);
            Assert.Equal(3, spawned);
            Assert.Equal(3, l.Units.GetActiveEnemies().Count);
        }

        [Fact]
        public void SpawnAnimationPlaysBeforeTheEnemyGoesOn()
        {
            EnemySpawnPoint spawn = null;
            var l = Build(c =>
            {
                var prefab = Enemy<CEnemy>(c, EnemyType.SKELETON);
                prefab.transform.Find("image").GetComponent<Animator>().SetStateLength("awake", 2f);
                spawn = Spawner(c, prefab, new Vector3(0, 2), new Vector3(0, 2), new Vector3(2, 0));
            });
            CEnemy enemy = null;
            var log = "";
            spawn.OnEnemySpawned.AddListener(e =>
            {
                enemy = e;
                e.Config.OnSpawnAnimationStarted.AddListener(() => log += "start ");
                e.Config.OnSpawnAnimationFinished.AddListener(() => log += "end");
            });
            StartLevel();
            Host.Run(1.5f);
            Assert.Equal("start ", log);
            Assert.IsType<EnemySpawnState>(enemy.StateMachine.CurrentState);
            Host.Run(1f);
            Assert.Equal("start end", log);
            Assert.IsType<EnemyPatrolState>(enemy.StateMachine.CurrentState);
        }

        [Fact]
        public void EnemyPatrolsItsRouteAndScaresAWorkerInItsZone()
        {
            EnemySpawnPoint spawn = null;
            var l = Build(c =>
            {
                spawn = Spawner(c, Enemy<CEnemy>(c, EnemyType.SKELETON), new Vector3(0, 2), new Vector3(0, 2), new Vector3(4, 0));
                c.WorkerPrefab.IdleWaitTime = 1000f;
            });
            StartLevel();
            var worker = l.Units.GetWorkers().Single();
            var enemy = l.Units.GetActiveEnemies().Single();
            var states = "";
            worker.StateMachine.OnStateChanged.AddListener(() => states += worker.StateMachine.CurrentState.Type.Name + " ");
            Until(() => enemy.StateMachine.CurrentState is EnemyAnimatedScareState);
            Until(() => worker.StateMachine.CurrentState is ScaredState);
            Assert.Contains("WorkerAnimationWaitState EmptyState ScaredState", states);
            Until(() => enemy.StateMachine.CurrentState is EnemyPatrolState);
            Until(() => worker.StateMachine.CurrentState is IdleState);
            Until(() => (enemy.transform.position - new Vector3(4, 0)).sqrMagnitude < 0.01f);
        }

        [Fact]
        public void HeroOrderedAtAnEnemyFightsItUntilItDiesAndGoesBackToThePool()
        {
            EnemySpawnPoint spawn = null;
            CWorker heroPrefab = null;
            var l = Build(c =>
            {
                var prefab = Enemy<CEnemy>(c, EnemyType.SKELETON);
                prefab.Config.SetTargetPrice = Res((c.Food, 1));
                spawn = Spawner(c, prefab, new Vector3(6, 0), new Vector3(6, 0), new Vector3(4, 0));
                spawn.SpawnCooldown = 1f;
                heroPrefab = Hero(c);
            });
            StartLevel();
            var hero = UnityEngine.Object.Instantiate(heroPrefab);
            hero.SetCurrentPosition(Vector3.zero);
            Until(() => hero.StateMachine.CurrentState is HomeIdleState);
            var enemy = l.Units.GetActiveEnemies().Single();
            var marker = enemy.transform.Find("CheckMark(Clone)").gameObject;
            var defeated = 0;
            l.Controller.OnEnemyDefeated.AddListener(e => defeated++);

            // An order paid and taken back is refunded.
            MouseClick(enemy.gameObject);
            Assert.True(enemy.IsWorkTarget);
            Assert.Equal(2, l.Controller.GetResourceCount(l.Food));
            MouseClick(enemy.gameObject, 1);
            Assert.False(marker.activeSelf);
            Assert.Equal(3, l.Controller.GetResourceCount(l.Food));

            MouseClick(enemy.gameObject);
            Until(() => hero.StateMachine.CurrentState is FollowEnemyState);
            Until(() => hero.StateMachine.CurrentState is FightingState);
            Assert.IsType<EnemyFightState>(enemy.StateMachine.CurrentState);
            Assert.False(marker.activeSelf);
            Until(() => enemy.CurrentHp < 10f);
            Assert.Equal(0.5f, enemy.GetComponentInChildren<CProgressBar>(true).FillImage.fillAmount);
            Until(() => enemy.StateMachine.CurrentState is EnemyDieState);
            Assert.Equal(1, defeated);
            Host.Frame();
            Assert.IsType<IdleState>(hero.StateMachine.CurrentState);
            Assert.Empty(l.Units.GetActiveEnemies());
            Host.Run(2.1f);
            Assert.False(enemy.gameObject.activeSelf);

            // The next spawn takes it from the pool, whole again.
            Until(() => enemy.gameObject.activeSelf);
            Assert.Equal(10f, enemy.CurrentHp);
            Assert.Same(enemy, l.Units.GetActiveEnemies().Single());
        }

        [Fact]
        public void EnemyWithoutADieAnimationWalksBackBeforeItIsPooled()
        {
            EnemySpawnPoint spawn = null;
            var l = Build(c =>
            {
                spawn = Spawner(c, Enemy<CEnemy>(c, EnemyType.WOLF), new Vector3(0, 2), new Vector3(0, 2), new Vector3(4, 0));
                spawn.EnemyPrefab.Config.ThreatZoneCollider = null;
            });
            StartLevel();
            var enemy = l.Units.GetActiveEnemies().Single();
            var defeats = 0;
            enemy.OnDefeated.AddListener(e => defeats++);
            Until(() => enemy.transform.position.x > 3f);
            enemy.DealDamage(20f);
            enemy.DealDamage(20f);
            Host.Frame();
            Assert.IsType<EnemyMoveBackState>(enemy.StateMachine.CurrentState);
            Assert.Equal(4f, enemy.Speed);
            Until(() => !enemy.gameObject.activeSelf);
            Assert.Equal(2, defeats);
            Assert.Equal(new Vector2(0, 2), (Vector2)enemy.transform.position);
        }

        [Fact]
        public void WorkerWaitsBlockedUntilTheRoadHomeClearsAndRunsToTheAlarm()
        {
            InteractableObject rock = null;
            var l = Build(c => rock = AddObject(c, "Rock", "stone", new Vector3(2, 0), State("stone", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER)));
            StartLevel();
            var worker = l.Units.GetWorkers().Single();
            worker.SetCurrentPosition(new Vector3(4, 0));
            worker.StateMachine.SetState(new IdleState(worker));
            Assert.IsType<BlockedState>(worker.StateMachine.CurrentState);
            Assert.Empty(l.Units.GetWorkers());
            rock.DangerWeight = 0;
            Host.Frame();
            Assert.IsType<AwakeAnimationState>(worker.StateMachine.CurrentState);
            Assert.Single(l.Units.GetWorkers());

            worker.AlarmBell(l.Waypoints.Points[3]);
            Assert.IsType<AlarmBellState>(worker.StateMachine.CurrentState);
            Until(() => worker.StateMachine.CurrentState is IdleState);
            Assert.Same(l.Waypoints.Points[2], worker.CurrentRoadPoint);
        }
    }
}
