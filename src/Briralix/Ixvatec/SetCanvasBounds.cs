/*
 * Stretches each listed panel over the screen's safe area by turning the safe-area rectangle from
 * pixels into normalized anchors. Setup runs through Zenject's IInitializable, or from Start when
 * the flag is off.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class SetCanvasBounds : MonoBehaviour, IInitializable
	{
		[SerializeField]
		private List<RectTransform> panels;
		[SerializeField]
		private bool _useZenjectInitialize = true;

		private void Start()
        {
            if(!_useZenjectInitialize)
            {
				Initialize();
			}
        }

		public void Initialize()
		{
            if (panels.Count == 0)
            {
                return;
            }

			Rect safeArea = ScreenManager.GetSafeArea();
			ApplySafeArea(safeArea);
		}

		void ApplySafeArea(Rect area)
		{
			var anchorMin = area.position;
			var anchorMax = area.position + area.size;
			// Example: on a 1080x2400 screen, a safe area at y=100 with height 2200 gives
			// anchorMin.y = 100/2400 ≈ 0.042 and anchorMax.y = 2300/2400 ≈ 0.958.
			anchorMin.x /= Screen.width;
			anchorMin.y /= Screen.height;
			anchorMax.x /= Screen.width;
			anchorMax.y /= Screen.height;

			for (int i = 0; i < panels.Count; i++)
			{
				panels[i].anchorMin = anchorMin;
				panels[i].anchorMax = anchorMax;
			}
		}
	}
}
