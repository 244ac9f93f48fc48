/*
 * A signal naming the AudioClip to stop; the clip is read-only after construction.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class OnStopAudioClipSignal
    {
        public readonly AudioClip Clip;

        public OnStopAudioClipSignal(AudioClip clip)
        {
            Clip = clip;
        }
    }
}
