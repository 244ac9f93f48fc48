/*
 * Carries a symbol item key and an unsigned count as a read-only payload.
 */
namespace Briralix.Ixvatec
{
    public class AddMagicItemSignal
    {
        public readonly GameEnums.SymbolItems SymbolKey;
        public readonly uint Count;

        public AddMagicItemSignal(GameEnums.SymbolItems symbolKey, uint count)
        {
            SymbolKey = symbolKey;
            Count = count;
        }
    }
}
