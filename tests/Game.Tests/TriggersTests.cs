/*
 * Tests the level's event triggers in a scene run by the test engine. Each trigger goes on a
 * script object with a listener that records its label. The triggers start listening once Init is
 * called, and the scene is then driven with Host.Run, clicks and Until so the order of the
 * recorded labels can be checked. The second test wires a state-finished trigger the way a scene
 * does, then checks the level's ending and the result screen that follows after a delay.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using UnityEngine;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    // The level's event triggers, listening from their Init as a hint or the level's start event starts them.
    [Collection("engine")]
    public class TriggersTests : EngineTest
    {
        /// <summary>
        /// Labels in the order the triggers fired. xUnit makes a new instance for each test, so the
        /// list starts empty every time.
        /// </summary>
        private readonly List<string> _fired = new List<string>();

        /// <summary>
        /// Records name on each activation of the trigger. If a trigger fires again, its label
        /// appears again, which lets the tests count repeat firings.
        /// </summary>
        private T Add<T>(GameObject holder, string name) where T : GameEventTrigger
        {
            var trigger = holder.AddComponent<T>();
            trigger.OnTriggerActivated.AddListener(() => _fired.Add(name));
            return trigger;
        }

        [Fact]
        public void Triggers_FireWhenTheirConditionHappens()
        {
            GameObject script = null;
            InteractableObject rock = null;
            BuildingWorkerController mill = null;
            var l = Build(c =>
            {
                script = Root(c, "Script");
                // A rock on the fork keeps the tree out of reach; a mill worked from inside, left of the door.
                rock = AddObject(c, "Rock", "stone", new Vector3(4, 0), State("stone", 1f, Res(), Res()));
                var m = Root(c, "Mill", typeof(Collider2D), typeof(InteractionController), typeof(StateController));
                m.transform.position = new Vector3(0, 2);
                m.GetComponent<StateController>().States.Add(State("mill", 2f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER));
                m.AddComponent<InteractableObject>();
                mill = m.AddComponent<BuildingWorkerController>();
                var image = Child("image", m.transform, typeof(SpriteRenderer));
                image.GetComponent<SpriteRenderer>().material = new Material { name = "hit_material" };
                image.AddComponent<HitImage>();
            });
            var finished = Add<StateFinishedEventTrigger>(script, "cut done");
            (finished.Object, finished.StateName) = (l.Tree, "cut");
            Add<EnoughResourcesEventTrigger>(script, "3 food").ResourceList = Res((l.Food, 3));
            // The price of the house's current state ("build", 5 wood); one that skips "build" stays silent.
            Add<EnoughResourcesForStateEventTrigger>(script, "house affordable").TargetObject = l.House;
            var notBuild = Add<EnoughResourcesForStateEventTrigger>(script, "upgrade affordable");
            (notBuild.TargetObject, notBuild.StateName) = (l.House, "build");
            Add<ObjectReachableEventTrigger>(script, "tree reachable").InteractableObject = l.Tree;
            Add<BuildingWorkEventTrigger>(script, "mill works").BuildingWorkerController = mill;
            Add<BuildingWorkFinishedEventTrigger>(script, "mill stops").BuildingWorkerController = mill;
            var hint = Child("Hint", script.transform).AddComponent<CTutorialHint>();
            Add<HintShownEventTrigger>(script, "hint done").TargetHint = hint;
            // Triggers are silent until Init. Every trigger above sits on the script object, so
            // this loop starts them all, including the hint trigger.
            foreach (var trigger in script.transform.GetComponents<GameEventTrigger>())
                trigger.Init();
            Host.Run(0.5f);
            // Half a second in, only the food trigger has fired, so the level's starting food
            // already meets 3.
            Assert.Equal(new[] { "3 food" }, _fired);

            // The worker goes into the mill and is called out again.
            Click(mill.gameObject);
            // The pause gives the worker time to go in and start work, which fires "mill works".
            // The second click calls it out and fires "mill stops".
            Host.Run(1.5f);
            Click(mill.gameObject);
            hint.Hide();
            // With the rock's danger weight at zero, the fork no longer blocks the tree, so "tree
            // reachable" fires.
            rock.DangerWeight = 0;
            // The tree's price takes food below 3; food given back fires that trigger again.
            Click(l.Tree.gameObject);
            // One food brings the count back to 3, so "3 food" appears a second time in the
            // expected list.
            l.Controller.AddResources(Res((l.Food, 1)));
            Until(() => _fired.Contains("cut done"));
            Assert.Equal(new[] { "3 food", "mill works", "mill stops", "hint done", "tree reachable", "3 food", "cut done" }, _fired);
            // The cut wood (6) comes home.
            Until(() => l.Controller.GetResourceCount(l.Wood) == 6);
            // The 6 wood cover the 5-wood price of "build", so "house affordable" is the last
            // label recorded.
            Assert.Equal("house affordable", _fired.Last());
        }
    
        [Fact]
        public void Level_EndsByItsOwnScript_WhenTheHouseIsBuilt()
        {
            // As the scene wires it: the level's start event starts the trigger, which completes the level.
            StateFinishedEventTrigger built = null;
            GameObject tutorial = null;
            var l = Build(c =>
            {
                // Five starting wood pay for "build", so a single click on the house starts it.
                c.Config.start_resorce.AddResource(c.Wood, 5);
                built = Root(c, "Script").AddComponent<StateFinishedEventTrigger>();
                (built.Object, built.StateName) = (c.House, "build");
                // Init is not called directly here: the trigger starts listening only when the
                // level's start event is raised.
                c.Config.StartLevelEvent.AddListener(built.Init);
                built.OnTriggerActivated.AddListener(c.Controller.SetLevelComplete);
                tutorial = Root(c, "Tutorial", typeof(Canvas));
                tutorial.AddComponent<CTutorialControl>();
                var hint = Child("Hint", tutorial.transform).AddComponent<CTutorialHint>();
                Child("panel", hint.transform, typeof(UnityEngine.UI.Text)).SetActive(false);
            });
            var finished = 0;
            l.Controller.OnLevelFinished.AddListener(() => finished++);
            Host.Run(0.5f);
            Click(l.House.gameObject);
            Until(() => finished == 1);
            // Once "build" finishes, the house has moved on to its "upgrade" state.
            Assert.Equal("upgrade", l.House.CurrentStateData.StateName);
            // The level's worker cheers.
            Assert.IsType<HappyAnimationState>(l.Units.GetWorkers().Single().StateMachine.CurrentState);
            // Completing the level hides the tutorial at once, but the result screen stays off for
            // now.
            Assert.False(tutorial.activeSelf);
            Assert.False(l.Result.gameObject.activeSelf);
            // After just over three seconds the result screen shows, counting one building.
            Host.Run(3.1f);
            Assert.True(l.Result.gameObject.activeSelf);
            Assert.Equal("1", l.Result.BuildingsText.text);
        }
    }
}
