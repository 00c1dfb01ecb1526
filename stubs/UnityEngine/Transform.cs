// Stand-in for UnityEngine.Transform (Unity engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        /// <summary>
        /// This is read-only in this stub, whereas Unity's parent also has a setter that acts as
        /// SetParent with worldPositionStays true.
        /// </summary>
        public Transform parent => _parent;
        public int childCount => _children.Count;
        /// <summary>
        /// An out-of-range index throws ArgumentOutOfRangeException here, rather than the
        /// UnityException that Unity throws.
        /// </summary>
        public Transform GetChild(int index) => _children[index];
        /// <summary>
        /// This enumerates a snapshot, so reparenting or destroying children inside the loop still
        /// visits each one, whereas Unity reads children live by index and can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        internal Transform RootTransform()
        {
            var t = this;
            while (t._parent != null) t = t._parent;
            return t;
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t._children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            if (_parent != null) return _parent._children.IndexOf(this);
            int i = 0;
            foreach (var go in Engine.Objects)
            {
                if (go == gameObject) return i;
                if (!go._destroyed && go._transform._parent == null && go._scene == gameObject._scene) i++;
            }
            return 0;
        }

        public void SetAsFirstSibling() => MoveSibling(true);
        public void SetAsLastSibling() => MoveSibling(false);

        private void MoveSibling(bool first)
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                if (first) _parent._children.Insert(0, this);
                else _parent._children.Add(this);
            }
            else
            {
                Engine.Objects.Remove(gameObject);
                if (first) Engine.Objects.Insert(0, gameObject);
                else Engine.Objects.Add(gameObject);
            }
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (var t = parent; t != null; t = t._parent)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: a transform cannot be parented to itself or its child");
                    return;
                }
            }
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            int scene = RootTransform().gameObject._scene;
            _parent?._children.Remove(this);
            _parent = parent;
            if (parent != null) parent._children.Add(this);
            else go._scene = scene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = parent != null ? parent.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) Engine.ActiveChanged(go, !wasActive);
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = _localRotation * Vector3.Scale(_localScale, position) + _localPosition;
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        /// <summary>
        /// This is internal in this stub, whereas Unity's Transform makes InverseTransformPoint
        /// public.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            if (_parent != null) position = _parent.InverseTransformPoint(position);
            var p = Quaternion.Inverse(_localRotation) * (position - _localPosition);
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var forward = worldPosition - position;
            if (forward.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(forward, worldUp);
        }
    }
}
