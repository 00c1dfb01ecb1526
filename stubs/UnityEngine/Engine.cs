// Stand-in for the Unity engine's player loop: object registry, messages, frame order, destroys, scene loads, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

#pragma warning disable SYSLIB0050 // FieldInfo.IsNotSerialized and TypeAttributes.Serializable are what Unity's rule reads

namespace UnityEngine
{
    internal static class Engine
    {
        internal const int DontDestroyOnLoadScene = -1;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<(string name, AsyncOperation op)> _sceneLoads = new List<(string, AsyncOperation)>();
        internal static int ActiveScene = 1;
        internal static string ActiveSceneName = "";
        private static int _lastScene = 1;

        // ---- messages ----

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The message method of the most derived class that declares one with that name, whatever its access.
        private static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            if (_methods.TryGetValue((type, name, argCount), out var m)) return m;
            for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= argCount);
            return _methods[(type, name, argCount)] = m;
        }

        internal static void Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void Send(object target, string message)
        {
            var m = FindMessage(target.GetType(), message, 0);
            if (m != null) Invoke(target, m, null);
        }

        internal static bool SendMessage(Component c, string message, object value)
        {
            var m = FindMessage(c.GetType(), message, 1);
            if (m == null) return false;
            Invoke(c, m, value);
            return true;
        }

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Type type, bool addRequired)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go._transform is RectTransform)) ToRectTransform(go);
                return go._transform;
            }
            if (addRequired)
            {
                // Only m_Type0 is read, so a second or third required type is never added; Unity
                // adds every type the attribute names.
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (req.m_Type0 != null && go._components.All(c => !req.m_Type0.IsInstanceOfType(c)))
                        AddComponent(go, req.m_Type0, true);
            }
            var comp = (Component)Activator.CreateInstance(type, true);
            FillSerialized(comp, 0);
            comp._gameObject = go;
            go._components.Add(comp);
            Components.Add(comp);
            if (go.activeInHierarchy) AwakeAndEnable(comp);
            return comp;
        }

        private static void ToRectTransform(GameObject go)
        {
            var old = go._transform;
            var rt = new RectTransform
            {
                _gameObject = go, _localPosition = old._localPosition, _localRotation = old._localRotation,
                _localScale = old._localScale, _parent = old._parent
            };
            rt._children.AddRange(old._children);
            foreach (var child in rt._children) child._parent = rt;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            go._components[0] = rt;
            go._transform = rt;
            old._destroyed = true;
        }

        private static void AwakeAndEnable(Component c)
        {
            if (c._destroyed) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b._enabled && !b._onEnableCalled && !b._destroyed && b._gameObject.activeInHierarchy)
            {
                b._onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        private static void Disable(Behaviour b)
        {
            if (!b._onEnableCalled) return;
            b._onEnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void EnableChanged(Behaviour b)
        {
            if (b._enabled) AwakeAndEnable(b);
            else Disable(b);
        }

        // go's activeInHierarchy just changed to nowActive.
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                foreach (var c in go._components.ToArray())
                {
                    if (!go.activeInHierarchy) return;
                    AwakeAndEnable(c);
                }
            }
            else
            {
                foreach (var c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (c is Behaviour b) Disable(b);
                }
            }
            foreach (var child in go._transform._children.ToArray())
                if (child._gameObject._activeSelf && !child._destroyed) ActiveChanged(child._gameObject, nowActive);
        }

        private static bool Running(Component c)
            => !c._destroyed && (c is Behaviour b ? b.isActiveAndEnabled : c._gameObject.activeInHierarchy);

        internal static T[] FindObjects<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject))
                return Objects.Where(go => !go._destroyed && go.activeInHierarchy).Cast<T>().ToArray();
            return Components.Where(c => c is T && !c._destroyed && c._gameObject.activeInHierarchy).Cast<T>().ToArray();
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (!_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        private static void ProcessDestroys()
        {
            while (_toDestroy.Count > 0)
            {
                var batch = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DisableTree(go);
                    DestroyTree(go);
                    go._transform._parent?._children.Remove(go._transform);
                    go._transform._parent = null;
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (c is Behaviour b) Disable(b);
                    if (c._awoken) Send(c, "OnDestroy");
                    c._destroyed = true;
                    c._gameObject._components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Send(obj, "OnDisable");
                        Send(obj, "OnDestroy");
                    }
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DisableTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c is Behaviour b) Disable(b);
            }
            foreach (var child in go._transform._children.ToArray()) DisableTree(child._gameObject);
        }

        private static void DestroyTree(GameObject go)
        {
            if (go._destroyed) return;
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c._awoken && !c._destroyed) Send(c, "OnDestroy");
            }
            foreach (var child in go._transform._children.ToArray()) DestroyTree(child._gameObject);
            foreach (var c in go._components) c._destroyed = true;
            go._destroyed = true;
        }

        // ---- scenes ----

        internal static void LoadScene(string name, AsyncOperation op) => _sceneLoads.Add((name, op));

        private static void ProcessSceneLoads()
        {
            while (_sceneLoads.Count > 0)
            {
                var (name, op) = _sceneLoads[0];
                if (op != null && !op.allowSceneActivation)
                {
                    op._progress = 0.9f;
                    return;
                }
                _sceneLoads.RemoveAt(0);
                foreach (var go in Objects.ToArray())
                    if (!go._destroyed && go._transform._parent == null && go._scene == ActiveScene) DestroyNow(go);
                Purge();
                // The new scene starts empty and nothing from a scene file is created; Unity would
                // create and awaken the scene's saved objects before sceneLoaded.
                ActiveScene = ++_lastScene;
                ActiveSceneName = name;
                Time._levelLoadTime = Time._time;
                Time._levelLoaded = true;
                if (op != null)
                {
                    op._progress = 1f;
                    op._isDone = true;
                }
                SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene());
                ProcessDestroys();
            }
        }

        // ---- frame ----

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            foreach (var c in Components.ToArray())
            {
                if (c._started || !c._awoken || !Running(c)) continue;
                c._started = true;
                Send(c, "Start");
            }
            // No FixedUpdate is sent here; Unity calls it on its fixed time step, ahead of Update.
            foreach (var c in Components.ToArray())
                if (c._started && Running(c)) Send(c, "Update");
            StepCoroutines(false);
            foreach (var c in Components.ToArray())
                if (c._started && Running(c)) Send(c, "LateUpdate");
            // OnGUI goes out once per frame here; Unity calls it once per GUI event, so several
            // times in a frame.
            foreach (var c in Components.ToArray())
                if (c._started && Running(c)) Send(c, "OnGUI");
            StepCoroutines(true);
            ProcessDestroys();
            ProcessSceneLoads();
            Purge();
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToArray())
                if (co.Ready(endOfFrame)) co.Step();
            Coroutines.RemoveAll(co => co._done);
        }

        private static void Purge()
        {
            Objects.RemoveAll(go => go._destroyed);
            Components.RemoveAll(c => c._destroyed);
            Coroutines.RemoveAll(co => co._done);
        }

        internal static void Reset()
        {
            foreach (var go in Objects.ToArray())
                if (!go._destroyed && go._transform._parent == null) DestroyNow(go);
            ProcessDestroys();
            foreach (var go in Objects) go._destroyed = true;
            foreach (var c in Components) c._destroyed = true;
            Objects.Clear();
            Components.Clear();
            Coroutines.Clear();
            _toDestroy.Clear();
            _sceneLoads.Clear();
            ActiveScene = _lastScene = 1;
            ActiveSceneName = "";
            SceneManager.ClearSceneLoaded();
        }

        // ---- Instantiate: a deep copy by Unity's serialization rule ----

        private static readonly HashSet<Type> CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(ScriptableObject), typeof(Transform), typeof(RectTransform)
        };

        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool atPose, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)CreateInstance(original.GetType());
                map[original] = copy;
                CopyObjectFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    Send(copy, "Awake");
                    Send(copy, "OnEnable");
                }
                return copy;
            }
            var src = srcGo._transform;
            var root = CopyTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyObjectFields(sc, pair.Value, map);
            var rt = root._transform;
            if (parent != null)
            {
                rt._parent = parent;
                parent._children.Add(rt);
            }
            if (atPose)
            {
                rt.position = position;
                rt.rotation = rotation;
            }
            else if (parent == null)
            {
                rt._localPosition = src.position;
                rt._localRotation = src.rotation;
            }
            root._activeSelf = srcGo._activeSelf;
            if (root.activeInHierarchy) ActiveChanged(root, true);
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { _activeSelf = false, tag = src.tag };
            map[src] = go;
            if (src._transform is RectTransform srt)
            {
                ToRectTransform(go);
                var drt = (RectTransform)go._transform;
                drt._sizeDelta = srt._sizeDelta;
                drt._pivot = srt._pivot;
            }
            var t = go._transform;
            t._localPosition = src._transform._localPosition;
            t._localRotation = src._transform._localRotation;
            t._localScale = src._transform._localScale;
            map[src._transform] = t;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var copy = AddComponent(go, c.GetType(), false);
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                map[c] = copy;
            }
            foreach (var child in src._transform._children)
            {
                var cc = CopyTree(child._gameObject, map);
                cc._transform._parent = t;
                t._children.Add(cc._transform);
                cc._activeSelf = child._gameObject._activeSelf;
            }
            return go;
        }

        private static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        // Unity's serializer leaves no serialized event, list, array or [Serializable] class of a game class null:
        // they get an empty instance.
        internal static void FillSerialized(object obj, int depth)
        {
            for (var type = obj.GetType(); type != null && !IsStandIn(type) && depth < MaxDepth; type = type.BaseType)
            {
                foreach (var f in type.GetFields(Declared))
                {
                    var t = f.FieldType;
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
                        continue;
                    object value = null;
                    if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (typeof(UnityEventBase).IsAssignableFrom(t) || typeof(IList).IsAssignableFrom(t) && t.IsGenericType
                             || t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"))
                    {
                        value = CreateInstance(t);
                        if (!(value is UnityEventBase) && !(value is IList)) FillSerialized(value, depth + 1);
                    }
                    if (value != null) f.SetValue(obj, value);
                }
            }
        }

        private static bool IsStandIn(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns.StartsWith("PathCreation") || ns.StartsWith("RotaryHeart");
        }

        private static void CopyObjectFields(object src, object dst, Dictionary<Object, Object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            CopyFields(src, dst, map, 0);
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var type = src.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (CoreTypes.Contains(type)) continue;
                bool standIn = IsStandIn(type);
                foreach (var f in type.GetFields(Declared))
                {
                    if (!standIn && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))))
                        continue;
                    if (TryClone(f.GetValue(src), map, depth, standIn, out var value)) f.SetValue(dst, value);
                }
            }
        }

        private static bool TryClone(object v, Dictionary<Object, Object> map, int depth, bool standIn, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) result = mapped;
                return true;
            }
            var t = v.GetType();
            bool system = (t.Namespace ?? "").StartsWith("System");
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && (system || IsStandIn(t)))) return true;
            // A cloned event starts with no listeners; Unity's Instantiate keeps the persistent
            // listeners set in the inspector and drops only runtime ones.
            if (v is UnityEventBase)
            {
                result = CreateInstance(t);
                return true;
            }
            if (v is Delegate || depth >= MaxDepth) return false;
            switch (v)
            {
                // Nested arrays and lists are cloned here too, though Unity's serializer skips
                // them.
                case Array a:
                    var arr = Array.CreateInstance(t.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        if (TryClone(a.GetValue(i), map, depth + 1, standIn, out var e)) arr.SetValue(e, i);
                    result = arr;
                    return true;
                // Unity's serializer does not handle dictionaries, so its Instantiate leaves a
                // game class's dictionary field as the constructor made it; here the entries are
                // copied.
                case IDictionary d:
                    var dict = (IDictionary)CreateInstance(t);
                    foreach (DictionaryEntry entry in d)
                        if (TryClone(entry.Key, map, depth + 1, standIn, out var k) && k != null
                            && TryClone(entry.Value, map, depth + 1, standIn, out var val))
                            dict[k] = val;
                    result = dict;
                    return true;
                case IList l:
                    var list = (IList)CreateInstance(t);
                    foreach (var item in l)
                        list.Add(TryClone(item, map, depth + 1, standIn, out var e2) ? e2 : null);
                    result = list;
                    return true;
            }
            if (system || !((t.Attributes & TypeAttributes.Serializable) != 0 || IsStandIn(t))) return standIn;
            var copy = CreateInstance(t);
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            CopyFields(v, copy, map, depth + 1);
            (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            result = copy;
            return true;
        }
    }
}
