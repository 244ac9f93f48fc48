// Stand-in for Zenject's binding statements (Zenject DI framework): what a Bind...() call records and its fluent From/As/NonLazy binder.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    internal enum ProviderKind
    {
        New,
        Instance,
        NewComponentOnNewGameObject,
        ComponentInNewPrefabResource
    }

    // One Bind statement: its contract types share the provider (and, with AsSingle, the one instance).
    internal class Binding
    {
        public readonly List<Type> Contracts = new List<Type>();
        public Type Concrete;
        public ProviderKind Kind = ProviderKind.New;
        public object Instance;
        public string ResourcePath;
        public bool Single;
        public bool NonLazy;
        public bool HasCached;
        public object Cached;
        public bool Constructing;

        public string Describe()
        {
            return Concrete != null ? Concrete.Name : Contracts[0].Name;
        }
    }

    /// <summary>
    /// One binder type takes To, From, As and NonLazy in any order, even after one another;
    /// Zenject's binder types only allow them in their fluent order.
    /// </summary>
    public class FromBinder
    {
        private readonly Binding _binding;

        internal FromBinder(Binding binding)
        {
            _binding = binding;
        }

        public FromBinder To<TConcrete>()
        {
            _binding.Concrete = typeof(TConcrete);
            return this;
        }

        public FromBinder FromNew()
        {
            _binding.Kind = ProviderKind.New;
            return this;
        }

        public FromBinder FromInstance(object instance)
        {
            if (instance != null)
            {
                foreach (Type contract in _binding.Contracts)
                {
                    if (!contract.IsInstanceOfType(instance))
                    {
                        throw new ZenjectException("Instance of type '" + instance.GetType().Name
                            + "' cannot be bound to '" + contract.Name + "'.");
                    }
                }
                _binding.Concrete = instance.GetType();
            }
            _binding.Kind = ProviderKind.Instance;
            _binding.Instance = instance;
            return this;
        }

        public FromBinder FromNewComponentOnNewGameObject()
        {
            RequireComponentType("FromNewComponentOnNewGameObject");
            _binding.Kind = ProviderKind.NewComponentOnNewGameObject;
            return this;
        }

        public FromBinder FromComponentInNewPrefabResource(string resourcePath)
        {
            RequireComponentType("FromComponentInNewPrefabResource");
            _binding.Kind = ProviderKind.ComponentInNewPrefabResource;
            _binding.ResourcePath = resourcePath;
            return this;
        }

        public FromBinder AsSingle()
        {
            _binding.Single = true;
            return this;
        }

        public FromBinder AsTransient()
        {
            _binding.Single = false;
            return this;
        }

        /// <summary>
        /// Returns nothing, so no call chains after it; Zenject's NonLazy returns a binder that
        /// still allows IfNotBound.
        /// </summary>
        public void NonLazy()
        {
            _binding.NonLazy = true;
        }

        private void RequireComponentType(string method)
        {
            if (_binding.Concrete == null || !typeof(Component).IsAssignableFrom(_binding.Concrete))
            {
                throw new ZenjectException(method + " needs a Component type, got '" + _binding.Describe() + "'.");
            }
        }
    }
}
