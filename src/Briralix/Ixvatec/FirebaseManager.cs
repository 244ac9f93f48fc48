/*
 * Initialize starts Firebase's asynchronous dependency check. On Unity's main thread it then sets
 * the static IsComplete to whether the status is Available and fires FirebaseInitializeSignal with
 * that result.
 */
using Firebase;
using Firebase.Extensions;
using Zenject;

namespace Briralix.Ixvatec
{
    public class FirebaseManager : IInitializable
    {
        [Inject] private readonly SignalBus _signalBus;

        public static bool IsComplete { get; private set; }

        public void Initialize()
        {
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
            {
                IsComplete = task.Result == DependencyStatus.Available;
                _signalBus.Fire(new FirebaseInitializeSignal(IsComplete));
            });
        }
    }
}
