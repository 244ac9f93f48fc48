/*
 * Cycles banners in a loop between this panel and its manager. Initialize activates the panel and
 * asks the manager for the first banner, which comes back through Show. Show moves the banner into
 * the container and, when more than one banner exists, starts a timer on the shared
 * CoroutineManager. When the timer ends, the manager is asked for the banner after the current
 * one, which again reaches Show.
 */
using System.Collections;
using UnityEngine;

namespace Briralix.Ixvatec
{
    /// <summary>Shows the top banners of a UITopBannersManager one at a time, each for its show duration.</summary>
    public class BannersPanel : MonoBehaviour
    {
        [SerializeField] private RectTransform _container;

        private UITopBannersManager _manager;
        private CoroutineManager _coroutineManager;
        private IBannerBase _current;
        private Coroutine _switchCoroutine;

        public void Initialize(UITopBannersManager manager, CoroutineManager coroutineManager)
        {
            _manager = manager;
            _coroutineManager = coroutineManager;
            gameObject.SetActive(true);
            _manager.LoadFirstBanner(Show);
        }

        private void Show(IBannerBase banner)
        {
            // The previous banner is released only when a different one replaces it, so a banner
            // shown again stays loaded.
            if (_current != null && _current != banner)
            {
                _manager.CanBeUnloaded(_current.Name);
            }

            _current = banner;
            banner.transform.SetParent(_container, false);
            banner.gameObject.SetActive(true);
            // Stopping the pending timer keeps a single switch timer running at any time.
            if (_switchCoroutine != null)
            {
                _coroutineManager.StopCoroutine(_switchCoroutine);
            }

            _switchCoroutine = _manager.BannersAmount > 1 ? _coroutineManager.StartCoroutine(SwitchCoroutine(banner.ShowDuration)) : null;
        }

        private IEnumerator SwitchCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Cleared before the next request so that Show does not stop a coroutine that is
            // already finishing.
            _switchCoroutine = null;
            _manager.LoadBannerNextBanner(_current.Name, Show);
        }
    }
}
