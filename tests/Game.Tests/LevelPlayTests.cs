using System;
using System.Collections.Generic;
using System.IO;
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
    // A level built by the start's LevelScene: building and upgrading, danger on the road, the clock and the level's end.
    [Collection("engine")]
    public class LevelPlayTests : EngineTest
    {
        private static SpriteRenderer Renderer(Transform parent, string name)
        {
            return Child(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        }

        [Fact]
        public void BuildingIsBuiltAndUpgradedAndItsPartsFollow()
        {
            Sprite ground = new Sprite(), house = new Sprite(), sign = new Sprite(), done = new Sprite(), frame = new Sprite(), walls = new Sprite();
            SpriteRenderer image = null, signImage = null, scaffold = null;
            Canvas timebar = null;
            Image fill = null;
            Transform marks = null;
            var halfway = 0;
            var l = Build(c =>
            {
                c.Config.start_resorce.AddResource(c.Wood, 9);
                // Two workers, and the upgrade needs both.
                c.Config.InitialWorkersCount = 2;
                var w = E_PEOPLE_TYPE.E_WORKER;
                c.House.GetComponent<StateController>().States[1] = State("upgrade", 3f, Res((c.Wood, 3), (c.Food, 1)), Res((c.Gold, 2)), w, w);
                var h = c.House.transform;
                image = h.Find("image").GetComponent<SpriteRenderer>();
                image.gameObject.AddComponent<OnStateChangeSpriteSwap>().StateSprites = new List<Sprite> { ground, house };
                image.gameObject.AddComponent<OnStatesCompleteSetSprite>().LastSprite = done;
                signImage = Renderer(h, "sign");
                var onUpgrade = signImage.gameObject.AddComponent<OnNewStateSetSprite>();
                onUpgrade.StateName = "upgrade";
                onUpgrade.StateSprite = sign;
                scaffold = Renderer(h, "scaffold");
                var steps = scaffold.gameObject.AddComponent<OnStateProgressSpriteSwap>();
                steps.RelatedStateName = "build";
                steps.SpritesToShow = new List<Sprite> { frame, walls };
                timebar = Child("timebar", h, typeof(Canvas)).GetComponent<Canvas>();
                fill = Child("fill", Child("back", timebar.transform).transform, typeof(Image)).GetComponent<Image>();
                timebar.gameObject.AddComponent<OnStateProgressTimebar>();
                var half = timebar.gameObject.AddComponent<OnStateProgressInvoke>();
                half.TargetProgress = 0.5f;
                half.OnProgressReached.AddListener(() => halfway++);
                marks = Child("marks", h).transform;
                for (var i = 0; i < 3; i++)
                    Child("mark", marks);
                marks.gameObject.AddComponent<UpgradeCounter>();
            });
            var building = l.House;
            string Marks() => string.Concat(marks.Cast<Transform>().Select(m => m.gameObject.activeSelf ? "1" : "0"));
            Host.Run(0.5f);
            Assert.Same(ground, image.sprite);
            Assert.Null(signImage.sprite);
            Assert.Equal("000", Marks());
            Assert.False(timebar.enabled);

            // Building: the price is paid, and while a worker builds the scaffold and time bar follow the progress.
            Click(building.gameObject);
            Assert.Equal(4, l.Controller.GetResourceCount(l.Wood));
            var build = building.CurrentStateData.Transition;
            Until(() => build.InProgress);
            Host.Run(1f);
            Assert.True(timebar.enabled);
            Assert.Equal(build.Progress, fill.fillAmount);
            Assert.Same(frame, scaffold.sprite);
            Assert.Equal(0, halfway);
            Host.Run(1.4f);
            Assert.Same(walls, scaffold.sprite);
            Assert.Equal(1, halfway);

            // Built: the next state swaps the sprites, the counter shows one mark and the bar hides.
            Until(() => building.CurrentStateData.StateName == "upgrade");
            Assert.Same(house, image.sprite);
            Assert.Same(sign, signImage.sprite);
            Assert.Equal("100", Marks());
            Assert.False(timebar.enabled);

            // Upgrading pays its own price; after the last state the completion sprite and a second mark show.
            Host.Run(0.5f);
            Click(building.gameObject);
            Assert.Equal(1, l.Controller.GetResourceCount(l.Wood));
            Assert.Equal(2, l.Controller.GetResourceCount(l.Food));
            Until(() => l.Units.GetWorkers().All(u => u.StateMachine.CurrentState is WorkingState));
            Until(() => building.CurrentStateData == null);
            Assert.Same(done, image.sprite);
            Assert.Equal("110", Marks());
            Assert.Equal(2, halfway);
            Assert.False(timebar.enabled);
            Until(() => l.Controller.GetResourceCount(l.Gold) == 2);
        }

        [Fact]
        public void DangerBlocksTheRoadUntilItGoes()
        {
            // A rock on the road's fork (point 2), between the door and the tree.
            InteractableObject rock = null;
            var l = Build(c => rock = AddObject(c, "Rock", "stone", new Vector3(4, 0),
                State("stone", 1f, Res(), Res(), E_PEOPLE_TYPE.E_WORKER)));
            Host.Run(0.5f);
            var changes = 0;
            l.Controller.OnRoadDangerChange.AddListener(() => changes++);
            var worker = l.Units.GetWorkers().Single();
            var fork = l.Waypoints.Points[2];
            Assert.True(fork.IsDangerous);

            // An order across it is refused before anything is paid, and the rock's image jumps as the alarm.
            Click(l.Tree.gameObject);
            Host.Frame();
            Assert.Equal(3, l.Controller.GetResourceCount(l.Food));
            Assert.False(l.Tree.CurrentStateData.PricePayed);
            Assert.True(worker.IsFree());
            Assert.True(rock.MainImage.transform.localScale.x < 1f);

            // The danger steps off the road (as a creature's weight does): the order is taken and the worker walks...
            rock.DangerWeight = 0;
            Assert.Equal(1, changes);
            Click(l.Tree.gameObject);
            Assert.Equal(2, l.Controller.GetResourceCount(l.Food));
            Host.Run(0.2f);
            Assert.IsType<MovingToWorkState>(worker.StateMachine.CurrentState);

            // ...until it steps back: the worker drops the order across it, and the price stays paid.
            rock.DangerWeight = 1;
            Host.Frame();
            Assert.IsType<IdleState>(worker.StateMachine.CurrentState);
            Assert.Null(worker.TargetObject);
            Assert.True(l.Tree.CurrentStateData.PricePayed);
            Host.Run(3f);
            Assert.False(l.Tree.CurrentStateData.Transition.InProgress);

            // The rock goes: the road frees, and the paid order goes through without a second payment.
            UnityEngine.Object.Destroy(rock.gameObject);
            Host.Frame();
            Assert.Equal(3, changes);
            Assert.False(fork.IsDangerous);
            Click(l.Tree.gameObject);
            Assert.Equal(2, l.Controller.GetResourceCount(l.Food));
            Until(() => l.Tree.CurrentStateData.StateName == "uproot");
            Until(() => l.Controller.GetResourceCount(l.Wood) == 6);
        }

        private static AwardInfo Award(AwardType type, int amount, int level = 0)
        {
            var award = ScriptableObject.CreateInstance<AwardInfo>();
            award.Name = type;
            award.AwardCollectableType = AwardCollectableType.CATCH_X_SHEEP;
            award.CollectableAmount = amount;
            award.IntParam = level;
            return award;
        }

        [Fact]
        public void ClockGivesTheMedalAndTheLevelEndsOnce()
        {
            // Medal times: gold 60 s, silver 90 s, bronze 150 s; one clock to freeze the timer with.
            var clock = new Sprite();
            var l = Build(c =>
            {
                c.Game.AwardsAsset.Awards.Add(Award(AwardType.FOOD_X_ON_LEVEL_Y, 3, 1));
                c.Game.AwardsAsset.Awards.Add(Award(AwardType.GOLD_X, 50));
                c.Config.start_resorce.AddResource(clock, 1);
            });
            var finished = 0;
            l.Controller.OnLevelFinished.AddListener(() => finished++);
            Host.Run(0.5f);
            Assert.Equal(0f, l.Timing.GameMainTimer);

            // The clock runs from the first click; within the gold time the medal is gold.
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.Run(50f, 0.25f);
            Assert.Equal(50f, l.Timing.GameMainTimer);
            Assert.Equal(3, l.Timing.CurrentMedal);

            // A clock freezes it for 10 s; past the gold time the medal is silver.
            l.Controller.ApplyTimeFreeze(clock);
            Assert.Equal(0, l.Controller.GetResourceCount(clock));
            Host.Run(10f, 0.25f);
            Assert.Equal(50f, l.Timing.GameMainTimer);
            Host.Run(30f, 0.25f);
            Assert.Equal(80f, l.Timing.GameMainTimer);
            Assert.Equal(2, l.Timing.CurrentMedal);

            // The level ends once (the second end is ignored) and the clock stops.
            PressKey(KeyCode.KeypadEnter);
            PressKey(KeyCode.KeypadEnter);
            Assert.Equal(1, finished);
            Host.Run(4f);
            Assert.Equal(80f, l.Timing.GameMainTimer);

            // The result panel: resources held (3 food), time, score 3 * 5 + 3000 for silver, bronze and silver shown.
            Assert.True(l.Result.gameObject.activeSelf);
            Assert.Equal("3", l.Result.ResourcesText.text);
            Assert.Equal("1:20", l.Result.TimeText.text);
            Assert.Equal("3015", l.Result.ScoreText.text);
            Assert.Equal(new[] { true, true, false }, l.Result.Medals.Select(m => m.activeSelf));

            // The profile's file keeps the level's stats, the clock's use and the food award (not the gold one).
            Assert.Equal(READ_PROFILE_RESULT.READ_SUCCESS, l.Game.GetProfileManager().LoadProfile("Player"));
            var profile = l.Game.Profile;
            Assert.Equal(3015, profile.GetLevelStats(1).BestScore);
            Assert.Equal(2, profile.GetLevelStats(1).Medal);
            Assert.Equal(1, profile.GetCollectable(AwardCollectableType.CLOCK_X_USAGES));
            Assert.True(profile.IsAwardCompleted(AwardType.FOOD_X_ON_LEVEL_Y));
            Assert.False(profile.IsAwardCompleted(AwardType.GOLD_X));

            // Continue leaves for the cartoon the map named for after this level, through the loading scene.
            var scenes = l.Game.GetSceneManager();
            scenes.AfterLevelCartoonScene = "Cartoon_2";
            l.Result.Continue();
            Host.Frame();
            Assert.Equal("LoadingScene", scenes.GetActiveSceneName());
            Assert.Equal("Cartoon_2", scenes.NextScene);
        }
    }
}
