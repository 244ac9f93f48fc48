// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a viewport over a content rect, scrolled by normalized position.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private RectTransform _viewport;

        [NonSerialized] private readonly Vector3[] _corners = new Vector3[4];

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public RectTransform viewport
        {
            get { return _viewport; }
            set { _viewport = value; }
        }

        /// <summary>
        /// A plain stored value here: nothing moves the content by it and no drag or inertia sets
        /// it, while Unity's ScrollRect keeps moving the content by its velocity each frame while
        /// inertia is on.
        /// </summary>
        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        // Made by type alone, it gets the viewport and content children Unity's default scroll view has.
        protected void Awake()
        {
            if (_viewport == null)
            {
                _viewport = NewChild("Viewport", transform, Vector2.zero, Vector2.one, Vector2.zero);
            }
            if (_content == null)
            {
                _content = NewChild("Content", _viewport, new Vector2(0f, 1f), Vector2.one, new Vector2(0f, 300f));
            }
        }

        private static RectTransform NewChild(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta)
        {
            var rect = (RectTransform)new GameObject(name).transform;
            rect.SetParent(parent, false);
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.sizeDelta = sizeDelta;
            rect.pivot = new Vector2(0f, 1f);
            rect.anchoredPosition = Vector2.zero;
            return rect;
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        private RectTransform ViewRect => _viewport != null ? _viewport : (RectTransform)transform;

        // 0 = content's left/bottom edge at the view's, 1 = its right/top edge at the view's.
        private float GetNormalized(int axis)
        {
            if (_content == null)
            {
                return 0f;
            }
            Bounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize, axis);
            float hidden = contentSize - viewSize;
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (_content == null)
            {
                return;
            }
            Bounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize, axis);
            float hidden = contentSize - viewSize;
            float shift = viewMin - value * hidden - contentMin;
            if (Mathf.Abs(shift) < 0.01f)
            {
                return;
            }
            // The shift is in view space; move the content by it in its parent's space.
            var viewRect = ViewRect;
            Vector3 delta = Vector3.zero;
            delta[axis] = shift;
            Vector3 world = viewRect.TransformPoint(delta) - viewRect.TransformPoint(Vector3.zero);
            _content.position = _content.position + world;
        }

        private void Bounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize, int axis)
        {
            var viewRect = ViewRect;
            var view = viewRect.rect;
            viewMin = axis == 0 ? view.xMin : view.yMin;
            viewSize = axis == 0 ? view.width : view.height;
            _content.GetWorldCorners(_corners);
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (var corner in _corners)
            {
                float v = viewRect.InverseTransformPoint(corner)[axis];
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            contentMin = min;
            contentSize = max - min;
        }
    }
}
