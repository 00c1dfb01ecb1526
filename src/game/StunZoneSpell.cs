/*
 * Runs a repeating timer that stuns every worker within StunZoneRadius at the end of each
 * CycleLength-second cycle. It raises StartAnimationEvent 1.5 seconds before the stun and
 * SpellAppliedEvent right after it. The coroutine started in Start advances the timer and the
 * progress bar. Pause freezes only the first phase and hides the bar. The radar sprite is sized to
 * the zone diameter and shown only while the parent's mouse events report hover.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class StunZoneSpell : MonoBehaviour
    {
        public float CycleLength = 25.0f;
        public float StunZoneRadius = 1.5f;

        [SerializeField] private SpriteRenderer _radarImage;
        [SerializeField] private CProgressBar _progressBar;

        public UnityEvent StartAnimationEvent;
        public UnityEvent SpellAppliedEvent;

        private float _timePassed;
        private bool _isPaused;

        private Coroutine _spellCoroutine;

        private void OnValidate()
        {
            if (_radarImage.sprite == null)
                return;
            _radarImage.transform.localScale = new Vector3(2 * StunZoneRadius / _radarImage.sprite.bounds.size.x,
                2 * StunZoneRadius / _radarImage.sprite.bounds.size.y, 1);
        }

        private void Start()
        {
            _radarImage.transform.localScale = new Vector3(2 * StunZoneRadius / _radarImage.sprite.bounds.size.x,
                2 * StunZoneRadius / _radarImage.sprite.bounds.size.y, 1);
            _radarImage.gameObject.SetActive(false);

            var mouseEvents = GetComponentInParent<Interactable.IMouseEvents>();

            mouseEvents.OnMouseEnterInteraction.AddListener(() => { _radarImage.gameObject.SetActive(true); });
            mouseEvents.OnMouseExitInteraction.AddListener(() => { _radarImage.gameObject.SetActive(false); });

            // Started once, after the radar setup, when Start runs.
            _spellCoroutine = StartCoroutine(SpellCycle());
        }

        public void Reset()
        {
            _timePassed = 0.0f;
            _progressBar.FillPercentAmount(0.0f);
        }

        public void Pause(bool paused)
        {
            // Hiding the bar while paused means the fill is still set but not visible until the
            // pause ends.
            _progressBar.gameObject.SetActive(!paused);
            _isPaused = paused;
        }

        private IEnumerator SpellCycle()
        {
            while (true)
            {
                // The first phase ends 1.5 seconds before the cycle does: with CycleLength 25 it
                // stops at 23.5. A pause stalls the timer only in this phase.
                while (_timePassed < CycleLength - 1.5)
                {
                    if (_isPaused)
                    {
                        yield return null;
                    }
                    else
                    {
                        _timePassed += Time.deltaTime;
                        _progressBar.FillPercentAmount(_timePassed / CycleLength);
                        yield return null;
                    }
                }

                // The last 1.5 seconds run without checking _isPaused, so a pause requested now
                // takes effect only in the next cycle's first phase.
                StartAnimationEvent.Invoke();
                while (_timePassed < CycleLength)
                {
                    _timePassed += Time.deltaTime;
                    _progressBar.FillPercentAmount(_timePassed / CycleLength);
                    yield return null;
                }

                // Reset runs before the stun, so the next cycle starts from zero and the bar is
                // empty when SpellAppliedEvent fires.
                Reset();
                StunZone();
            }
        }

        private void StunZone()
        {
            CLevelController.Instance.GetUnitController().GetWorkersInZone(transform.position, StunZoneRadius, true)
                .ForEach(w => w.StunMe());
            SpellAppliedEvent.Invoke();
        }
    }
}
