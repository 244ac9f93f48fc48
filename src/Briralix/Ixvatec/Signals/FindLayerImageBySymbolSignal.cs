/*
 * Wraps one LayerSymbolItem in a read-only field that only the constructor sets.
 */
namespace Briralix.Ixvatec.Signals
{
    public class FindLayerImageBySymbolSignal
    {
        public readonly LayerSymbolItem SymbolItem;

        public FindLayerImageBySymbolSignal(LayerSymbolItem symbolItem)
        {
            SymbolItem = symbolItem;
        }
    }
}
