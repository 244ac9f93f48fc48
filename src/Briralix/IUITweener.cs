/*
 * Abstract base for UI tweens. Subclasses supply timing (PlayTime, Delay), playback in either
 * direction with an optional coroutine host and end callback, stopping, resetting, and the
 * per-time update in OnTween.
 */
using System;
using UnityEngine;

namespace Briralix
{
    public abstract class IUITweener : MonoBehaviour
    {
        public abstract bool Active { get; }

        public abstract float PlayTime { get; set; }

        public abstract float Delay { get; set; }

        public abstract void InitializeValues(bool force = false);

        public abstract void Play(bool forward = true, MonoBehaviour coroutineManager = null, Action callback = null);

        public abstract void Stop(bool reset = false);

        public abstract void Reset();

        public abstract void OnTween(float time);
    }
}
