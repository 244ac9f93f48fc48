/*
 * Carries the id of an image as a read-only string.
 */
namespace Briralix.Ixvatec
{
    public class OnDeleteImageSignal
    {
        public readonly string ImageId;

        public OnDeleteImageSignal(string imageId)
        {
            ImageId = imageId;
        }
    }
}
