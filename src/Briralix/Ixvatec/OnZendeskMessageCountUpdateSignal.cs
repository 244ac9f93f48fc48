/*
 * Carries a message count as a read-only int for listeners.
 */
namespace Briralix.Ixvatec
{
    public class OnZendeskMessageCountUpdateSignal
    {
        public readonly int CountMessages;

        public OnZendeskMessageCountUpdateSignal(int countMessages)
        {
            CountMessages = countMessages;
        }
    }
}
