/*
 * Tweens an Image's colour from start to finish through the speed curve, and measures colours as
 * straight-line distance across RGBA.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralix
{
    [RequireComponent(typeof(Image))]
    public class UIImageColorTween : UITweener<Image, Color>
    {
        protected override void OnTweenObj(float time)
        {
            _obj.color = GetValue(time);
        }

        protected override float GetTimeValue()
        {
            // Progress is the share of the start-to-finish distance already covered: a colour
            // halfway in distance gives 0.5.
            return 1 - ColorDistance(GetCurrentValue(), _currentFinishValue) / ColorDistance(_currentStartValue, _currentFinishValue);
        }

        protected override Color GetValue(float time)
        {
            // Unclamped mode lets curve values outside 0 to 1 overshoot the two colours.
            return _unclamped
                ? Color.LerpUnclamped(_currentStartValue, _currentFinishValue, _speedCurve.Evaluate(time))
                : Color.Lerp(_currentStartValue, _currentFinishValue, _speedCurve.Evaluate(time));
        }

        protected override Color GetCurrentValue()
        {
            return _obj.color;
        }

        protected override bool Equals(Color a, Color b)
        {
            return ColorDistance(a, b) < 0.001f;
        }

        private static float ColorDistance(Color a, Color b)
        {
            var d = a - b;
            return Mathf.Sqrt(d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a);
        }
    }
}
