// Stand-in for UnityEngine.Canvas / CanvasGroup (Unity UI): the screen-sized root of a UI tree and its group settings.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        private Camera _worldCamera;

        public Camera worldCamera
        {
            get { return _worldCamera; }
            set { _worldCamera = value; }
        }

        // A root canvas spans the screen, as Unity drives it.
        protected void Awake()
        {
            if (transform.parent == null)
            {
                ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            }
        }

        // The topmost canvas above (or at) this one.
        internal Canvas RootCanvas
        {
            get
            {
                var canvases = GetComponentsInParent<Canvas>();
                return canvases.Length > 0 ? canvases[canvases.Length - 1] : this;
            }
        }

        // Maps a world point of this canvas' tree to screen pixels through the root canvas' rectangle.
        internal Vector2 WorldToScreen(Vector3 world)
        {
            var root = (RectTransform)RootCanvas.transform;
            var rect = root.rect;
            if (rect.width <= 0f || rect.height <= 0f)
            {
                return world;
            }
            Vector3 local = root.InverseTransformPoint(world);
            return new Vector2((local.x - rect.xMin) / rect.width * Screen.width, (local.y - rect.yMin) / rect.height * Screen.height);
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return _blocksRaycasts; }
            set { _blocksRaycasts = value; }
        }
    }
}
