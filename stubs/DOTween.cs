// Stand-in for DOTween (DG.Tweening), the tween asset: sequences and tweens that move values over game time.
// A plain replacement written from the game's calls. Tweens advance by Time.deltaTime each frame from a hidden
// updater object; a sequence owns the tweens appended to it and fires its callbacks as it passes them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        InCirc,
        OutBack,
        InOutBack,
        InQuart,
        OutElastic
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object id;
        internal bool autoKill = true;
        internal Ease ease = Ease.OutQuad;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal bool completed;
        internal bool killed;

        /// <summary>Called once, when the tween first plays: tweeners take their start value here.</summary>
        internal virtual void Begin()
        {
        }

        /// <summary>Sets the state at the given time since the tween's start.</summary>
        internal abstract void Goto(float time);

        /// <summary>Moves the tween to the given time, starting and completing it on the way.</summary>
        internal void Advance(float time)
        {
            if (killed || completed)
                return;
            if (!started)
            {
                started = true;
                Begin();
            }
            // Time stops at the duration and the tween then completes. Loops, delays and playing
            // backward are not handled here as they are in DOTween.
            elapsed = Math.Min(time, duration);
            Goto(elapsed);
            if (!killed && time >= duration)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly Action _begin;
        private readonly Action<float> _apply;

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            _target = target;
            this.duration = duration;
            _begin = begin;
            _apply = apply;
        }

        internal override void Begin() => _begin();

        internal override void Goto(float time)
        {
            // As DOTween's safe mode does, a tween whose target was destroyed is killed quietly.
            if (_target == null)
            {
                killed = true;
                return;
            }
            _apply(Easing.Evaluate(ease, duration <= 0 ? 1 : time / duration));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> _items = new();
        private readonly HashSet<int> _fired = new();

        public Sequence Append(Tween tween) => Insert(duration, tween);

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.Own(tween);
            _items.Add((atPosition, tween, null));
            duration = Math.Max(duration, atPosition + tween.duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add((duration, null, callback));
            return this;
        }

        /// <summary>
        /// A sequence's own ease is never used here: its time goes to the inner tweens unchanged,
        /// whereas in DOTween an ease set on a Sequence reshapes the timing of the whole sequence.
        /// </summary>
        internal override void Goto(float time)
        {
            for (var i = 0; i < _items.Count && !killed; i++)
            {
                var (at, tween, callback) = _items[i];
                if (time < at)
                    continue;
                if (null != tween)
                    tween.Advance(time - at);
                else if (_fired.Add(i))
                    callback?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _playing = new();
        private static DOTweenUpdater _updater;

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            if (null == _updater)
                _updater = new GameObject("[DOTween]").AddComponent<DOTweenUpdater>();
            _playing.Add(tween);
            return tween;
        }

        /// <summary>A tween put into a sequence is played by that sequence only.</summary>
        internal static void Own(Tween tween) => _playing.Remove(tween);

        internal static void Step(float deltaTime)
        {
            foreach (var tween in _playing.ToArray())
                tween.Advance(tween.elapsed + deltaTime);
            // A finished tween stays (with its id) unless it is killed on completion.
            _playing.RemoveAll(t => t.killed || t.completed && t.autoKill);
        }

        internal static void Clear() => _playing.Clear();
    }

    /// <summary>The hidden object whose Update advances every tween.</summary>
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update() => DOTween.Step(Time.deltaTime);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T tween, object id) where T : Tween
        {
            tween.id = id;
            return tween;
        }

        public static T SetAutoKill<T>(this T tween, bool autoKillOnCompletion = true) where T : Tween
        {
            tween.autoKill = autoKillOnCompletion;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener To(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            return DOTween.Play(new Tweener(target, duration, begin, apply));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return To(target, duration, () => from = target.color.a, e =>
            {
                var c = target.color;
                c.a = from + (endValue - from) * e;
                target.color = c;
            });
        }

        /// <summary>Reveals the text a character at a time.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return To(target, duration, () => { }, e =>
                target.text = endValue.Substring(0, (int)Math.Round(Math.Clamp(e, 0, 1) * endValue.Length)));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var from = Vector3.zero;
            return To(target, duration, () => from = target.localScale,
                e => target.localScale = Vector3.LerpUnclamped(from, new Vector3(endValue, endValue, endValue), e));
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            var from = 0f;
            return To(target, duration, () => from = target.localScale.x, e =>
            {
                var s = target.localScale;
                s.x = from + (endValue - from) * e;
                target.localScale = s;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return To(target, duration, () => from = target.position, e => target.position = Vector3.LerpUnclamped(from, endValue, e));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return To(target, duration, () => from = target.localPosition, e => target.localPosition = Vector3.LerpUnclamped(from, endValue, e));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            var from = 0f;
            return To(target, duration, () => from = target.localPosition.x, e =>
            {
                var p = target.localPosition;
                p.x = from + (endValue - from) * e;
                target.localPosition = p;
            });
        }
    }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.InCirc:
                    return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutBack:
                    return 1 + (back + 1) * (float)Math.Pow(t - 1, 3) + back * (float)Math.Pow(t - 1, 2);
                case Ease.InOutBack:
                    const float b2 = back * 1.525f;
                    return t < 0.5f
                        ? (float)(Math.Pow(2 * t, 2) * ((b2 + 1) * 2 * t - b2)) / 2
                        : (float)(Math.Pow(2 * t - 2, 2) * ((b2 + 1) * (t * 2 - 2) + b2) + 2) / 2;
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.OutElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }
}
