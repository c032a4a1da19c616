// Plain stand-in for DOTween (DG.Tweening), which can't be had here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void DOSetter<T>(T pNewValue);
    public enum Ease { Linear, OutQuad, OutExpo }
    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1, loop;
        internal LoopType loopType;
        /// <summary>
        /// Tweens default to Linear here; DOTween's own default ease is OutQuad unless its settings
        /// change it.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool alive = true;

        public virtual void Kill(bool complete = false)
        {
            if (!alive) return;
            alive = false;
            if (complete) Finish();
        }

        void Finish()
        {
            alive = false;
            int last = loops < 0 ? 0 : Math.Max(loops, 1) - 1;
            apply?.Invoke(loopType == LoopType.Yoyo && last % 2 == 1 ? 0 : 1);
            onComplete?.Invoke();
        }

        internal void Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null) { alive = false; return; }
            elapsed += dt;
            while (elapsed >= duration - 1e-5f)
            {
                if (loops >= 0 && loop >= Math.Max(loops, 1) - 1) { Finish(); return; }
                loop++;
                elapsed = duration <= 0 ? 0 : elapsed - duration;
                if (duration <= 0) break;
            }
            float p = duration <= 0 ? 1 : elapsed / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            apply?.Invoke(Eased(p));
        }

        float Eased(float p) => ease switch
        {
            Ease.OutQuad => 1 - (1 - p) * (1 - p),
            Ease.OutExpo => p >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * p),
            _ => p,
        };
    }

    public class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        /// <summary>
        /// Append only records the tween, which already runs on its own from the moment it was
        /// made, so appended tweens play together rather than one after another as in DOTween. The
        /// sequence itself is never stepped, so OnComplete and SetLoops set on it have no effect.
        /// </summary>
        public Sequence Append(Tween t) { if (t != null) items.Add(t); return this; }
        public override void Kill(bool complete = false) { foreach (var t in items) t.Kill(complete); alive = false; }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        static DOTween() { Engine.TweenUpdate += Update; Engine.ResetHook += () => KillAll(); }

        static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (!t.alive) continue;
                try { t.Step(Time.deltaTime); }
                catch (Exception e) { t.alive = false; Debug.LogWarning("DOTween: tween killed after an error: " + e.Message); }
            }
            running.RemoveAll(t => !t.alive);
        }

        internal static Tweener Run(object target, float duration, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply };
            running.Add(t);
            return t;
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            if (target == null) return 0;
            foreach (var t in running.ToArray())
                if (t.alive && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            var all = running.ToArray();
            running.Clear();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => Run(null, duration, p => setter(startValue + (endValue - startValue) * p));
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        { t.loops = loops; t.loopType = loopType; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            var from = t.position;
            return DOTween.Run(t, duration, p => t.position = Vector3.Lerp(from, endValue, p));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            float from = t.position.y;
            return DOTween.Run(t, duration, p => { var v = t.position; v.y = from + (endValue - from) * p; t.position = v; });
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            var from = t.localPosition;
            return DOTween.Run(t, duration, p => t.localPosition = Vector3.Lerp(from, endValue, p));
        }

        // Each angle turns the short way round.
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            var from = t.localEulerAngles;
            var turn = new Vector3(Short(endValue.x - from.x), Short(endValue.y - from.y), Short(endValue.z - from.z));
            return DOTween.Run(t, duration, p => t.localEulerAngles = p >= 1 ? endValue : from + turn * p);
        }

        static float Short(float d) => ((d % 360 + 540) % 360) - 180;

        // Out along the punch and back, ending where it started.
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration)
        {
            // DOTween's punch, with its default vibrato and elasticity, shakes back and forth
            // several times; this one makes a single half-sine swing.
            var from = t.localPosition;
            return DOTween.Run(t, duration, p => t.localPosition = p >= 1 ? from : from + punch * MathF.Sin(p * MathF.PI));
        }

        public static Tweener DOFade(this Text text, float endValue, float duration)
        {
            float from = text.color.a;
            return DOTween.Run(text, duration, p => { var c = text.color; c.a = from + (endValue - from) * p; text.color = c; });
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect s, float endValue, float duration)
        {
            float from = s.horizontalNormalizedPosition;
            return DOTween.Run(s, duration, p => s.horizontalNormalizedPosition = from + (endValue - from) * p);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
