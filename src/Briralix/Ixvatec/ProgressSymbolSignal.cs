/*
 * Immutable signal that reports a progress value for one symbol item, with a manual flag that
 * defaults to false.
 */
using System;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class ProgressSymbolSignal
	{
		public readonly LayerSymbolItem SymbolItem;
		public readonly float Progress;
		public readonly bool Manual;

		public ProgressSymbolSignal(LayerSymbolItem symbolItem, float progress, bool manual = false)
		{
			SymbolItem = symbolItem;
			Progress = progress;
			Manual = manual;
		}
	}
}
