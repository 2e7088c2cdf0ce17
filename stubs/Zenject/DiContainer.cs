// Stand-in for Zenject (DiContainer, [Inject], bindings): injection by reflection, singles made lazily.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute { }

    public class Binding
    {
        internal Type Type; internal object Instance; internal object[] Args = new object[0];
        internal bool Single, Fixed, Lazy = true; internal GameObject Prefab;
        public Binding AsSingle() { Single = true; return this; }
        public Binding FromInstance(object instance) { Instance = instance; Single = Fixed = true; return this; }
        public Binding WithArguments(params object[] args) { Args = args; return this; }
        public Binding NonLazy() { Lazy = false; return this; }
        public Binding FromComponentInNewPrefab(GameObject prefab) { Prefab = prefab; Single = true; return this; }
    }

    public class DiContainer
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const BindingFlags NoWrap = BindingFlags.DoNotWrapExceptions;
        readonly Dictionary<Type, Binding> _bindings = new();
        readonly HashSet<Type> _making = new();
        readonly HashSet<object> _injected = new(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// A second Bind of the same type replaces the first here; Zenject keeps both bindings and
        /// makes Resolve fail on the ambiguity.
        /// </summary>
        Binding Add(Type t) { var b = new Binding { Type = t }; _bindings[t] = b; return b; }
        public Binding Bind<T>() => Add(typeof(T));
        public Binding BindInstance<T>(T instance) => Add(typeof(T)).FromInstance(instance);
        public Binding BindFactory<T, TFactory>() where TFactory : PlaceholderFactory<T> => Add(typeof(TFactory)).AsSingle();
        public Binding BindFactory<TParam, T, TFactory>() where TFactory : PlaceholderFactory<TParam, T> => Add(typeof(TFactory)).AsSingle();

        public T Resolve<T>() => (T)Resolve(typeof(T));
        public object Resolve(Type t)
        {
            if (t == typeof(DiContainer)) return this;
            // An unbound type throws InvalidOperationException in this stub, where Zenject throws
            // its own ZenjectException.
            if (!_bindings.TryGetValue(t, out var b)) throw new InvalidOperationException($"Zenject: no binding for {t.Name}");
            if (b.Fixed || b.Single && b.Instance != null) return b.Instance;
            if (!_making.Add(t)) throw new InvalidOperationException($"Zenject: circular dependency on {t.Name}");
            try
            {
                var o = Create(t, b.Args);
                if (b.Single) b.Instance = o;
                if (o is PlaceholderFactoryBase f) { f.Container = this; f.Prefab = b.Prefab; }
                Inject(o, b.Args);
                return o;
            }
            finally { _making.Remove(t); }
        }

        public T Instantiate<T>(params object[] args) { var o = Create(typeof(T), args); Inject(o, args); return (T)o; }

        object Create(Type t, object[] args)
        {
            var c = t.GetConstructors().OrderByDescending(x => x.GetParameters().Length).FirstOrDefault()
                ?? throw new InvalidOperationException($"Zenject: {t.Name} has no public constructor");
            return c.Invoke(NoWrap, null, Params(c.GetParameters().Select(p => p.ParameterType), args), null);
        }

        object[] Params(IEnumerable<Type> types, object[] args)
        {
            var used = new bool[args.Length];
            return types.Select(t =>
            {
                for (int i = 0; i < args.Length; i++)
                    if (!used[i] && t.IsInstanceOfType(args[i])) { used[i] = true; return args[i]; }
                return Resolve(t);
            }).ToArray();
        }

        public void Inject(object obj) => Inject(obj, new object[0]);

        internal void Inject(object obj, object[] args)
        {
            _injected.Add(obj);
            var chain = new List<Type>();
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(All).Where(f => f.IsDefined(typeof(InjectAttribute))))
                    f.SetValue(obj, Params(new[] { f.FieldType }, args)[0]);
                foreach (var p in t.GetProperties(All).Where(p => p.IsDefined(typeof(InjectAttribute))))
                    p.SetValue(obj, Params(new[] { p.PropertyType }, args)[0]);
            }
            foreach (var t in chain)
                foreach (var m in t.GetMethods(All).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    m.Invoke(obj, NoWrap, null, Params(m.GetParameters().Select(x => x.ParameterType), args), null);
        }

        internal void MakeNonLazy()
        {
            foreach (var b in _bindings.Values.ToList()) if (!b.Lazy) Resolve(b.Type);
        }

        internal void InjectOnce(IEnumerable<object> objs)
        {
            foreach (var o in _bindings.Values.Select(b => b.Instance).Where(o => o is not null).Concat(objs).ToList())
                if (!_injected.Contains(o)) Inject(o);
        }
    }
}
