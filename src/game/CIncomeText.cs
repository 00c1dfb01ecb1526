using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// A resource count shown at a place on the level, e.g. "+5" beside the wood icon.
    /// </summary>
    public class CIncomeText : MonoBehaviour
    {
        public Text CountText;
        public Image ResourceImage;
        public float ShowTime = 1.5f;
        public float FloatHeight = 1f;

        /// <summary>
        /// Shows the count for ShowTime seconds, rising by FloatHeight when floating, then removes
        /// the text.
        /// </summary>
        public IEnumerator Show(int count, Sprite resSprite, Vector3 pos, bool IsFloatingObject = false)
        {
            CountText.text = count > 0 ? "+" + count : count.ToString();
            ResourceImage.sprite = resSprite;
            transform.position = pos;
            yield return CommonIncludes.UniversalTimeLerp(0f, IsFloatingObject ? FloatHeight : 0f, ShowTime,
                height => transform.position = pos + new Vector3(0f, height, 0f));
            Destroy(gameObject);
        }
    }
}
