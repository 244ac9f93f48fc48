// Stand-in for UnityEngine.UI.Graphic / MaskableGraphic (Unity UI): a drawn UI element with a colour, hit by UI raycasts.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return _raycastTarget; }
            set { _raycastTarget = value; }
        }

        public RectTransform rectTransform => (RectTransform)transform;

        // The nearest canvas above, which draws this graphic.
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    // Concrete here (abstract in Unity) so that a serialized field of this type can be filled with a component.
    public class MaskableGraphic : Graphic
    {
    }
}
