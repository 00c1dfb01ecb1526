using JetBrains.Annotations;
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
            CLevelResult.SaveLevelStats(data.Score, data.Medal);
        }

        /// <summary>
        /// Button: leaves the minigame as a level's result panel does.
        /// </summary>
        [UsedImplicitly]
        public void Continue()
        {
            CLevelResult.LeaveLevel();
        }
    }
}
