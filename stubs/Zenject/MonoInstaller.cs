// Stand-in for Zenject.MonoInstaller / MonoInstaller<T> (Zenject DI framework): a component whose InstallBindings fills a context's container.
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        internal void SetContainer(DiContainer container)
        {
            _container = container;
        }

        public abstract void InstallBindings();
    }

    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }
}
