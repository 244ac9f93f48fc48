/*
 * Message carrying the key of the click audio clip to play.
 */
namespace Briralix.Ixvatec
{
    public class PlayClickAudioClipSignal
    {
        public readonly string AudioClipKey;

        public PlayClickAudioClipSignal(string audioClipKey)
        {
            AudioClipKey = audioClipKey;
        }
    }
}
