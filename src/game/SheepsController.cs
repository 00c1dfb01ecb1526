/*
 * Picks the nearest paddock a sheep may enter and lights every paddock's highlight for a moment.
 * The paddock list is filled once in Awake, so both public methods need Awake to have run first.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Holds the level's sheep and their paddocks as children.
    /// </summary>
    public class SheepsController : MonoBehaviour
    {
        private const float HighlightTime = 1f;

        private SheepPaddock[] _paddocks;
        private Coroutine _highlightCoroutine;

        /// <summary>
        /// The free paddock nearest the sheep (its own counts as free), or null.
        /// </summary>
        public SheepPaddock GetFreePaddock(Sheep sheep)
        {
            // Free means not reserved and either empty or holding this sheep; squared distance
            // sorts the same as distance without a root, and no free paddock gives null.
            return _paddocks.Where(paddock => paddock.IsFreeFor(sheep))
                .OrderBy(paddock => (paddock.transform.position - sheep.transform.position).sqrMagnitude)
                .FirstOrDefault();
        }

        public void HighlightPaddocks()
        {
            // A second call restarts the full second, rather than letting the earlier coroutine
            // switch the highlights off early.
            if (_highlightCoroutine != null)
                StopCoroutine(_highlightCoroutine);
            _highlightCoroutine = StartCoroutine(HighlightCoroutine());
        }

        private IEnumerator HighlightCoroutine()
        {
            foreach (var paddock in _paddocks)
                paddock.Highlight.SetActive(true);
            yield return new WaitForSeconds(HighlightTime);
            foreach (var paddock in _paddocks)
                paddock.Highlight.SetActive(false);
        }

        private void Awake()
        {
            // Paddocks added as children later are not seen.
            _paddocks = GetComponentsInChildren<SheepPaddock>();
        }
    }
}
