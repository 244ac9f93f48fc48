/*
 * Field-less signal class, distinguished from other signals by type alone.
 */
namespace Briralix.Ixvatec
{
    public class OtherActionSignal
    {
        public OtherActionSignal()
        {
        }
    }
}
