// Stand-in for UnityEngine.Behaviour (Unity engine).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _onEnableCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject != null && _awoken && _gameObject.activeInHierarchy) Engine.EnableChanged(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && !_destroyed && _gameObject != null && _gameObject.activeInHierarchy;
    }
}
