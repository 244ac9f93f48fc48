/*
 * Signal that carries one callback, set in its constructor.
 */
using System;

namespace Briralix.Ixvatec
{
    public class UnlockMusicSignal
    {
        public readonly Action Callback;

        public UnlockMusicSignal(Action callback)
        {
            Callback = callback;
        }
    }
}
