/*
 * A signal telling whether Firebase's dependency check found the dependencies available.
 */
namespace Briralix.Ixvatec
{
    public class FirebaseInitializeSignal
    {
        public readonly bool IsComplete;

        public FirebaseInitializeSignal(bool isComplete)
        {
            IsComplete = isComplete;
        }
    }
}
