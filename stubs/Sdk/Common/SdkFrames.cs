// Stand-in support (no original): runs the SDK stand-ins' answers on later frames, as device SDKs answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
    public static class SdkFrames
    {
        private static readonly object _lock = new object();
        private static readonly List<KeyValuePair<long, Action>> _queue = new List<KeyValuePair<long, Action>>();
        private static long _frame;

        static SdkFrames()
        {
            Engine.OnFrame += Tick;
            Engine.OnReset += Clear;
        }

        // Runs the action on the frame that comes `frames` frames from now (at least the next one); thread-safe.
        public static void After(int frames, Action action)
        {
            lock (_lock)
            {
                _queue.Add(new KeyValuePair<long, Action>(_frame + Math.Max(1, frames), action));
            }
        }

        // Forgets every pending answer (Engine.Reset).
        private static void Clear()
        {
            lock (_lock)
            {
                _queue.Clear();
            }
        }

        private static void Tick()
        {
            var due = new List<Action>();
            lock (_lock)
            {
                _frame++;
                for (int i = 0; i < _queue.Count; i++)
                {
                    if (_queue[i].Key <= _frame)
                    {
                        due.Add(_queue[i].Value);
                        _queue.RemoveAt(i);
                        i--;
                    }
                }
            }
            foreach (var action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
