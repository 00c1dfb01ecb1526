// Stand-in for UnityEngine.Rect (Unity engine).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public float width => _width;
        public float height => _height;
        public Vector2 size => new Vector2(_width, _height);
        /// <summary>
        /// Unlike Unity, where xMin is always x and xMax is x + width, these four stay ordered when
        /// width or height is negative.
        /// </summary>
        public float xMin => Math.Min(_x, _x + _width);
        public float xMax => Math.Max(_x, _x + _width);
        public float yMin => Math.Min(_y, _y + _height);
        public float yMax => Math.Max(_y, _y + _height);
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);
    }
}
