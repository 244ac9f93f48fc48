// Stand-in for Zenject.ZenjectBinding (Zenject DI framework): a scene component that exposes other scene components to its SceneContext.
using UnityEngine;

namespace Zenject
{
    public class ZenjectBinding : MonoBehaviour
    {
        public enum BindTypes
        {
            Self,
            AllInterfaces,
            AllInterfacesAndSelf
        }

        [SerializeField] private Component[] _components;
        [SerializeField] private BindTypes _bindType = BindTypes.AllInterfacesAndSelf;

        public Component[] Components
        {
            get { return _components; }
            set { _components = value; }
        }

        public BindTypes BindType
        {
            get { return _bindType; }
            set { _bindType = value; }
        }

        // Binds each listed component in the container FromInstance (one statement per component, so AsSingle).
        internal void Install(DiContainer container)
        {
            if (_components == null)
            {
                return;
            }
            foreach (Component component in _components)
            {
                if (component == null)
                {
                    continue;
                }
                System.Type type = component.GetType();
                FromBinder binder = _bindType == BindTypes.Self ? container.Bind(type)
                    : _bindType == BindTypes.AllInterfaces ? container.BindInterfacesTo(type)
                    : container.BindInterfacesAndSelfTo(type);
                binder.FromInstance(component).AsSingle();
            }
        }
    }
}
