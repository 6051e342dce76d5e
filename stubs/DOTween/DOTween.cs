// Stand-in for DOTween (DG.Tweening): real tweens advanced every frame by Time.deltaTime, with the options and eases src/ uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutBack, InBack, OutCirc }
    public enum LoopType { Restart, Yoyo, Incremental }
    public delegate void TweenCallback();

    public static class DOTween
    {
        static List<Tween> tweens = new List<Tween>();
        static bool hooked;

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        internal static void Add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.AfterUpdate += Update;
            }
            tweens.Add(tween);
        }

        /// <summary>Stops a target's tweens; with complete, each first jumps to its end and runs its OnComplete.</summary>
        internal static void Kill(Object target, bool complete)
        {
            foreach (Tween t in tweens.Where(t => ReferenceEquals(t.target, target) && !t.killed).ToList())
            {
                t.killed = true;
                if (complete) t.Complete();
            }
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.killed || t.target == null) t.killed = true;
                else t.Advance(Time.deltaTime);
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public class Tween
    {
        internal Object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed, started;
        internal Action capture;
        internal Action<float> apply;
        internal Action nextIncrement;

        internal void Advance(float dt)
        {
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            if (!started)
            {
                started = true;
                capture?.Invoke();
            }
            elapsed += dt;
            while (duration <= 0 || elapsed >= duration - 1e-3f)
            {
                Apply(1);
                loop++;
                if (loops >= 0 && loop >= loops)
                {
                    killed = true;
                    if (onComplete != null) Engine.Safe(() => onComplete());
                    return;
                }
                if (loopType == LoopType.Incremental) nextIncrement?.Invoke();
                elapsed -= duration;
                if (duration <= 0) return;
            }
            Apply(elapsed / duration);
        }

        internal void Complete()
        {
            if (!started) capture?.Invoke();
            Apply(1);
            if (onComplete != null) Engine.Safe(() => onComplete());
        }

        void Apply(float t)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Engine.Safe(() => apply(Eased(t)));
        }

        float Eased(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                default: return -t * (t - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action from;

        internal static Tweener Make<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> increment = null)
        {
            Tweener tween = new Tweener { target = target, duration = duration };
            T start = default(T), to = end;
            bool fixedStart = false;
            tween.capture = () =>
            {
                if (!fixedStart) start = get();
            };
            tween.apply = t => set(lerp(start, to, t));
            tween.from = () =>
            {
                to = get();
                start = end;
                fixedStart = true;
                set(start);
            };
            if (increment != null)
            {
                tween.nextIncrement = () =>
                {
                    T next = increment(start, to);
                    start = to;
                    to = next;
                };
            }
            DOTween.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.from();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 V(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }
        static float F(float a, float b, float t) { return a + (b - a) * t; }

        static float Delta(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180) d -= 360;
            if (d < -180) d += 360;
            return d;
        }

        /// <summary>Euler angles the short way round.</summary>
        static Vector3 Angles(Vector3 a, Vector3 b, float t) { return a + new Vector3(Delta(a.x, b.x), Delta(a.y, b.y), Delta(a.z, b.z)) * t; }
        static Vector3 NextAngles(Vector3 a, Vector3 b) { return Angles(a, b, 2); }

        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false)
        {
            return Tweener.Make(t, () => t.position, v => t.position = v, end, duration, V);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
        {
            return Tweener.Make(t, () => t.localPosition, v => t.localPosition = v, end, duration, V);
        }

        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
        {
            return Tweener.Make(t, () => t.localScale, v => t.localScale = v, end, duration, V);
        }

        public static Tweener DOScale(this Transform t, float end, float duration) { return t.DOScale(Vector3.one * end, duration); }

        public static Tweener DORotate(this Transform t, Vector3 end, float duration)
        {
            return Tweener.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration, Angles, NextAngles);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration)
        {
            return Tweener.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration, Angles, NextAngles);
        }

        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration)
        {
            return Tweener.Make(t, () => t.position, v => t.position = v, end, duration, (a, b, k) =>
            {
                float f = k * numJumps % 1f;
                return V(a, b, k) + Vector3.up * (jumpPower * 4 * f * (1 - f));
            });
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return Tweener.Make(t, () => t.localScale, v => t.localScale = v, punch, duration,
                (a, p, k) => a + p * ((float)Math.Sin(k * vibrato * Math.PI) * (1 - k))).SetEase(Ease.Linear);
        }

        public static Tweener DOOrthoSize(this Camera c, float end, float duration)
        {
            return Tweener.Make(c, () => c.orthographicSize, v => c.orthographicSize = v, end, duration, F);
        }

        static Color Alpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

        public static Tweener DOFade(this Image g, float end, float duration)
        {
            return Tweener.Make(g, () => g.color.a, v => g.color = Alpha(g.color, v), end, duration, F);
        }

        public static Tweener DOFade(this Text g, float end, float duration)
        {
            return Tweener.Make(g, () => g.color.a, v => g.color = Alpha(g.color, v), end, duration, F);
        }

        public static Tweener DOFade(this SpriteRenderer r, float end, float duration)
        {
            return Tweener.Make(r, () => r.color.a, v => r.color = Alpha(r.color, v), end, duration, F);
        }

        /// <summary>Types the string in over the duration.</summary>
        public static Tweener DOText(this Text text, string end, float duration)
        {
            return Tweener.Make(text, () => text.text, v => text.text = v, end, duration,
                (a, b, k) => b.Substring(0, (int)Math.Round(b.Length * Mathf.Clamp(k, 0, 1))));
        }

        public static void DOKill(this Component target, bool complete = false) { DOTween.Kill(target, complete); }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFillAmount(this Image image, float end, float duration)
        {
            return Tweener.Make(image, () => image.fillAmount, v => image.fillAmount = v, end, duration, (a, b, k) => a + (b - a) * k);
        }
    }
}
