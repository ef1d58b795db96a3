// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform.
// Positions go through the parents' positions, rotations and scales.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        internal Quaternion _localRotation = Quaternion.identity;

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public int childCount => _children.Count;

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent is null ? value : Divide(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale);
        }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var worldScale = lossyScale;
            var worldRotation = rotation;
            Detach();
            _parent = p;
            if (p is null)
                PlayerLoop._roots.Add(gameObject);
            else
                p._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = p is null ? worldScale : Divide(worldScale, p.lossyScale);
            }
            PlayerLoop.Refresh(gameObject);
        }

        internal void Detach()
        {
            if (_parent is null)
                PlayerLoop._roots.Remove(gameObject);
            else
                _parent._children.Remove(this);
            _parent = null;
        }

        private List<Transform> Siblings => _parent is null ? null : _parent._children;

        public int GetSiblingIndex() => _parent is null ? PlayerLoop._roots.IndexOf(gameObject) : _parent._children.IndexOf(this);

        /// <summary>
        /// At the root this stub returns without reordering anything, unlike Unity, which also
        /// reorders root objects in the scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var siblings = Siblings;
            if (null == siblings)
                return;
            siblings.Remove(this);
            siblings.Insert(System.Math.Clamp(index, 0, siblings.Count), this);
        }

        public Transform GetChild(int index) => _children[index];

        /// <summary>Finds a descendant by a path of child names such as "a/b"; null when missing.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current._children.Find(c => c.name == part);
                if (current is null)
                    return null;
            }
            return current;
        }

        /// <summary>
        /// Adds the offset in world space, unlike Unity, whose Translate(Vector3) moves along the
        /// object's own axes by default.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position += translation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Reads and writes localPosition's x and y directly, unlike Unity, where anchoredPosition
        /// is measured from the anchors and the pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
