// Stand-in for VerticalScrollRectPaginator (a UI plugin component the game uses outside its own namespaces): pages stacked in a vertical ScrollRect, moved to by index.
using System;
using UnityEngine;
using UnityEngine.UI;

public class VerticalScrollRectPaginator : MonoBehaviour
{
    [SerializeField] private float _transitionSpeed = 7.5f;

    private int _currentPage = -1;
    private int _previousPage = -1;
    private bool _moving;

    // (new page, previous page), raised when the page changes.
    public event Action<int, int> onPageChange;

    private ScrollRect Scroll => GetComponent<ScrollRect>();

    private RectTransform Content
    {
        get
        {
            var scroll = Scroll;
            return scroll != null ? scroll.content : null;
        }
    }

    private RectTransform View
    {
        get
        {
            var scroll = Scroll;
            return scroll != null && scroll.viewport != null ? scroll.viewport : (RectTransform)transform;
        }
    }

    // Starts on the page nearest the view's centre.
    private void Start()
    {
        if (_currentPage >= 0 || Content == null || Content.childCount == 0)
        {
            return;
        }
        float best = float.MaxValue;
        for (int i = 0; i < Content.childCount; i++)
        {
            float distance = Mathf.Abs(Offset(i));
            if (distance < best)
            {
                best = distance;
                _currentPage = i;
            }
        }
    }

    public void ChangePage(int page)
    {
        int count = Content != null ? Content.childCount : 0;
        if (page < 0 || page >= count)
        {
            return;
        }
        int old = _currentPage;
        _moving = true;
        if (old == page)
        {
            return;
        }
        _previousPage = old;
        _currentPage = page;
        onPageChange?.Invoke(page, old);
    }

    // Back to the page shown before the last change.
    public void BackPoint()
    {
        if (_previousPage >= 0)
        {
            ChangePage(_previousPage);
        }
    }

    private void Update()
    {
        if (!_moving)
        {
            return;
        }
        var content = Content;
        if (content == null || _currentPage >= content.childCount)
        {
            _moving = false;
            return;
        }
        float offset = Offset(_currentPage);
        float step = Mathf.Abs(offset) > 0.25f ? offset * Mathf.Clamp01(_transitionSpeed * Time.deltaTime) : offset;
        _moving = step != offset;
        content.position = content.position + (View.TransformPoint(new Vector3(0f, step, 0f)) - View.TransformPoint(Vector3.zero));
    }

    // How far (in the view's space, vertically) the content must move to centre the page in the view.
    private float Offset(int page)
    {
        return CenterY(View) - CenterY((RectTransform)Content.GetChild(page));
    }

    private float CenterY(RectTransform rect)
    {
        var corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        return View.InverseTransformPoint((corners[0] + corners[2]) * 0.5f).y;
    }
}
