/*
 * Runs a repeating timer that, each time CycleLength seconds of unpaused play build up, puts every
 * object tagged "EvilFlower" into its manual time state and raises OnActivated. The coroutine
 * started in OnEnable advances the timer, fills the progress bar and reads the _isPaused flag that
 * Pause sets. Reset zeroes both the timer and the bar, and the cycle also calls it just before
 * each activation.
 */
using System.Collections;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class GrowEvilFlowersSpell : MonoBehaviour
    {
        public CProgressBar ProgressBar;
        public UnityEvent OnActivated;

        public float CycleLength = 120.0f;

        private float _timePassed;
        private bool _isPaused;

        private Coroutine _spellCoroutine;

        public void Activate()
        {
            GameObject.FindGameObjectsWithTag("EvilFlower")
                .Select(t => t.GetComponent<Interactable.InteractableObject>()).ToList().ForEach(obj => { obj.ActivateManualTimeState(); });
        }

        public void Reset()
        {
            _timePassed = 0.0f;
            ProgressBar.FillPercentAmount(0.0f);
        }

        public void Pause(bool paused)
        {
            _isPaused = paused;
        }

        private void OnEnable()
        {
            _spellCoroutine = StartCoroutine(SpellCycle());
        }
        private void OnDisable()
        {
            if (_spellCoroutine != null)
                StopCoroutine(_spellCoroutine);
        }
        
        private IEnumerator SpellCycle()
        {
            while (true)
            {
                // This loop is reached only once the timer has hit CycleLength. Reset then drops
                // the timer to zero, so the body runs once per cycle before timing starts again.
                while (_timePassed >= CycleLength)
                {
                    Reset();

                    Activate();
                    OnActivated.Invoke();
                }
                
                while (_timePassed < CycleLength)
                {
                    if (_isPaused)
                    {
                        yield return null;
                    }
                    else
                    {
                        // The bar shows elapsed time as a fraction of the cycle: with CycleLength
                        // 120, 30 seconds in gives 0.25.
                        _timePassed += Time.deltaTime;
                        ProgressBar.FillPercentAmount(_timePassed / CycleLength);
                        yield return null;
                    }
                }
            }
        }
    }
}
