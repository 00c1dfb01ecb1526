using UnityEngine;
using System.Collections;

namespace game {
    public class CameraShakeBehavior : MonoBehaviour
    {
        public float Magnitude = 1f;

        private Coroutine _cameraShakeCoroutine;
        private Vector3 _originalPos;

        /// <summary>
        /// The start position is captured when no shake runs; calling again during a shake restarts
        /// it around the same rest point.
        /// </summary>
        public void Shake(float time)
        {
            if (_cameraShakeCoroutine != null)
                StopCoroutine(_cameraShakeCoroutine);
            else
                _originalPos = transform.localPosition;
            _cameraShakeCoroutine = StartCoroutine(CameraShake(time));
        }
        
        private IEnumerator CameraShake(float time)
        {
            while (time > 0)
            {
                time -= Time.deltaTime;

                var newX = Random.Range(-1f, 1f) * Magnitude;
                var newY = Random.Range(-1f, 1f) * Magnitude;
                // The offset is added to the original position, so the shake centres on it.
                transform.localPosition = new Vector3(_originalPos.x + newX, _originalPos.y + newY, _originalPos.z);
                yield return null;
            }
            
            transform.localPosition = _originalPos;
            _cameraShakeCoroutine = null;
        }
    }
}
