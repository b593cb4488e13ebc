// Stand-in for DOTween (DG.Tweening), not the real library: tweens stepped by UnityEngine.Host each frame,
// with the eases, settings, DOTween.To and the shortcuts the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only these eases exist in this stub, and Linear is the first value; DOTween's own Ease enum
    /// starts with Unset and has many more curves.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, InOutCubic, OutQuart, InOutQuint, OutSine, InBack }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal readonly object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        readonly float _duration;
        readonly Action _begin;
        readonly Action<float> _apply;
        float _elapsed;
        int _loopsDone;
        bool _started, _dead;

        // begin captures the start value; apply sets the value for an eased position (0 = start, 1 = end).
        internal Tween(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            _duration = duration;
            _begin = begin;
            _apply = apply;
        }

        /// <summary>True from creation (delay included) until the tween completes or is killed.</summary>
        public bool IsPlaying()
        {
            return !_dead;
        }

        /// <summary>Stops the tween; with complete, it jumps to its end value and fires OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if(_dead) return;
            _dead = true;
            if(!complete || TargetGone()) return;
            if(!_started) _begin();
            _apply(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0 : 1);
            if(onComplete != null) onComplete();
        }

        bool TargetGone()
        {
            UnityEngine.Object o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        internal void Step(float dt)
        {
            if(TargetGone())
            {
                _dead = true;
                return;
            }
            if(!_started)
            {
                delay -= dt;
                if(delay > 0) return;
                dt = -delay;
                _started = true;
                _begin();
            }
            _elapsed += dt;
            bool end = _elapsed >= _duration;
            float t = end ? 1 : _elapsed / _duration;
            _apply(Eval(ease, loopType == LoopType.Yoyo && _loopsDone % 2 == 1 ? 1 - t : t));
            if(onUpdate != null) onUpdate();
            if(_dead || !end) return;
            _loopsDone++;
            if(loops < 0 || _loopsDone < loops)
            {
                _elapsed = Math.Max(0, _elapsed - _duration);
                return;
            }
            _dead = true;
            if(onComplete != null) onComplete();
        }

        static float Eval(Ease e, float t)
        {
            float u = 1 - t;
            switch(e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - u * u * u;
                case Ease.InOutCubic: return t < .5f ? 4 * t * t * t : 1 - 4 * u * u * u;
                case Ease.OutQuart: return 1 - u * u * u * u;
                case Ease.InOutQuint: return t < .5f ? 16 * t * t * t * t * t : 1 - 16 * u * u * u * u * u;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
                default: return 1 - u * u;
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action begin, Action<float> apply) : base(target, duration, begin, apply) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>loops -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static System.Random _random = new System.Random(1);

        static DOTween()
        {
            Host.Ticking += Step;
            Host.Resetting += () => {
                foreach(Tween t in _tweens) t.Kill();
                _tweens.Clear();
                _random = new System.Random(1);
            };
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Run(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Float(null, getter, setter, endValue, duration);
        }

        static void Step(float dt)
        {
            // Callbacks may create or kill tweens: step a copy; new tweens start next frame. One tween's
            // exception is logged and does not stop the others.
            foreach(Tween t in _tweens.ToArray()) {
                if(t.IsPlaying()) Host.Run(() => t.Step(dt));
            }
            _tweens.RemoveAll(t => !t.IsPlaying());
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach(Tween t in _tweens.ToArray()) {
                if(t.target == target && t.IsPlaying()) {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        static Tweener Run<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return Add(new Tweener(target, duration, () => start = get(), t => set(lerp(start, end, t))));
        }

        static Tweener Add(Tweener t)
        {
            _tweens.Add(t);
            return t;
        }

        static float Round(float v, bool snap)
        {
            return snap ? (float)Math.Round(v) : v;
        }

        static Vector3 Round(Vector3 v, bool snap)
        {
            return new Vector3(Round(v.x, snap), Round(v.y, snap), Round(v.z, snap));
        }

        internal static Tweener Float(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration, bool snap = false)
        {
            return Run(target, get, set, end, duration, (a, b, t) => Round(a + (b - a) * t, snap));
        }

        internal static Tweener V3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool snap)
        {
            return Run(target, get, set, end, duration, (a, b, t) => Round(a + (b - a) * t, snap));
        }

        internal static Tweener V2(object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration, bool snap)
        {
            return Run(target, get, set, end, duration, (a, b, t) => { Vector2 v = a + (b - a) * t; return new Vector2(Round(v.x, snap), Round(v.y, snap)); });
        }

        internal static Tweener Col(object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration)
        {
            return Run(target, get, set, end, duration, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
        }

        internal static Color Alpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        // Moves the local position through (vibrato * duration) random points around the start, each turned
        // about 180 degrees (+- randomness) from the last, shrinking with fadeOut; ends at the start.
        internal static Tweener Shake(object target, Transform tr, float duration, float strength, int vibrato, float randomness, bool snap, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            Vector3[] points = new Vector3[n + 1];
            return Add(new Tweener(target, duration, () => {
                Vector3 start = tr.localPosition;
                // This generator is seeded with a fixed value and seeded again on reset, so shakes
                // repeat the same way from run to run; DOTween itself draws shake angles from
                // Unity's random generator.
                float angle = (float)(_random.NextDouble() * 360);
                points[0] = points[n] = start;
                for(int i = 1; i < n; i++) {
                    angle += 180 + (float)(_random.NextDouble() * 2 - 1) * randomness;
                    float s = fadeOut ? strength * (n - i) / n : strength;
                    points[i] = start + new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * s, Mathf.Sin(angle * Mathf.Deg2Rad) * s, 0);
                }
            }, t => {
                int i = Math.Min((int)(t * n), n - 1);
                tr.localPosition = t >= 1 ? points[n] : Round(Vector3.Lerp(points[i], points[i + 1], t * n - i), snap);
            }).SetEase(Ease.Linear));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.V3(t, () => t.localPosition, x => t.localPosition = x, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return DOTween.V3(t, () => t.localScale, x => t.localScale = x, new Vector3(endValue, endValue, endValue), duration, false);
        }

        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return DOTween.Shake(t, t, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Camera c, float duration, float strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return DOTween.Shake(c, c.transform, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.V2(t, () => t.anchoredPosition, x => t.anchoredPosition = x, endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, duration, snapping);
        }

        public static Tweener DOPivotY(this RectTransform t, float endValue, float duration)
        {
            return DOTween.Float(t, () => t.pivot.y, y => t.pivot = new Vector2(t.pivot.x, y), endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.V2(t, () => t.sizeDelta, x => t.sizeDelta = x, endValue, duration, snapping);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return DOTween.Float(g, () => g.alpha, x => g.alpha = x, endValue, duration);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.Float(g, () => g.color.a, x => g.color = DOTween.Alpha(g.color, x), endValue, duration);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return DOTween.Col(g, () => g.color, x => g.color = x, endValue, duration);
        }

        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            return DOTween.Float(m, () => m.color.a, x => m.color = DOTween.Alpha(m.color, x), endValue, duration);
        }

        public static Tweener DOColor(this SpriteRenderer s, Color endValue, float duration)
        {
            return DOTween.Col(s, () => s.color, x => s.color = x, endValue, duration);
        }

        public static Tweener DOColor(this Camera c, Color endValue, float duration)
        {
            return DOTween.Col(c, () => c.backgroundColor, x => c.backgroundColor = x, endValue, duration);
        }

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component c, bool complete = false)
        {
            return DOTween.Kill(c, complete);
        }
    }
}
