/*
 * A tutorial hint driven by GameEventTrigger components on the same object. InitListners splits
 * them into show and hide triggers and starts the show triggers. Show is a coroutine that displays
 * the text and arrows, then ends through Hide when hide triggers fire, when time runs out, or when
 * arrows cannot be placed. Hide marks the hint done and raises OnHintCompletedEvent.
 * IsUncompletedShowTriggersExists lets a caller decide when to start Show.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    public class CTutorialHint : MonoBehaviour
    {
        [HideInInspector] public UnityEvent OnHintCompletedEvent = new UnityEvent();
        public List<GameObject> ObjectsToPoint = new List<GameObject>();
        /// <summary>
        /// At 0, every show trigger must fire; above 0, only this many must.
        /// </summary>
        public int MinimumTriggersRequired;
        public int MinimumHideTriggersRequired;
        public CTutorialArrow TutorialArrowPrefab;
        public bool DisableForEasyMode;
        public bool PointToDynamicObject;
        public bool GenerateText = true;
        /// <summary>
        /// When above 0, overrides the show time passed to Show.
        /// </summary>
        public float CustomShowTime;

        private List<GameEventTrigger> _triggersToShow = new List<GameEventTrigger>();
        private List<GameEventTrigger> _triggersToHide = new List<GameEventTrigger>();
        private int _triggeredEventsCount;
        private float _timeActive;
        private float _showTime;
        private readonly List<CTutorialArrow> _tutorialArrows = new List<CTutorialArrow>();
        private Text _text;
        /// <summary>
        /// Set by Hide; despite the name, it means the hint has finished.
        /// </summary>
        private bool _isShown;

        public bool IsShown { get { return _isShown; } }

        /// <summary>
        /// With 3 show triggers, a minimum of 2 and 2 fired, this returns false. With a minimum of
        /// 0 and no show triggers, it also returns false.
        /// </summary>
        public bool IsUncompletedShowTriggersExists()
        {
            if (MinimumTriggersRequired > 0)
            {
                return _triggersToShow.Count(t => t.IsTriggered) < MinimumTriggersRequired;
            }
            else
            {
                return _triggersToShow.Find(t => !t.IsTriggered) != null;
            }
        }

        public IEnumerator Show(float messageShowTime)
        {
            // Hide triggers only start listening once the hint is shown, so earlier events do not
            // count.
            foreach (var triggerToHide in _triggersToHide)
            {
                triggerToHide.Init();
            }

            _showTime = CustomShowTime > 0 ? CustomShowTime : messageShowTime;
            gameObject.SetActive(true);
            transform.GetChild(0).gameObject.SetActive(true);

            GameController GC = GameController.Instance;
            if (GenerateText)
            {
                _text = GetComponentInChildren<Text>();
                // The text key comes from the level and the hint's position among its siblings;
                // level 3 and sibling index 0 give "Tutorial3_1".
                string key = string.Format("Tutorial{0}_{1}", GC.CurrentLevelNumber, transform.GetSiblingIndex() + 1);
                _text.text = GC.GetTextReplaceController().GetTextByKey(key);
            }
            InitArrows();

            while (_timeActive < _showTime)
            {
                if (CheckHideTrigegrs())
                {
                    Hide();
                }

                // Catches a Hide from InitArrows, from the hide triggers, or from outside, and
                // ends the coroutine.
                if (_isShown)
                {
                    yield break;
                }

                _timeActive += Time.deltaTime;
                yield return null;
            }

            Hide();
        }
        
        /// <summary>
        /// Has no effect when PointToDynamicObject is set, because InitArrows clears the list.
        /// </summary>
        public void SetObjectToPoint(GameObject obj)
        {
            ObjectsToPoint = new List<GameObject> { obj };
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Arrows are created under the hint's parent, so deactivating the hint does not hide
            // them and they are switched off here.
            _tutorialArrows.ForEach(arrow => arrow.gameObject.SetActive(false));
            _isShown = true;
            OnHintCompletedEvent.Invoke();
        }

        /// <summary>
        /// With no hide triggers this returns false, because All over an empty list would be true
        /// and close the hint at once.
        /// </summary>
        private bool CheckHideTrigegrs()
        {
            if (_triggersToHide.Count == 0)
            {
                return false;
            }
            bool ret = false;
            if (MinimumHideTriggersRequired > 0)
            {
                ret = _triggersToHide.Count(t => t.IsTriggered) >= MinimumHideTriggersRequired;
            }
            else
            {
                ret = _triggersToHide.All(t => t.IsTriggered);
            }
            return ret;
        }

        private void InitArrows()
        {
            if (PointToDynamicObject)
            {
                // In dynamic mode, the arrow targets are the objects the show triggers captured,
                // such as a spawned enemy.
                ObjectsToPoint.Clear();
                foreach (var eventTrigger in _triggersToShow)
                {
                    if (eventTrigger.GetDynamicObject() != null)
                    {
                        ObjectsToPoint.Add(eventTrigger.GetDynamicObject());
                    }
                }
            }

            foreach (var objectToPoint in ObjectsToPoint)
            {
                bool disableByDifficulty = DisableForEasyMode && GameController.Instance.Profile.Difficulty == Difficulty.Easy;
                // One missing or inactive target, or easy mode with DisableForEasyMode, ends the
                // hint at once. Arrows already made are hidden by Hide.
                if ((objectToPoint == null || !objectToPoint.gameObject.activeSelf) || disableByDifficulty)
                {
                    Hide();
                    return;
                }

                CTutorialArrow arrow = Instantiate(TutorialArrowPrefab, transform.parent);
                arrow.Initialize(objectToPoint);
                _tutorialArrows.Add(arrow);
            }
        }

        /// <summary>
        /// Must run before Show; until then both trigger lists are empty.
        /// </summary>
        public void InitListners()
        {
            List<GameEventTrigger> triggers = GetComponents<GameEventTrigger>().ToList();
            _triggersToShow = triggers.FindAll(t => !t.HideTrigger);
            _triggersToHide = triggers.FindAll(t => t.HideTrigger);
            foreach (var showTrigger in _triggersToShow)
            {
                showTrigger.Init();
            }
        }
    }
}
