// Stand-in for the DOTween plug-in (DG.Tweening): scale and rotate-by tweens and sequences of
// tweens and callbacks, with loops, easing, unscaled updates and kills. A hidden object kept
// across scenes advances them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        Linear
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled;
        internal bool killed;

        /// <summary>Moves the tween on by dt: the time left over once it is complete, else -1.</summary>
        internal abstract float Advance(float dt);
    }

    public class Tweener : Tween
    {
        internal Transform target;
        internal Action start;
        internal Action<float> update;
        internal Action loop;
        private float elapsed;
        private bool started;

        internal override float Advance(float dt)
        {
            if (target == null)
            {
                killed = true;
                return -1;
            }
            if (!started)
            {
                started = true;
                start?.Invoke();
            }
            while (true)
            {
                float step = Math.Min(dt, duration - elapsed);
                elapsed += step;
                dt -= step;
                float t = duration <= 0 ? 1 : elapsed / duration;
                update(ease == Ease.Linear ? t : 1 - (1 - t) * (1 - t));
                if (elapsed < duration) return -1;
                if (loops != -1 && --loops <= 0) return dt;
                elapsed = 0;
                loop?.Invoke();
                if (dt <= 0 || duration <= 0) return -1;
            }
        }
    }

    public class Sequence : Tween
    {
        private readonly List<(Tween tween, TweenCallback callback)> items = new List<(Tween, TweenCallback)>();
        private int current;

        public Sequence Append(Tween tween)
        {
            DOTween.running.Remove(tween);
            items.Add((tween, null));
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((null, callback));
            return this;
        }

        /// <summary>
        /// Loops and ease set on a sequence are never read in this stub, so it plays its items once
        /// with their own timing; in DOTween a sequence repeats by its loops and its ease shapes
        /// its whole timeline.
        /// </summary>
        internal override float Advance(float dt)
        {
            for (; current < items.Count; current++)
            {
                var (tween, callback) = items[current];
                if (callback != null)
                {
                    callback();
                    continue;
                }
                dt = tween.Advance(dt);
                killed = tween.killed;
                if (dt < 0) return -1;
            }
            return dt;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        private static Runner runner;

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            running.Add(tween);
            return tween;
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in running.ToArray())
                {
                    if (tween.Advance(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime) >= 0 || tween.killed)
                        running.Remove(tween);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        /// <summary>True: advanced by unscaled time.</summary>
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.unscaled = isIndependentUpdate;
            return tween;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; its remaining steps and callbacks never run.</summary>
        public static void Kill(this Tween tween)
        {
            DOTween.running.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            var tweener = new Tweener { target = target, duration = duration };
            tweener.start = () => from = target.localScale;
            tweener.update = t => target.localScale = from + (endValue - from) * t;
            return DOTween.Play(tweener);
        }

        /// <summary>Turns the local rotation by byValue over the duration, adding to other turns.</summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            float last = 0;
            var tweener = new Tweener { target = target, duration = duration };
            tweener.update = t =>
            {
                target.localRotation = target.localRotation * Quaternion.Euler(byValue * (t - last));
                last = t;
            };
            tweener.loop = () => last = 0;
            return DOTween.Play(tweener);
        }
    }
}
