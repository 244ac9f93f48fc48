/*
 * Signal with no payload; sending an instance is the whole message.
 */
namespace Briralix.Ixvatec
{
    public class PlayResultSignal
    {
        public PlayResultSignal()
        {
        }
    }
}
