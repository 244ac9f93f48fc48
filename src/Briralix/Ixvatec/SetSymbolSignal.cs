/*
 * Immutable signal that selects a symbol item and carries a checker callback plus an auto-select
 * flag, which the symbols panel reads when choosing a scroll pivot.
 */
using Newtonsoft.Json;
using Zenject;

namespace Briralix.Ixvatec
{
	public class SetSymbolSignal
	{
		public readonly LayerSymbolItem SymbolItem;
		public readonly System.Action<System.Action> CanUseChecker;
		public readonly bool AutoSelect;

		public SetSymbolSignal(LayerSymbolItem symbolItem, System.Action<System.Action> canUseChecker, bool autoSelect = true)
		{
			SymbolItem = symbolItem;
			CanUseChecker = canUseChecker;
			AutoSelect = autoSelect;
		}
	}
}
