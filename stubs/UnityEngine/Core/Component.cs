// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): components, enabled state, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _coreGameObject;
        internal bool _coreAwoken;
        internal bool _coreLive;
        internal bool _coreStarted;

        public GameObject gameObject
        {
            get { return _coreGameObject; }
        }

        public Transform transform
        {
            get { return _coreGameObject != null ? _coreGameObject._transform : null; }
        }

        public override string name
        {
            get { return _coreGameObject != null ? _coreGameObject.name : base.name; }
            set
            {
                if (_coreGameObject != null)
                {
                    _coreGameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return _coreGameObject.tag; }
            set { _coreGameObject.tag = value; }
        }

        internal virtual bool IsEnabledForLifecycle
        {
            get { return true; }
        }

        public bool CompareTag(string tag) { return _coreGameObject.CompareTag(tag); }

        public T GetComponent<T>() { return _coreGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _coreGameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return _coreGameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return _coreGameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _coreGameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return _coreGameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _coreGameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return _coreGameObject.GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return _coreGameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _coreGameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _coreGameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _coreGameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return _coreGameObject.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return _coreGameObject.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return _coreGameObject.GetComponentInParent(type, false); }
        public T[] GetComponentsInParent<T>() { return _coreGameObject.GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return _coreGameObject.GetComponentsInParent<T>(includeInactive); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return _coreGameObject.GetComponentsInParent(type, includeInactive); }

        internal override void DestroyNow()
        {
            Runtime.DestroyComponentNow(this);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (_coreGameObject != null)
                {
                    Runtime.Refresh(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _coreGameObject != null && _coreGameObject.activeInHierarchy; }
        }

        internal override bool IsEnabledForLifecycle
        {
            get { return _enabled; }
        }

        // Used by the prefab loader and Instantiate: sets the flag without running OnEnable/OnDisable.
        internal void SetEnabledSilently(bool value)
        {
            _enabled = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> _coreCoroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (_coreGameObject == null || !_coreGameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in _coreCoroutines.ToArray())
            {
                if (ReferenceEquals(c.Routine, routine))
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in _coreCoroutines.ToArray())
            {
                c.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            Scheduler.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
