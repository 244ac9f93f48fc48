// Stand-in for UnityEngine.Collider, BoxCollider, MeshCollider, Collider2D, BoxCollider2D, PolygonCollider2D (Unity engine): enabled state and world bounds from the transform and size/mesh/points.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        // World axis-aligned bounds; a bare collider takes its object's mesh, else a unit cube, under the transform.
        public Bounds bounds
        {
            // Bounds are computed whether or not the collider is enabled or its object is active,
            // unlike Unity, which gives empty bounds for a disabled collider or an inactive
            // object.
            get { return MeshFilter.WorldBounds(transform, LocalBounds); }
        }

        internal virtual Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }

        internal bool IsQueryable
        {
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override Bounds LocalBounds
        {
            get { return new Bounds(_center, _size); }
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh _sharedMesh;

        // Unset: the mesh of the object's MeshFilter, as Unity fills it in when the collider is added.
        public Mesh sharedMesh
        {
            get
            {
                if (_sharedMesh == null)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    return filter != null ? filter.sharedMesh : null;
                }
                return _sharedMesh;
            }
            set { _sharedMesh = value; }
        }

        internal override Bounds LocalBounds
        {
            get
            {
                Mesh mesh = sharedMesh;
                return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 _offset;

        public Vector2 offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        // World bounds in the XY plane (z of the transform, no depth).
        public Bounds bounds
        {
            get
            {
                Bounds world = MeshFilter.WorldBounds(transform, LocalBounds);
                Vector3 size = world.size;
                return new Bounds(new Vector3(world.center.x, world.center.y, transform.position.z), new Vector3(size.x, size.y, 0f));
            }
        }

        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(new Vector3(_offset.x, _offset.y, 0f), new Vector3(1f, 1f, 0f)); }
        }

        internal bool IsQueryable
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override Bounds LocalBounds
        {
            get { return new Bounds(new Vector3(offset.x, offset.y, 0f), new Vector3(_size.x, _size.y, 0f)); }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] _points = new Vector2[0];

        public Vector2[] points
        {
            get { return (Vector2[])_points.Clone(); }
            set { _points = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        internal override Bounds LocalBounds
        {
            get
            {
                if (_points.Length == 0)
                {
                    return new Bounds(new Vector3(offset.x, offset.y, 0f), Vector3.zero);
                }
                Bounds b = new Bounds(new Vector3(_points[0].x + offset.x, _points[0].y + offset.y, 0f), Vector3.zero);
                foreach (Vector2 p in _points)
                {
                    b.Encapsulate(new Vector3(p.x + offset.x, p.y + offset.y, 0f));
                }
                return b;
            }
        }
    }
}
