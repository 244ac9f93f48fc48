// Stand-in for UnityEngine.UI.Extensions.ScrollSnapBase (Unity UI Extensions): pages side by side in a ScrollRect, snapped to by index.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class ScrollSnapBase : MonoBehaviour
    {
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        [Serializable]
        public class SelectionChangeEndEvent : UnityEvent<int>
        {
        }

        public int StartingScreen;
        [SerializeField] private float _transitionSpeed = 7.5f;
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        private int _currentPage;
        private bool _pageChosen;
        private bool _moving;

        public int CurrentPage => _currentPage;

        // The pages: the children of the scroll rect's content (of this object when there is no scroll rect).
        public GameObject[] ChildObjects
        {
            get
            {
                var pages = new List<GameObject>();
                foreach (Transform child in Content)
                {
                    pages.Add(child.gameObject);
                }
                return pages.ToArray();
            }
        }

        private ScrollRect ScrollRect => GetComponent<ScrollRect>();

        private RectTransform Content
        {
            get
            {
                var scroll = ScrollRect;
                return scroll != null && scroll.content != null ? scroll.content : (RectTransform)transform;
            }
        }

        private RectTransform View
        {
            get
            {
                var scroll = ScrollRect;
                return scroll != null && scroll.viewport != null ? scroll.viewport : (RectTransform)transform;
            }
        }

        // Lays the pages out one view width apart and shows the starting one, unless a page was chosen already.
        private void Start()
        {
            float width = View.rect.width;
            var pages = ChildObjects;
            for (int i = 0; i < pages.Length; i++)
            {
                var page = (RectTransform)pages[i].transform;
                page.anchoredPosition = new Vector2(i * width, page.anchoredPosition.y);
            }
            if (!_pageChosen && pages.Length > 0)
            {
                _currentPage = Mathf.Clamp(StartingScreen, 0, pages.Length - 1);
                if (Content != (RectTransform)transform)
                {
                    Content.position = Target(_currentPage);
                }
            }
        }

        // Moves to the page (ignored when out of range); the change event fires now, the end event on arrival.
        public void ChangePage(int page)
        {
            if (page < 0 || page >= ChildObjects.Length)
            {
                return;
            }
            _pageChosen = true;
            int previous = _currentPage;
            _currentPage = page;
            _moving = true;
            if (previous != page)
            {
                OnSelectionPageChangedEvent.Invoke(page);
            }
        }

        private void Update()
        {
            if (!_moving)
            {
                return;
            }
            if (Content != (RectTransform)transform && _currentPage < Content.childCount)
            {
                Vector3 target = Target(_currentPage);
                Vector3 next = Vector3.Lerp(Content.position, target, Mathf.Clamp01(_transitionSpeed * Time.deltaTime));
                if ((next - target).magnitude > 0.25f)
                {
                    Content.position = next;
                    return;
                }
                Content.position = target;
            }
            _moving = false;
            OnSelectionChangeEndEvent.Invoke(_currentPage);
        }

        // The content position that puts the page's centre on the view's centre.
        private Vector3 Target(int page)
        {
            var child = (RectTransform)Content.GetChild(page);
            return Content.position + (Center(View) - Center(child));
        }

        private static Vector3 Center(RectTransform rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return (corners[0] + corners[2]) * 0.5f;
        }
    }
}
