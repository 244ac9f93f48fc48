// Stand-in for SVGImporter.SVGRenderer (SVG Importer asset): a vector graphic drawn by the MeshRenderer beside it, tinted by its colour, with a sorting order.
using UnityEngine;

namespace SVGImporter
{
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SVGRenderer : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private int _sortingOrder;

        // The colour goes into the mesh's vertex colours, which the MeshRenderer draws with.
        public Color color
        {
            get { return _color; }
            set
            {
                _color = value;
                ApplyColor();
            }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set
            {
                _sortingOrder = value;
                MeshRenderer.sortingOrder = value;
            }
        }

        private MeshRenderer MeshRenderer
        {
            get
            {
                var meshRenderer = GetComponent<MeshRenderer>();
                return meshRenderer != null ? meshRenderer : gameObject.AddComponent<MeshRenderer>();
            }
        }

        private MeshFilter MeshFilter
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter != null ? filter : gameObject.AddComponent<MeshFilter>();
            }
        }

        private void Awake()
        {
            MeshRenderer.sortingOrder = _sortingOrder;
            ApplyColor();
        }

        private void ApplyColor()
        {
            var filter = MeshFilter;
            if (filter.sharedMesh == null)
            {
                return;
            }
            var mesh = filter.mesh;
            var colors = new Color[mesh.vertexCount];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = _color;
            }
            mesh.colors = colors;
        }
    }
}
