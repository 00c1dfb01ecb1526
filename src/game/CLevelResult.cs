using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// The panel shown when the level is complete: its results, which are kept in the profile as
    /// the level's best.
    /// </summary>
    public class CLevelResult : MonoBehaviour
    {
        public Text ResourcesText;
        public Text BuildingsText;
        public Text TimeText;
        public Text ScoreText;
        // Bronze, silver and gold; the medal earned and those below it are shown.
        public GameObject[] Medals;

        public void Show(LevelData data)
        {
            ResourcesText.text = data.ResourcesCollected.ToString();
            BuildingsText.text = data.BuildingsBuild.ToString();
            var seconds = (int) data.LevelTime;
            TimeText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
            ScoreText.text = data.Score.ToString();
            for (var i = 0; i < Medals.Length; i++)
            {
                Medals[i].SetActive(i < data.Medal);
            }
            gameObject.SetActive(true);
            SaveLevelStats(data.Score, data.Medal);
        }

        /// <summary>
        /// Button: leaves the level for the cartoon that follows it, if any, else for the map.
        /// </summary>
        [UsedImplicitly]
        public void Continue()
        {
            LeaveLevel();
        }

        /// <summary>
        /// Leaves the level, or a minigame, for the cartoon the map set for after it, if any, else for the map.
        /// </summary>
        internal static void LeaveLevel()
        {
            var sceneManager = GameController.Instance.GetSceneManager();
            if (string.IsNullOrEmpty(sceneManager.AfterLevelCartoonScene))
            {
                sceneManager.MoveToRelatedMapScene();
                return;
            }
            var cartoon = sceneManager.AfterLevelCartoonScene;
            sceneManager.AfterLevelCartoonScene = null;
            sceneManager.MoveToScene(cartoon, immediately: false);
        }

        /// <summary>
        /// Keeps the better of the earlier and this play's score and medal.
        /// </summary>
        internal static void SaveLevelStats(int score, int medal)
        {
            var gameController = GameController.Instance;
            var levelNumber = gameController.CurrentLevelNumber;
            var stats = gameController.Profile.GetLevelStats(levelNumber);
            if (score > stats.BestScore)
                stats.BestScore = score;
            if (medal > stats.Medal)
                stats.Medal = medal;
            gameController.Profile.SetLevelStats(levelNumber, stats);
        }
    }
}
