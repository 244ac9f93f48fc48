/*
 * Keeps one action per key, compared with the key's default equality. Adding under an existing key
 * replaces the earlier action. OnClick runs the registered action for its key and does nothing for
 * an unknown key or a null action.
 */
using System;
using System.Collections.Generic;

namespace Briralix.Ixvatec
{
    public class BackButtonManager
    {
        private readonly Dictionary<object, Action> _actions = new Dictionary<object, Action>();

        public void AddAction(Action action, object key, int priority)
        {
            _actions[key] = action;
        }

        public void RemoveAction(object key)
        {
            _actions.Remove(key);
        }

        public bool HasAction(object key)
        {
            return _actions.ContainsKey(key);
        }

        public void OnClick(object key)
        {
            Action action;
            if (_actions.TryGetValue(key, out action))
            {
                action.SafeInvoke();
            }
        }
    }
}
