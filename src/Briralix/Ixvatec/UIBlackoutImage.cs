/*
 * Reference-counted overlay: each Activate needs a matching Deactivate, and both images hide only
 * when the count returns to zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    public class UIBlackoutImage : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private RawImage _rawImage;

        private int _activeCount;

        public void Activate()
        {
            _activeCount++;
            _image.gameObject.SetActive(true);
            _rawImage.gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            // Clamped at zero, so an extra Deactivate cannot make the count negative and delay
            // later hides.
            _activeCount = Mathf.Max(0, _activeCount - 1);
            if (_activeCount == 0)
            {
                _image.gameObject.SetActive(false);
                _rawImage.gameObject.SetActive(false);
            }
        }

        public void ActivateOnlyRaw()
        {
            _rawImage.gameObject.SetActive(true);
        }

        public void DeactivateOnlyRaw(bool force)
        {
            // Without force, the raw image stays while any full activation is still counted.
            if (force || _activeCount == 0)
            {
                _rawImage.gameObject.SetActive(false);
            }
        }
    }
}
