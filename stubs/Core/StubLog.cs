// Stand-in support (no original): records of what the SDK/native stand-ins were asked to do.
using System;
using System.Collections.Generic;

namespace Stubs
{
    public static class StubLog
    {
        private static readonly object _lock = new object();
        private static readonly List<string> _lines = new List<string>();

        public static List<string> Lines
        {
            get
            {
                lock (_lock)
                {
                    return new List<string>(_lines);
                }
            }
        }

        public static void Record(string who, string what)
        {
            string line = "[" + who + "] " + what;
            lock (_lock)
            {
                _lines.Add(line);
            }
            Console.WriteLine(line);
        }

        public static void Clear()
        {
            lock (_lock)
            {
                _lines.Clear();
            }
        }
    }
}
