/*
 * Carries one image id, set once by the constructor and read-only afterwards.
 */
namespace Briralix.Ixvatec
{
    public class ScreenshotImageUpdateSignal
    {
        public readonly string ImageId;

        public ScreenshotImageUpdateSignal(string imageId)
        {
            ImageId = imageId;
        }
    }
}
