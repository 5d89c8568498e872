// Stand-in for DOTween's entry points, settings and shortcut extensions (DOTween, TweenParams,
// EaseFactory, DOFade/DOMove*/DOLocalMove/DOSizeDelta and the chaining extensions).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions { }
    public struct FloatOptions { }
    public struct VectorOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        sealed class Initializer : IDOTweenInit { }

        /// <summary>
        /// Every argument is ignored and the returned initializer does nothing, whereas
        /// DOTween.Init applies the recycling, safe-mode and logging settings it is given.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => new Initializer();

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// Only a Color overload exists here, and the tween gets no target; DOTween offers To for
        /// many value types.
        /// </summary>
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(null, duration, () =>
            {
                Color from = getter();
                return f => setter(Color.Lerp(from, endValue, f));
            });
    }

    public static class EaseFactory
    {
        /// <summary>Holds the value still between frames of the given rate (the ease itself is linear).</summary>
        public static EaseFunction StopMotion(int motionFps, Ease? ease = null)
        {
            float step = 1f / motionFps;
            return (time, duration, overshoot, period) =>
                time >= duration ? 1f : (float)Math.Floor(time / step + 1e-4f) * step / duration;
        }
    }

    public class TweenParams
    {
        EaseFunction ease;
        bool autoKill = true;
        int loops = 1;
        LoopType loopType;
        TweenCallback onStepComplete;

        public TweenParams SetEase(EaseFunction customEase) { ease = customEase; return this; }
        public TweenParams SetAutoKill(bool autoKillOnCompletion = true) { autoKill = autoKillOnCompletion; return this; }
        public TweenParams SetLoops(int loops, LoopType? loopType = null)
        {
            this.loops = loops;
            if (loopType != null) this.loopType = loopType.Value;
            return this;
        }
        public TweenParams OnStepComplete(TweenCallback action) { onStepComplete = action; return this; }

        internal void ApplyTo(Tween t)
        {
            t.easeFunction = ease;
            t.autoKill = autoKill;
            t.loops = loops;
            t.loopType = loopType;
            t.onStepComplete = onStepComplete;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping flag is ignored here and in DOMoveZ, DOLocalMove and DOSizeDelta, so values
        /// are never rounded; in DOTween, true snaps the tweened values to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.position.y;
                return f => { var p = target.position; p.y = Mathf.Lerp(from, endValue, f); target.position = p; };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.position.z;
                return f => { var p = target.position; p.z = Mathf.Lerp(from, endValue, f); target.position = p; };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return f => target.localPosition = Vector3.Lerp(from, endValue, f);
            });
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(target, duration, () =>
            {
                float from = target.alpha;
                return f => target.alpha = Mathf.Lerp(from, endValue, f);
            });

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(target, duration, () =>
            {
                Vector2 from = target.sizeDelta;
                return f => target.sizeDelta = Vector2.Lerp(from, endValue, f);
            });
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(target, duration, () =>
            {
                Color from = target.color, to = from;
                to.a = endValue;
                return f => target.color = Color.Lerp(from, to, f);
            });
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.lastAt, t); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.callbacks.Add((s.duration, callback)); return s; }

        public static Sequence Prepend(this Sequence s, Tween t)
        {
            float shift = Sequence.Length(t);
            for (int i = 0; i < s.items.Count; i++) s.items[i] = (s.items[i].at + shift, s.items[i].tween);
            for (int i = 0; i < s.callbacks.Count; i++) s.callbacks[i] = (s.callbacks[i].at + shift, s.callbacks[i].callback);
            s.duration += shift;
            s.lastAt += shift;
            s.Insert(0, t, true);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween { tweenParams.ApplyTo(t); return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// The ease argument is ignored and any custom ease function is cleared, so the tween runs
        /// linearly; DOTween applies the chosen ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeFunction = null; return t; }
    }

    public static class TweenExtensions
    {
        public static int CompletedLoops(this Tween t) => t.completedLoops;
        public static void Goto(this Tween t, float to, bool andPlay = false) { t.Goto(to); t.playing = andPlay; }
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.killed) { t.Goto(Sequence.Length(t)); t.onComplete?.Invoke(); }
            t.Kill();
        }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (!t.killed) t.playing = true; return t; }
    }
}
