/*
 * Generic base for tweening a component value of type U, from the value captured at initialization
 * toward a serialized finish value, over _time seconds shaped by an animation curve. Subclasses
 * supply how the value is read, interpolated, applied and compared. Progress is a normalized time
 * value advanced each frame by a coroutine, which runs either on this object or on a supplied
 * MonoBehaviour. Play derives progress from the object's current value, so a tween resumes from
 * where the object really is. Stop ends the coroutine on whichever runner started it, and a
 * non-looping tween invokes its finish callback once when it ends.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Briralix
{
    public abstract class UITweener<T, U> : IUITweener where T : Component
    {
        [SerializeField] protected T _obj;

        [SerializeField] protected AnimationCurve _speedCurve = new AnimationCurve();
        [SerializeField] protected float _time = 1.0f;
        [SerializeField] protected bool _startOnAwake;

        [SerializeField] protected U _finishValue;
        [SerializeField] protected bool _loop;
        [SerializeField] protected bool _unclamped;
        [SerializeField] protected float _delay;
        [SerializeField] protected bool _reverseIgnoreDelay;

        protected bool _initialized;
        /// <summary>
        /// Normalized progress: 0 at the start value and 1 at the finish value. The last step of a
        /// tween can overshoot this range.
        /// </summary>
        protected float _currentTimeValue;
        protected Coroutine _currentCoroutine;

        protected U _startValue;
        protected U _currentStartValue;
        protected U _currentFinishValue;

        /// <summary>
        /// Runner of the current coroutine. Stop must use the same runner that started the
        /// coroutine.
        /// </summary>
        private MonoBehaviour _coroutineManager;

        private Action _finishCallback;
        public float Value => _currentTimeValue;
        public override bool Active => _currentCoroutine != null;

        public override float PlayTime
        {
            get => _time;
            set => _time = value;
        }

        public override float Delay
        {
            get => _delay;
            set => _delay = value;
        }

        protected virtual void Awake()
        {
            if (_obj == null)
            {
                // Without a target, the component disables itself and captures no values.
                enabled = false;
                return;
            }

            InitializeValues(true);
        }

        public override void InitializeValues(bool force = false)
        {
            if (!_initialized || force)
            {
                // The start value is captured from the object's current state, so when
                // initialization happens decides where the tween begins.
                _currentStartValue = _startValue = GetCurrentValue();
                _currentFinishValue = CheckFinishValue(_finishValue);
                // If start equals finish, the tween stays uninitialized, so OnTween does nothing
                // and later InitializeValues calls try to capture again.
                _initialized = !Equals(_currentStartValue, _currentFinishValue);
            }
        }

        protected virtual U CheckFinishValue(U finishValue)
        {
            return finishValue;
        }

        protected virtual void Start()
        {
            if (_startOnAwake)
            {
                Play(true);
            }
        }

        protected virtual void OnDisable()
        {
            if (Active)
            {
                Stop(true);
            }
        }

        protected virtual void NormalizeTime(ref float time)
        {
            time = Mathf.Clamp01(time);
        }

        protected virtual void CheckValue(ref float value)
        {
            if (!_unclamped)
            {
                value = Mathf.Clamp01(value);
            }
        }

        protected abstract U GetValue(float time);

        protected abstract float GetTimeValue();

        protected abstract U GetCurrentValue();

        protected abstract void OnTweenObj(float time);

        protected abstract bool Equals(U a, U b);

        public override void Play(bool forward = true, MonoBehaviour coroutineManager = null, Action callback = null)
        {
            // The old coroutine is stopped before the runner is replaced, so it is stopped on the
            // runner that started it.
            Stop();

            _coroutineManager = coroutineManager;

            _finishCallback = callback;

            // Forward tweens end at progress 1 and backward tweens end at 0, starting from
            // progress derived from the current value.
            _currentTimeValue = GetTimeValue();

            StartTween(forward, forward ? 1 : 0);
        }

        public virtual void Play(float time)
        {
            InitializeValues();

            _currentTimeValue = GetTimeValue();

            // Keeps the previous runner and callback. Example: progress 0.3 with target 0.8 runs
            // forward. A target equal to the progress runs backward and ends after one frame.
            var forward = time > _currentTimeValue;
            StartTween(forward, time);
        }

        public override void Stop(bool reset = false)
        {
            InitializeValues();

            if (Active)
            {
                if (_coroutineManager != null)
                {
                    _coroutineManager.StopCoroutine(_currentCoroutine);
                }
                else
                {
                    // With no runner stored, the coroutine was started on this object.
                    StopCoroutine(_currentCoroutine);
                }

                _currentCoroutine = null;
            }

            if (reset)
            {
                Reset();
            }
        }

        public override void Reset()
        {
            InitializeValues();

            // Reset applies the start value immediately by tweening at progress 0.
            _currentTimeValue = 0;
            OnTween(_currentTimeValue);
        }

        protected virtual void StartTween(bool forward, float finishTime)
        {
            Stop();

            if (_coroutineManager != null)
            {
                _currentCoroutine = _coroutineManager.StartCoroutine(TweenCoroutine(forward, finishTime));
            }
            else if (gameObject != null && this != null && gameObject.activeInHierarchy)
            {
                // On an inactive object no coroutine starts, so Active stays false and no callback
                // fires.
                _currentCoroutine = StartCoroutine(TweenCoroutine(forward, finishTime));
            }
        }

        protected virtual IEnumerator TweenCoroutine(bool forward, float finishTime)
        {
            if (float.IsNaN(_currentTimeValue))
            {
                _currentTimeValue = 0;
            }

            // One wait object is reused for the initial delay and for each loop delay.
            var expectant = new WaitForSeconds(_delay);
            // A backward play skips the delay only when _reverseIgnoreDelay is set.
            if (forward || !_reverseIgnoreDelay)
            {
                if (_delay > 0.001f)
                {
                    yield return expectant;
                }
            }

            while (true)
            {
                if (forward)
                {
                    // The step is scaled deltaTime / _time. With _time 2 at 60 fps, about 0.0083
                    // per frame, or roughly 120 frames. A time scale of 0 freezes the tween.
                    _currentTimeValue += Time.deltaTime / _time;
                }
                else
                {
                    _currentTimeValue -= Time.deltaTime / _time;
                }

                // The value is applied before the end check, so the final frame uses progress past
                // finishTime, clamped or not depending on the subclass.
                OnTween(_currentTimeValue);

                if (forward && _currentTimeValue > finishTime || !forward && _currentTimeValue < finishTime)
                {
                    if (_loop)
                    {
                        // A loop jumps back to one step past the beginning: near 0 going forward,
                        // and near 1 going backward whatever the finish time.
                        _currentTimeValue = forward ? Time.deltaTime / _time : 1 - Time.deltaTime / _time;
                        if (_delay > 0.001f)
                        {
                            yield return expectant;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                yield return null;
            }

            // Cleared before the callback runs, so the callback sees Active as false and can start
            // a new Play.
            _currentCoroutine = null;

            if (_finishCallback != null)
            {
                // The field is cleared before the call, so a callback passed to Play from inside
                // this callback survives.
                var callback = _finishCallback;
                _finishCallback = null;
                callback.SafeInvoke();
            }
        }

        public virtual void SetFinishValue(U value)
        {
            // Stops the tween, then recaptures the start value from the current state against the
            // new finish value.
            Stop();

            _finishValue = value;

            InitializeValues(true);
        }

        public virtual U GetFinishValue()
        {
            return _finishValue;
        }

        public override void OnTween(float time)
        {
            // Applies nothing while the target is missing or the tween is uninitialized.
            if (_obj != null && _initialized)
            {
                OnTweenObj(time);
            }
        }
    }
}
