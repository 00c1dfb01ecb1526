// Stand-in for UnityEngine.UI.Image (Unity UI package).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float alphaHitTestMinimumThreshold { get; set; }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = value < 0f ? 0f : value > 1f ? 1f : value;
        }
    }
}
