// Stand-in for UnityEngine.UI.LayoutGroup / GridLayoutGroup / LayoutRebuilder (Unity UI): children arranged in a grid, rebuilt when marked.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        private bool _dirty = true;
        private int _arrangedCount = -1;

        internal void SetDirty()
        {
            _dirty = true;
        }

        protected abstract void Arrange(List<RectTransform> children);

        protected void OnEnable()
        {
            _dirty = true;
        }

        // Unity rebuilds a dirty layout before drawing; a change in the number of children makes it dirty too.
        protected void LateUpdate()
        {
            var children = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    children.Add((RectTransform)child);
                }
            }
            if (_dirty || children.Count != _arrangedCount)
            {
                _dirty = false;
                _arrangedCount = children.Count;
                Arrange(children);
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 _cellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 _spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; SetDirty(); }
        }

        // Rows from the upper left, as many columns as fit the width (at least one).
        protected override void Arrange(List<RectTransform> children)
        {
            float width = rectTransform.rect.width;
            int columns = Mathf.Max(1, Mathf.FloorToInt((width + _spacing.x + 0.001f) / (_cellSize.x + _spacing.x)));
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                int column = i % columns;
                int row = i / columns;
                child.anchorMin = new Vector2(0f, 1f);
                child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = _cellSize;
                child.anchoredPosition = new Vector2(
                    column * (_cellSize.x + _spacing.x) + _cellSize.x * child.pivot.x,
                    -(row * (_cellSize.y + _spacing.y) + _cellSize.y * (1f - child.pivot.y)));
            }
        }

        private RectTransform rectTransform => (RectTransform)transform;
    }

    public static class LayoutRebuilder
    {
        // Marks the layouts in and under the rect; they are rebuilt at the end of the frame.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
            {
                return;
            }
            foreach (var group in rect.GetComponentsInChildren<LayoutGroup>(true))
            {
                group.SetDirty();
            }
        }
    }
}
