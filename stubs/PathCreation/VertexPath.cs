// Stand-in for PathCreation.VertexPath (Path Creator asset): an open polyline through world points.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathCreation
{
    public class VertexPath
    {
        private readonly Vector3[] _points;
        private readonly float[] _cumulative;
        private readonly Transform _space;

        public readonly float length;

        // Host/test call: the polyline through these points, in world space, or in the space of a transform
        // (the path creator's) which it then moves with.
        public VertexPath(IEnumerable<Vector3> points, Transform space = null)
        {
            // The points are used as given, unlike the asset's VertexPath, which is built from a
            // Bezier path and places its own vertices along it.
            _space = space;
            _points = points.ToArray();
            _cumulative = new float[_points.Length];
            for (int i = 1; i < _points.Length; i++)
            {
                _cumulative[i] = _cumulative[i - 1] + (_points[i] - _points[i - 1]).magnitude;
            }
            length = _points.Length > 0 ? _cumulative[_points.Length - 1] : 0f;
        }

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (_points.Length == 1 || length <= 0f) return World(_points[0]);
            float t = dst / length;
            switch (endOfPathInstruction)
            {
                case EndOfPathInstruction.Loop:
                    if (t < 0) t += (float)System.Math.Ceiling(System.Math.Abs(t));
                    t %= 1;
                    break;
                case EndOfPathInstruction.Reverse:
                    t %= 2f;
                    if (t < 0) t += 2f;
                    if (t > 1f) t = 2f - t;
                    break;
                default:
                    t = t < 0f ? 0f : t > 1f ? 1f : t;
                    break;
            }
            float d = t * length;
            int i = 1;
            while (i < _points.Length - 1 && _cumulative[i] < d) i++;
            float segment = _cumulative[i] - _cumulative[i - 1];
            float f = segment > 0f ? (d - _cumulative[i - 1]) / segment : 0f;
            return World(Vector3.Lerp(_points[i - 1], _points[i], f));
        }

        private Vector3 World(Vector3 p) => _space == null ? p : _space.TransformPoint(p);

        public float GetClosestDistanceAlongPath(Vector3 worldPoint)
        {
            if (_points.Length == 1) return 0f;
            if (_space != null) worldPoint = _space.InverseTransformPoint(worldPoint);
            float best = float.MaxValue;
            float result = 0f;
            // No segment joins the last point back to the first, unlike the asset's path when it
            // is a closed loop.
            for (int i = 0; i < _points.Length - 1; i++)
            {
                Vector3 a = _points[i];
                Vector3 ab = _points[i + 1] - a;
                Vector3 ap = worldPoint - a;
                float sqr = ab.sqrMagnitude;
                float f = sqr > 0f ? (ap.x * ab.x + ap.y * ab.y + ap.z * ab.z) / sqr : 0f;
                f = f < 0f ? 0f : f > 1f ? 1f : f;
                float distance = (worldPoint - (a + ab * f)).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    result = _cumulative[i] + (_cumulative[i + 1] - _cumulative[i]) * f;
                }
            }
            return result;
        }
    }
}
