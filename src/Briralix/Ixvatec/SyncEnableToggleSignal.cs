/*
 * A signal that carries one bool, fixed when it is constructed.
 */
namespace Briralix.Ixvatec
{
    public class SyncEnableToggleSignal
    {
        public readonly bool Value;

        public SyncEnableToggleSignal(bool value)
        {
            Value = value;
        }
    }
}
