using UnityEngine;

namespace game
{
    /// <summary>
    /// The mark on an altar that shows it is blocked by a silence spell.
    /// </summary>
    public class AltarIndicator : MonoBehaviour
    {
        public GameObject BlockedMark;

        public void Block()
        {
            BlockedMark.SetActive(true);
        }

        public void Unblock()
        {
            BlockedMark.SetActive(false);
        }
    }
}
