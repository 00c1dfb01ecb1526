/*
 * A selectable bonus icon in the bonus scene. It hides itself when its bonus is not active, and
 * forwards hover to the parent BonusScene, which shows the shared hint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BonusItem : MonoBehaviour
    {
        public BonusTypes Type;
        /// <summary>
        /// BonusScene groups items by this number minus one, so group 1 is offered at bonus level
        /// 0.
        /// </summary>
        public int BonusGroup;
        public string DescriptionKey;
        public Sprite InterfaceIcon;
        public Image GlowImage;

        private void Awake()
        {
            foreach (var image in GetComponentsInChildren<Image>(true))
            {
                // Pointer hits only register on pixels whose alpha is at least 0.1, so transparent
                // corners of neighbouring icons do not steal hover.
                image.alphaHitTestMinimumThreshold = 0.1f;
            }

            if (!GameController.Instance.Profile.IsBonusActive(Type))
            {
                gameObject.SetActive(false);
            }
        }

        public void OnPointerEnter()
        {
            GlowImage.enabled = true;
            // The hint is placed at the "hint_pos" child, which each item must have.
            Vector3 hintPos = transform.Find("hint_pos").position;
            GetComponentInParent<BonusScene>().ShowHint(this, hintPos);
        }

        public void OnPointerExit()
        {
            GlowImage.enabled = false;
            GetComponentInParent<BonusScene>().HideHint();
        }
    }
}
