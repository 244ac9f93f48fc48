/*
 * Tweens a RectTransform's anchoredPosition between start and finish along the speed curve,
 * optionally letting curve values outside 0 to 1 overshoot.
 */
using UnityEngine;

namespace Briralix
{
    public class UIRectTransformTweenPosition : UIRectTransformTween<Vector2>
    {
        protected override void OnTweenObj(float time)
        {
            _obj.anchoredPosition = GetValue(time);
        }

        protected override float GetTimeValue()
        {
            // Progress is based on distance: from (0,0) to (100,0), a current position of (25,0)
            // gives 1 - 75 / 100 = 0.25.
            return 1 - Vector2.Distance(GetCurrentValue(), _currentFinishValue) / Vector2.Distance(_currentStartValue, _currentFinishValue);
        }

        protected override Vector2 GetValue(float time)
        {
            return _unclamped
                ? Vector2.LerpUnclamped(_currentStartValue, _currentFinishValue, _speedCurve.Evaluate(time))
                : Vector2.Lerp(_currentStartValue, _currentFinishValue, _speedCurve.Evaluate(time));
        }

        protected override Vector2 GetCurrentValue()
        {
            return _obj.anchoredPosition;
        }

        protected override bool Equals(Vector2 a, Vector2 b)
        {
            // Positions within 0.001 units of each other count as equal.
            return Vector2.Distance(a, b) < 0.001f;
        }
    }
}
