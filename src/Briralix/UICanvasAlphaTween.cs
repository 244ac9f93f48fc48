/*
 * Tweens a CanvasGroup's alpha between the current start and finish values along the speed curve,
 * and can tie interactivity to the fade. The obsolete _controlRaycasts flag is still read
 * alongside _manageRaycasts, so either flag enables that.
 */
using System;
using UnityEngine;

namespace Briralix
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UICanvasAlphaTween : UITweener<CanvasGroup, float>
    {
        [SerializeField] private bool _manageRaycasts;

        [SerializeField, Obsolete("Use _manageRaycasts"), HideInInspector]
        private bool _controlRaycasts;

        protected override void OnTweenObj(float time)
        {
            _obj.alpha = GetValue(time);
            CheckRaycasts();
        }

        protected override float GetTimeValue()
        {
            // Recovers normalized progress from the live alpha: fading from 0 to 1 with alpha at
            // 0.25 gives 1 - 0.75 / 1 = 0.25.
            return 1 - Mathf.Abs(GetCurrentValue() - _currentFinishValue) / Mathf.Abs(_currentStartValue - _currentFinishValue);
        }

        protected override float GetValue(float time)
        {
            return Mathf.Lerp(_currentStartValue, _currentFinishValue, _speedCurve.Evaluate(time));
        }

        protected override float GetCurrentValue()
        {
            return _obj != null ? _obj.alpha : 0;
        }

        public override void Reset()
        {
            base.Reset();

            CheckRaycasts();
        }

        protected virtual void CheckRaycasts()
        {
            if (_manageRaycasts || _controlRaycasts)
            {
                // Between 0.15 and 0.85 the previous raycast state is kept, so values partway
                // through a fade do not toggle it back and forth.
                if (_obj.alpha <= 0.15f)
                {
                    _obj.blocksRaycasts = _obj.interactable = false;
                }
                else if (_obj.alpha >= 0.85f)
                {
                    _obj.blocksRaycasts = _obj.interactable = true;
                }
            }
        }

        protected override bool Equals(float a, float b)
        {
            return Mathf.Abs(a - b) < 0.001f;
        }
    }
}
