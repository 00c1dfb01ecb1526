using UnityEngine;
// ReSharper disable UnusedMember.Local

namespace game
{
    public class CTutorialArrow : MonoBehaviour
    {
        private GameObject _objectToPoint;
        float _time = 0;
        public void Initialize(GameObject objectToPoint)
        {
            _objectToPoint = objectToPoint;
            SetTransform();
        }

        void SetTransform()
        {
            transform.localScale = Vector3.one;       
            transform.localRotation = Quaternion.identity;
            // Moves the arrow 2 units toward the camera on z so it draws in front of the target.
            transform.position = _objectToPoint.transform.position + new Vector3(0, 0, -2);
            // Flips the arrow near the top or right edge of the view; the limits are 4.5 for y and
            // 6.5 for x in world units.
            if(transform.position.y > 4.5)
                transform.localRotation = Quaternion.Euler(180, 180, 0);
            if(transform.position.x > 6.5)
                transform.localScale = new Vector3(-1, 1, 1);
        }

        private void Update()
        {
            // Follows the target every frame; scale and rotation are reset first so the flip does
            // not stick.
            SetTransform();
        }

    }
}
