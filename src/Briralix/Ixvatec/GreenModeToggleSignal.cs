/*
 * A signal carrying the toggle's new boolean value, set once at construction.
 */
namespace Briralix.Ixvatec
{
    public class GreenModeToggleSignal
    {
        public readonly bool Value;

        public GreenModeToggleSignal(bool value)
        {
            Value = value;
        }
    }
}
