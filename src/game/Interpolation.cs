using UnityEngine;

namespace game
{
    /// <summary>
    /// Moves a point along the curve that its control points pull (a Bezier curve from the first point to the last),
    /// each stretch between two control points at its own speed in units a second.
    /// </summary>
    public class Interpolation : MonoBehaviour
    {
        public Vector3 CurentPosition;
        public Vector3 CurentSpeed;
        public bool isActiv;

        private Vector3[] _points;
        private float[] _speeds;
        private float _t;

        public void StartInterpolating(Vector3[] points, float[] speeds)
        {
            _points = points;
            _speeds = speeds;
            _t = 0f;
            CurentPosition = points[0];
            CurentSpeed = Vector3.zero;
            isActiv = true;
        }

        private void Update()
        {
            if (!isActiv)
            {
                return;
            }

            // The curve's parameter grows so that the point keeps the stretch's speed along the curve.
            var stretch = Mathf.Min((int)(_t * (_points.Length - 1)), _speeds.Length - 1);
            var speed = _speeds[stretch];
            var length = GetDerivative(_t).magnitude;
            _t = length > 0f ? _t + speed * Time.deltaTime / length : 1f;
            if (_t >= 1f)
            {
                CurentPosition = _points[_points.Length - 1];
                isActiv = false;
                return;
            }

            var tangent = GetDerivative(_t);
            CurentPosition = GetPoint(_t);
            CurentSpeed = tangent.magnitude > 0f ? tangent * (speed / tangent.magnitude) : Vector3.zero;
        }

        private Vector3 GetPoint(float t)
        {
            // De Casteljau: the control polygon is cut at t until one point is left.
            var points = (Vector3[])_points.Clone();
            for (var n = points.Length - 1; n > 0; n--)
            {
                for (var i = 0; i < n; i++)
                {
                    points[i] = Vector3.Lerp(points[i], points[i + 1], t);
                }
            }

            return points[0];
        }

        private Vector3 GetDerivative(float t)
        {
            // The curve's tangent: the derivative of a Bezier curve of degree n is n times the curve of the differences.
            var n = _points.Length - 1;
            if (n == 0)
            {
                return Vector3.zero;
            }

            var points = new Vector3[n];
            for (var i = 0; i < n; i++)
            {
                points[i] = (_points[i + 1] - _points[i]) * n;
            }

            for (var m = n - 1; m > 0; m--)
            {
                for (var i = 0; i < m; i++)
                {
                    points[i] = Vector3.Lerp(points[i], points[i + 1], t);
                }
            }

            return points[0];
        }
    }
}
