// Stand-in for DOTween's tweens and sequences: they run on the player loop (a hidden runner
// object advances them by Time.deltaTime), reach their end values and call their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
    public enum Ease { Unset, Linear }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public interface IDOTweenInit { }

    public abstract class Tween
    {
        internal float duration, delay, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal EaseFunction easeFunction;
        internal bool autoKill = true, playing = true, killed, loopBegun;
        internal Sequence owner;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete, onStepComplete;

        internal Tween() { TweenRunner.Add(this); }

        /// <summary>Moves the tween on by dt seconds, firing callbacks and ending it after its last loop.</summary>
        internal void Advance(float dt)
        {
            if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
            float pos = position + dt;
            while (!killed)
            {
                if (!loopBegun) { loopBegun = true; Fire(float.NaN, Loop(0)); }
                float to = Math.Min(pos, duration);
                Render(Loop(to));
                Fire(Loop(position), Loop(to));
                position = to;
                if (pos < duration) return;
                completedLoops++;
                loopBegun = false;
                onStepComplete?.Invoke();
                if (loops != -1 && completedLoops >= loops) { playing = false; onComplete?.Invoke(); if (autoKill) Kill(); return; }
                pos -= duration;
                position = 0;
                if (duration <= 0 || !playing) return;
            }
        }

        /// <summary>Jumps to a time (loops included) without firing callbacks.</summary>
        internal void Goto(float to)
        {
            delay = 0;
            int n = duration > 0 ? (int)(to / duration) : 0;
            if (loops != -1 && n >= loops)
            {
                completedLoops = loops - 1;
                Render(Loop(duration));
                completedLoops = loops;
                position = duration;
                return;
            }
            completedLoops = n;
            position = to - n * duration;
            loopBegun = position > 0;
            Render(Loop(position));
        }

        internal void Kill()
        {
            if (owner != null) return;
            killed = true;
            playing = false;
            TweenRunner.Remove(this);
        }

        /// <summary>Loop time to tween time: backwards on the odd loops of a yoyo.</summary>
        float Loop(float pos) => loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? duration - pos : pos;

        internal void Render(float time) =>
            Apply(duration <= 0 ? 1f : easeFunction != null ? easeFunction(time, duration, 0, 0) : time / duration);

        internal abstract void Apply(float fraction);
        internal virtual void Fire(float from, float to) { }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> startup;
        internal Action<float> apply;

        internal override void Apply(float fraction)
        {
            if (apply == null) apply = startup();
            apply(fraction);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        internal readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        internal float lastAt;

        internal static float Length(Tween t) => t.delay + t.duration * Math.Max(t.loops, 1);

        internal void Insert(float at, Tween t, bool first = false)
        {
            TweenRunner.Remove(t);
            t.owner = this;
            if (first) items.Insert(0, (t.delay, t));
            else { items.Add((at + t.delay, t)); lastAt = at; }
            duration = Math.Max(duration, at + Length(t));
        }

        /// <summary>Calls the callbacks placed after from and up to to (or exactly at to when from is NaN).</summary>
        internal override void Fire(float from, float to)
        {
            foreach (var (at, cb) in callbacks.ToList())
                if (float.IsNaN(from) ? at == to : from < to ? at > from && at <= to : at < from && at >= to) cb();
        }

        internal override void Apply(float fraction)
        {
            float time = fraction * duration;
            // Tweens not reached yet show their start (latest first), then the reached ones in order.
            foreach (var (at, t) in items.Where(i => i.at > time).OrderByDescending(i => i.at))
                if (!(t is Tweener tw) || tw.apply != null) t.Render(0);
            foreach (var (at, t) in items.Where(i => i.at <= time).OrderBy(i => i.at))
                t.Goto(time - at);
        }
    }

    /// <summary>Advances the live tweens once a frame; a tween whose target is destroyed is killed.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        static readonly List<Tween> live = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                live.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            live.Add(t);
        }

        internal static void Remove(Tween t) => live.Remove(t);

        void Update()
        {
            foreach (var t in live.ToList())
            {
                if ((object)t.target != null && !t.target) t.Kill();
                else if (t.playing && !t.killed) t.Advance(Time.deltaTime);
            }
        }
    }
}
