/*
 * An empty signal class with no data; only its type distinguishes it.
 */
namespace Briralix.Ixvatec
{
    public class SyncFinishSignal
    {
    }
}
