// Stand-in for UnityEngine.UI.Extensions.ScrollRectEnsureVisible (Unity UI Extensions, as the game's copy extends it): scrolls so an item sits at the preview pivot.
namespace UnityEngine.UI.Extensions
{
    public class ScrollRectEnsureVisible : MonoBehaviour
    {
        // Where in the view the item should come to rest.
        public RectTransform PreviewPivot;
        [SerializeField] private float _transitionSpeed = 10f;

        private Vector3 _target;
        private bool _moving;
        private bool _alongX;
        private bool _alongY;

        private ScrollRect Scroll
        {
            get
            {
                var scroll = GetComponent<ScrollRect>();
                return scroll != null ? scroll : GetComponentInParent<ScrollRect>();
            }
        }

        // Moves the content along the axes it scrolls on (those where it is larger than the view), at once or over frames.
        public void ScrollToItem(RectTransform item, bool smooth)
        {
            var scroll = Scroll;
            if (scroll == null || scroll.content == null || item == null)
            {
                return;
            }
            var view = scroll.viewport != null ? scroll.viewport : (RectTransform)scroll.transform;
            Vector3 anchor = PreviewPivot != null ? Center(PreviewPivot) : Center(view);
            Vector3 shift = view.InverseTransformPoint(anchor) - view.InverseTransformPoint(Center(item));
            _alongX = scroll.content.rect.width > view.rect.width;
            _alongY = scroll.content.rect.height > view.rect.height;
            shift = new Vector3(_alongX ? shift.x : 0f, _alongY ? shift.y : 0f, 0f);
            _target = scroll.content.position + (view.TransformPoint(shift) - view.TransformPoint(Vector3.zero));
            scroll.StopMovement();
            if (smooth)
            {
                _moving = true;
                return;
            }
            _moving = false;
            MoveTo(scroll, _target);
        }

        private void Update()
        {
            if (!_moving)
            {
                return;
            }
            var scroll = Scroll;
            if (scroll == null || scroll.content == null)
            {
                _moving = false;
                return;
            }
            Vector3 next = Vector3.Lerp(scroll.content.position, _target, Mathf.Clamp01(_transitionSpeed * Time.deltaTime));
            _moving = (next - _target).magnitude > 0.25f;
            MoveTo(scroll, _moving ? next : _target);
        }

        // Keeps the content within its scroll range, as a clamped ScrollRect does.
        private void MoveTo(ScrollRect scroll, Vector3 position)
        {
            scroll.content.position = position;
            if (_alongX)
            {
                scroll.horizontalNormalizedPosition = Mathf.Clamp01(scroll.horizontalNormalizedPosition);
            }
            if (_alongY)
            {
                scroll.verticalNormalizedPosition = Mathf.Clamp01(scroll.verticalNormalizedPosition);
            }
        }

        private static Vector3 Center(RectTransform rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return (corners[0] + corners[2]) * 0.5f;
        }
    }
}
