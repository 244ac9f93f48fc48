/*
 * A signal with no fields; firing it is the whole message.
 */
namespace Briralix.Ixvatec
{
    public class ActivateLibraryScrollRectSignal
    {
    }
}
