// Stand-in for the Parallel class of an early parallel library that no package registry serves.
// It keeps the two members the project calls and hands both on to the framework's
// System.Threading.Tasks.Parallel, which does the real work.
using System;

namespace System.Threading
{
    public static class Parallel
    {
        // Runs the actions concurrently and returns when all of them have finished.
        public static void Do(params Action[] actions)
        {
            System.Threading.Tasks.Parallel.Invoke(actions);
        }

        // Runs body once for each index in [fromInclusive, toExclusive) and returns when all are done.
        public static void For(int fromInclusive, int toExclusive, Action<int> body)
        {
            System.Threading.Tasks.Parallel.For(fromInclusive, toExclusive, body);
        }
    }
}
