/*
 * Empty signal type with no fields; only its type carries meaning.
 */
namespace Briralix.Ixvatec
{
    public class CompleteImageSignal
    {
        public CompleteImageSignal()
        {
        }
    }
}
