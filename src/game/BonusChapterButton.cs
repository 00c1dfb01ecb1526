/*
 * Controls the bonus chapter button, which stays greyed and disabled until level 50 has a medal.
 * While it is locked, a click on it shows a requirements tooltip for a few seconds instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class BonusChapterButton : MonoBehaviour, IPointerClickHandler
    {
        public GameObject BonusChapterRequirementsTooltip;
        
        private GameController _gameController;
        private Button _button;
        private Image _buttonImage;

        private void Awake()
        {
            _gameController = GameController.Instance;
            _button = GetComponent<Button>();
            _buttonImage = GetComponent<Image>();
        }
        
        /// <summary>
        /// The lock state is re-evaluated each time the object is enabled, so it reflects progress
        /// made since the last time it was shown.
        /// </summary>
        private void OnEnable()
        {
            if (_gameController.Profile.GetLevelStats(50).Medal <= 0)
            {
                _button.interactable = false;
                _buttonImage.color = Color.grey;
            }
            else
            {
                _buttonImage.color = Color.white;
                _button.interactable = true;
                BonusChapterRequirementsTooltip.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A locked click is handled here instead of by the Button. Returning while the tooltip is
        /// visible stops a second delayed hide from being scheduled.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (_button.interactable || BonusChapterRequirementsTooltip.gameObject.activeSelf)
                return;

            BonusChapterRequirementsTooltip.gameObject.SetActive(true);
            // Hides the tooltip again after a delay argument of 3.
            this.ExecAfterDelay(() => BonusChapterRequirementsTooltip.gameObject.SetActive(false), 3);
        }
    }
}
