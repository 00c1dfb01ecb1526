/*
 * Builds small levels in the engine host, casts spells, sets traps, teleports and weather on them,
 * advances simulated time and asserts on the states that result. Play builds each level with its
 * starting mana and worker set first, runs the test's own setup, then runs one second, so every
 * later Host.Run is counted from that point. Altar chains a mana-priced "cast" state, a timed
 * "cast_duration" and a 5 s "cooldown", and hooks the spell's methods to their progress through
 * On. Zone instead wires a range sprite and a progress bar into a zone spell's fields by
 * reflection. The assertion times in each test follow from the durations and cycle lengths that
 * test sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Example.LevelScene;
using static game.WeatherController;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Spells cast from their altars, status effects, a trap, a teleport and the weather on a level.
    [Collection("engine")]
    public class SpellsTests : EngineTest
    {
        // The road's free end above the door.
        private static readonly Vector3 Free = new Vector3(0, 2);
        /// <summary>
        /// The tests rely on Time states running by themselves once entered, as the altar's
        /// "cast_duration" and "cooldown" do. Manual states wait for something to start them, as
        /// the grow and freeze spells do for their targets.
        /// </summary>
        private const E_PEOPLE_TYPE Time = E_PEOPLE_TYPE.E_TIME, Manual = E_PEOPLE_TYPE.E_TIME_MANUAL;

        // A spell's altar: 2 mana cast it for "cast_duration", then it cools down. The scene wires the spell to the
        // cast's start (and end), and the altar back to "cast".
        private static T Altar<T>(Level c, Vector3 at, float duration, Func<T, UnityAction> cast, Func<T, UnityAction> end = null,
            string tag = "altar") where T : Component
        {
            // States follow in list order, so a cast given duration d pays 2 mana and runs
            // "cast_duration" for d s, then "cooldown" for 5 s. With d = 2 the altar is cooling
            // down from 2 s to 7 s after the click, and the starting 10 mana becomes 8.
            var altar = AddObject(c, "Altar", tag, at, State("cast", 0f, Res((c.Mana, 2)), Res()),
                State("cast_duration", duration, Res(), Res(), Time), Timed("cooldown", 5f, Time));
            // The spell lives on the altar's own GameObject, so a test can click spell.gameObject
            // to click the altar and reach the InteractableObject with GetComponent.
            var spell = altar.gameObject.AddComponent<T>();
            // Progress 0 fires as "cast_duration" begins, right after the price is paid; the end
            // action, when given, fires at progress 1. cast and end are each called once here to
            // bind a delegate to this spell instance.
            On(altar, "cast_duration", 0f, cast(spell));
            if (end != null)
                On(altar, "cast_duration", 1f, end(spell));
            // Moving back to "cast" when the cooldown completes is what makes the altar clickable
            // and payable again.
            On(altar, "cooldown", 1f, () => altar.StatesApi.SetStateByName("cast"));
            return spell;
        }

        private static void On(InteractableObject obj, string state, float progress, UnityAction action)
        {
            // Each call adds its own child named "on_" plus the state, so a start hook and an end
            // hook on one state become two sibling objects with the same name, each with its own
            // listener.
            var on = Child("on_" + state, obj.transform).AddComponent<OnStateProgressInvoke>();
            on.TargetStateName = state;
            on.TargetProgress = progress;
            on.OnProgressReached.AddListener(action);
        }

        // The level with 10 mana; its worker waits at its idle place (2, 0) all the while.
        private static Level Play(Action<Level> configure)
        {
            // The mana and the worker's idle wait are set before configure runs, so a test's setup
            // sees them and could override them.
            var l = Build(c =>
            {
                c.Config.start_resorce.AddResource(c.Mana, 10);
                c.WorkerPrefab.IdleWaitTime = 1000f;
                configure(c);
            });
            // The first simulated second happens before the test regains control; anything the
            // level does at start-up, such as the scare zone catching the worker, has already
            // happened when Play returns.
            Host.Run(1f);
            return l;
        }

        // A level object with a GameObject tag, as the spells find their targets.
        private static InteractableObject Tagged(Level c, string tag, Vector3 at, params StateData[] states)
        {
            // The object's name is the tag as given, and its level tag is the lower-cased form,
            // e.g. "Tree" becomes "tree". The GameObject tag keeps the case exactly.
            var obj = AddObject(c, tag, tag.ToLower(), at, states);
            obj.gameObject.tag = tag;
            return obj;
        }

        private static StateData Timed(string name, float time, E_PEOPLE_TYPE type) => State(name, time, Res(), Res(), type);

        private static StateData Work(string name) => State(name, 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER);

        // A zone spell under a level object at the worker's place, with its range image and bar.
        private static T Zone<T>(Level c) where T : Component
        {
            // (2, 0) is the worker's idle place, so the worker stands inside the zone from the
            // start.
            var obj = AddObject(c, "Zone", "zone", new Vector3(2, 0), Work("idle"));
            var spell = Child("spell", obj.transform).AddComponent<T>();
            var radar = Child("radar", spell.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            radar.sprite = new Sprite();
            var bar = Child("bar", spell.transform).AddComponent<CProgressBar>();
            bar.FillImage = Child("fill", bar.transform, typeof(Image)).GetComponent<Image>();
            spell.transform.position = obj.transform.position;
            // Every instance field of T, public or not, typed SpriteRenderer gets the radar and
            // every CProgressBar field gets the bar. Any other field is written back with its own
            // value and so stays unchanged. This fills private serialized fields without naming
            // them.
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(spell, f.FieldType == typeof(SpriteRenderer) ? radar : f.FieldType == typeof(CProgressBar) ? bar : f.GetValue(spell));
            return spell;
        }

        /// <summary>
        /// Single throws unless exactly one worker is listed. Tests whose worker leaves the list
        /// while stunned or trapped therefore read it into a local beforehand or find it another
        /// way.
        /// </summary>
        private static CWorker Worker => CUnitController.Instance.GetWorkers().Single();

        // The least an enemy needs: it patrols its own place and has an "iceblock" to be frozen in.
        private static CEnemy Enemy(Level c, Vector3 at)
        {
            var go = Root(c, "Enemy", typeof(SphereCollider), typeof(CharacterStateMachine), typeof(Collider2D), typeof(InteractionController));
            go.transform.position = at;
            go.AddComponent<Graph>().Points.Add(new Graph.GraphPoint());
            Child("image", go.transform, typeof(Animator));
            // The ice block starts inactive, so the freeze test can see it switched on.
            Child("iceblock", go.transform, typeof(Animator)).SetActive(false);
            var enemy = go.AddComponent<CEnemy>();
            // An empty SetTargetPrice is given rather than leaving the price unset.
            enemy.Config = new EnemyConfig { BaseHp = 10, SetTargetPrice = new ResourceList() };
            return enemy;
        }

        [Fact]
        public void FreezeEnemiesFreezesTheEnemiesForTheCast()
        {
            CEnemy enemy = null;
            FreezeEnemiesSpell spell = null;
            Play(c =>
            {
                enemy = Enemy(c, new Vector3(4, 0));
                spell = Altar<FreezeEnemiesSpell>(c, Free, 2f, s => s.Activate);
            });
            Assert.Equal(typeof(EnemyPatrolState), enemy.StateMachine.CurrentState.Type);

            // The click pays 2 of the 10 mana and starts the 2 s cast. Half a second in, the enemy
            // is frozen and drops out of the controller's enemy list.
            Click(spell.gameObject);
            Host.Run(0.5f);
            Assert.Equal(typeof(EnemyFrozenState), enemy.StateMachine.CurrentState.Type);
            Assert.True(enemy.transform.Find("iceblock").gameObject.activeSelf);
            Assert.Empty(CUnitController.Instance.GetEnemies());

            // At 3.5 s after the click the enemy patrols again and is listed once more.
            Host.Run(3f);
            Assert.Equal(typeof(EnemyPatrolState), enemy.StateMachine.CurrentState.Type);
            Assert.Single(CUnitController.Instance.GetEnemies());
        }
    
        [Fact]
        public void KillAllDefeatsEveryEnemy()
        {
            CEnemy enemy = null;
            KillAllSpell spell = null;
            Play(c =>
            {
                enemy = Enemy(c, new Vector3(4, 0));
                // A 100 s "die" animation keeps the enemy in its die state well past the 0.5 s
                // check.
                enemy.transform.Find("image").GetComponent<Animator>().SetStateLength("die", 100f);
                spell = Altar<KillAllSpell>(c, Free, 2f, s => s.Activate);
            });

            Click(spell.gameObject);
            Host.Run(0.5f);
            Assert.Equal(typeof(EnemyDieState), enemy.StateMachine.CurrentState.Type);
            Assert.Empty(CUnitController.Instance.GetEnemies());
        }

        [Fact]
        public void GrowSpellsStartTheirTaggedObjects()
        {
            InteractableObject tree = null, goldTree = null, busy = null;
            GrowSpell grow = null;
            GrowGoldSpell gold = null;
            Play(c =>
            {
                tree = Tagged(c, "Tree", new Vector3(4, 2), Timed("grow", 2f, Manual), Work("cut"));
                goldTree = Tagged(c, "GrowGold", new Vector3(6, 0), Work("pick"), Timed("grow", 2f, Manual), Work("gold"));
                // Its first state is a Time "grow" lasting 5 s, so it is already growing when the
                // spell lands, 1.5 s into that state.
                busy = Tagged(c, "GrowGold", Free, Timed("grow", 5f, Time), Work("gold"));
                grow = Altar<GrowSpell>(c, new Vector3(2, 0), 1f, s => s.Cast);
                gold = Altar<GrowGoldSpell>(c, new Vector3(2, 0), 1f, s => s.Cast);
            });
            // Both altars cost 2 mana each, and 10 covers both clicks in the same frame.
            Click(grow.gameObject);
            Click(gold.gameObject);
            Host.Run(0.5f);
            Assert.True(tree.CurrentStateData.Transition.InProgress);
            Assert.True(goldTree.CurrentStateData.Transition.InProgress);
            // One already growing is left alone.
            Assert.Equal("grow", busy.CurrentStateData.StateName);

            // By 2.5 s after the clicks, the 2 s grow states have run out and each target has
            // moved to the state that follows.
            Host.Run(2f);
            Assert.Equal("cut", tree.CurrentStateData.StateName);
            Assert.Equal("gold", goldTree.CurrentStateData.StateName);
        }

        [Fact]
        public void FreezeWaterFreezesTheLakesForTheCast()
        {
            InteractableObject lake = null;
            FreezeWaterSpell spell = null;
            Play(c =>
            {
                // The lake's Manual "frozen" state lasts 1 s and leads to "water".
                lake = Tagged(c, "FrozenLake", new Vector3(4, 2), Timed("frozen", 1f, Manual), Work("water"));
                spell = Altar<FreezeWaterSpell>(c, Free, 3f, s => s.Activate);
            });

            Click(spell.gameObject);
            // 2.5 s is inside the 3 s cast and 3.5 s is past it, so the checks fall on either side
            // of the cast's end.
            Host.Run(2.5f);
            Assert.Equal("frozen", lake.CurrentStateData.StateName);
            Host.Run(1f);
            Assert.Equal("water", lake.CurrentStateData.StateName);
        }

        [Fact]
        public void ShieldIsCastWithManaAndNotWhileCoolingDown()
        {
            ShieldSpell spell = null;
            var l = Play(c =>
            {
                // The shield child is put on the worker prefab, so the spawned worker carries its
                // own inactive copy that Find("shield") reaches.
                Child("shield", c.WorkerPrefab.transform).SetActive(false);
                spell = Altar<ShieldSpell>(c, Free, 2f, s => s.Activate, s => s.Deactivate);
            });
            var altar = spell.GetComponent<InteractableObject>();
            var shield = Worker.transform.Find("shield").gameObject;

            Click(altar.gameObject);
            Host.Run(0.5f);
            Assert.True(Worker.IsShieldOn);
            Assert.True(shield.activeSelf);
            Assert.False(Worker.CanBeScared());

            // At 2.5 s the 2 s cast is over and the end hook has run Deactivate. The click that
            // follows lands during the cooldown, so no mana is taken and 8 remains.
            Host.Run(2f);
            Assert.Equal("cooldown", altar.CurrentStateData.StateName);
            Assert.False(shield.activeSelf);
            Click(altar.gameObject);
            Host.Run(0.5f);
            Assert.Equal(8, l.Controller.GetResourceCount(l.Mana));

            // Ready again after the cooldown, but refused without mana.
            Host.Run(5f);
            Assert.Equal("cast", altar.CurrentStateData.StateName);
            // Paying 7 of the 8 mana leaves 1, below the cast's price of 2, so the click is
            // refused and the count stays at 1.
            l.Controller.PayPrice(Res((l.Mana, 7)));
            Click(altar.gameObject);
            Host.Run(0.5f);
            Assert.Equal(1, l.Controller.GetResourceCount(l.Mana));
            Assert.False(Worker.IsShieldOn);
        }

        [Fact]
        public void InvisibilityFadesTheWorkersForTheCast()
        {
            InvisibilitySpell spell = null;
            Play(c =>
            {
                // The renderer sits at "image/worker" under the prefab, the path the test later
                // reads it back from on the spawned worker.
                Child("worker", c.WorkerPrefab.transform.Find("image"), typeof(SkinnedMeshRenderer));
                spell = Altar<InvisibilitySpell>(c, Free, 2f, s => s.Activate, s => s.Deactivate);
            });
            // The material is fetched once and checked during the cast and after it: alpha 0.25 on
            // "_Color" while invisible, alpha 1 on "_TintColor" afterwards.
            var material = Worker.transform.Find("image/worker").GetComponent<SkinnedMeshRenderer>().material;

            Click(spell.gameObject);
            Host.Run(0.5f);
            Assert.True(Worker.IsInvisibilityOn);
            Assert.Equal(0.25f, material.GetColor("_Color").a);

            Host.Run(2f);
            Assert.False(Worker.IsInvisibilityOn);
            Assert.Equal(1f, material.GetColor("_TintColor").a);
        }

        [Fact]
        public void SpeedUpSpeedsTheWorkersForTheCast()
        {
            SpeedUpSpell spell = null;
            Play(c =>
            {
                spell = Altar<SpeedUpSpell>(c, Free, 2f, s => s.Activate);
                // 50 percent gives a factor of 1.5, so a base speed of 2 would read 3; the asserts
                // compare to 3 decimal places.
                spell.SpeedUpPercent = 50;
            });
            // The baseline is read after Play, before any spell touches the worker.
            var speed = Worker.Speed;

            Click(spell.gameObject);
            Host.Run(0.5f);
            Assert.Equal(speed * 1.5f, Worker.Speed, 3);

            Host.Run(2f);
            Assert.Equal(speed, Worker.Speed, 3);
        }

        [Fact]
        public void SilenceLocksTheAltarsForTheCast()
        {
            SilenceSpell spell = null;
            ShieldSpell shield = null;
            GameObject mark = null;
            var l = Play(c =>
            {
                shield = Altar<ShieldSpell>(c, Free, 1f, s => s.Activate);
                // The indicator hangs under the shield altar, and its blocked mark is kept to
                // check that the silence shows on it.
                var indicator = Child("indicator", shield.transform).AddComponent<AltarIndicator>();
                indicator.BlockedMark = mark = Child("blocked", indicator.transform);
                // The silence altar gets the tag "silence" instead of "altar", unlike the shield
                // altar it locks. It lasts 2 s, with Enable at its start and Disable at its end.
                spell = Altar<SilenceSpell>(c, new Vector3(2, 0), 2f, s => s.Enable, s => s.Disable, "silence");
            });
            var altar = shield.GetComponent<InteractableObject>();

            Click(spell.gameObject);
            Host.Run(0.5f);
            Assert.True(mark.activeSelf);
            Assert.True(altar.MouseEvents.IsInteractionDisabled);

            Host.Run(2f);
            Assert.False(mark.activeSelf);
            Click(altar.gameObject);
            Host.Run(0.5f);
            Assert.True(Worker.IsShieldOn);
            // 10 mana, less 2 for the silence and 2 for the shield cast after it, leaves 6.
            Assert.Equal(6, l.Controller.GetResourceCount(l.Mana));
        }
    
        [Fact]
        public void PoisonCloudSlowsTheWorkersInItsRangeEachCycle()
        {
            PoisonCloudSpell spell = null;
            Play(c =>
            {
                spell = Zone<PoisonCloudSpell>(c);
                spell.CycleLength = 3f;
                // The private particle field is set directly, because Zone fills only sprite and
                // progress-bar fields.
                Set(spell, "_poisonParticles", spell.gameObject.AddComponent<ParticleSystem>());
            });
            var speed = Worker.Speed;

            // With a 3 s cycle, the worker is still at full speed 1.5 s after Play and at half
            // speed 1 s later.
            Host.Run(1.5f);
            Assert.Equal(speed, Worker.Speed);
            Host.Run(1f);
            Assert.Equal(speed / 2, Worker.Speed, 3);
            // Each cloud slows anew; the slow ends 15 s after the last one.
            spell.gameObject.SetActive(false);
            // 14.5 s after deactivation the worker is still slowed, and 1 s later it is back to
            // full speed.
            Host.Run(14.5f);
            Assert.Equal(speed / 2, Worker.Speed, 3);
            Host.Run(1f);
            Assert.Equal(speed, Worker.Speed, 3);
        }

        [Fact]
        public void StunZoneStunsTheWorkersInItsRangeEachCycle()
        {
            StunZoneSpell spell = null;
            Play(c =>
            {
                spell = Zone<StunZoneSpell>(c);
                spell.CycleLength = 3f;
                // The stun prefab is a level object with one free "free" state, parented under the
                // level's prefabs and used by the controller for each stun.
                var stun = AddObject(c, "Stun", "stun", Vector3.zero, State("free", 0f, Res(), Res()));
                stun.transform.SetParent(c.Prefabs);
                c.Controller.StunInteractablePrefab = stun;
            });
            var animation = 0;
            // The listener counts the spell's start-animation events; one has fired by 1.8 s.
            spell.StartAnimationEvent.AddListener(() => animation++);

            Host.Run(1.8f);
            Assert.Equal(1, animation);
            // The worker is read while still listed, since Worker would throw once the stun takes
            // it off the list.
            var worker = Worker;
            Host.Run(0.5f);
            Assert.Equal(typeof(StunnedState), worker.StateMachine.CurrentState.Type);
            Assert.Empty(CUnitController.Instance.GetWorkers());

            // A click on the stun over the worker frees it.
            Click(worker.transform.Find("Stun(Clone)").gameObject);
            Host.Run(0.2f);
            Assert.Equal(typeof(IdleState), worker.StateMachine.CurrentState.Type);
            Assert.Same(worker, Worker);
        }

        [Fact]
        public void ScareZoneScaresTheWorkersInIt()
        {
            ScareZoneSpell spell = null;
            var scared = new List<Type>();
            Play(c =>
            {
                spell = Zone<ScareZoneSpell>(c);
                // The listener records the worker's state at the moment the scare fires. This
                // happens during Play's first second, so exactly one entry, ScaredState, is
                // present without running further.
                spell.OnScaredTrigger.AddListener(() => scared.Add(Worker.StateMachine.CurrentState.Type));
            });
            Assert.Equal(new[] { typeof(ScaredState) }, scared);
        }
    
        [Fact]
        public void EvilFlowersRegrowEachCycleButNotWhilePaused()
        {
            InteractableObject flower = null;
            GrowEvilFlowersSpell spell = null;
            Play(c =>
            {
                flower = Tagged(c, "EvilFlower", new Vector3(4, 2), Timed("grow", 1f, Manual), Work("cut"));
                spell = Zone<GrowEvilFlowersSpell>(c);
                spell.CycleLength = 4f;
            });
            var grown = 0;
            spell.OnActivated.AddListener(() => grown++);

            // While paused for 5 s, more than the 4 s cycle, no activation happens. 3.5 s after
            // resuming, one has.
            spell.Pause(true);
            Host.Run(5f);
            Assert.Equal(0, grown);
            spell.Pause(false);
            Host.Run(3.5f);
            Assert.Equal(1, grown);
            Assert.True(flower.CurrentStateData.Transition.InProgress);
            Host.Run(1f);
            // The flower's 1 s Manual "grow" started by the activation has ended in "cut".
            Assert.Equal("cut", flower.CurrentStateData.StateName);
        }

        [Fact]
        public void SpellCycleRestoresItsTargetsEachCycle()
        {
            InteractableObject flower = null, listed = null;
            SpellCycle spell = null;
            Play(c =>
            {
                flower = Tagged(c, "Bush", new Vector3(4, 2), Timed("grow", 1f, Manual), Work("cut"));
                // This object is added without Tagged, so its GameObject tag is not "Bush"; the
                // spell can reach it only through TargetObjects.
                listed = AddObject(c, "Field", "field", new Vector3(6, 0), Timed("grow", 1f, Manual), Work("cut"));
                spell = Zone<SpellCycle>(c);
                spell.CycleLength = 3f;
                spell.TargetTag = "Bush";
                spell.TargetObjects = new List<InteractableObject> { listed };
            });

            // With a 3 s cycle nothing has been restored 1.5 s after Play, and both the tagged and
            // the listed target are growing 1 s later.
            Host.Run(1.5f);
            Assert.False(flower.CurrentStateData.Transition.InProgress);
            Host.Run(1f);
            Assert.True(flower.CurrentStateData.Transition.InProgress);
            Assert.True(listed.CurrentStateData.Transition.InProgress);
        }
    
        [Fact]
        public void NegativeEffectBonusHalvesTheCooldown()
        {
            ShieldSpell spell = null, other = null;
            Play(c =>
            {
                // The bonus is switched on before the altars are built, and only the altar given a
                // NegativeEffect below shows its effect.
                c.Game.Profile.ActivateBonus(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN);
                spell = Altar<ShieldSpell>(c, Free, 1f, s => s.Activate);
                spell.gameObject.AddComponent<NegativeEffect>();
                other = Altar<ShieldSpell>(c, new Vector3(2, 0), 1f, s => s.Activate);
            });
            Click(spell.gameObject);
            Click(other.gameObject);
            // 4 s after the clicks, the plain altar is 3 s into its 5 s cooldown, since 1 s cast
            // plus 5 s ends at 6 s. The negative-effect altar, with half that cooldown, ends at 1
            // + 2.5 = 3.5 s and is back at "cast".
            Host.Run(4f);
            Assert.Equal("cast", spell.GetComponent<InteractableObject>().CurrentStateData.StateName);
            Assert.Equal("cooldown", other.GetComponent<InteractableObject>().CurrentStateData.StateName);
        }

        [Fact]
        public void TrapHoldsTheFirstWorkerUntilItIsOpened()
        {
            InteractableObject trapObject = null;
            Play(c =>
            {
                var trap = Zone<Trap>(c);
                // The trap's interactable starts hidden at the road's free end, with one free
                // "open" state that the click later completes.
                trapObject = AddObject(c, "Caught", "caught", Free, State("open", 0f, Res(), Res()));
                trapObject.gameObject.SetActive(false);
                Set(trap, "TrapInteractable", trapObject);
            });
            // FindObjectOfType is used because the trapped worker is no longer listed, and Worker
            // would throw.
            var worker = Object.FindObjectOfType<CWorker>();
            Assert.Equal(typeof(WorkerTrappedState), worker.StateMachine.CurrentState.Type);
            // The Vector2 cast drops z, so only the worker's x and y are compared with Free.
            Assert.Equal(Free, (Vector3)(Vector2)worker.transform.position);
            Assert.Empty(CUnitController.Instance.GetWorkers());

            Click(trapObject.gameObject);
            Host.Run(0.2f);
            Assert.Equal(typeof(IdleState), worker.StateMachine.CurrentState.Type);
            Assert.Same(worker, Worker);
        }

        [Fact]
        public void TeleportMovesTheWorkersInItsZoneToItsPoint()
        {
            TeleportZone zone = null;
            Play(c =>
            {
                zone = Altar<TeleportZone>(c, Free, 1f, s => s.Activate);
                // The altar sits at (0, 2) and the worker at (2, 0), about 2.83 apart, so a radius
                // of 3 just covers it.
                zone.Radius = 3f;
                Set(zone, "_radarImage", Child("radar", zone.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
                var point = Child("to", zone.transform);
                point.transform.position = new Vector3(4, 0);
                Set(zone, "TeleportationPoint", point.transform);
                // The teleport effect prefab is a plain child with an Animator; the last check
                // looks for its "blast(Clone)" instance by that name.
                c.Controller.WorkerTeleportPrefab = Child("blast", c.Prefabs, typeof(Animator));
            });
            var worker = Worker;
            Click(zone.gameObject);
            // The timeline after the click: at 0.2 s the worker is waiting on the animation, at
            // 0.7 s it stands at (4, 0), and at 1.2 s it is idle and no blast instance remains.
            Host.Run(0.2f);
            Assert.Equal(typeof(WorkerAnimationWaitState), worker.StateMachine.CurrentState.Type);
            Host.Run(0.5f);
            Assert.Equal(new Vector3(4, 0), (Vector3)(Vector2)worker.transform.position);
            Host.Run(0.5f);
            Assert.Equal(typeof(IdleState), worker.StateMachine.CurrentState.Type);
            Assert.DoesNotContain(Object.FindObjectsOfType<Animator>(), a => a.name == "blast(Clone)");
        }
    
        private static WeatherController Weather(Level c)
        {
            var weather = Root(c, "Weather").AddComponent<WeatherController>();
            weather.WeatherTimebar = Child("bar", weather.transform, typeof(Image)).GetComponent<Image>();
            // Only snow has weather data, so a test can look up WeatherData for SNOW alone.
            weather.WeatherData = new WeathersDictionary { { WeatherTypes.SNOW, new WeatherData() } };
            return weather;
        }

        [Fact]
        public void WeatherTurnsFromDayToItsWeatherAndBackAndTellsItsListeners()
        {
            WeatherController weather = null;
            WeatherEventTrigger trigger = null;
            var l = Play(c =>
            {
                weather = Weather(c);
                (c.Config.Weather, c.Config.DayTime, c.Config.WeatherTime) = (WeatherTypes.SNOW, 2f, 3f);
                trigger = Root(c, "Hint").AddComponent<WeatherEventTrigger>();
                trigger.WeatherType = WeatherTypes.SNOW;
            });
            var heard = new List<string>();
            // OnWeatherChange logs the enum's name, so "DAY" and "SNOW" come from it and the
            // lower-case entries come from the other listeners.
            weather.OnWeatherChange.AddListener(w => heard.Add(w.ToString()));
            weather.WeatherData[WeatherTypes.SNOW].OnEnable.AddListener(() => heard.Add("snow on"));
            weather.WeatherData[WeatherTypes.SNOW].OnDisable.AddListener(() => heard.Add("snow off"));
            l.Config.OnWeather.AddListener(() => heard.Add("weather"));
            l.Config.OnDayWeather.AddListener(() => heard.Add("day"));
            // Init is called directly on the trigger before its listener is added.
            trigger.Init();
            trigger.OnTriggerActivated.AddListener(() => heard.Add("hint"));

            Host.Run(2f);
            Assert.Equal(WeatherTypes.NONE, weather.ActiveWeather);
            Click(l.Tree.gameObject);
            Host.Run(1f);
            // One second after clicking the level's tree, the weather time bar is about half full,
            // within 0.05.
            Assert.Equal(0.5f, weather.WeatherTimebar.fillAmount, 0.05f);
            Host.Run(4.5f);
            // The order is exact: snow's enable comes before the "SNOW" change, and its disable
            // before the return to "DAY".
            Assert.Equal(new[] { "DAY", "day", "snow on", "SNOW", "hint", "weather", "snow off", "DAY", "day" }, heard);
        }

        [Fact]
        public void WeatherDebuffAndDroughtLastWhileTheirWeather()
        {
            WeatherController weather = null;
            InteractableObject field = null, snow = null, dry = null;
            YankeeBuilding building = null;
            Play(c =>
            {
                weather = Weather(c);
                building = Child("yankee", c.House.transform).AddComponent<YankeeBuilding>();
                var bar = Child("bar", building.transform).AddComponent<CProgressBar>();
                bar.FillImage = Child("fill", bar.transform, typeof(Image)).GetComponent<Image>();
                // The building's private IO and workplace are set directly, to the level's house
                // and a worker controller added to it.
                Set(building, "_buildingIO", c.House);
                Set(building, "_workplace", c.House.gameObject.AddComponent<BuildingWorkerController>());
                // The snow pile waits 0.5 s in "init" before its debuff is activated.
                snow = AddObject(c, "Snow", "snow", new Vector3(6, 0), Timed("init", 0.5f, Time), Work("clear"));
                var debuff = snow.gameObject.AddComponent<WeatherBuildingDebuff>();
                debuff.TargetBuilding = building;
                Set(debuff, "_weatherType", WeatherTypes.SNOW);
                On(snow, "init", 1f, debuff.Activate);

                // The field's "cooldown" is read below to see the drought change its WorkTime.
                field = Tagged(c, "Field", Free, Work("sow"), Timed("cooldown", 4f, Time));
                dry = AddObject(c, "Dry", "dry", Free, Timed("init", 0.5f, Time), Work("water"));
                // The drought object is parented under the field it affects.
                dry.transform.SetParent(field.transform);
                var drought = dry.gameObject.AddComponent<Drought>();
                On(dry, "init", 1f, drought.Activate);
            });
            var cooldown = field.StatesApi.GetStateByName("cooldown");
            // Both weather objects start hidden and appear only with their weather.
            Assert.False(snow.gameObject.activeSelf || dry.gameObject.activeSelf);

            weather.SetWeather((int)WeatherTypes.SNOW);
            Host.Run(1f);
            Assert.True(snow.gameObject.activeSelf);
            // Under snow the building's work cycle is 10 and its bar turns red; under drought it
            // is back to 5.
            Assert.Equal(10f, building.WorkCycleLength);
            Assert.Equal(Color.red, building.GetComponentInChildren<CProgressBar>(true).FillImage.color);

            weather.SetWeather((int)WeatherTypes.DROUGHT);
            Host.Run(1f);
            Assert.False(snow.gameObject.activeSelf);
            Assert.Equal(5f, building.WorkCycleLength);
            Assert.True(dry.gameObject.activeSelf);
            // During drought the field's 4 s cooldown reads 14.
            Assert.Equal(14f, cooldown.WorkTime);

            weather.SetWeather((int)WeatherTypes.DAY);
            // These checks follow SetWeather with no further run, so leaving drought takes effect
            // at once.
            Assert.False(dry.gameObject.activeSelf);
            Assert.Equal(4f, cooldown.WorkTime);
        }
    }
}
