// Stand-in for UnityEngine.Camera and CameraClearFlags (Unity engine): orthographic maths against the screen or target size, Camera.main, and a render that fills renderer bounds with their colour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    // Only the orthographic projection is worked out here (the game's cameras are orthographic).
    public class Camera : Behaviour
    {
        [SerializeField] private bool _orthographic = true;
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private Color _backgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private CameraClearFlags _clearFlags = CameraClearFlags.Skybox;
        [SerializeField] private int _cullingMask = -1;
        [SerializeField] private float _depth;
        [SerializeField] private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private RenderTexture _targetTexture;

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = EnabledCameras;
                // When no enabled camera is tagged MainCamera, this falls back to the first
                // enabled camera, where Unity returns null.
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        private static Camera[] EnabledCameras
        {
            get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c._depth).ToArray(); }
        }

        public bool orthographic
        {
            get { return _orthographic; }
            set { _orthographic = value; }
        }

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return _clearFlags; }
            set { _clearFlags = value; }
        }

        public int cullingMask
        {
            get { return _cullingMask; }
            set { _cullingMask = value; }
        }

        public float depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        // Viewport rectangle, 0..1 of the target.
        public Rect rect
        {
            get { return _rect; }
            set { _rect = value; }
        }

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        private int TargetWidth
        {
            get { return _targetTexture != null ? _targetTexture.width : Screen.width; }
        }

        private int TargetHeight
        {
            get { return _targetTexture != null ? _targetTexture.height : Screen.height; }
        }

        public Rect pixelRect
        {
            get
            {
                float x = Mathf.Clamp01(_rect.x);
                float y = Mathf.Clamp01(_rect.y);
                float w = Mathf.Clamp01(_rect.x + _rect.width) - x;
                float h = Mathf.Clamp01(_rect.y + _rect.height) - y;
                return new Rect(x * TargetWidth, y * TargetHeight, w * TargetWidth, h * TargetHeight);
            }
        }

        public int pixelWidth
        {
            get { return Mathf.RoundToInt(pixelRect.width); }
        }

        public int pixelHeight
        {
            get { return Mathf.RoundToInt(pixelRect.height); }
        }

        public float aspect
        {
            get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
        }

        // Viewport (0..1 across the camera's rect, z = distance along the view) to world and back.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // The orthographic projection is used even when orthographic is false, where Unity
            // would project a perspective camera through its field of view.
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * _orthographicSize * aspect,
                (position.y - 0.5f) * 2f * _orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * _orthographicSize * aspect) + 0.5f, local.y / (2f * _orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        // Fills the target texture (nothing without one): background colour, then each visible renderer on a
        // culled-in layer, lowest sorting order and farthest first, as its world bounds projected to pixels.
        public void Render()
        {
            RenderTexture target = _targetTexture;
            if (target == null)
            {
                // With no target texture, Unity would render to the screen instead.
                return;
            }
            target.Create();
            Rect area = pixelRect;
            int ax0 = Mathf.RoundToInt(area.xMin);
            int ay0 = Mathf.RoundToInt(area.yMin);
            int ax1 = Mathf.RoundToInt(area.xMax);
            int ay1 = Mathf.RoundToInt(area.yMax);
            // Skybox fills with the background colour here, where Unity draws the skybox.
            if (_clearFlags == CameraClearFlags.Skybox || _clearFlags == CameraClearFlags.SolidColor)
            {
                target.Fill(_backgroundColor, ax0, ay0, ax1, ay1, false);
            }

            Vector3 forward = transform.rotation * new Vector3(0f, 0f, 1f);
            List<Renderer> renderers = FindObjectsOfType<Renderer>()
                .Where(r => r.isVisible && (_cullingMask & (1 << r.gameObject.layer)) != 0 && r.RenderColor.HasValue)
                .OrderBy(r => r.sortingOrder)
                .ThenByDescending(r => Vector3.Dot(r.bounds.center - transform.position, forward))
                .ToList();
            // Unlike Unity, there is no depth test: each fill covers what is already there, so the
            // sort order alone decides which renderer shows where renderers overlap, and each one
            // appears as a solid rectangle rather than as its geometry.
            foreach (Renderer renderer in renderers)
            {
                Bounds b = renderer.bounds;
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? b.max.x : b.min.x, (i & 2) != 0 ? b.max.y : b.min.y, (i & 4) != 0 ? b.max.z : b.min.z);
                    Vector3 p = WorldToScreenPoint(corner);
                    minX = Math.Min(minX, p.x);
                    minY = Math.Min(minY, p.y);
                    maxX = Math.Max(maxX, p.x);
                    maxY = Math.Max(maxY, p.y);
                }
                target.Fill(renderer.RenderColor.Value,
                    Math.Max(ax0, Mathf.RoundToInt(minX)), Math.Max(ay0, Mathf.RoundToInt(minY)),
                    Math.Min(ax1, Mathf.RoundToInt(maxX)), Math.Min(ay1, Mathf.RoundToInt(maxY)), true);
            }
        }
    }
}
