/*
 * Shows a flip card whose face sprite is revealed by turning it 180 degrees around Y. SetCard
 * binds the card to a controller and a sprite and resets it face down. A mouse release starts
 * opening it and reports to the controller, which can later call Hide to turn it back or Off to
 * remove it. Update drives the animation each frame from _currentAngleT toward the end that
 * _isOpen selects.
 */
namespace CardGame
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class Card : MonoBehaviour
    {
        public float RotationSpeed;
        public UnityEngine.Events.UnityEvent ClickEffect;

        private static readonly Quaternion Open = Quaternion.Euler(0f, 180f, 0f);
        private static readonly Quaternion Close = Quaternion.Euler(0f, 0f, 0f);
        [SerializeField] private Sprite _openFront;
        [SerializeField] private Sprite _closeFront;
        private Sprite _cardSprite;
        /// <summary>
        /// Flip progress from 0 (face down) to 1 (face up); Update moves it toward 1 while _isOpen
        /// is set and toward 0 otherwise.
        /// </summary>
        private float _currentAngleT = 0f;
        private bool _isOpen = false;
        private bool _clickEnable = true;
        private Image _cardImage;
        private Image _cardFront;
        private CardGameController _controller;

        /// <summary>
        /// Two cards match when SetCard gave them the same sprite; the check uses those stored
        /// sprites, not what the Photo image currently shows.
        /// </summary>
        public static bool IsSpriteEqual(Card a, Card b)
        {
            return a._cardSprite == b._cardSprite;
        }

        public void SetCard(CardGameController controller, Sprite sprite)
        {
            this._controller = controller;
            this._cardSprite = sprite;
            this._cardFront = GetComponent<Image>();
            // Needs a child named Photo with an Image; SetCard must run before Update, which
            // writes to _cardImage.
            this._cardImage = transform.Find("Photo").GetComponent<Image>();
            this._cardImage.sprite = this._cardSprite;
            transform.rotation = Close;
            this._currentAngleT = 0f;
            this._cardImage.enabled = false;
            this._clickEnable = true;
        }

        public void OnMouseUp()
        {
            if (!this._clickEnable)
            {
                return;
            }
            this.ClickEffect.Invoke();
            this._clickEnable = false;
            // Duration of a full flip: progress gains RotationSpeed per second, so RotationSpeed 2
            // gives 0.5 s.
            float time = 1f / this.RotationSpeed;
            this._controller.ClickOn(this, time);
            this._isOpen = true;
        }

        void Update()
        {
            // Stops once progress has reached the end matching the current direction, so a settled
            // card does no work.
            if ((this._isOpen && this._currentAngleT >= 1f) || (!this._isOpen && this._currentAngleT <= 0f))
            {
                return;
            }

            this._currentAngleT += Time.deltaTime * this.RotationSpeed * (this._isOpen ? 1 : -1);
            this._currentAngleT = Mathf.Max(0f, Mathf.Min(1f, this._currentAngleT));

            transform.rotation = Quaternion.Lerp(Close, Open, this._currentAngleT);
            // The photo is enabled only after the card passes edge-on at progress 0.5.
            this._cardImage.enabled = _currentAngleT > 0.5f;
        }


        public void Hide()
        {
            // Reverses the flip direction and accepts clicks again.
            this._isOpen = false;
            this._clickEnable = true;
        }

        public void Off()
        {
            this._clickEnable = false;
            gameObject.SetActive(false);
        }

        

    }
}
