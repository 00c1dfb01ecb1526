/*
 * Lets a button show a titled bubble through the level controller's shared CBubble, placed at the
 * offset object's position, which is the button's own object when none is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace game
{
    public class ButtonBubble : MonoBehaviour
    {
        [SerializeField]
        private string title;
        [SerializeField]
        private GameObject offset;
        /// <summary>
        /// Set by ShowBubble and cleared by HideBubble; it lets a title change redraw the bubble
        /// while the bubble is shown.
        /// </summary>
        bool _buttonHighlighted;
        
        Button _button;
        [HideInInspector]
        public Button Button {
            get {
                return _button ?? (_button = GetComponent<Button>());
            }
        }

        public string Title {
            get {
                return title;
            }
            set {
                title = value;
                if (_buttonHighlighted) {
                    ShowBubble();
                }
            }
        }

        void Start()
        {
            _button = GetComponent<Button>();
            if (offset == null) {
                offset = gameObject;
            }
        }

        public void ShowBubble() { 
            // An empty title shows nothing and leaves the highlighted flag unchanged.
            if (string.IsNullOrEmpty(title)) {
                return;
            }
            CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo(title, offset.transform.position));
            _buttonHighlighted = true;
        }

        public void HideBubble() {
            // Hides the shared bubble whatever it is currently showing.
            CLevelController.Instance.Bubble.HideBubble();
            _buttonHighlighted = false;
        }
    }
}
