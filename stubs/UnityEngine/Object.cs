// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour and MonoBehaviour:
// a plain object model that lets the game's scripts run outside the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && !this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// Destruction happens at once here, so the object equals null straight after the call,
        /// while Unity defers it until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.scene = SceneManager.DontDestroyOnLoadScene;
        }

        public static Object FindObjectOfType(Type type) =>
            GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .FirstOrDefault(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled));

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        /// <summary>
        /// instantiateInWorldSpace is ignored in this stub, while Unity uses it to keep the clone's
        /// world position instead of its local one under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Cloner.Clone(source, parent);
            if (original is GameObject) return copy as T;
            int index = source.components.IndexOf(original as Component);
            return copy.components[index] as T;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
        public string tag => _gameObject.tag;
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void DestroyComponent()
        {
            // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
            // destroy a Transform component and logs an error.
            if (this is Transform) { Destroy(_gameObject); return; }
            if (this is MonoBehaviour mb) mb.TearDown(_gameObject.activeInHierarchy);
            _gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && _gameObject != null && _gameObject.activeInHierarchy)
                    Messages.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        /// <summary>
        /// methodName stays unset here, so StopCoroutine(string) cannot stop this coroutine, unlike
        /// Unity, where that overload stops coroutines started by name.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.done = true; coroutines.Remove(routine); } }
        public void StopCoroutine(string methodName)
        {
            foreach (var co in coroutines.Where(c => c.methodName == methodName).ToList()) StopCoroutine(co);
        }
        public void StopAllCoroutines() { foreach (var co in coroutines.ToList()) StopCoroutine(co); }

        /// <summary>
        /// Invoke runs as a coroutine here, so StopAllCoroutines cancels it, while in Unity Invoke
        /// calls are not coroutines and only CancelInvoke stops them.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeLater(methodName, time));
        }
        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Messages.Call(this, methodName);
        }
        public static void print(object message) => Debug.Log(message);

        /// <summary>OnDisable if it was live, OnDestroy once awoken, and its coroutines stop.</summary>
        internal void TearDown(bool active)
        {
            if (active && awoken && enabled) Messages.Call(this, "OnDisable");
            if (awoken) Messages.Call(this, "OnDestroy");
            StopAllCoroutines();
        }
    }

    /// <summary>Finds and calls the engine's message methods (Awake, Start, Update...) by name.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                cache[(type, name)] = m;
                return m;
            }
        }

        internal static void Call(MonoBehaviour target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator e && !target.destroyed) target.StartCoroutine(e).methodName = name;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }
    }
}
