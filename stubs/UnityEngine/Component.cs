// Stand-in for UnityEngine (Component, Behaviour, MonoBehaviour, ScriptableObject, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        [NonSerialized] internal bool awoken, enabledSent, started;

        public bool enabled { get => en; set { if (en == value) return; en = value; Refresh(); } }
        public bool isActiveAndEnabled => en && !destroyed && gameObject.activeInHierarchy;

        // Awake at first activation in the loaded scene, then OnEnable/OnDisable on every change.
        internal void Refresh()
        {
            var go = gameObject;
            if (destroyed || !go.inScene || EngineHost.building) return;
            if (!awoken && go.activeInHierarchy)
            {
                awoken = true;
                Msg.Call(this, "Awake");
            }
            if (!awoken || destroyed) return;
            bool want = en && go.activeInHierarchy;
            if (want != enabledSent)
            {
                enabledSent = want;
                Msg.Call(this, want ? "OnEnable" : "OnDisable");
            }
            if (!go.activeInHierarchy && this is MonoBehaviour mb) mb.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            if (!gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            EngineHost.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.coroutines) if (c.owner == (object)this) c.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps from 0 to 1 here. Unity reports values in between while an operation
        /// runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool done;
        object wait;
        int frame;
        double until;

        internal bool Ready()
        {
            if (EngineHost.frame <= frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.T >= until - 1e-6;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void Advance()
        {
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                wait = y;
                frame = EngineHost.frame;
                if (y is WaitForSeconds w) until = Time.T + w.seconds;
                return;
            }
            done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Msg.Call(so, "Awake");
            Msg.Call(so, "OnEnable");
            return so;
        }
    }
}
