// Stand-in for UnityEngine.UI.GraphicRaycaster / CanvasScaler (Unity UI): the hit test of a canvas' graphics; the scaler marker.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [NonSerialized] private readonly Vector3[] _corners = new Vector3[4];

        // Hits each active raycast target drawn by this canvas whose screen rectangle holds the pointer;
        // depth is the drawing order (later drawn = on top).
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isActiveAndEnabled)
            {
                return;
            }
            var graphics = canvas.GetComponentsInChildren<Graphic>();
            for (int depth = 0; depth < graphics.Length; depth++)
            {
                var graphic = graphics[depth];
                if (!graphic.IsActive() || !graphic.raycastTarget || graphic.canvas != canvas || !BlocksRaycasts(graphic.transform))
                {
                    continue;
                }
                if (Contains(canvas, graphic.rectTransform, eventData.position))
                {
                    resultAppendList.Add(new RaycastResult
                    {
                        gameObject = graphic.gameObject,
                        module = this,
                        depth = depth,
                        index = resultAppendList.Count,
                        screenPosition = eventData.position,
                    });
                }
            }
        }

        /// <summary>
        /// The hit area is the screen bounding box of the four corners, so a rotated graphic also
        /// answers in the gaps around it; Unity tests the rotated rectangle itself.
        /// </summary>
        private bool Contains(Canvas canvas, RectTransform rect, Vector2 screen)
        {
            rect.GetWorldCorners(_corners);
            Vector2 min = canvas.WorldToScreen(_corners[0]);
            Vector2 max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector2 p = canvas.WorldToScreen(_corners[i]);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            return screen.x >= min.x && screen.x <= max.x && screen.y >= min.y && screen.y <= max.y;
        }

        private static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public class CanvasScaler : UIBehaviour
    {
    }
}
