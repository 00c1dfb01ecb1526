// Stand-in for UnityEngine.Bounds (Unity engine).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

        public Vector3 center => _center;
        public Vector3 extents => _extents;
        public Vector3 size => _extents * 2f;

        public bool Intersects(Bounds bounds)
        {
            Vector3 a = _center - _extents, b = _center + _extents;
            Vector3 c = bounds._center - bounds._extents, d = bounds._center + bounds._extents;
            return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
        }
    }
}
