using UnityEngine;

namespace tournament
{
    /// <summary>
    /// The aiming panel of the slow motion before the riders meet: the opponent's head, shield and body under the
    /// mouse; a click takes the hit where the mouse is into the tournament's LastHit.
    /// </summary>
    public class HitPanelControl : MonoBehaviour
    {
        public RectTransform Head;
        public RectTransform Shild;
        public RectTransform Body;

        private TournamentControoller _controller;

        void Awake()
        {
            _controller = GetComponentInParent<TournamentControoller>();
        }

        void Update()
        {
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                SetLastHit();
            }
        }

        /// <summary>
        /// The hit where the mouse is, also when the riders meet before the player clicked; the head seen through
        /// the shield counts as both. Closes the panel.
        /// </summary>
        public void SetLastHit()
        {
            bool head = RectTransformUtility.RectangleContainsScreenPoint(Head, Input.mousePosition);
            bool shild = RectTransformUtility.RectangleContainsScreenPoint(Shild, Input.mousePosition);
            if (head && shild)
            {
                _controller.LastHit = HitMenuState.HIT_HEAD_THROUGH_SHILD;
            }
            else if (head)
            {
                _controller.LastHit = HitMenuState.HIT_HEAD;
            }
            else if (shild)
            {
                _controller.LastHit = HitMenuState.HIT_SHILD;
            }
            else if (RectTransformUtility.RectangleContainsScreenPoint(Body, Input.mousePosition))
            {
                _controller.LastHit = HitMenuState.HIT_BODY;
            }
            else
            {
                _controller.LastHit = HitMenuState.MISS;
            }
            gameObject.SetActive(false);
        }
    }
}
