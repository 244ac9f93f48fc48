// Stand-in for UnityEngine.EventSystems.RaycastResult / BaseRaycaster (Unity UI): UI hits and the modules that find them.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public int depth;
        public int index;
        public Vector2 screenPosition;

        public bool isValid => module != null && gameObject != null;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        private static readonly List<BaseRaycaster> _active = new List<BaseRaycaster>();

        // The enabled raycasters, destroyed ones dropped.
        internal static List<BaseRaycaster> Active
        {
            get
            {
                _active.RemoveAll(r => r == null);
                return _active;
            }
        }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected void OnEnable()
        {
            if (!_active.Contains(this))
            {
                _active.Add(this);
            }
        }

        protected void OnDisable()
        {
            _active.Remove(this);
        }
    }
}
