/*
 * Signal naming the image whose progress changed; UIDeleteImageWindow fires it after a deletion.
 */
namespace Briralix.Ixvatec
{
    public class ProgressImageUpdateSignal
    {
        public readonly string ImageId;

        public ProgressImageUpdateSignal(string imageId)
        {
            ImageId = imageId;
        }
    }
}
