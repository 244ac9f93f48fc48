/*
 * Declares three immutable signal payloads: a symbol to use with a manual flag, an image item with
 * its click position and a delay, and a camera zoom coefficient with a force flag.
 */
using Newtonsoft.Json;
using Briralix.Ixvatec;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class UseSymbolSignal
	{
		public readonly LayerSymbolItem SymbolItem;
		public readonly bool Manual;

		/// <summary>
		/// MagicController fires this with only the hint item, so Manual stays false for hint use.
		/// </summary>
		public UseSymbolSignal(LayerSymbolItem symbolItem, bool manual = false)
		{
			SymbolItem = symbolItem;
			Manual = manual;
		}
	}

	public class ActionLayerImageSignal
	{
		public readonly Vector3 ClickPosition;
		public readonly LayerImageItem ImageItem;
		public readonly float Delay;

		public ActionLayerImageSignal(LayerImageItem imageItem, Vector3 clickPosition, float delay = 0f)
		{
			ImageItem = imageItem;
			ClickPosition = clickPosition;
			Delay = delay;
		}
	}

	public class CameraZoomSignal
	{
		public readonly float ZoomCoef;
		public readonly bool Force;

		public CameraZoomSignal(float zoomCoef, bool force)
		{
			ZoomCoef = zoomCoef;
			Force = force;
		}
	}
}
