/*
 * Each test builds a level through Build, whose callback lays out the road graph, the interactable
 * objects and the characters. The test then drives the level with clicks and frames and checks
 * each character's current state type, position, resources and awards. Character assembles
 * characters the way their prefabs hold them, adding the character last, and Meadow gives them a
 * road to walk on. Until waits for a condition while the level runs, so each test reads as the
 * sequence of states a character passes through. Positions are mostly compared on x and y only,
 * because depth follows height.
 */
using System;
using System.Linq;
using game;
using Interactable;
using UnityEngine;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    // Animals and characters on a LevelScene level, built as their prefabs hold them.
    [Collection("engine")]
    public class AnimalsTests : EngineTest
    {
        /// <summary>
        /// Short name for the worker type, used as the performer of most of the object states
        /// below.
        /// </summary>
        private const E_PEOPLE_TYPE W = E_PEOPLE_TYPE.E_WORKER;

        // A meadow road above the door's spot 5 (0,2): 6 (0,4) - 7 (2,4) - 8 (4,4) - 9 (6,4), nooks 10 (6,6) above 9, 11 (2,6) above 7.
        private static void Meadow(Level c)
        {
            for (var x = 0; x <= 6; x += 2)
                c.Graph.Points.Add(new Graph.GraphPoint { Point = new Vector3(x, 4) });
            c.Graph.Points.Add(new Graph.GraphPoint { Point = new Vector3(6, 6) });
            c.Graph.Points.Add(new Graph.GraphPoint { Point = new Vector3(2, 6) });
            // Edges join points by index. They rely on the loop adding the road as points 6 to 9
            // straight after spot 5, followed by the two nooks as 10 and 11.
            foreach (var (a, b) in new[] { (5, 6), (6, 7), (7, 8), (8, 9), (9, 10), (7, 11) })
                c.Graph.Edges.Add(new Graph.GraphEdge { Start = a, End = b });
        }

        // A character as its prefab holds it: a sphere collider, a state machine, its model "image" with an Animator.
        private static T Character<T>(GameObject go, params (float, float)[] path) where T : CMovingCharacter
        {
            go.AddComponent<SphereCollider>();
            go.AddComponent<CharacterStateMachine>();
            // An object made by AddObject may already have an image child; if so, it is reused
            // rather than doubled.
            var image = go.transform.Find("image")?.gameObject ?? Child("image", go.transform);
            image.transform.localPosition = Vector3.zero;
            image.AddComponent<Animator>();
            if (path.Length > 0)
                go.AddComponent<Graph>().Points.AddRange(path.Select(p => new Graph.GraphPoint { Point = new Vector3(p.Item1, p.Item2) }));
            // The character comes last, after every part it uses is already on the object.
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Gives null when the machine has no current state.
        /// </summary>
        private static Type StateOf(CMovingCharacter c) => c.StateMachine.CurrentState?.Type;

        /// <summary>
        /// Searches the scene on each call, so it also finds a worker spawned after the level
        /// starts.
        /// </summary>
        private static CWorker Worker() => UnityEngine.Object.FindObjectOfType<CWorker>();

        [Fact]
        public void SheepIsCaughtPennedInAFreePaddockAndDrivenOutByAWolf()
        {
            Sheep sheep = null;
            SheepPaddock paddock = null;
            CEnemy wolf = null;
            var l = Build(c =>
            {
                Meadow(c);
                // The paddock, and later the sheep, sit under this root that carries
                // SheepsController.
                var herd = Root(c, "Sheeps", typeof(SheepsController));
                paddock = Child("Paddock", herd.transform).AddComponent<SheepPaddock>();
                paddock.transform.position = new Vector3(0, 2);
                paddock.SheepPosTransform = Child("pos", paddock.transform).transform;
                // The pen spot is (0, 2) + (-0.5, 0.2), so a penned sheep stands at x = -0.5.
                paddock.SheepPosTransform.localPosition = new Vector3(-0.5f, 0.2f);
                paddock.WolfsRadar = paddock.gameObject.AddComponent<BoxCollider>();
                // A 6 × 6 box around (0, 2) spans x from -3 to 3 and y from -1 to 5, so a wolf at
                // (0, 4) falls inside it.
                paddock.WolfsRadar.size = new Vector3(6, 6, 1);
                paddock.Highlight = Child("highlight", paddock.transform);
                wolf = Character<CEnemy>(Root(c, "Wolf", typeof(InteractionController)), (0, 0));
                wolf.Config = new EnemyConfig { Type = EnemyType.WOLF, BaseHp = 10 };
                wolf.transform.position = new Vector3(0, 4);
                // Taken off the roots, the wolf stays inactive until the test switches it on
                // below.
                c.Roots.Remove(wolf.gameObject);
                // The catch is the 1 s paddock state done by a worker, and penned follows it.
                var obj = AddObject(c, "Sheep", "sheep", new Vector3(4, 4),
                    State("paddock", 1f, Res(), Res((c.Food, 2)), W), State("penned", 1f, Res(), Res(), W));
                // The sheep is moved under the herd and activated by hand instead of as a level
                // root.
                c.Roots.Remove(obj.gameObject);
                obj.transform.SetParent(herd.transform);
                obj.gameObject.SetActive(true);
                Set(obj, "_dangerWeight", 0);
                sheep = Character<Sheep>(obj.gameObject, (-4, 0), (2, 0));
                // It walks back and forth between its two path points, pausing 0.5 s at each end.
                sheep.MoveSettings = new NpcMoveSettings { MoveType = NpcMoveType.PING_PONG, PauseTimer = 0.5f };
                // The scene joins the end of the catch to the sheep's walk to its paddock.
                var caught = obj.gameObject.AddComponent<OnStateProgressInvoke>();
                caught.TargetStateName = "paddock";
                caught.TargetProgress = 1f;
                caught.OnProgressReached.AddListener(() => sheep.SetState("SheepMoveToPaddockState"));
            });
            Host.Run(3f, 0.05f);
            // After 3 s the uncaught sheep is wandering its path and has left its starting spot.
            Assert.Equal(typeof(NpcWaypointsMoveBehavior), StateOf(sheep));
            Assert.NotEqual(new Vector3(4, 4), sheep.transform.position);

            Click(sheep.gameObject);
            // The click takes effect at once, with no frame run: the sheep stops and waits for the
            // worker.
            Assert.Equal(typeof(StandIdleState), StateOf(sheep));
            Until(() => StateOf(Worker()) == typeof(WorkingState));
            // When the paddock state reaches full progress, the listener added above starts the
            // walk; by then the object has moved on to penned.
            Until(() => StateOf(sheep) == typeof(SheepMoveToPaddockState));
            Assert.Equal("penned", sheep.InteractableObject.CurrentStateData.StateName);
            // The paddock already counts as taken while the sheep is still on its way.
            Assert.False(paddock.IsFreeFor(null));
            Until(() => StateOf(sheep) == typeof(SheepPaddockState));
            Assert.Same(sheep, paddock.Occupant);
            // Only x is compared, to 3 decimals, against the pen spot's -0.5.
            Assert.Equal(paddock.SheepPosTransform.position.x, sheep.transform.position.x, 3);
            // Each catch counts toward the catch-sheep collectable.
            Assert.Equal(1, l.Game.Profile.GetCollectable(AwardCollectableType.CATCH_X_SHEEP));
            // A penned sheep cannot be clicked.
            Assert.True(sheep.InteractableObject.MouseEvents.IsInteractionDisabled);
            Until(() => l.Controller.GetResourceCount(l.Food) == 5);

            // A wolf near the paddock drives the sheep out to be caught again.
            wolf.gameObject.SetActive(true);
            // A single 0.05 s frame is enough for the wolf inside the radar to free the paddock.
            // In that frame the sheep goes back to wandering, its object returns to paddock, and
            // it becomes clickable again.
            Host.Frame(0.05f);
            Assert.Equal(typeof(NpcWaypointsMoveBehavior), StateOf(sheep));
            Assert.Null(paddock.Occupant);
            Assert.Equal("paddock", sheep.InteractableObject.CurrentStateData.StateName);
            Assert.False(sheep.InteractableObject.MouseEvents.IsInteractionDisabled);
        }

        [Fact]
        public void GoldenSheepRunsOnAfterEachStateAndLeavesThroughTheDoor()
        {
            GoldenSheep sheep = null;
            Build(c =>
            {
                Meadow(c);
                // Catch is a 1 s worker state; rest is a 3 s E_TIME state that passes with no
                // further click.
                var obj = AddObject(c, "GoldenSheep", "golden_sheep", new Vector3(4, 4),
                    State("catch", 1f, Res(), Res(), W), State("rest", 3f, Res(), Res(), E_PEOPLE_TYPE.E_TIME));
                // It has one path point and no move settings, so unlike the plain sheep it stands
                // still until clicked.
                sheep = Character<GoldenSheep>(obj.gameObject, (-4, 0));
            });
            Host.Run(0.5f, 0.05f);
            Assert.Equal(typeof(StandIdleState), StateOf(sheep));

            Click(sheep.gameObject);
            Until(() => StateOf(sheep) == typeof(GoldenSheepMoveState));
            // It runs while its object waits out rest, and it cannot be clicked meanwhile.
            Assert.Equal("rest", sheep.InteractableObject.CurrentStateData.StateName);
            Assert.True(sheep.InteractableObject.MouseEvents.IsInteractionDisabled);
            Until(() => StateOf(sheep) == typeof(StandIdleState));
            // The casts drop z, so only x and y are compared; (2, 4) is road point 7.
            Assert.Equal(new Vector3(2, 4), (Vector3)(Vector2)sheep.transform.position);
            Assert.False(sheep.InteractableObject.MouseEvents.IsInteractionDisabled);

            // After the run, with no further click, it heads for the door's spot (0, 2) and ends
            // hidden and disabled.
            Until(() => StateOf(sheep) == typeof(GoldenSheepFinalState));
            Until(() => StateOf(sheep) == typeof(InvisibleDisabledState));
            Assert.Equal(new Vector3(0, 2), (Vector3)(Vector2)sheep.transform.position);
            Assert.False(sheep.enabled);
            Assert.False(sheep.GetComponentInChildren<SpriteRenderer>().enabled);
        }

        [Fact]
        public void CaughtPigIsCarriedHomeAndThenGivesItsIncome()
        {
            Pig pig = null;
            var l = Build(c =>
            {
                Meadow(c);
                // Catch is done by a worker. Fatten, of type E_TIME_MANUAL, is seen in progress
                // only once the worker is home.
                var obj = AddObject(c, "Pig", "pig", new Vector3(4, 4),
                    State("catch", 1f, Res(), Res(), W), State("fatten", 1f, Res(), Res((c.Food, 3)), E_PEOPLE_TYPE.E_TIME_MANUAL));
                pig = Character<Pig>(obj.gameObject, (-4, 0), (2, 0));
                pig.MoveSettings = new NpcMoveSettings { MoveType = NpcMoveType.PING_PONG, PauseTimer = 0.5f };
            });
            Host.Run(1f, 0.05f);
            Click(pig.gameObject);
            // As with the sheep, the click stops the pig at once.
            Assert.Equal(typeof(StandIdleState), StateOf(pig));
            var worker = Worker();
            Until(() => StateOf(worker) == typeof(WorkerCarryPigState));
            Assert.Equal(typeof(EmptyState), StateOf(pig));
            // While it is carried, the pig has no state of its own and moves at the worker's run
            // speed.
            Assert.Equal(worker.RunSpeed, pig.Speed);
            Until(() => StateOf(worker) == typeof(HomeIdleState));
            // One frame after the worker is home, the object's transition into fatten has started.
            Host.Frame();
            Assert.True(pig.InteractableObject.CurrentStateData.Transition.InProgress);
            // z = 2 × PlaneAngle, because depth follows the door spot's height of 2.
            Until(() => pig.transform.position == new Vector3(0, 2, 2 * CommonIncludes.PlaneAngle));
            Until(() => l.Controller.GetResourceCount(l.Food) == 6);
        }

        [Fact]
        public void PegasusEatsFromTheFilledFeederAndOnceFedFightsAndGoesToItsQuestPoint()
        {
            Pegasus pegasus = null;
            CEnemy wolf = null;
            InteractableObject feeder = null;
            var l = Build(c =>
            {
                Meadow(c);
                // The feeder sits on nook 10, above road point 9. Filling it takes 1 food, and
                // full is given 9 s here.
                feeder = AddObject(c, "Feeder", "feeder", new Vector3(6, 6),
                    State("fill", 1f, Res((c.Food, 1)), Res(), W), State("full", 9f, Res(), Res(), E_PEOPLE_TYPE.E_TIME_MANUAL), State("eaten", 1f, Res(), Res(), W));
                pegasus = Character<Pegasus>(Root(c, "Pegasus"), (-4, 0), (2, 0));
                pegasus.transform.position = new Vector3(4, 4);
                pegasus.Feeder = feeder;
                // A single feeding of 1 s makes it fed, and gold is the resource it yields.
                pegasus.TimesToFeed = 1;
                pegasus.FeedTime = 1f;
                pegasus.ResSprite = c.Gold;
                pegasus.gameObject.AddComponent<FightingWeapon>();
                wolf = Character<CEnemy>(Root(c, "Wolf", typeof(InteractionController)), (0, 0));
                wolf.transform.position = new Vector3(0, 4);
                // Only heroes may target this wolf.
                wolf.Config = new EnemyConfig { BaseHp = 10, CanBeTargetedBy = E_PEOPLE_TYPE.E_HERO };
            });
            Host.Run(1f, 0.05f);
            Assert.Equal(typeof(PegasusPatrolState), StateOf(pegasus));
            // While patrolling, it moves at PatrolSpeed.
            Assert.Equal(pegasus.PatrolSpeed, pegasus.Speed);
            Assert.NotEqual(new Vector3(4, 4), (Vector3)(Vector2)pegasus.transform.position);

            Click(feeder.gameObject);
            Until(() => StateOf(pegasus) == typeof(PegasusEatState));
            // While it eats, the full state's work time reads 1, the FeedTime, not the 9 s it was
            // built with.
            Assert.Equal(1f, feeder.CurrentStateData.WorkTime);
            // The wolf is left patrolling while the pegasus eats.
            Assert.Equal(typeof(EnemyPatrolState), StateOf(wolf));
            Until(() => StateOf(pegasus) == typeof(PegasusFightState));
            // Once fed, it stands at (6, 4), road point 9 under the feeder, with 1 gold paid and
            // the feeder locked.
            Assert.Equal(new Vector3(6, 4), (Vector3)(Vector2)pegasus.transform.position);
            Assert.True(pegasus.IsFeeded);
            Assert.Equal(1, l.Controller.GetResourceCount(l.Gold));
            Assert.True(feeder.MouseEvents.IsInteractionDisabled);
            Until(() => StateOf(wolf) == typeof(EnemyFightState));
            Assert.Equal(10f, wolf.CurrentHp);
            Host.Run(1.1f, 0.05f);
            // Within 1.1 s of fighting, the wolf drops from 10 to 5 hp; it reaches 0 before the
            // pegasus patrols again.
            Assert.Equal(5f, wolf.CurrentHp);
            Until(() => StateOf(pegasus) == typeof(PegasusPatrolState));
            Assert.Equal(0f, wolf.CurrentHp);

            pegasus.QuestPoint = pegasus.QuestRotateTo = feeder.transform;
            // MoveToQuestPoint switches the state at once, without running a frame.
            pegasus.MoveToQuestPoint();
            Assert.Equal(typeof(UnicornCoachState), StateOf(pegasus));
            Until(() => StateOf(pegasus) == typeof(EmptyState));
            // It stops at (6, 4), not at the feeder's own (6, 6).
            Assert.Equal(new Vector3(6, 4), (Vector3)(Vector2)pegasus.transform.position);
        }

        [Fact]
        public void SphinxFliesToItsNextPlaceWhenItsStateEnds()
        {
            Sphinx sphinx = null;
            Build(c =>
            {
                Meadow(c);
                // Wait is a 0.5 s timed state that ends by itself; riddle is done by a worker.
                var obj = AddObject(c, "Sphinx", "sphinx", new Vector3(4, 4),
                    State("wait", 0.5f, Res(), Res(), E_PEOPLE_TYPE.E_TIME), State("riddle", 1f, Res(), Res(), W));
                sphinx = Character<Sphinx>(obj.gameObject, (-4, 0));
            });
            Host.Run(0.3f, 0.05f);
            // At 0.3 s the wait has not ended, and the sphinx has no state of its own.
            Assert.Equal(typeof(EmptyState), StateOf(sphinx));
            Host.Run(0.3f, 0.05f);
            // By 0.6 s the wait is over: the sphinx flies off, cannot be clicked, and is no longer
            // listed at its place.
            Assert.Equal(typeof(SphinxFlyState), StateOf(sphinx));
            Assert.True(sphinx.InteractableObject.MouseEvents.IsInteractionDisabled);
            Assert.Empty(sphinx.InteractableObject.PlacePos.Objects);
            Host.Run(1.5f, 0.05f);
            Assert.NotEqual(new Vector3(4, 4), (Vector3)(Vector2)sphinx.transform.position);
            Until(() => StateOf(sphinx) == typeof(StandIdleState));
            // It lands on road point 6 with z = 4 × PlaneAngle, clickable again and listed back at
            // its place.
            Assert.Equal(new Vector3(0, 4, 4 * CommonIncludes.PlaneAngle), sphinx.transform.position);
            Assert.False(sphinx.InteractableObject.MouseEvents.IsInteractionDisabled);
            Assert.Contains(sphinx.InteractableObject, sphinx.InteractableObject.PlacePos.Objects);
        }

        [Fact]
        public void FlyingDragonCrossesTheViewAndDropsItsBoxesOnTheWay()
        {
            Dragon dragon = null;
            Build(c =>
            {
                Root(c, "Main Camera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
                dragon = Character<Dragon>(Root(c, "Dragon"));
                dragon.Type = Dragon.DragonBehaviorType.FLYING;
                dragon.BoxesHolder = Child("boxes", dragon.transform);
                dragon.BoxesHolder.SetActive(false);
            });
            Host.Run(0.1f, 0.05f);
            Assert.Equal(typeof(DragonFlyState), StateOf(dragon));
            // Within 0.1 s it is at its start, (-10.667, -6), compared on x and y only.
            Assert.True(Vector2.Distance(new Vector2(-10.667f, -6f), dragon.transform.position) < 0.01f);
            Host.Run(2.8f, 0.05f);
            Assert.False(dragon.BoxesHolder.activeSelf);
            Host.Run(0.4f, 0.05f);
            // The boxes are still hidden at 2.9 s and shown by 3.3 s, while the dragon is within 3
            // of the centre on x.
            Assert.True(dragon.BoxesHolder.activeSelf);
            Assert.InRange(dragon.transform.position.x, -3f, 3f);
            Until(() => StateOf(dragon) == typeof(EmptyState));
            // It ends at (10.667, 6), which is its start mirrored through the origin.
            Assert.True(Vector2.Distance(new Vector2(10.667f, 6f), dragon.transform.position) < 0.01f);
        }

        [Fact]
        public void DoeEatsTheFieldIsChasedBackAndOnceCaughtLeaves()
        {
            KireneanDoe doe = null;
            InteractableObject field = null;
            var l = Build(c =>
            {
                Meadow(c);
                // The field is nook 11, above road point 7.
                field = AddObject(c, "Field", "field", new Vector3(2, 6), State("grow", 1f, Res(), Res(), W), State("blocked", 1f, Res(), Res(), W));
                // The doe carries its own states: two chases and a catch, each lasting 0.5 s for a
                // worker. Here the third click ends in capture.
                var obj = Root(c, "Doe", typeof(Collider2D), typeof(InteractionController), typeof(StateController), typeof(InteractableObject), typeof(KirenianDoeWorkerController));
                obj.transform.position = new Vector3(6, 6);
                obj.GetComponent<StateController>().States.AddRange(new[] { State("chase", 0.5f, Res(), Res(), W), State("chase", 0.5f, Res(), Res(), W), State("catch", 0.5f, Res(), Res(), W) });
                doe = Character<KireneanDoe>(obj);
                // Its threat zone is the sphere collider that Character adds.
                doe.ThreatZoneCollider = doe.GetComponent<SphereCollider>();
                var point = new KireneanDoePointConfig { TargetField = field, TargetSpawnPosition = Root(c, "spawn").transform, TargetWaitPosition = Root(c, "wait").transform };
                point.TargetSpawnPosition.position = new Vector3(6, 6);
                point.TargetWaitPosition.position = new Vector3(4, 4);
                // The same point is used twice, so CurrentPointIndex goes 0, then 1, then back to
                // 0.
                doe.PointsConfig.AddRange(new[] { point, point });
            });
            // The doe counts as eating while the field's interaction is locked.
            bool Eating() => field.MouseEvents.InteractionLock;
            Until(Eating);
            // It eats from (2, 4), the road point under the field.
            Assert.Equal(new Vector3(2, 4), (Vector3)(Vector2)doe.transform.position);
            Assert.True(field.MouseEvents.IsInteractionDisabled);

            Click(doe.gameObject);
            Until(() => StateOf(doe) == typeof(KireneanDoeAttackedState));
            Assert.False(Eating());
            // Chased off, the doe frees the field, which is left in blocked.
            Assert.Equal("blocked", field.CurrentStateData.StateName);
            Until(() => StateOf(doe) == typeof(KireneanDoeMoveBackState));
            Assert.True(doe.InteractableObject.MouseEvents.IsInteractionDisabled);
            Until(() => StateOf(doe) == typeof(KireneanDoeMainState));
            // It is back at (6, 4) and has moved on to its second point.
            Assert.Equal(new Vector3(6, 4), (Vector3)(Vector2)doe.transform.position);
            Assert.Equal(1, doe.CurrentPointIndex);

            // Chased back from its last point, it starts again at the first.
            Until(Eating);
            Click(doe.gameObject);
            Until(() => StateOf(doe) == typeof(KireneanDoeMoveBackState));
            Until(() => StateOf(doe) == typeof(KireneanDoeMainState));
            Assert.Equal(0, doe.CurrentPointIndex);

            Until(Eating);
            Click(doe.gameObject);
            Until(() => StateOf(doe) == typeof(KireneanDoeCapturedState));
            Until(() => StateOf(doe) == typeof(InvisibleDisabledState));
            // Catching the doe completes the PUMPKIN_COACH award.
            Assert.True(l.Game.Profile.IsAwardCompleted(AwardType.PUMPKIN_COACH));
        }

        [Fact]
        public void BirdsAndAnimalsWanderOnlyInsideTheirRectangles()
        {
            BaseBird bird = null;
            BaseAnimal goat = null;
            Build(c =>
            {
                // The bird keeps its default rectangle; only its speed is set.
                bird = Root(c, "Bird", typeof(Animator)).AddComponent<BaseBird>();
                bird.speed = 20f;
                goat = Root(c, "Goat", typeof(Animator)).AddComponent<BaseAnimal>();
                // The goat's rectangle is 2 × 1 around its start (3, 1), so it must stay within 1
                // on x and 0.5 on y, as checked below.
                goat.transform.localPosition = new Vector3(3, 1);
                (goat.width, goat.height, goat.speed) = (2f, 1f, 2f);
            });
            Host.Frame(0.05f);
            var start = bird.transform.localPosition;
            // The bird enters on an edge of its rectangle, where x = ±10 or y = ±5.6.
            Assert.True(Mathf.Abs(start.x) == 10f || Mathf.Abs(start.y) == 5.6f);
            static bool In(Vector3 p, float x, float y, float w, float h) => Mathf.Abs(p.x - x) <= w + 0.01f && Mathf.Abs(p.y - y) <= h + 0.01f;
            // 600 frames of 0.05 s make 30 s in all, with 0.01 of slack on each bound.
            for (var i = 0; i < 600; i++)
            {
                Host.Frame(0.05f);
                Assert.True(In(bird.transform.localPosition, 0, 0, 10, 5.6f), bird.transform.localPosition.ToString());
                Assert.True(In(goat.transform.localPosition, 3, 1, 1, 0.5f));
            }
            Assert.NotEqual(start, bird.transform.localPosition);
            Assert.NotEqual(new Vector3(3, 1), goat.transform.localPosition);
        }

        [Fact]
        public void PigWorkerAwakesIsTeleportedAndRejoicesAtTheLevelsEnd()
        {
            TeleportZone zone = null;
            var l = Build(c =>
            {
                // The level's worker is built as a pig with a 1 s awake animation.
                c.WorkerPrefab.WorkerType = E_PEOPLE_TYPE.E_PIG;
                var animator = c.WorkerPrefab.GetComponentInChildren<Animator>(true);
                animator.SetStateLength("awake", 1f);
                c.Controller.WorkerTeleportPrefab = Child("Teleport", c.Prefabs, typeof(Animator));
                zone = Root(c, "TeleportZone").AddComponent<TeleportZone>();
                Set(zone, "_radarImage", Child("radar", zone.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
                var exit = Root(c, "exit").transform;
                exit.position = new Vector3(0, 4);
                Set(zone, "TeleportationPoint", exit);
            });
            // The worker is spawned after the level starts, so it is looked up again each time
            // until it appears.
            Until(() => Worker() != null && StateOf(Worker()) == typeof(AwakeAnimationState));
            var worker = Worker();
            Until(() => StateOf(worker) == typeof(IdleState));
            // Idle comes only after the 1 s awake animation has played.
            Assert.True(Time.time > 1f);

            zone.transform.position = worker.transform.position;
            // Activate acts at once: the worker waits for its teleport animation and leaves the
            // worker list.
            zone.Activate();
            Assert.Equal(typeof(WorkerAnimationWaitState), StateOf(worker));
            Assert.DoesNotContain(worker, l.Units.GetWorkers());
            Until(() => StateOf(worker) != typeof(WorkerAnimationWaitState));
            Assert.Equal(typeof(IdleState), StateOf(worker));
            // It comes back idle at the exit, (0, 4), and is listed again.
            Assert.Equal(new Vector3(0, 4), (Vector3)(Vector2)worker.transform.position);
            Assert.Contains(worker, l.Units.GetWorkers());

            l.Controller.SetLevelComplete();
            // Completing the level switches the worker to its happy animation at once.
            Assert.Equal(typeof(HappyAnimationState), StateOf(worker));
        }

        [Fact]
        public void MoverAndSimpleCharacterWalkToTheirPointsAndStand()
        {
            Mover mover = null;
            SimpleCharacter walker = null;
            Transform far = null;
            Build(c =>
            {
                Meadow(c);
                mover = Character<Mover>(Root(c, "Mover"));
                mover.transform.position = new Vector3(4, 4);
                mover.TargetPoint = Root(c, "target");
                mover.TargetPoint.transform.position = new Vector3(0, 4);
                // The asserts below expect Move to wait this 0.5 s before setting off.
                mover.Delay = 0.5f;
                walker = Character<SimpleCharacter>(Root(c, "Walker"));
                // The walker starts at road point 6 and is sent to road point 9.
                far = Root(c, "far").transform;
                (walker.transform.position, far.position) = (new Vector3(0, 4), new Vector3(6, 4));
            });
            Host.Frame(0.05f);
            Assert.Equal(typeof(StandIdleState), StateOf(mover));
            // Before being sent anywhere, the mover stands idle but the walker has no state.
            Assert.Equal(typeof(EmptyState), StateOf(walker));

            mover.Move();
            walker.MoveToPoint(far);
            Host.Run(0.4f, 0.05f);
            Assert.Equal(typeof(MoveToPointState), StateOf(mover));
            // At 0.4 s the mover is already in its move state but has not left (4, 4), still
            // inside its 0.5 s delay.
            Assert.Equal(new Vector3(4, 4), (Vector3)(Vector2)mover.transform.position);
            Until(() => StateOf(mover) == typeof(StandIdleState) && StateOf(walker) == typeof(StandIdleState));
            // Each stops one road point short of its target: the mover at (2, 4) on its way to (0,
            // 4), and the walker at (4, 4) on its way to (6, 4).
            Assert.Equal(new Vector3(2, 4), (Vector3)(Vector2)mover.transform.position);
            Assert.Equal(new Vector3(4, 4), (Vector3)(Vector2)walker.transform.position);
        }
    }
}
