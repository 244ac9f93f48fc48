/*
 * Signal saying whether a window has opened (true) or closed (false).
 */
namespace Briralix.Ixvatec
{
    public class OnWindowSignal
    {
        public readonly bool Status;

        public OnWindowSignal(bool status)
        {
            Status = status;
        }
    }
}
