/*
 * Runs the tutorial hint sequence on a canvas. Awake gathers every CTutorialHint child, inactive
 * ones included. Once the level starts, or at once when there is no level controller, the hints'
 * listeners are set up and a coroutine steps through the hints in child order. A hint whose show
 * triggers are not yet complete is parked in a waiting queue and shown later, ahead of the next
 * indexed hint, once its triggers complete. The loop ends when every hint is shown or the profile
 * turns hints off, which deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class CTutorialControl : MonoBehaviour
    {
        public float TutorialCycleTimeout = 2f;
        public float TutorisalMessageShowTime = 10f;
        public float TutorialStartDelay = 0f;
        private int _currentHintIndex = 0;

        private Canvas _canvas;
        readonly List<CTutorialHint> _hints = new List<CTutorialHint>();
        private readonly List<CTutorialHint> _waitingQueue = new List<CTutorialHint>();
        private CTutorialHint _currentHint;
        private IPlayerProfile _profile;

        void Awake()
        {
            _profile = GameController.Instance.Profile;
            _canvas = GetComponent<Canvas>();
      
            _hints.AddRange(GetComponentsInChildren<CTutorialHint>(true));
        }

        void Start()
        {
            if (_hints.Count == 0 || !_profile.IsHintsEnabled)
            {
                gameObject.SetActive(false);
                return;
            }
            if (CLevelController.Instance != null)
            {
                CLevelController.Instance.OnLevelStarted.AddListener(() =>
                {
                    _hints.ForEach(h => h.InitListners());
                    StartCoroutine(StartTutorialCoroutine());
                });
                return;
            }
            _hints.ForEach(h => h.InitListners());
            StartCoroutine(StartTutorialCoroutine());
        }


        void OnGUI()
        {
            // The canvas sorting order drops to 1 while the game is paused (timeScale 0) and is 2
            // otherwise.
            _canvas.sortingOrder = Time.timeScale.Equals(0) ? 1 : 2;
        }

        public void OffTutorial()
        {
            GameController.Instance.Profile.IsHintsEnabled = false;
            _hints.ForEach(h => h.Hide());
        }

       
        /// <summary>
        /// Ready waiting hints come first. Otherwise the index advances, and a still-blocked hint
        /// is queued before the method recurses, so it walks forward past every blocked hint. It
        /// returns null when the index is already at the last hint and no waiting hint is ready.
        /// </summary>
        CTutorialHint GetNextHint()
        {
            var hint = _waitingQueue.Find(waiting => !waiting.IsUncompletedShowTriggersExists());
            if (hint != null)
            {
                _waitingQueue.Remove(hint);
                return hint;
            }

            if (_currentHintIndex < _hints.Count - 1)
            {
                _currentHintIndex++;
                var nextHint = _hints[_currentHintIndex];

                if (nextHint.IsUncompletedShowTriggersExists())
                {
                    _waitingQueue.Add(nextHint);
                    return GetNextHint();
                }
                return nextHint;
            }
            

            return null;
        }

        IEnumerator StartTutorialCoroutine()
        {
            if (TutorialStartDelay > 0f)
            {
                yield return new WaitForSeconds(TutorialStartDelay);
            }

            // Starting at -1 makes the first GetNextHint call advance to index 0.
            _currentHintIndex = -1;
            while (_hints.Any(h => !h.IsShown))
            {
                if (!_profile.IsHintsEnabled)
                {
                    gameObject.SetActive(false);
                    yield break;
                }

                // A new hint is picked only after the current one has been shown. With a null
                // result the loop keeps polling every TutorialCycleTimeout seconds until a waiting
                // hint becomes ready.
                if (_currentHint == null || _currentHint.IsShown)
                {
                    _currentHint = GetNextHint();
                    if (_currentHint != null)
                    {
                        yield return _currentHint.Show(TutorisalMessageShowTime);
                    }
                }

                yield return new WaitForSeconds(TutorialCycleTimeout);
            }
        }
    }
}
