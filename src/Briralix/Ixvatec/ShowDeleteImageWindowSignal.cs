/*
 * Carries the id of an image as a read-only string for its receiver.
 */
namespace Briralix.Ixvatec
{
    public class ShowDeleteImageWindowSignal
    {
        public readonly string ImageId;

        public ShowDeleteImageWindowSignal(string imageId)
        {
            ImageId = imageId;
        }
    }
}
