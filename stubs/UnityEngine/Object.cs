// Stand-in for UnityEngine (Object): identity, fake null, Instantiate with serialized deep copy, Destroy, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int _next;
        internal readonly int id = ++_next;
        internal bool destroyed;
        internal System.Threading.CancellationTokenSource destroySource;
        string _name = "";

        public string name
        {
            get => this is Component c && !(c.gameObject is null) ? c.gameObject.name : _name;
            set { if (this is Component c && !(c.gameObject is null)) c.gameObject.name = value; else _name = value; }
        }

        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => id;
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        /// <summary>Marks the object destroyed and cancels its destroy token (UniTask's GetCancellationTokenOnDestroy).</summary>
        internal void MarkDestroyed()
        {
            destroyed = true;
            destroySource?.Cancel();
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, false, position, rotation);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (Dead(obj)) return;
            EngineHost.destroyQueue.Add((obj, Time.T + t));
        }

        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);

        static T Clone<T>(T original, Transform parent, bool stays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var c = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Copier.CopyFields(so, c, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
                c.name = so.name + "(Clone)";
                Msg.Call(c, "Awake");
                Msg.Call(c, "OnEnable");
                return (T)(Object)c;
            }
            var srcGo = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(srcGo, map);
            foreach (var kv in map)
                if (kv.Key is Component sc) Copier.CopyComponent(sc, (Component)kv.Value, map);
            copy.name = srcGo.name + "(Clone)";
            var t = copy.transform;
            if (parent is null && pos is null) { t.lp = srcGo.transform.position; t.lr = srcGo.transform.rotation; }
            if (!(parent is null)) t.Link(parent, stays);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            if (parent is null || parent.gameObject.inScene) EngineHost.AddTree(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { activeSelfF = src.activeSelfF, layer = src.layer, tag = src.tag };
            map[src] = go;
            foreach (var c in src.comps)
            {
                if (c is Transform)
                {
                    if (c is RectTransform) go.comps[0] = new RectTransform { gameObject = go };
                    map[c] = go.comps[0];
                    continue;
                }
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.comps.Add(n);
                map[c] = n;
            }
            foreach (var k in src.transform.kids)
            {
                var child = CloneTree(k.gameObject, map);
                child.transform.parentT = go.transform;
                go.transform.kids.Add(child.transform);
            }
            return go;
        }
    }

    static class Copier
    {
        static readonly HashSet<Type> Bases = new() { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
        static readonly Assembly Stub = typeof(Object).Assembly;
        static readonly ConditionalWeakTable<Type, FieldInfo[]> Cache = new();

        internal static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).en = b.en;
            CopyFields(src, dst, map, 0);
        }

        static FieldInfo[] Fields(Type type) => Cache.GetValue(type, t =>
        {
            var list = new List<FieldInfo>();
            for (var ty = t; ty != null && !Bases.Contains(ty); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !Serializable(f.FieldType)) continue;
                    if (f.IsPublic || ty.Assembly == Stub || f.IsDefined(typeof(SerializeField))) list.Add(f);
                }
            return list.ToArray();
        });

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsValueType && t.Assembly == Stub || t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            if (depth > 10) return;
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), f.GetValue(dst), map, depth));
        }

        static object Copy(object v, object existing, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, whereas Unity's serializer gives a null field
            // of a [Serializable] plain class a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), null, map, depth + 1), i);
                return n;
            }
            if (v is IList l && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in l) n.Add(Copy(e, null, map, depth + 1));
                return n;
            }
            if (t.IsValueType && t.Assembly == Stub) return v;
            // The copy keeps the value's runtime type, whereas Unity's serializer, without
            // SerializeReference, rebuilds a plain class field as its declared type.
            var d = existing != null && existing.GetType() == t && !t.IsValueType ? existing
                : t.IsValueType ? v
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, d, map, depth + 1);
            return d;
        }
    }

    static class Msg
    {
        static readonly Dictionary<(Type, string, bool), (MethodInfo m, Type p)> Cache = new();

        static (MethodInfo m, Type p) Find(Type type, string name, bool arg)
        {
            if (Cache.TryGetValue((type, name, arg), out var r)) return r;
            for (var t = type; t != null && r.m == null; t = t.BaseType)
                foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (x.Name != name || x.ContainsGenericParameters) continue;
                    var ps = x.GetParameters();
                    if (ps.Length == 1 && arg) { r = (x, ps[0].ParameterType); break; }
                    if (ps.Length == 0) r = (x, null);
                }
            return Cache[(type, name, arg)] = r;
        }

        internal static bool Call(object target, string name, object arg = null, bool withArg = false)
        {
            var (m, pt) = Find(target.GetType(), name, withArg);
            if (m == null) return false;
            if (pt != null && arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, pt);
            try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, pt == null ? null : new[] { arg }, null); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }
}
