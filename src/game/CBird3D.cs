/*
 * Flies a bird along curved passes between random points just outside the camera view. Start
 * measures the view's world corners once, widened by SaveDistanse, and starts the first pass. Each
 * pass is three points and two speeds handed to an added Interpolation component. Update copies
 * that component's position and turns the bird along its speed. It starts a new pass when the
 * component is not active or the bird is more than 20 units from the origin on x or y.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class CBird3D : MonoBehaviour
    {
        public float Speed = 10;
        public float SaveDistanse = 1;

        private Vector2 _screenBorderLeftDown;
        private Vector2 _screenBorderRightUp;

        private Interpolation _interpolation;
        private Transform _transform;

        private readonly float _sqrt2 = Mathf.Sqrt(2);

        public static List<int> Ints;
        private float _stableZ;

        private void Awake()
        {
            _interpolation = gameObject.AddComponent<Interpolation>();
        }

        private void Start()
        {
            _stableZ = -20f;
            _transform = gameObject.transform;

            _screenBorderLeftDown = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
            _screenBorderLeftDown -= new Vector2(SaveDistanse, SaveDistanse);

            _screenBorderRightUp = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
            _screenBorderRightUp += new Vector2(SaveDistanse, SaveDistanse);

            GenerateRandomPass();
        }

        void Update()
        {
            if (!_interpolation.isActiv || IsFarFarAway())
            {
                GenerateRandomPass();
                return;
            }
                
            _transform.position = _interpolation.CurentPosition;

            _transform.localRotation = Quaternion.FromToRotation(Vector3.left, new Vector3(_interpolation.CurentSpeed.x, 0, _interpolation.CurentSpeed.y * _sqrt2));
        }

        private bool IsFarFarAway()
        {
            return Mathf.Abs(_transform.position.x) > 20 || Mathf.Abs(_transform.position.y) > 20;
        }

        private void GenerateRandomPass()
        {
            var p1 = RandomOutCamPosition();
            var destinatonPoint = RandomOutCamPosition();

            var halfSpan = (destinatonPoint - p1) / 2.0f;
            // The half span, turned a quarter turn and scaled by a random 0 to 1, bends the middle
            // point sideways. For example, from (0, 0) to (4, 0) it lands at (2, 2r) for random r.
            var normale = new Vector3(halfSpan.y, -halfSpan.x) * UnityEngine.Random.Range(0f, 1f);

            var midleP = p1 + halfSpan - normale;

            p1.z = _stableZ;
            destinatonPoint.z = _stableZ;
            midleP.z = _stableZ;
            
            _transform.position = p1;
            _interpolation.StartInterpolating(new Vector3[] { p1, midleP, destinatonPoint }, new float[] { Speed, Speed});
        }

        private Vector3 RandomOutCamPosition()
        {
            var size = _screenBorderRightUp - _screenBorderLeftDown;
            var perimeter = (size.x + size.y) * 2;
            // Walks the widened border from the lower-left corner: right along the bottom, up the
            // right side, left along the top, then down the left side. For example, size (10, 6)
            // and distance 20 give dx 10, dy 6, dx2 4 and dy2 0, a point 6 in from the left on the
            // top edge.
            var distance = UnityEngine.Random.Range(0, perimeter);

            var dx = Mathf.Min(distance, size.x);
            distance -= dx;

            var dy = Mathf.Min(distance, size.y);
            distance -= dy;

            var dx2 = Mathf.Min(distance, size.x);
            var dy2 = Mathf.Min(distance - dx2, size.y);

            return new Vector2(_screenBorderLeftDown.x + dx - dx2, _screenBorderLeftDown.y + dy - dy2);
        }

    }
}
