// Stand-in for Zenject.SignalBus and signal declarations (Zenject DI framework): typed publish/subscribe per container.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    // One declared signal type in one container: the subscriptions of every bus that sees it.
    internal class SignalDeclaration
    {
        public readonly Type SignalType;
        public readonly List<SignalSubscription> Subscriptions = new List<SignalSubscription>();
        public bool OptionalSubscriber;

        public SignalDeclaration(Type signalType)
        {
            SignalType = signalType;
        }
    }

    internal class SignalSubscription
    {
        public SignalBus Owner;
        public SignalDeclaration Declaration;
        public Delegate Callback;
        public Action<object> Invoke;
        public bool Removed;
    }

    // Returned by DiContainer.DeclareSignal<T>().
    public class SignalDeclarationBinder
    {
        private readonly SignalDeclaration _declaration;

        internal SignalDeclarationBinder(SignalDeclaration declaration)
        {
            _declaration = declaration;
        }

        public SignalDeclarationBinder OptionalSubscriber()
        {
            _declaration.OptionalSubscriber = true;
            return this;
        }
    }

    public class SignalBus
    {
        private readonly SignalBus _parent;
        private readonly Dictionary<Type, SignalDeclaration> _declarations = new Dictionary<Type, SignalDeclaration>();
        private readonly List<SignalSubscription> _subscriptions = new List<SignalSubscription>();

        internal SignalBus(SignalBus parent)
        {
            _parent = parent;
        }

        internal SignalDeclaration Declare(Type signalType)
        {
            if (_declarations.ContainsKey(signalType))
            {
                throw new ZenjectException("Signal '" + signalType.Name + "' is declared twice in the same container.");
            }
            SignalDeclaration declaration = new SignalDeclaration(signalType);
            _declarations.Add(signalType, declaration);
            return declaration;
        }

        // A bus sees its own declarations, then its parents'.
        private SignalDeclaration Find(Type signalType)
        {
            for (SignalBus bus = this; bus != null; bus = bus._parent)
            {
                SignalDeclaration declaration;
                if (bus._declarations.TryGetValue(signalType, out declaration))
                {
                    return declaration;
                }
            }
            return null;
        }

        private SignalDeclaration Get(Type signalType, string action)
        {
            SignalDeclaration declaration = Find(signalType);
            if (declaration == null)
            {
                throw new ZenjectException("Tried to " + action + " undeclared signal '" + signalType.Name
                    + "'. Declare it with Container.DeclareSignal<" + signalType.Name + ">().");
            }
            return declaration;
        }

        public void Fire<TSignal>()
        {
            Raise(Get(typeof(TSignal), "fire"), NewSignal(typeof(TSignal)));
        }

        public void Fire<TSignal>(TSignal signal)
        {
            Type type = signal == null ? typeof(TSignal) : signal.GetType();
            Raise(Get(type, "fire"), signal);
        }

        public void TryFire<TSignal>()
        {
            SignalDeclaration declaration = Find(typeof(TSignal));
            if (declaration != null)
            {
                Raise(declaration, NewSignal(typeof(TSignal)));
            }
        }

        public void TryFire<TSignal>(TSignal signal)
        {
            SignalDeclaration declaration = Find(signal == null ? typeof(TSignal) : signal.GetType());
            if (declaration != null)
            {
                Raise(declaration, signal);
            }
        }

        public void Subscribe<TSignal>(Action callback)
        {
            if (callback == null)
            {
                throw new ZenjectException("Null callback subscribed to signal '" + typeof(TSignal).Name + "'.");
            }
            Add(typeof(TSignal), callback, s => callback());
        }

        public void Subscribe<TSignal>(Action<TSignal> callback)
        {
            if (callback == null)
            {
                throw new ZenjectException("Null callback subscribed to signal '" + typeof(TSignal).Name + "'.");
            }
            Add(typeof(TSignal), callback, s => callback((TSignal)s));
        }

        public void Unsubscribe<TSignal>(Action callback)
        {
            Remove(typeof(TSignal), callback, true);
        }

        public void Unsubscribe<TSignal>(Action<TSignal> callback)
        {
            Remove(typeof(TSignal), callback, true);
        }

        public void TryUnsubscribe<TSignal>(Action callback)
        {
            Remove(typeof(TSignal), callback, false);
        }

        public void TryUnsubscribe<TSignal>(Action<TSignal> callback)
        {
            Remove(typeof(TSignal), callback, false);
        }

        private void Add(Type signalType, Delegate callback, Action<object> invoke)
        {
            SignalDeclaration declaration = Get(signalType, "subscribe to");
            // A repeated Subscribe with the same delegate on the same bus is ignored in this stub,
            // unlike Zenject, whose SignalBus asserts against subscribing the same callback twice
            // to one signal.
            if (FindOwn(declaration, callback) != null)
            {
                return; // the same callback twice on one bus stays one subscription
            }
            SignalSubscription subscription = new SignalSubscription
            {
                Owner = this,
                Declaration = declaration,
                Callback = callback,
                Invoke = invoke
            };
            declaration.Subscriptions.Add(subscription);
            _subscriptions.Add(subscription);
        }

        private void Remove(Type signalType, Delegate callback, bool throwIfMissing)
        {
            SignalDeclaration declaration = Find(signalType);
            SignalSubscription subscription = declaration == null ? null : FindOwn(declaration, callback);
            if (subscription == null)
            {
                if (throwIfMissing)
                {
                    throw new ZenjectException("Called Unsubscribe for signal '" + signalType.Name
                        + "' but found no such subscription on this SignalBus.");
                }
                return;
            }
            Drop(subscription);
        }

        private SignalSubscription FindOwn(SignalDeclaration declaration, Delegate callback)
        {
            foreach (SignalSubscription s in declaration.Subscriptions)
            {
                if (s.Owner == this && Equals(s.Callback, callback))
                {
                    return s;
                }
            }
            return null;
        }

        private void Drop(SignalSubscription subscription)
        {
            subscription.Removed = true;
            subscription.Declaration.Subscriptions.Remove(subscription);
            _subscriptions.Remove(subscription);
        }

        private static void Raise(SignalDeclaration declaration, object signal)
        {
            if (declaration.Subscriptions.Count == 0)
            {
                if (!declaration.OptionalSubscriber)
                {
                    Debug.LogWarning("Fired signal '" + declaration.SignalType.Name + "' but no subscriptions found.");
                }
                return;
            }
            foreach (SignalSubscription s in declaration.Subscriptions.ToArray())
            {
                if (!s.Removed)
                {
                    s.Invoke(signal);
                }
            }
        }

        private static object NewSignal(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        // Drops every subscription made through this bus (its context is going away).
        internal void DisposeSubscriptions()
        {
            foreach (SignalSubscription s in _subscriptions.ToArray())
            {
                Drop(s);
            }
        }
    }
}
