/*
 * A signal carrying the AudioClip to play, fixed when the signal is created.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class OnPlayAudioClipSignal
    {
        public readonly AudioClip Clip;

        public OnPlayAudioClipSignal(AudioClip clip)
        {
            Clip = clip;
        }
    }
}
