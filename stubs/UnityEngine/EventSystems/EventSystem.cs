// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current event system and its UI raycast.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        // The first enabled event system, as in Unity; null when the scene holds none.
        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Count > 0 ? _systems[0] : null;
            }
        }

        // Asks every enabled raycaster; the topmost hit comes first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var module in BaseRaycaster.Active.ToArray())
            {
                if (module.IsActive())
                {
                    module.Raycast(eventData, raycastResults);
                }
            }
            raycastResults.Sort((a, b) => a.depth != b.depth ? b.depth.CompareTo(a.depth) : a.index.CompareTo(b.index));
        }

        protected void OnEnable()
        {
            if (!_systems.Contains(this))
            {
                _systems.Add(this);
            }
        }

        protected void OnDisable()
        {
            _systems.Remove(this);
        }
    }
}
