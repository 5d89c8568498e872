// Stand-in for UnityEngine.GameObject and Transform: a component holder in a hierarchy,
// with Unity's activation order (Awake on first activation, OnEnable/OnDisable on SetActive).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;
        internal Scene scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = SceneManager.GetActiveScene();
            live.Add(this);
            AddComponentInternal(typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!wasActive && activeInHierarchy) Activate();
            else if (wasActive && !activeInHierarchy) Deactivate();
        }

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        internal void Activate()
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (destroyed || !activeInHierarchy) return;
                Wake(mb);
            }
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.Deactivate();
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken && mb.enabled) Messages.Call(mb, "OnDisable");
                foreach (var co in mb.coroutines.ToList()) mb.StopCoroutine(co);
            }
        }

        public Component AddComponent(Type type)
        {
            var c = AddComponentInternal(type);
            if (c is MonoBehaviour mb && activeInHierarchy) Wake(mb);
            return c;
        }

        /// <summary>Awake on the first activation, then OnEnable while the behaviour is enabled.</summary>
        void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && activeInHierarchy) Messages.Call(mb, "OnEnable");
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponentInternal(Type type)
        {
            if (type == typeof(Transform) && components.Count > 0) return transform;
            if (type == typeof(RectTransform) && components.Count > 0 && components[0] is Transform old && !(old is RectTransform))
            {
                // A UI object swaps its Transform for a RectTransform, keeping its place in the tree.
                var rt = new RectTransform { _gameObject = this };
                rt.CopyFrom(old);
                components[0] = rt;
                return rt;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type);
            c._gameObject = this;
            // As Unity's serializer does, serialized fields of event or [Serializable] class type are never null.
            for (var t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) == null && Cloner.Serialized(f) && !f.FieldType.IsAbstract && f.FieldType.GetConstructor(Type.EmptyTypes) != null
                        && !typeof(System.Collections.IDictionary).IsAssignableFrom(f.FieldType)
                        && (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) || f.FieldType.IsDefined(typeof(SerializableAttribute), false)))
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, list, includeInactive);
        }

        /// <summary>
        /// Compares against the whole name only, whereas Unity's GameObject.Find also treats a name
        /// containing '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            bool active = activeInHierarchy;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList()) mb.TearDown(active);
            foreach (var c in components) c.destroyed = true;
            transform.parent?.children.Remove(transform);
            destroyed = true;
            live.Remove(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// World rotation is stored as a plain field and never combined with the parent's rotation.
        /// Unity derives it from localRotation and the parents' rotations.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value); }
        internal Transform parentRaw { set => _parent = value; }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// Matches a direct child's name only, whereas Unity's Transform.Find also follows a path
        /// such as "a/b" through nested children.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

        public Vector3 position
        {
            // Adds the local positions up the chain and ignores the parents' scale and rotation,
            // unlike Unity. For a parent at (10,0,0) with scale 2 and a child at local (1,0,0),
            // this gives (11,0,0), while Unity gives (12,0,0).
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// When worldPositionStays is true, only the world position is restored after the move.
        /// Unity also keeps the world rotation and scale.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (p != null) gameObject.scene = p.gameObject.scene;
            if (worldPositionStays) position = world;
            if (!wasActive && gameObject.activeInHierarchy) gameObject.Activate();
            else if (wasActive && !gameObject.activeInHierarchy) gameObject.Deactivate();
        }

        internal void CopyFrom(Transform other)
        {
            _parent = other._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var c in children) c._parent = this;
            localPosition = other.localPosition;
            localScale = other.localScale;
            rotation = other.rotation;
        }
    }
}
