/*
 * Runs a scripted session: a temporary data folder, map and level builders hooked to scene loads,
 * then the map, a click on level 1 and the level played through. The level goes through its start
 * animation, dialog and skipped cutscene, then the tree and house jobs until gold arrives;
 * Continue returns to the map and the folder is deleted. Time moves only through Host.Frame,
 * Host.Run and the RunUntil loop, and every event is printed by Say with Time.time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The start: builds the game's services and the map of levels, chooses a small level on the map, plays it with a
    // player's clicks, goes back to the map and prints what happens (Debug.Log goes to standard output).
    public static class Program
    {
        /// <summary>
        /// Filled when the level scene loads after level 1 is clicked on the map.
        /// </summary>
        private static LevelScene.Level _level;
        private static Button _continue;
        /// <summary>
        /// Floating texts already printed; HashSet.Add returns false for one seen before, which
        /// lets it serve as the Where filter in RunUntil.
        /// </summary>
        private static readonly HashSet<CIncomeText> _shownTexts = new HashSet<CIncomeText>();

        public static void Main()
        {
            // A new folder for each run, deleted at the end of Main.
            Host.DataPath = Path.Combine(Path.GetTempPath(), "example_" + Guid.NewGuid().ToString("N"));
            // The engine builds the map and the loading scene when they load, and level 1 when it is chosen.
            var scenes = MapScene.Register(3);
            // Registered before the map loads, so the level's first load, which comes from the map
            // through the loading scene, builds it.
            _level = LevelScene.BuildOnLoad(l =>
            {
                l.Config.LevelStartAnimationTimeout = 1f;
                l.Config.StartDialogSprites = new[] { new Sprite { name = "hero" }, new Sprite { name = "wife" } };
                l.Config.CutsceneDirector = l.Cutscene;
                l.Cutscene.duration = 10;
                // The level is won when the upgraded house's gold comes home. The result panel has a Continue button.
                l.Controller.OnResourceCountChange.AddListener(() =>
                {
                    if (l.Controller.GetResourceCount(l.Gold) > 0)
                        l.Controller.SetLevelComplete();
                });
                // Made inside configure, under the still-inactive Result, so it wakes together
                // with the level.
                _continue = LevelScene.Child("Continue", l.Result.transform, typeof(Button)).GetComponent<Button>();
                _continue.onClick.AddListener(l.Result.Continue);
            });
            SceneManager.sceneLoaded += (scene, mode) => Say($"scene '{scene.name}' loaded");
            SceneManager.LoadScene(MapScene.SceneName);
            Host.Frame();
            // scenes.Map is set by the map scene's sceneLoaded handler, and it is read only after
            // these frames.
            Host.Frame();
            ShowMap(scenes.Map);
            Player("clicks level 1 on the map", scenes.Map.Level(1).gameObject);
            // Waits at most 60 simulated seconds for the level to be built.
            RunUntil(() => _level.Built);
            var level = _level.Controller;
            level.OnLevelStarted.AddListener(() => Say("the level has started; the clock runs"));
            level.OnResourceCountChange.AddListener(() => Say("resources: " + Show(level.Resources)));
            foreach (var obj in new[] { _level.Tree, _level.House })
            {
                obj.StatesApi.OnNewCurrentState.AddListener(s => Say($"{obj.name} is now in state '{s.State.StateName}'"));
                obj.StatesApi.OnAllStatesFinished.AddListener(() => Say($"{obj.name} has finished all its states"));
            }

            // 0.5 s falls inside the 1 s LevelStartAnimationTimeout; after the next 0.6 s, 1.1 s
            // have passed, which is beyond it.
            Host.Run(0.5f);
            Say($"start animation: interface locked = {_level.UiLock.activeSelf}");
            Host.Run(0.6f);
            Say($"start dialog open = {_level.Dialog.transform.GetChild(0).gameObject.activeSelf}, time scale {Time.timeScale}");
            Player("clicks Next in the dialog", _level.DialogNext.gameObject);
            Player("clicks Next in the dialog", _level.DialogNext.gameObject);
            Say($"start dialog open = {_level.Dialog.transform.GetChild(0).gameObject.activeSelf}, time scale {Time.timeScale}");
            Run(1f);
            Say($"cutscene playing: skip button shown = {_level.SkipCutsceneButton.gameObject.activeSelf}");
            Player("skips the cutscene", _level.SkipCutsceneButton.gameObject);
            Run(0.5f);
            foreach (var worker in _level.Units.GetWorkers())
                Say($"a worker stands at road point {worker.CurrentRoadPoint} by the door (point {_level.Units.DoorPoint})");

            Player("clicks the house (it needs 5 wood)", _level.House.gameObject);
            Run(0.5f);
            Say("player points at the tree");
            Host.PointerEnter(_level.Tree.gameObject);
            // Skip(1) drops each row's label, leaving only the slot counts.
            Say($"bubble '{_level.Bubble.Title.text}': needs {string.Join(", ", _level.Bubble.NeedRow.GetComponentsInChildren<Text>().Skip(1).Select(t => t.text))}, gives {string.Join(", ", _level.Bubble.IncomeRow.GetComponentsInChildren<Text>().Skip(1).Select(t => t.text))}");
            Player("clicks the tree", _level.Tree.gameObject);
            Host.PointerExit(_level.Tree.gameObject);
            RunUntil(() => level.GetResourceCount(_level.Wood) > 0);
            Player("clicks the tree again", _level.Tree.gameObject);
            // The tree has no current state once both of its states are done.
            RunUntil(() => _level.Tree.CurrentStateData == null && WorkersFree());
            Player("clicks the finished tree", _level.Tree.gameObject);
            Player("clicks the house", _level.House.gameObject);
            // After build, the house's current state becomes "upgrade".
            RunUntil(() => _level.House.CurrentStateData?.StateName == "upgrade" && WorkersFree());
            Player("clicks the house to upgrade it", _level.House.gameObject);
            RunUntil(() => level.GetResourceCount(_level.Gold) > 0);

            Say($"level time {_level.Timing.GameMainTimer:0.0} s, medal {_level.Timing.CurrentMedal} (3 gold, 2 silver, 1 bronze)");
            Say("resources at the end: " + Show(level.Resources));
            RunUntil(() => _level.Result.gameObject.activeSelf);
            Say($"result panel: score {_level.Result.ScoreText.text}, time {_level.Result.TimeText.text}");
            Player("clicks Continue", _continue.gameObject);
            RunUntil(() => SceneManager.GetActiveScene().name == MapScene.SceneName);
            Host.Frame();
            ShowMap(scenes.Map);
            Host.Reset();
            Directory.Delete(Host.DataPath, true);
        }

        private static void ShowMap(MapScene.Map map)
        {
            Say($"map: {string.Join(", ", map.Levels.Select(b => $"level {b.LevelNumber} {(b.gameObject.activeSelf ? b.GetComponent<Image>().sprite.name : "locked")}"))}; completed {map.CompleteSe.text}");
        }

        private static bool WorkersFree() => _level.Units.GetWorkers().All(w => w.IsFree());

        private static void Player(string what, GameObject target)
        {
            Say("player " + what);
            LevelScene.Click(target);
        }

        /// <summary>
        /// Advances in 0.05 s frames, checking done before each one; 60 s allows up to 1200 frames.
        /// It returns without a frame if done is already true, and it simply returns on timeout.
        /// </summary>
        private static void RunUntil(Func<bool> done, float seconds = 60f)
        {
            for (var t = 0f; t < seconds && !done(); t += 0.05f)
            {
                Host.Frame(0.05f);
                // Prints each floating text once, the first frame it is found.
                foreach (var text in UnityEngine.Object.FindObjectsOfType<CIncomeText>().Where(_shownTexts.Add))
                    Say($"floating text '{text.CountText.text} {text.ResourceImage.sprite.name}' at {text.transform.position}");
            }
        }

        /// <summary>
        /// done is never true, so this runs about seconds / 0.05 frames; Run(1f) is about 20.
        /// </summary>
        private static void Run(float seconds) => RunUntil(() => false, seconds);

        private static string Show(ResourceList resources)
        {
            return string.Join(", ", resources.Select(r => $"{r.Key.name} {r.Value}"));
        }

        private static void Say(string text)
        {
            // Time.time is padded to 6 characters with two decimals, so the lines align.
            Console.WriteLine($"[{Time.time,6:0.00} s] {text}");
        }
    }
}
