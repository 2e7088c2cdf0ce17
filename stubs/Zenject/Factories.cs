// Stand-in for Zenject (PlaceholderFactory, MonoInstaller, SceneContext): prefab copies injected before Awake.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Zenject
{
    public abstract class PlaceholderFactoryBase
    {
        internal DiContainer Container; internal GameObject Prefab;

        protected T Make<T>(params object[] args)
        {
            bool was = Prefab.activeSelf;
            Prefab.SetActive(false);
            var copy = Object.Instantiate(Prefab);
            Prefab.SetActive(was);
            foreach (var c in copy.GetComponentsInChildren<MonoBehaviour>(true)) Container.Inject(c, args);
            copy.SetActive(true);
            return copy.GetComponentInChildren<T>(true);
        }
    }

    public class PlaceholderFactory<T> : PlaceholderFactoryBase
    {
        public virtual T Create() => Make<T>();
    }

    public class PlaceholderFactory<TParam, T> : PlaceholderFactoryBase
    {
        public virtual T Create(TParam param) => Make<T>(param);
    }

    public class MonoInstaller : MonoBehaviour
    {
        internal DiContainer _container;
        protected DiContainer Container => _container;
        public virtual void InstallBindings() { }
    }

    [DefaultExecutionOrder(-10000)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new();
        public DiContainer Container { get; private set; }

        private void Awake()
        {
            var container = Container = new DiContainer();
            foreach (var i in Installers) { i._container = container; i.InstallBindings(); }
            container.InjectOnce(EngineHost.SceneObjects.ToList()
                .SelectMany(go => go.GetComponents<MonoBehaviour>()).Where(c => c is not SceneContext));
            container.MakeNonLazy();
        }
    }
}
