// Stand-in for UnityEngine.ResourceManagement's operation handles: an operation finishes on the
// player loop, then answers Completed (also for handlers added later) and can be yielded by a
// coroutine until it is done.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class Operation
    {
        internal string debugName;
        internal bool done;
        internal object result;
        internal AsyncOperationStatus status;
        internal Func<float> progress;
        readonly List<(Delegate key, Action call)> handlers = new List<(Delegate, Action)>();

        internal Operation(string debugName) { this.debugName = debugName; }

        internal void Finish(object result, bool succeeded)
        {
            this.result = result;
            status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            done = true;
            foreach (var (_, call) in handlers.ToArray()) call();
            handlers.Clear();
        }

        internal void AddHandler(Delegate key, Action call)
        {
            if (key == null) return;
            if (done) EngineHost.Post(call);
            else handlers.Add((key, call));
        }

        internal void RemoveHandler(Delegate key) => handlers.RemoveAll(h => h.key == key);
    }

    /// <summary>
    /// Unlike Unity's, this untyped handle has no Result or IsValid, and a typed handle does not
    /// convert to it.
    /// </summary>
    public struct AsyncOperationHandle : IEnumerator
    {
        internal Operation op;
        internal AsyncOperationHandle(Operation op) { this.op = op; }

        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; op.AddHandler(value, () => value(self)); }
            remove { op.RemoveHandler(value); }
        }
        public bool IsDone => op != null && op.done;
        /// <summary>
        /// A handle without an operation gives None here, where Unity throws.
        /// </summary>
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public float PercentComplete => op == null ? 0f : op.done ? 1f : op.progress?.Invoke() ?? 0f;
        public string DebugName => op?.debugName ?? "InvalidHandle";

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal Operation op;
        internal AsyncOperationHandle(Operation op) { this.op = op; }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; op.AddHandler(value, () => value(self)); }
            remove { op.RemoveHandler(value); }
        }
        public bool IsDone => op != null && op.done;
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public float PercentComplete => op == null ? 0f : op.done ? 1f : op.progress?.Invoke() ?? 0f;
        public string DebugName => op?.debugName ?? "InvalidHandle";
        public TObject Result => op?.result is TObject t ? t : default;
        public bool IsValid() => op != null;

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
