// Stand-in for UnityEngine.Sprite (Unity engine): a 100x100 pixel image at 100 pixels per unit, pivot at its centre.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Rect _rect = new Rect(0f, 0f, 100f, 100f);
        private Vector2 _pivot = new Vector2(50f, 50f);
        private float _pixelsPerUnit = 100f;

        public Rect rect => _rect;
        public Vector2 pivot => _pivot;
        public float pixelsPerUnit => _pixelsPerUnit;

        public Bounds bounds => new Bounds((_rect.size / 2f - _pivot) / _pixelsPerUnit, _rect.size / _pixelsPerUnit);
    }
}
