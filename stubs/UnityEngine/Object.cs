// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour.
// A plain replacement written from the game's calls so its scripts run without Unity; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives plain objects Unity's rule that a destroyed object compares equal to null, plus names
    /// and the Instantiate entry points. GameObjects hold a list of components, PlayerLoop handles
    /// their lifecycle messages and destroys, and Cloner makes the copies.
    /// </summary>
    public class Object
    {
        private string _name;
        internal bool _destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a._destroyed;
            var bNull = b is null || b._destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && _destroyed;

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Returns only the name, where Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null))
                PlayerLoop.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!(obj is null))
                PlayerLoop.DestroyNow(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var t = TransformOf(original);
            return Cloner.Clone(original, null, t?.position ?? Vector3.zero, t?.rotation ?? Quaternion.identity, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var t = TransformOf(original);
            return Cloner.Clone(original, parent, t?.localPosition ?? Vector3.zero, t?._localRotation ?? Quaternion.identity, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, position, rotation, true);
        }

        private static Transform TransformOf(Object o) => o is GameObject go ? go.transform : (o as Component)?.transform;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new();
        internal bool _activeSelf = true;
        internal bool _dying;
        private Transform _transform;

        /// <summary>Passing typeof(RectTransform) makes a UI object whose transform is a RectTransform.</summary>
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            PlayerLoop._roots.Add(this);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
        }

        /// <summary>
        /// Accepts any string in this stub, unlike Unity, which throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || _dying || !_activeSelf)
                    return false;
                var parent = _transform.parent;
                return parent is null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            _activeSelf = value;
            PlayerLoop.Refresh(this);
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            PlayerLoop.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed)
                    return t;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed)
                    list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Depth first, this object included; inactive objects only with includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (go._destroyed || !includeInactive && !go.activeInHierarchy)
                return;
            foreach (var c in go._components)
            {
                if (c is T t && !c._destroyed)
                    list.Add(t);
            }
            foreach (var child in go._transform._children)
                Collect(child.gameObject, includeInactive, list);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool _enabled = true;

        /// <summary>Switching a MonoBehaviour on or off sends OnEnable or OnDisable while its object is active.</summary>
        public bool enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                if (this is MonoBehaviour mb)
                    PlayerLoop.Reconcile(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _live;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (null != routine)
                routine._done = true;
        }

        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done;
        internal double _resumeTime;
        internal int _resumeFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
