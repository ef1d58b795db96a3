// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives, the messages it sends
// (Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, OnTriggerEnter, OnCollisionEnter), coroutines,
// destroys, the overlap check of the physics, and Instantiate's copy of an object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Drives each frame from RunFrame in this order: Start for newly live behaviours, FixedUpdate,
    /// the overlap check, Update, coroutine steps, posted async continuations, and finally the
    /// destroys queued during the frame. Refresh and Reconcile send Awake, OnEnable and OnDisable
    /// whenever activation or enabled state changes.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> _roots = new();
        private static readonly List<Coroutine> _coroutines = new();
        private static readonly List<Object> _pendingDestroys = new();
        private static readonly HashSet<(Collider, Collider)> _touching = new();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new();
        private static readonly FrameContext _context = new();
        private static double _time;

        public static int frameCount { get; private set; }

        /// <summary>The objects at the top of the hierarchy, for the host to look through.</summary>
        public static IReadOnlyList<GameObject> RootObjects => _roots;

        /// <summary>Runs one frame of the given length.</summary>
        public static void RunFrame(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            frameCount++;
            _time += deltaTime;
            // FixedUpdate runs exactly once per frame with the frame's own length, unlike Unity,
            // which runs it zero or more times per frame at a fixed timestep.
            Time.deltaTime = Time.fixedDeltaTime = deltaTime;
            Time.time = (float)_time;
            foreach (var mb in LiveBehaviours())
                EnsureStarted(mb);
            foreach (var mb in LiveBehaviours())
            {
                if (mb._live)
                    Send(mb, "FixedUpdate");
            }
            Physics.Check(_touching);
            foreach (var mb in LiveBehaviours())
            {
                if (!mb._live)
                    continue;
                EnsureStarted(mb);
                if (mb._live)
                    Send(mb, "Update");
            }
            RunCoroutines();
            _context.Run();
            foreach (var obj in _pendingDestroys.ToArray())
                DestroyNow(obj);
            _pendingDestroys.Clear();
            Input.EndFrame();
        }

        /// <summary>Destroys every object, for a fresh start.</summary>
        public static void Clear()
        {
            foreach (var root in _roots.ToArray())
                DestroyNow(root);
            _roots.Clear();
            _coroutines.Clear();
            _pendingDestroys.Clear();
            _touching.Clear();
            DG.Tweening.DOTween.Clear();
        }

        private static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb._live && !mb._started)
            {
                mb._started = true;
                Send(mb, "Start");
            }
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in _roots.ToArray())
                CollectLive(root, list);
            return list;
        }

        private static void CollectLive(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (var c in go._components)
            {
                if (c is MonoBehaviour mb && mb._live)
                    list.Add(mb);
            }
            foreach (var child in go.transform._children)
                CollectLive(child.gameObject, list);
        }

        /// <summary>Brings every behaviour under go to the state its activation asks for.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                    Reconcile(mb);
            }
            foreach (var child in go.transform._children.ToArray())
                Refresh(child.gameObject);
        }

        internal static void Reconcile(MonoBehaviour mb)
        {
            if (mb._destroyed)
                return;
            var go = mb.gameObject;
            if (go.activeInHierarchy && !mb._awoken)
            {
                mb._awoken = true;
                Send(mb, "Awake");
            }
            var want = mb._awoken && mb._enabled && go.activeInHierarchy && !mb._destroyed;
            if (want && !mb._live)
            {
                mb._live = true;
                Send(mb, "OnEnable");
            }
            else if (!want && mb._live)
            {
                mb._live = false;
                if (!go.activeInHierarchy)
                    StopCoroutines(mb);
                Send(mb, "OnDisable");
            }
        }

        /// <summary>Sends a message by name to the most derived method of that name, whatever its access.</summary>
        internal static void Send(Component target, string message, object argument = null)
        {
            var type = target.GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                var parameters = argument is null ? Type.EmptyTypes : new[] { argument is Collider ? typeof(Collider) : argument.GetType() };
                for (var t = type; method is null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameters, null);
                _messages[(type, message)] = method;
            }
            if (method is null)
                return;
            try
            {
                method.Invoke(target, argument is null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Starts even when the owner's object is inactive and runs the first step at once, unlike
        /// Unity, which logs an error and does not start the coroutine.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the action after the given seconds of game time, from the frame loop.</summary>
        internal static void After(float seconds, Action action)
        {
            StartCoroutine(null, Wait(seconds, action));
        }

        private static IEnumerator Wait(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines)
            {
                if (co._owner == owner)
                    co._done = true;
            }
        }

        private static void Step(Coroutine co)
        {
            try
            {
                if (!co._routine.MoveNext())
                {
                    co._done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co._done = true;
                Debug.LogException(e);
                return;
            }
            co._resumeFrame = frameCount + 1;
            co._resumeTime = co._routine.Current is WaitForSeconds wait ? _time + wait._seconds - 1e-4 : 0;
        }

        private static void RunCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done)
                    continue;
                if (!(co._owner is null) && (co._owner == null || !co._owner.gameObject.activeInHierarchy))
                {
                    co._done = true;
                    continue;
                }
                if (frameCount >= co._resumeFrame && _time >= co._resumeTime)
                    Step(co);
            }
            _coroutines.RemoveAll(co => co._done);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!_pendingDestroys.Contains(obj))
                _pendingDestroys.Add(obj);
        }

        /// <summary>Disables the object and its children (OnDisable), then takes them out of the scene.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;
            // A Transform here stands for its whole GameObject, where Unity refuses to destroy a
            // Transform component and logs an error. No OnDestroy message is sent to any behaviour
            // on either path, unlike Unity.
            if (obj is Component component && !(obj is Transform))
            {
                component._destroyed = true;
                if (component is MonoBehaviour mb && mb._live)
                {
                    mb._live = false;
                    StopCoroutines(mb);
                    Send(mb, "OnDisable");
                }
                component.gameObject._components.Remove(component);
                return;
            }
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go is null)
            {
                obj._destroyed = true;
                return;
            }
            var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var g in all)
                g._dying = true;
            Refresh(go);
            go.transform.Detach();
            foreach (var g in all)
            {
                g._destroyed = true;
                foreach (var c in g._components)
                {
                    c._destroyed = true;
                    if (c is MonoBehaviour mb)
                        StopCoroutines(mb);
                }
            }
        }

        /// <summary>Posts of async methods (their errors among them) run on the frame loop, as in Unity.</summary>
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> _posts = new();

            public override void Post(SendOrPostCallback d, object state) => _posts.Enqueue((d, state));

            public void Run()
            {
                while (_posts.Count > 0)
                {
                    var (d, state) = _posts.Dequeue();
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    /// <summary>Instantiate: copies a GameObject tree with its components and their serialized fields.</summary>
    internal static class Cloner
    {
        public static T Clone<T>(T original, Transform parent, Vector3 position, Quaternion rotation, bool worldPosition) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
                return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, c.GetType(), typeof(Component), map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform._parent = parent;
            if (parent is null)
                PlayerLoop._roots.Add(copy);
            else
                parent._children.Add(copy.transform);
            if (worldPosition)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            else
            {
                copy.transform.localPosition = position;
                copy.transform._localRotation = rotation;
            }
            PlayerLoop.Refresh(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag };
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            var from = source.transform;
            var to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to._localRotation = from._localRotation;
            if (from is RectTransform rectFrom)
                ((RectTransform)to).sizeDelta = rectFrom.sizeDelta;
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed)
                    continue;
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(component);
                map[c] = component;
            }
            foreach (var child in from._children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform._parent = to;
                to._children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>Copies the fields Unity would serialize: public or [SerializeField], not static or readonly.</summary>
        private static void CopyFields(object source, object target, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != stop; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField)))
                        continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string or ValueType or Delegate:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if ((type.Attributes & TypeAttributes.Serializable) == 0)
                return value;
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, type, typeof(object), map);
            return instance;
        }
    }
}
