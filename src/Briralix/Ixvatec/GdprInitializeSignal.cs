/*
 * A signal with no data; InitializeManager loads the menu when it arrives.
 */
namespace Briralix.Ixvatec
{
    public class GdprInitializeSignal
    {
    }
}
