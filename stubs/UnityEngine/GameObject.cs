// Stand-in for UnityEngine.GameObject (Unity engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal int _scene;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _scene = Engine.ActiveScene;
            Engine.Objects.Add(this);
            _transform = new Transform { _gameObject = this };
            _components.Add(_transform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => _transform;

        public string tag
        {
            get => _tag;
            // Any string is accepted as a tag here, while Unity throws a UnityException when the
            // tag is not defined in the project's tag list.
            set => _tag = value;
        }

        public bool CompareTag(string tag) => _tag == tag;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
            => _activeSelf && !_destroyed && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Engine.Objects.Where(go => !go._destroyed && go._tag == tag && go.activeInHierarchy).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);

        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = FindInChildren<T>(this, includeInactive, true);
            return all.Count > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => FindInChildren<T>(this, includeInactive, false).ToArray();

        internal static List<T> FindInChildren<T>(GameObject go, bool includeInactive, bool first)
        {
            var result = new List<T>();
            Collect(go, includeInactive, first, result);
            return result;
        }

        private static void Collect<T>(GameObject go, bool includeInactive, bool first, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go._components)
            {
                if (c is T t)
                {
                    result.Add(t);
                    if (first) return;
                }
            }
            foreach (var child in go._transform._children)
            {
                Collect(child.gameObject, includeInactive, first, result);
                if (first && result.Count > 0) return;
            }
        }
    }
}
