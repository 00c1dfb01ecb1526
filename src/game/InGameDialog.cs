using UnityEngine;

namespace game
{
    /// <summary>
    /// The dialog a minigame scene starts with: the scene's CDialog shows the level's start lines
    /// (D{level}_Start_1, 2, ...), one for each sprite.
    /// </summary>
    public class InGameDialog : MonoBehaviour
    {
        public Sprite[] DialogSprites;
        public bool LeftFirst;

        public void StartInGameDialog()
        {
            GetComponentInChildren<CDialog>(true).MainStart(
                DialogSprites,
                $"D{GameController.Instance.CurrentLevelNumber}_Start_",
                LeftFirst);
        }
    }
}
