/*
 * An empty signal class; it carries nothing beyond its type.
 */
namespace Briralix.Ixvatec
{
    public class SyncStartSignal
    {
    }
}
