/*
 * Provides the enemy test helpers and tests enemies on LevelScene levels. The internal static
 * helpers (positions, state waits, clicks and prefab builders for enemies, spawn points, plain
 * objects and heroes) are also used by EnemyKindsTests. The tests cover spawn timing and limits,
 * night spawning, patrol and scaring, hero fights, defeat and walking back, blocked roads and the
 * alarm bell, the militia tent and the tower. Each builds a level with Build, starts it with
 * StartLevel and follows state-machine states with Wait and Is.
 */
using System;
using System.Linq;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.LevelScene;
using static game.E_PEOPLE_TYPE;
using static game.EnemyType;

namespace Game.Tests
{
    // Enemies on a LevelScene level: spawning, their life, fights, the military.
    [Collection("engine")]
    public class EnemyTests : EngineTest
    {
        /// <summary>
        /// World positions used by the tests; the worker idles at Near.
        /// </summary>
        internal static readonly Vector3 Door = Vector3.zero, Near = new Vector3(2, 0), Fork = new Vector3(4, 0), Top = new Vector3(0, 2), House = new Vector3(6, 0);

        /// <summary>
        /// Polls with Until until the character's current state is T; In uses "is", so a state
        /// derived from T also matches.
        /// </summary>
        internal static void Wait<T>(CMovingCharacter c) => Until(() => In<T>(c));

        internal static void Is<T>(CMovingCharacter c) => Assert.True(In<T>(c));

        /// <summary>
        /// Only active enemies are listed, so one pooled back at its spawn point drops out.
        /// </summary>
        internal static System.Collections.Generic.List<CEnemy> Enemies(Level l) => l.Units.GetActiveEnemies();

        internal static bool In<T>(CMovingCharacter c) => c.StateMachine.CurrentState is T;

        // The level starts with the player's first left click.
        internal static void StartLevel()
        {
            // Half a second passes before the click, which is pressed and released over two
            // frames.
            Host.Run(0.5f);
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.Frame();
        }

        /// <summary>
        /// The click completes over two frames, and OnMouseOver is sent only after the release;
        /// button 1 is the right button.
        /// </summary>
        internal static void MouseClick(GameObject target, int button = 0)
        {
            Host.SetMouseButton(button, true);
            Host.Frame();
            Host.SetMouseButton(button, false);
            Host.Frame();
            Host.SendMouse(target, "OnMouseOver");
        }

        // An enemy prefab with its parts and zones.
        internal static T Enemy<T>(Level l, game.EnemyType type, float zone = 1f) where T : CEnemy
        {
            // The prefab sits under l.Prefabs with colliders, state machine and mouse events, plus
            // image, hit circle and hp bar children.
            var go = Child(typeof(T).Name, l.Prefabs, typeof(SphereCollider), typeof(CharacterStateMachine), typeof(Collider2D), typeof(MouseEvents));
            Child("image", go.transform, typeof(Animator), typeof(SpriteRenderer));
            Child("hit", go.transform, typeof(SpriteRenderer), typeof(HitCircle));
            var bar = Child("hp", go.transform, typeof(CProgressBar)).GetComponent<CProgressBar>();
            bar.FillImage = Child("fill", bar.transform, typeof(Image)).GetComponent<Image>();
            // Threat and vision zones are sphere colliders of radius zone; a test can set either
            // to null in the config to drop it.
            SphereCollider Zone(string name)
            {
                var z = Child(name, go.transform, typeof(SphereCollider)).GetComponent<SphereCollider>();
                z.radius = zone;
                return z;
            }
            var enemy = go.AddComponent<T>();
            // 10 base HP, targetable by heroes, and an empty target price unless a test sets one.
            enemy.Config = new EnemyConfig
            {
                Type = type, BaseHp = 10f, CanBeTargetedBy = E_HERO, SetTargetPrice = new ResourceList(),
                ThreatZoneCollider = Zone("threat"), VisionZoneCollider = Zone("vision")
            };
            return enemy;
        }

        // A spawn point with its patrol route (given in world points; the route's points are its own, local).
        internal static EnemySpawnPoint Spawner(Level l, CEnemy prefab, Vector3 at, params Vector3[] route)
        {
            var go = Root(l, "Spawn");
            go.transform.position = at;
            var spawn = go.AddComponent<EnemySpawnPoint>();
            spawn.EnemyPrefab = prefab;
            spawn.MovingGraph = Child("route", go.transform, typeof(Graph)).GetComponent<Graph>();
            // Points are stored relative to the spawn point: spawning at Top (0, 2) with Near (2,
            // 0) on the route gives (2, -2).
            foreach (var p in route)
                spawn.MovingGraph.Points.Add(new Graph.GraphPoint { Point = p - at });
            return spawn;
        }

        // A level object without a worker controller.
        internal static InteractableObject Obj(Level l, string name, Vector3 at, StateData state)
        {
            var go = Root(l, name, typeof(Collider2D), typeof(InteractionController), typeof(StateController));
            go.GetComponent<StateController>().States.Add(state);
            Child("image", go.transform, typeof(SpriteRenderer)).AddComponent<HitImage>();
            go.transform.position = at;
            return go.AddComponent<InteractableObject>();
        }

        // A hero prefab with a weapon.
        internal static CWorker Hero(Level l)
        {
            // The weapon attacks every 0.5 s; the prefab is a worker of type E_HERO.
            var go = Child("Hero", l.Prefabs, typeof(SphereCollider), typeof(CharacterStateMachine));
            Child("image", go.transform, typeof(Animator));
            var weapon = go.AddComponent<FightingWeapon>();
            weapon.AttackCooldown = 0.5f;
            var hero = go.AddComponent<CWorker>();
            hero.WorkerType = E_HERO;
            return hero;
        }

        [Fact]
        public void SpawnPointSpawnsAfterStartAndCooldownUpToItsLimits()
        {
            EnemySpawnPoint spawn = null, second = null;
            var l = Build(c =>
            {
                var prefab = Enemy<CEnemy>(c, SKELETON);
                spawn = Spawner(c, prefab, Top, Top, Near);
                spawn.StartDelay = 1f;
                spawn.SpawnCooldown = 2f;
                spawn.MaxConcurrentEnemies = 2;
                spawn.EnemiesLevelLimit = 3;
                second = Spawner(c, prefab, House, House);
                // The second spawn point has an event trigger bound to the first, so it spawns
                // only once the first has spawned.
                second.gameObject.AddComponent<EnemySpawnEventTrigger>().SpawnPoint = spawn;
            });
            var spawned = 0;
            spawn.OnEnemySpawned.AddListener(e => spawned++);
            StartLevel();
            // StartDelay is 1 s: nothing by 0.9 s, the first enemy after it.
            Host.Run(0.9f);
            Assert.Equal(0, spawned);
            Until(() => spawned == 1);
            var first = Enemies(l).Single(e => e.SpawnPoint == spawn);
            Assert.Same(first.gameObject, second.GetComponent<EnemySpawnEventTrigger>().GetDynamicObject());
            Assert.Single(Enemies(l), e => e.SpawnPoint == second);

            // One a cooldown while under two out, three in all.
            Host.Run(1.9f);
            Assert.Equal(1, spawned);
            Host.Run(0.2f);
            Assert.Equal(2, spawned);
            Host.Run(4f);
            Assert.Equal(2, spawned);
            // 10 damage equals BaseHp 10, so this defeats the first enemy and frees a place.
            first.DealDamage(10);
            Host.Run(4.5f);
            // The third is the first, whole from the pool.
            Assert.Equal(3, spawned);
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(10f, first.CurrentHp);
            // EnemiesLevelLimit 3 is reached, so no more spawn.
            Host.Run(10f);
            Assert.Equal(3, spawned);
        }

        [Fact]
        public void NightSpawnPointSpawnsByNightAndCallsItsEnemiesBackByDay()
        {
            EnemySpawnPoint spawn = null;
            var l = Build(c =>
            {
                c.Config.Weather = WeatherController.WeatherTypes.NIGHT;
                c.Config.DayTime = 1f;
                c.Config.WeatherTime = 3f;
                var w = Root(c, "Weather", typeof(Image)).AddComponent<WeatherController>();
                w.WeatherTimebar = w.GetComponent<Image>();
                spawn = Spawner(c, Enemy<CEnemy>(c, WOLF), Top, Top, Fork);
                spawn.TargetWeather = WeatherController.WeatherTypes.NIGHT;
                // Its spawn animation outlasts the night; the enemy comes at the animation's callback.
                spawn.SpawnAnimator = Child("anim", spawn.transform, typeof(Animator), typeof(AnimationCallback)).GetComponent<Animator>();
                // The "Spawn" state lasts 10 s, longer than the night, so the enemy appears only
                // when the test calls the callback by hand.
                spawn.SpawnAnimator.SetStateLength("Spawn", 10f);
            });
            var callback = spawn.SpawnAnimator.GetComponent<AnimationCallback>();
            StartLevel();
            // Nothing by 0.9 s; after 1.1 s the callback brings exactly one enemy, and 3 s later
            // it is walking back.
            Host.Run(0.9f);
            Assert.Empty(Enemies(l));
            Host.Run(0.2f);
            callback.Callback();
            var enemy = Enemies(l).Single();
            Host.Run(3f);
            Is<EnemyMoveBackState>(enemy);
            Until(() => !enemy.gameObject.activeSelf);
            // Pooled at home, it is no longer among the active enemies.
            Assert.DoesNotContain(enemy, Enemies(l));
            // Stopped by day during its animation, the job starts again by night: one callback, one enemy.
            Until(() => l.Controller.WeatherController.ActiveWeather == WeatherController.WeatherTypes.NIGHT);
            callback.Callback();
            Assert.Single(Enemies(l));
        }

        [Fact]
        public void EnemyPatrolsAndScaresAWorkerInItsZone()
        {
            var l = Build(c =>
            {
                Spawner(c, Enemy<CEnemy>(c, SKELETON), Top, Top, Fork);
                c.WorkerPrefab.IdleWaitTime = 1000f;
            });
            StartLevel();
            var worker = l.Units.GetWorkers().Single();
            var enemy = Enemies(l).Single();
            var states = "";
            // The state names are joined in order, so the Contains check below proves the worker
            // passes WorkerAnimationWaitState and EmptyState before ScaredState.
            worker.StateMachine.OnStateChanged.AddListener(() => states += worker.StateMachine.CurrentState.Type.Name + " ");
            Wait<EnemyAnimatedScareState>(enemy);
            Wait<ScaredState>(worker);
            Assert.Contains("WorkerAnimationWaitState EmptyState ScaredState", states);
            Wait<EnemyPatrolState>(enemy);
            Wait<IdleState>(worker);
            Until(() => (enemy.transform.position - Fork).sqrMagnitude < 0.01f);
        }

        [Fact]
        public void HeroOrderedAtAnEnemyKillsIt()
        {
            CWorker hp = null;
            var l = Build(c =>
            {
                var prefab = Enemy<CEnemy>(c, SKELETON);
                // Targeting costs 1 food: the click takes it (3 → 2) and the right click cancels
                // the target and gives it back (2 → 3).
                prefab.Config.SetTargetPrice = Res((c.Food, 1));
                Spawner(c, prefab, House, House, Fork);
                hp = Hero(c);
            });
            StartLevel();
            var hero = UnityEngine.Object.Instantiate(hp);
            Wait<HomeIdleState>(hero);
            var enemy = Enemies(l).Single();

            MouseClick(enemy.gameObject);
            Assert.True(enemy.IsWorkTarget);
            Assert.Equal(2, l.Controller.GetResourceCount(l.Food));
            MouseClick(enemy.gameObject, 1);
            Assert.False(enemy.IsWorkTarget);
            Assert.Equal(3, l.Controller.GetResourceCount(l.Food));

            MouseClick(enemy.gameObject);
            Wait<FollowEnemyState>(hero);
            Wait<FightingState>(hero);
            Is<EnemyFightState>(enemy);
            Assert.False(enemy.IsWorkTarget);
            Until(() => enemy.CurrentHp < 10f);
            // With 10 HP, a fill of 0.5 after the first hit means 5 HP left.
            Assert.Equal(0.5f, enemy.GetComponentInChildren<CProgressBar>(true).FillImage.fillAmount);
            Wait<EnemyDieState>(enemy);
            Host.Frame();
            Is<IdleState>(hero);
            Assert.Empty(Enemies(l));
            // After death the enemy leaves the active list at once and is deactivated within 2.1
            // s.
            Host.Run(2.1f);
            Assert.False(enemy.gameObject.activeSelf);
        }

        [Fact]
        public void SpawnAnimationPlaysAndEnemyWithoutDieAnimationWalksBack()
        {
            EnemySpawnPoint spawn = null;
            var l = Build(c =>
            {
                spawn = Spawner(c, Enemy<CEnemy>(c, WOLF), Top, Top, Fork);
                spawn.EnemyPrefab.Config.ThreatZoneCollider = null;
                // The awake animation lasts 2 s: still spawning at 1.5 s, patrolling at 2.5 s.
                spawn.EnemyPrefab.transform.Find("image").GetComponent<Animator>().SetStateLength("awake", 2f);
            });
            var defeated = 0;
            l.Controller.OnEnemyDefeated.AddListener(e => defeated++);
            StartLevel();
            var enemy = Enemies(l).Single();
            var ownDefeats = 0;
            enemy.OnDefeated.AddListener(e => ownDefeats++);
            Host.Run(1.5f);
            Is<EnemySpawnState>(enemy);
            Host.Run(1f);
            Is<EnemyPatrolState>(enemy);
            Until(() => enemy.transform.position.x > 3f);
            // The second 20 damage lands on an already defeated enemy; the level and the enemy
            // each report one defeat.
            enemy.DealDamage(20f);
            enemy.DealDamage(20f);
            Host.Frame();
            Is<EnemyMoveBackState>(enemy);
            // With no die animation it walks back at speed 4 to its spawn point Top, (0, 2), and
            // is then deactivated.
            Assert.Equal(4f, enemy.Speed);
            Until(() => !enemy.gameObject.activeSelf);
            Assert.Equal(new Vector2(0, 2), (Vector2)enemy.transform.position);
            // Its defeat was counted once, when it died, and raised once by the enemy itself.
            Assert.Equal(1, defeated);
            Assert.Equal(1, ownDefeats);
        }

        [Fact]
        public void WorkerAndEnemyWaitUntilRoadClearsAndWorkerRunsToAlarm()
        {
            InteractableObject rock = null;
            var l = Build(c =>
            {
                // The rock at Near has a danger weight: the enemy spawned at Fork has not moved
                // after 1 s, and a worker placed at Fork is blocked.
                rock = AddObject(c, "Rock", "stone", Near, State("stone", 1f, Res(), Res(), E_WORKER));
                Spawner(c, Enemy<CEnemy>(c, SKELETON), Fork, Top).EnemyPrefab.Config.ThreatZoneCollider = null;
            });
            StartLevel();
            var enemy = Enemies(l).Single();
            Host.Run(1f);
            Assert.Equal(Fork, enemy.transform.position);
            var worker = l.Units.GetWorkers().Single();
            worker.SetCurrentPosition(Fork);
            worker.StateMachine.SetState(new IdleState(worker));
            Is<BlockedState>(worker);
            // A blocked worker is not listed by GetWorkers; it comes back once the rock's danger
            // weight is 0.
            Assert.Empty(l.Units.GetWorkers());
            rock.DangerWeight = 0;
            Host.Frame();
            Is<AwakeAnimationState>(worker);
            Assert.Single(l.Units.GetWorkers());
            // The enemy's patrol goes on past it.
            Until(() => enemy.transform.position.y > 1.9f);

            // Rung at waypoint 3, the alarm bell leaves the worker idle at waypoint 2.
            worker.AlarmBell(l.Waypoints.Points[3]);
            Is<AlarmBellState>(worker);
            Wait<IdleState>(worker);
            Assert.Same(l.Waypoints.Points[2], worker.CurrentRoadPoint);
        }

        [Fact]
        public void TentWithAWorkerSendsMilitiaAtEnemiesInRange()
        {
            MilitaryTent tent = null;
            CWorker militia = null;
            var l = Build(c =>
            {
                c.WorkerPrefab.IdleWaitTime = 1000f;
                // The enemy spawns at Near after 3 s; Near is about 2.83 from the tent at Top,
                // inside its 3 AttackRadius.
                Spawner(c, Enemy<CEnemy>(c, SKELETON), Near, Near, Door).StartDelay = 3f;
                var go = Obj(c, "Tent", Door, State("guard", 1f, Res(), Res(), E_WORKER)).gameObject;
                Child("icon", go.transform, typeof(SpriteRenderer), typeof(BuildingIcon));
                militia = Hero(c);
                militia.WorkerType = E_MILITIA;
                militia.transform.SetParent(go.transform);
                // The militia waits inactive under the tent and is activated once a worker is
                // working in it.
                militia.gameObject.SetActive(false);
                tent = go.AddComponent<MilitaryTent>();
                tent.AttackRadius = 3f;
                tent.BorderRenderer = Child("border", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                tent.BorderRenderer.sprite = new Sprite();
                tent.TentHotspotGameObject = Child("hotspot", go.transform, typeof(Collider2D), typeof(MouseEvents));
                go.transform.position = Top;
            });
            StartLevel();
            var worker = l.Units.GetWorkers().Single();
            Click(tent.gameObject);
            Wait<BuildingWorkingState>(worker);
            Assert.True(militia.gameObject.activeSelf);
            // Hovering the tent's hotspot turns on its border.
            Host.SendMouse(tent.TentHotspotGameObject, "OnMouseEnter");
            Assert.True(tent.BorderRenderer.enabled);

            // An enemy in range: the militia goes out and kills it.
            Wait<FollowEnemyState>(militia);
            var enemy = Enemies(l).Single();
            Wait<FightingState>(militia);
            Wait<EnemyDieState>(enemy);
            Wait<HomeIdleState>(militia);

            // Called back, the worker comes out.
            Click(tent.gameObject);
            Until(() => !militia.gameObject.activeSelf);
            Is<IdleState>(worker);
            var icon = tent.GetComponentInChildren<BuildingIcon>();
            Assert.Equal(icon.DarkenColor, icon.GetComponent<SpriteRenderer>().color);
        }

        [Fact]
        public void TowerShootsEnemiesInRangeAndShowsRangeOnHover()
        {
            TowerWeapon tower = null;
            var l = Build(c =>
            {
                Spawner(c, Enemy<CEnemy>(c, SKELETON), Top, Top, Fork);
                var go = Root(c, "Tower", typeof(Collider2D), typeof(MouseEvents));
                Child("radar_image", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = new Sprite();
                Child("bullet", go.transform);
                Child("particles", go.transform, typeof(ParticleSystem));
                tower = go.AddComponent<TowerWeapon>();
                tower.ReloadTime = 1f;
                go.transform.position = House;
            });
            var radar = tower.transform.Find("radar_image").gameObject;
            // Hovering the tower shows its radar image and leaving hides it, before the level has
            // even started.
            Host.PointerEnter(tower.gameObject);
            Assert.True(radar.activeSelf);
            Host.PointerExit(tower.gameObject);
            Assert.False(radar.activeSelf);

            StartLevel();
            var enemy = Enemies(l).Single();
            Until(() => enemy.CurrentHp < 10f);
            // The first hit lands only once the enemy has reached x ≥ 3.5 on its way from Top to
            // Fork.
            Assert.True(enemy.transform.position.x >= 3.5f);
            // The reload takes 1 s, so 0.9 s later HP is still 5 of 10; the next shot kills it.
            Host.Run(0.9f);
            Assert.Equal(5f, enemy.CurrentHp);
            Wait<EnemyDieState>(enemy);
        }
    }
}
