using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// A bar over a character or a building, filled from 0 to 1.
    /// </summary>
    public class CProgressBar : MonoBehaviour
    {
        public Image FillImage;

        private Color? _defaultColor;

        public void FillPercentAmount(float percent)
        {
            FillImage.fillAmount = percent;
        }

        public void SetBarColor(Color color)
        {
            if (_defaultColor == null)
                _defaultColor = FillImage.color;
            FillImage.color = color;
        }

        public void SetDefaultBarColor()
        {
            if (_defaultColor != null)
                FillImage.color = _defaultColor.Value;
        }

        /// <summary>
        /// Fills the bar from `from` to full over `time` seconds, then calls onComplete.
        /// </summary>
        public void StartFilling(float time, float from, Action onComplete)
        {
            StartCoroutine(FillingCoroutine(time, from, onComplete));
        }

        private IEnumerator FillingCoroutine(float time, float from, Action onComplete)
        {
            yield return CommonIncludes.UniversalTimeLerp(from, 1f, time, FillPercentAmount);
            onComplete?.Invoke();
        }
    }
}
