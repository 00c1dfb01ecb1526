using UnityEngine;

namespace game
{
    /// <summary>
    /// The circle under a hovered target: green when the order can be given, red when not. Only its
    /// renderer is switched, so the object stays active and its owners find it in their Awake.
    /// </summary>
    public class HitCircle : MonoBehaviour
    {
        public Sprite GreenCircle;
        public Sprite RedCircle;

        private SpriteRenderer _renderer;

        public void Show(bool isGreen = false)
        {
            _renderer.sprite = isGreen ? GreenCircle : RedCircle;
            _renderer.enabled = true;
        }

        public void Hide()
        {
            _renderer.enabled = false;
        }

        private void Awake()
        {
            _renderer = GetComponent<SpriteRenderer>();
            _renderer.enabled = false;
        }
    }
}
