using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // A level built by the start's LevelScene: it starts, and its objects are gathered from.
    [Collection("engine")]
    public class LevelStartTests : EngineTest
    {
        [Fact]
        public void LevelStartsThroughLockDialogAndCutscene()
        {
            var l = LevelScene.Build(c =>
            {
                c.Config.LevelStartAnimationTimeout = 1f;
                c.Config.StartDialogSprites = new[] { new Sprite(), new Sprite() };
                c.Config.CutsceneDirector = c.Cutscene;
                c.Cutscene.duration = 10;
                c.Config.InitialWorkersCount = 2;
                c.Config.start_resorce = LevelScene.Res((c.Food, 3), (c.Wood, 2));
            });
            var started = 0;
            l.Controller.OnLevelStarted.AddListener(() => started++);
            var panel = l.Dialog.transform.GetChild(0);

            // The start animation locks the interface, then the start dialog pauses the game and slides in.
            Host.Run(0.5f);
            Assert.True(l.UiLock.activeSelf);
            Host.Run(1f);
            Assert.False(l.UiLock.activeSelf);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("D1_Start_1", panel.Find("Left/text").GetComponent<Text>().text);
            Assert.Equal(0f, panel.Find("Left").GetComponent<RectTransform>().anchoredPosition.x);
            LevelScene.Click(l.DialogNext.gameObject);
            Assert.Equal("D1_Start_2", panel.Find("Right/text").GetComponent<Text>().text);
            LevelScene.Click(l.DialogNext.gameObject);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);

            // The cutscene locks the interface and shows its skip button until skipped; nothing is given before.
            Host.Run(2f);
            Assert.True(l.UiLock.activeSelf);
            Assert.True(l.SkipCutsceneButton.gameObject.activeSelf);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<CWorker>());
            Assert.Equal(0, l.Controller.GetResourceCount(l.Food));
            LevelScene.Click(l.SkipCutsceneButton.gameObject);
            Host.Frame();
            Assert.False(l.SkipCutsceneButton.gameObject.activeSelf);
            Assert.False(l.UiLock.activeSelf);
            Assert.Equal(10d, l.Cutscene.time);

            // The initial workers stand on the road points next to the door, and the start resources are given.
            Host.Run(0.2f);
            var workers = l.Units.GetWorkers();
            Assert.Equal(2, workers.Count);
            Assert.All(workers, w => Assert.Contains(w.CurrentRoadPoint, l.Units.DoorPoint.Neighbours));
            Assert.NotEqual(workers[0].CurrentRoadPoint, workers[1].CurrentRoadPoint);
            Assert.Equal(3, l.Controller.GetResourceCount(l.Food));
            Assert.Equal(2, l.Controller.GetResourceCount(l.Wood));

            // The level (and its clock) starts on the player's first click.
            Host.Run(1f);
            Assert.Equal(0, started);
            Assert.Equal(0f, l.Timing.GameMainTimer);
            LevelScene.Click(l.Controller.gameObject);
            Host.Run(1f);
            Assert.Equal(1, started);
            Assert.True(l.Timing.GameMainTimer > 0f);

            // A line over 150 characters (a missing key shows as itself) shows up to a sentence end; Next shows the rest.
            var line = string.Concat(Enumerable.Repeat("Wood is needed. ", 10));
            l.Dialog.MainStart(new[] { new Sprite() }, line, true);
            Assert.Equal(line.Substring(0, 143), panel.Find("Left/text").GetComponent<Text>().text);
            LevelScene.Click(l.DialogNext.gameObject);
            Assert.Equal(line.Substring(143) + "1", panel.Find("Left/text").GetComponent<Text>().text);
            LevelScene.Click(l.DialogNext.gameObject);
            Assert.False(panel.gameObject.activeSelf);

            // A level with more workers than road points (5 besides the door) starts with all, the points taken again.
            var crowded = LevelScene.BuildOnLoad(c => c.Config.InitialWorkersCount = 7);
            SceneManager.LoadScene(LevelScene.SceneName);
            Host.Run(0.5f);
            Assert.Equal(7, crowded.Units.GetWorkers().Count);
            Assert.Equal(5, crowded.Units.GetWorkers().Select(w => w.CurrentRoadPoint).Distinct().Count());
        }

        [Fact]
        public void ClickPaysAndAWorkerBringsTheIncome()
        {
            var l = LevelScene.Build(c => c.Config.start_resorce = LevelScene.Res((c.Food, 1)));
            Host.Run(0.5f);
            var worker = l.Units.GetWorkers().Single();
            var tree = l.Tree;
            // The level's income bonus: +50 % wood.
            var percent = typeof(CLevelController).GetField("_bonusIncomeResourcePercent", BindingFlags.Instance | BindingFlags.NonPublic);
            ((ResourceList)percent.GetValue(l.Controller)).AddResource(l.Wood, 50);

            // A click the level can't pay for changes nothing.
            LevelScene.Click(l.House.gameObject);
            Host.Run(0.5f);
            Assert.Equal(1, l.Controller.GetResourceCount(l.Food));
            Assert.False(l.House.CurrentStateData.PricePayed);
            Assert.True(worker.IsFree());

            // The tree's price is paid and the worker walks the road to it (stopping on the point before its place).
            LevelScene.Click(tree.gameObject);
            Assert.Equal(0, l.Controller.GetResourceCount(l.Food));
            Host.Run(0.2f);
            Assert.IsType<MovingToWorkState>(worker.StateMachine.CurrentState);
            while (!(worker.StateMachine.CurrentState is WorkingState))
                Host.Frame();
            Assert.Equal(l.Waypoints.Points[2].Position, worker.transform.position);

            // It works for the state's WorkTime (2 s), then carries the income with the bonus to the door.
            Host.Run(1.9f);
            Assert.Equal("cut", tree.CurrentStateData.StateName);
            Assert.True(tree.CurrentStateData.Transition.InProgress);
            Host.Run(0.2f);
            Assert.Equal("uproot", tree.CurrentStateData.StateName);
            Assert.Equal(9, worker.Bag[l.Wood]);
            while (l.Controller.GetResourceCount(l.Wood) == 0)
                Host.Frame();
            Assert.Equal(9, l.Controller.GetResourceCount(l.Wood));
            var text = UnityEngine.Object.FindObjectsOfType<CIncomeText>().Single();
            Assert.Equal("+9", text.CountText.text);
            Assert.Same(l.Wood, text.ResourceImage.sprite);

            // The next state can't be paid for; once paid it runs, and after the last state the tree takes no clicks.
            Host.Run(0.5f);
            LevelScene.Click(tree.gameObject);
            Host.Run(0.5f);
            Assert.False(tree.CurrentStateData.Transition.InProgress);
            l.Controller.AddResources(LevelScene.Res((l.Food, 2)));
            LevelScene.Click(tree.gameObject);
            Assert.Equal(1, l.Controller.GetResourceCount(l.Food));
            Host.Run(5f);
            Assert.Null(tree.CurrentStateData);
            Assert.Equal(12, l.Controller.GetResourceCount(l.Wood));
            Assert.True(tree.MouseEvents.IsInteractionDisabled);
            LevelScene.Click(tree.gameObject);
            Host.Run(1f);
            Assert.Equal(1, l.Controller.GetResourceCount(l.Food));
            Assert.True(worker.IsFree());
        }
    }
}
