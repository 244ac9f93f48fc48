// Stand-in for UnityEngine.Renderer and MeshRenderer (Unity engine): enabled, shared/instance materials, sorting, world bounds, the colour a camera render fills.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _materials = new Material[0];
        [SerializeField] private int _sortingOrder;
        [NonSerialized] private bool _instanced;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isVisible
        {
            // Only enabled and active are checked, whereas Unity's isVisible is true only when
            // some camera renders the object.
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set { _sortingOrder = value; }
        }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
                _instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set
            {
                _materials = value != null ? (Material[])value.Clone() : new Material[0];
                _instanced = false;
            }
        }

        // Unity hands out copies owned by this renderer on first access.
        public Material material
        {
            get
            {
                MakeInstances();
                return _materials.Length > 0 ? _materials[0] : null;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                MakeInstances();
                return (Material[])_materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private void MakeInstances()
        {
            if (_instanced)
            {
                return;
            }
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i] != null)
                {
                    _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                }
            }
            _instanced = true;
        }

        // World bounds: the local bounds moved and scaled by the transform.
        public Bounds bounds
        {
            get { return MeshFilter.WorldBounds(transform, LocalBounds); }
        }

        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }

        // The colour a camera render fills the bounds with: the material's colour (null: nothing drawn).
        internal virtual Color? RenderColor
        {
            get
            {
                Material m = sharedMaterial;
                return m != null ? m.color : (Color?)null;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        private Mesh SharedMesh
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
        }

        internal override Bounds LocalBounds
        {
            get
            {
                Mesh mesh = SharedMesh;
                return mesh != null ? mesh.bounds : base.LocalBounds;
            }
        }

        // Material colour tinted by the mesh's vertex colour, as the game's vertex-colour shaders draw it.
        internal override Color? RenderColor
        {
            get
            {
                Color? color = base.RenderColor;
                Mesh mesh = SharedMesh;
                if (color.HasValue && mesh != null)
                {
                    Color[] colors = mesh.colors;
                    if (colors.Length > 0)
                    {
                        return color.Value * colors[0];
                    }
                }
                return color;
            }
        }
    }
}
