using System.Collections;
using UnityEngine;

namespace game
{
    public class CMainMenuScene : MonoBehaviour
    {
        /// <summary>
        /// Set by the scenes opened from the extras (cartoons, characters) so that going back shows the extras again.
        /// </summary>
        public static bool OpenExtrasOnLoad;

        public Panel ExtrasPanel;

        private void Start()
        {
            if (OpenExtrasOnLoad)
            {
                OpenExtrasOnLoad = false;
                StartCoroutine(OpenExtras());
            }
        }

        private IEnumerator OpenExtras()
        {
            // One frame later, once the profile panel has closed itself in its Start.
            yield return null;
            ExtrasPanel.Open();
        }
    }
}
