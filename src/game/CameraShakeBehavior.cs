using UnityEngine;
using System.Collections;

namespace game {
    public class CameraShakeBehavior : MonoBehaviour
    {
        public float Magnitude = 1f;

        private Coroutine _cameraShakeCoroutine;
        private Vector3 _originalPos;

        /// <summary>
        /// The start position is captured on every call, so calling again during a shake captures
        /// an offset position as the rest point.
        /// </summary>
        public void Shake(float time)
        {
            _originalPos = transform.localPosition;
            StartCoroutine(CameraShake(time));
        }
        
        private IEnumerator CameraShake(float time)
        {
            while (time > 0)
            {
                time -= Time.deltaTime;

                var newX = Random.Range(-1f, 1f) * Magnitude;
                var newY = Random.Range(-1f, 1f) * Magnitude;
                // The offset replaces x and y outright instead of adding to the original position,
                // so the shake centres on local (0,0).
                transform.localPosition = new Vector3(newX, newY, _originalPos.z);
                yield return null;
            }
            
            transform.localPosition = _originalPos;
        }
    }
}
