/*
 * A signal carrying an image's id as a string, set once.
 */
namespace Briralix.Ixvatec
{
    public class OnUIImageEnableSignal
    {
        public readonly string ImageId;

        public OnUIImageEnableSignal(string imageId)
        {
            ImageId = imageId;
        }
    }
}
