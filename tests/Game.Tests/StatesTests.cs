/*
 * Tests run a LevelScene level on the engine host and check how an object moves through its
 * states: a timed stage ends after its work time, the last state ends all states, and a price is
 * charged only once every resource in it is held. Each test builds one object with two states,
 * runs simulated time, then reads the current state, the listeners' records and the resource
 * counts.
 */
using System;
using System.IO;
using game;
using Interactable;
using UnityEngine;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    // An object's states on a LevelScene level: timed stages, the end of its states and its price.
    [Collection("engine")]
    public class StatesTests : EngineTest
    {
        // The road's free end above the door.
        private static readonly Vector3 FreeEnd = new Vector3(0, 2);

        [Fact]
        public void TransitionFinishesAfterWorkTimeAndMovesToNextState()
        {
            InteractableObject tree = null;
            Build(c => tree = AddObject(c, "Field", "field", FreeEnd,
                State("grow", 1f, Res(), Res(), E_PEOPLE_TYPE.E_TIME), State("ripe", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER)));
            var grow = tree.CurrentStateData;
            StateInfo newState = null;
            tree.StatesApi.OnNewCurrentState.AddListener(info => newState = info);

            // 0.9 s is short of the 1 s work time, so "grow" stays current with its transition
            // running; the next 0.2 s passes it.
            Host.Run(0.9f);
            Assert.Same(grow, tree.CurrentStateData);
            Assert.True(grow.Transition.InProgress);

            Host.Run(0.2f);
            Assert.True(grow.Transition.Finished);
            Assert.Equal("ripe", tree.CurrentStateData.StateName);
            Assert.Equal(1, newState.StateIndex);
            // "ripe" is a worker state, so its transition does not start on time alone.
            Assert.False(tree.CurrentStateData.Transition.InProgress);
        }

        [Fact]
        public void AllStatesFinishedAfterTheLastState()
        {
            InteractableObject obj = null;
            Build(c => obj = AddObject(c, "Field", "field", FreeEnd,
                State("first", 0.5f, Res(), Res(), E_PEOPLE_TYPE.E_TIME), State("last", 0.5f, Res(), Res(), E_PEOPLE_TYPE.E_TIME)));
            var finished = 0;
            obj.StatesApi.OnAllStatesFinished.AddListener(() => finished++);

            // After 0.7 s, "first" (0.5 s) is over and "last" is 0.2 s in; the next second ends it
            // as well.
            Host.Run(0.7f);
            Assert.Equal("last", obj.CurrentStateData.StateName);
            Assert.Equal(0, finished);

            Host.Run(1f);
            Assert.Equal(1, finished);
            // With every state over, no current state is left and clicks are disabled.
            Assert.Null(obj.CurrentStateData);
            Assert.True(obj.MouseEvents.IsInteractionDisabled);
        }

        [Fact]
        public void PriceIsPaidOnlyWhenItAllCanBe()
        {
            // A two-resource price with no workers: its income comes when the work time is over.
            InteractableObject house = null;
            var l = Build(c =>
            {
                c.Config.start_resorce = Res((c.Wood, 5), (c.Gold, 1));
                house = AddObject(c, "Shed", "shed", FreeEnd, State("build", 0.5f, Res((c.Wood, 3), (c.Gold, 2)), Res((c.Food, 4))),
                    State("built", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER));
            });
            var level = l.Controller;
            Host.Run(0.5f);

            // 5 wood and 1 gold cannot cover 3 wood and 2 gold, so this click takes nothing and
            // the transition never starts.
            Click(house.gameObject);
            Host.Run(1f);
            Assert.Equal(5, level.GetResourceCount(l.Wood));
            Assert.Equal(1, level.GetResourceCount(l.Gold));
            Assert.Equal("build", house.CurrentStateData.StateName);
            Assert.False(house.CurrentStateData.Transition.InProgress);

            // The added gold makes the price payable: wood 5-3=2 and gold 2-2=0; 0.6 s later the
            // 0.5 s work is over and 4 food arrive.
            level.AddResources(Res((l.Gold, 1)));
            Click(house.gameObject);
            Assert.Equal(2, level.GetResourceCount(l.Wood));
            Assert.Equal(0, level.GetResourceCount(l.Gold));
            Host.Run(0.6f);
            Assert.Equal("built", house.CurrentStateData.StateName);
            Assert.Equal(4, level.GetResourceCount(l.Food));
        }
    }
}
