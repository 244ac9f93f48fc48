// Stand-in for Zenject.ZenjectException (Zenject DI framework): the error raised for bad bindings and missing dependencies.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }

        public ZenjectException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
