// Stand-in for UnityEngine.Renderer (Unity engine).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;
        private int _materialOwnerId;

        public bool enabled { get; set; } = true;

        // As Unity: the first read gives this renderer its own copy of the material ("(Instance)").
        // The owner is kept as an instance id, so an Instantiate'd renderer makes its own copy again.
        public Material material
        {
            get
            {
                if (_materialOwnerId != GetInstanceID())
                {
                    _material = _material != null ? new Material(_material) { name = _material.name + " (Instance)" } : new Material();
                    _materialOwnerId = GetInstanceID();
                }
                return _material;
            }
            set
            {
                _material = value;
                _materialOwnerId = GetInstanceID();
            }
        }
    }
}
