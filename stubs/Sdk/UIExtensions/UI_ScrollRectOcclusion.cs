// Stand-in for UnityEngine.UI.Extensions.UI_ScrollRectOcclusion (Unity UI Extensions, as the game's copy extends it): items outside the view are deactivated.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public class UI_ScrollRectOcclusion : MonoBehaviour
    {
        private readonly List<RectTransform> _items = new List<RectTransform>();
        private readonly Vector3[] _corners = new Vector3[4];
        private bool _initialised;

        private ScrollRect Scroll => GetComponent<ScrollRect>();

        // Forgets the tracked items (the list is being rebuilt).
        public void ClearItems()
        {
            _items.Clear();
            _initialised = false;
        }

        // Turns the content's layout groups on (to lay out new items) or off (so hiding items does not move the rest).
        public void SetStatusGridComponents(bool status)
        {
            var scroll = Scroll;
            if (scroll == null || scroll.content == null)
            {
                return;
            }
            foreach (var layout in scroll.content.GetComponents<LayoutGroup>())
            {
                layout.enabled = status;
            }
        }

        // Tracks the content's children as laid out now, freezes the layout and hides what is out of view.
        public void ReInit()
        {
            var scroll = Scroll;
            _items.Clear();
            if (scroll == null || scroll.content == null)
            {
                return;
            }
            foreach (Transform child in scroll.content)
            {
                _items.Add((RectTransform)child);
            }
            SetStatusGridComponents(false);
            _initialised = true;
            UpdateVisibility();
        }

        // Fits the content's size (on the axes it is not stretched along) to the tracked items.
        public void UpdateContentSize()
        {
            var scroll = Scroll;
            if (scroll == null || scroll.content == null || _items.Count == 0)
            {
                return;
            }
            var content = scroll.content;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            foreach (var item in _items)
            {
                if (item == null)
                {
                    continue;
                }
                item.GetWorldCorners(_corners);
                foreach (var corner in _corners)
                {
                    Vector3 local = content.InverseTransformPoint(corner);
                    min = Vector2.Min(min, local);
                    max = Vector2.Max(max, local);
                }
            }
            if (min.x > max.x)
            {
                return;
            }
            Rect rect = content.rect;
            if (content.anchorMin.x == content.anchorMax.x)
            {
                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, content.pivot.x <= 0.5f ? max.x - rect.xMin : rect.xMax - min.x);
            }
            if (content.anchorMin.y == content.anchorMax.y)
            {
                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, content.pivot.y >= 0.5f ? rect.yMax - min.y : max.y - rect.yMin);
            }
        }

        private void LateUpdate()
        {
            if (_initialised)
            {
                UpdateVisibility();
            }
        }

        // An item stays active while its rect overlaps the view's; a view without area hides nothing.
        private void UpdateVisibility()
        {
            var scroll = Scroll;
            if (scroll == null)
            {
                return;
            }
            var view = scroll.viewport != null ? scroll.viewport : (RectTransform)scroll.transform;
            Rect viewRect = view.rect;
            if (viewRect.width <= 0f || viewRect.height <= 0f)
            {
                return;
            }
            _items.RemoveAll(item => item == null);
            foreach (var item in _items)
            {
                item.GetWorldCorners(_corners);
                Vector3 a = view.InverseTransformPoint(_corners[0]);
                Vector3 b = view.InverseTransformPoint(_corners[2]);
                bool visible = Mathf.Max(a.x, b.x) >= viewRect.xMin && Mathf.Min(a.x, b.x) <= viewRect.xMax
                    && Mathf.Max(a.y, b.y) >= viewRect.yMin && Mathf.Min(a.y, b.y) <= viewRect.yMax;
                if (item.gameObject.activeSelf != visible)
                {
                    item.gameObject.SetActive(visible);
                }
            }
        }
    }
}
