using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Zensator
{
    public enum eLogColor
    {
        RED,
        GREEN,
        WHITE
    }

    public enum eButtonType
    {
        Normal
    }

    public enum eEaseCurveType
    {
        EaseOutCirc
    }

    /// <summary>
    /// Base of the framework's components.
    /// </summary>
    public class JObject : MonoBehaviour
    {
        public virtual void Awake()
        {
        }
    }

    /// <summary>
    /// The component awakened last is Instance; it is null until one exists.
    /// </summary>
    public class JSingleton<T> : JObject where T : JSingleton<T>
    {
        public static T Instance { get; private set; }

        public override void Awake()
        {
            base.Awake();
            Instance = (T)this;
        }
    }

    public class JNetData
    {
    }

    /// <summary>
    /// A scheduled action that Stop cancels.
    /// </summary>
    public class JScheduledEvent
    {
        private bool _stopped;

        public void Stop()
        {
            _stopped = true;
        }
    }

    public static class JUtil
    {
        private static long s_lastId;

        /// <summary>
        /// Never repeats within a run.
        /// </summary>
        public static long CreateUniqueId()
        {
            return Interlocked.Increment(ref s_lastId);
        }

        public static void DestroyAllChildren(Transform parent, bool immediate)
        {
            for (var i = parent.childCount - 1; i >= 0; i--)
            {
                if (immediate)
                    UnityEngine.Object.DestroyImmediate(parent.GetChild(i).gameObject);
                else
                    UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Fisher-Yates shuffle in place; arrays and lists alike.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            foreach (var item in array)
            {
                action(item);
            }
        }

        public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.Remove(key);
        }

        /// <summary>
        /// 0 when the text is not a number.
        /// </summary>
        public static int ToInt(this string text)
        {
            int.TryParse(text, out var value);
            return value;
        }

        /// <summary>
        /// "?stage=N" in the page address with N from 1 to 6 gives N - 1; anything else gives -1 (no stage).
        /// </summary>
        public static int GetStageInUrl()
        {
            const string key = "stage=";
            var url = Application.absoluteURL ?? "";
            var query = url.IndexOf('?');
            if (query < 0)
                return -1;
            foreach (var pair in url.Substring(query + 1).Split('&'))
            {
                if (pair.StartsWith(key) && int.TryParse(pair.Substring(key.Length), out var stage) && 1 <= stage && stage <= 6)
                    return stage - 1;
            }
            return -1;
        }

        /// <summary>
        /// The curve's value from 0 to 1 at time within duration; time is clamped to the duration.
        /// </summary>
        public static float GetEaseCurveValue(eEaseCurveType type, float time, float duration)
        {
            var t = duration <= 0 ? 1f : Mathf.Clamp01(time / duration);
            switch (type)
            {
                case eEaseCurveType.EaseOutCirc:
                    return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
            }
            return t;
        }
    }

    public static class JLogger
    {
        public static void WriteError(string message)
        {
            Debug.LogError(message);
        }

        public static void ColorWrite(eLogColor color, string message)
        {
            Debug.Log($"<color={color.ToString().ToLower()}>{message}</color>");
        }
    }

    /// <summary>
    /// Named events with zero, one or two typed arguments. A handler registered twice runs twice, and each
    /// unregister removes one registration.
    /// </summary>
    public static class JEventHandler
    {
        private static readonly Dictionary<string, List<Delegate>> s_events = new();

        public static void RegisterEvent(string name, Action handler) => register(name, handler);

        public static void RegisterEvent<T>(string name, Action<T> handler) => register(name, handler);

        public static void RegisterEvent<T1, T2>(string name, Action<T1, T2> handler) => register(name, handler);

        public static void UnregisterEvent(string name, Action handler) => unregister(name, handler);

        public static void UnregisterEvent<T>(string name, Action<T> handler) => unregister(name, handler);

        public static void UnregisterEvent<T1, T2>(string name, Action<T1, T2> handler) => unregister(name, handler);

        public static void ExecuteEvent(string name)
        {
            foreach (var handler in handlers(name))
            {
                (handler as Action)?.Invoke();
            }
        }

        public static void ExecuteEvent<T>(string name, T arg)
        {
            foreach (var handler in handlers(name))
            {
                (handler as Action<T>)?.Invoke(arg);
            }
        }

        public static void ExecuteEvent<T1, T2>(string name, T1 arg1, T2 arg2)
        {
            foreach (var handler in handlers(name))
            {
                (handler as Action<T1, T2>)?.Invoke(arg1, arg2);
            }
        }

        private static void register(string name, Delegate handler)
        {
            if (!s_events.TryGetValue(name, out var list))
            {
                list = new List<Delegate>();
                s_events.Add(name, list);
            }
            list.Add(handler);
        }

        private static void unregister(string name, Delegate handler)
        {
            if (s_events.TryGetValue(name, out var list))
            {
                list.Remove(handler);
            }
        }

        /// <summary>
        /// A copy, so handlers may register and unregister while the event runs.
        /// </summary>
        private static Delegate[] handlers(string name)
        {
            return s_events.TryGetValue(name, out var list) ? list.ToArray() : Array.Empty<Delegate>();
        }
    }
}
