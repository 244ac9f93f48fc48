/*
 * Rewrites a RectTransform's layout values through LocalizationManager when Localize runs. Each
 * serialized toggle chooses whether anchors, anchored position, scale or pivot are changed. Each
 * current value is passed in and replaced by the returned one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Localization
{
    [RequireComponent(typeof(RectTransform))]
    public class UILocalizationPivot : UILocalizationAbstract
    {
        [SerializeField]
        private RectTransform _rect;

        [SerializeField]
        private bool _rectAnchor = true;

        [SerializeField]
        private bool _position = true;

        [SerializeField]
        private bool _scale = true;

        [SerializeField]
        private bool _pivot = true;

        protected override void Localize()
        {
            if (_rectAnchor)
            {
                _rect.anchorMin = LocalizationManager.GetRectAnchor(_rect.anchorMin);
                _rect.anchorMax = LocalizationManager.GetRectAnchor(_rect.anchorMax);
            }
            if (_position)
            {
                _rect.anchoredPosition = LocalizationManager.GetRectAnchoredPosition(_rect.anchoredPosition);
            }
            if (_scale)
            {
                _rect.localScale = LocalizationManager.GetRectScale(_rect.localScale);
            }
            if (_pivot)
            {
                // Pivot goes through the same anchor mapping as anchorMin and anchorMax, since all
                // three are normalized 0–1 coordinates.
                _rect.pivot = LocalizationManager.GetRectAnchor(_rect.pivot);
            }
        }
    }
}
