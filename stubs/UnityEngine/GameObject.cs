// Stand-in for UnityEngine (GameObject): activity, layer, tag, components, SendMessage, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal bool activeSelfF = true, inScene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { EngineHost.AddTree(this); }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool detached)
        {
            this.name = name;
            comps.Add(new Transform { gameObject = this });
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is accepted here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => activeSelfF;
        public bool activeInHierarchy => activeSelfF && !destroyed && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfF == value) return;
            activeSelfF = value;
            EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform r0) return r0;
                var old = transform;
                var r = new RectTransform { gameObject = this, lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT };
                r.kids.AddRange(old.kids);
                foreach (var k in r.kids) k.parentT = r;
                if (!(old.parentT is null)) old.parentT.kids[old.parentT.kids.IndexOf(old)] = r;
                comps[0] = r;
                return r;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            EngineHost.dirty = true;
            if (c is Behaviour b) b.Refresh();
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T t) l.Add(t); return l.ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var k in transform.kids)
            {
                var r = k.gameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(l, includeInactive);
            return l.ToArray();
        }

        void Collect<T>(List<T> l, bool inactive)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (var c in comps) if (c is T t) l.Add(t);
            foreach (var k in transform.kids) k.gameObject.Collect(l, inactive);
        }

        /// <summary>
        /// Inactive objects are searched too, unlike Unity, where inactive objects are skipped
        /// unless includeInactive is passed.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parentT)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Msg.Call(c, methodName, value, true);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var k in transform.kids.ToArray())
                foreach (var g in k.gameObject.Tree()) yield return g;
        }
    }
}
