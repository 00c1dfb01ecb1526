using UnityEngine;

namespace game
{
    /// <summary>
    /// The panel shown when a minigame ends: its result is kept in the profile as the level's best, as a level's
    /// is, so the map shows the minigame done.
    /// </summary>
    public class MinigameResult : MonoBehaviour
    {
        public void Show(MinigameGameData data)
        {
            gameObject.SetActive(true);
            SaveLevelStats(data);
        }

        /// <summary>
        /// Keeps the better of the earlier and this play's score and medal.
        /// </summary>
        private static void SaveLevelStats(MinigameGameData data)
        {
            var gameController = GameController.Instance;
            var levelNumber = gameController.CurrentLevelNumber;
            var stats = gameController.Profile.GetLevelStats(levelNumber);
            if (data.Score > stats.BestScore)
                stats.BestScore = data.Score;
            if (data.Medal > stats.Medal)
                stats.Medal = data.Medal;
            gameController.Profile.SetLevelStats(levelNumber, stats);
        }
    }
}
