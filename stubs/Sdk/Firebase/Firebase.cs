// Stand-in for the Firebase Unity SDK (Firebase.FirebaseApp, Firebase.Extensions, Firebase.Analytics): dependency check on a later frame, analytics calls recorded.
using System;
using System.Linq;
using System.Threading.Tasks;
using Stubs;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        // Play services are present on the device: the check answers Available on the next frame.
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            StubLog.Record("Firebase", "check and fix dependencies");
            var source = new TaskCompletionSource<DependencyStatus>();
            SdkFrames.After(1, () => source.SetResult(DependencyStatus.Available));
            return source.Task;
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        // The continuation runs in the frame loop (the main thread) on the frame after the task ends.
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => SdkFrames.After(1, () => Run(() => continuation(t), done)));
            return done.Task;
        }

        private static void Run(Action action, TaskCompletionSource<bool> done)
        {
            try
            {
                action();
                done.SetResult(true);
            }
            catch (Exception e)
            {
                done.SetException(e);
                throw;
            }
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        internal string Name { get; }
        internal string Value { get; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            StubLog.Record("Firebase", "event " + name);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            StubLog.Record("Firebase", "event " + name + " {" + string.Join(", ", parameters.Select(p => p.Name + "=" + p.Value)) + "}");
        }
    }
}
