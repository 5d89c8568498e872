// Stand-in for Unity's player loop, coroutines, yield instructions and Time. The host (the
// example program or a test) calls EngineHost.RunFrame once a frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        float resumeAt;
        int waitFrame;
        internal bool done;
        internal string methodName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (waiting)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= resumeAt && Time.frameCount > waitFrame;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.done;
                default: return !endOfFrame && Time.frameCount > waitFrame;
            }
        }

        /// <summary>Runs the routine until it yields something to wait for.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed) { Finish(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
    }

    /// <summary>
    /// The host's side of the engine: runs frames, posts work from other threads to the main
    /// thread, and builds scenes. Not part of Unity's own API.
    /// </summary>
    public static class EngineHost
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        public static float frameTime = 1f / 60f;
        /// <summary>Exceptions that the engine caught and logged, as Unity does.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>Runs an action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Runs every [RuntimeInitializeOnLoadMethod] method of the given assemblies.</summary>
        public static void RunInitializeOnLoadMethods(params Assembly[] assemblies)
        {
            foreach (var asm in assemblies)
                foreach (var type in asm.GetTypes())
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null)
                            m.Invoke(null, null);
        }

        public static void RunFrame()
        {
            SceneManager.ApplyPendingLoad();
            // Only what was posted before this frame runs now; what it posts waits for the next frame.
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--)
            {
                try { action(); } catch (Exception ex) { Debug.LogException(ex); }
            }
            foreach (var mb in Behaviours())
                if (!mb.started && mb.awoken && Live(mb)) { mb.started = true; Messages.Call(mb, "Start"); }
            foreach (var mb in Behaviours()) if (mb.started && Live(mb)) Messages.Call(mb, "Update");
            StepCoroutines(false);
            foreach (var mb in Behaviours()) if (mb.started && Live(mb)) Messages.Call(mb, "LateUpdate");
            StepCoroutines(true);
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.unscaledTime += frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs frames until the condition holds or the time (seconds of wall clock) runs out.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Destroys every object and clears the engine's state, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.live.ToList()) if (go.transform.parent == null) go.DestroyNow();
            GameObject.live.Clear();
            while (posted.TryDequeue(out _)) { }
            exceptions.Clear();
            SceneManager.ResetState();
            Time.time = Time.unscaledTime = 0; Time.frameCount = 0; Time.timeScale = 1;
            Input.ResetState();
            Application.ResetState();
            PlayFab.PlayFabServer.Reset();
            SIS.DBManager.purchased.Clear();
            Analytics.AnalyticsEvent.sent.Clear();
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Behaviours() =>
            GameObject.live.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var mb in Behaviours())
                foreach (var co in mb.coroutines.ToList())
                    if (!co.done && co.Ready(endOfFrame)) co.Step();
        }
    }
}
