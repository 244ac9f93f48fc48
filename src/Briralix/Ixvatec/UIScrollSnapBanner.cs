/*
 * Base for banners opened and closed through OpenBanner and CloseBanner; _isOpen makes repeat
 * calls do nothing. Opening shows the object, registers the close handler with the back-button
 * manager and raises OpenBannerAction. Closing removes that handler, raises CloseBannerAction and,
 * when _disableIfClose is set, hides the object. Initialize hides a banner that is not yet open.
 */
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    [RequireComponent(typeof(Canvas))]
    public abstract class UIScrollSnapBanner : UIBannerManager, IInitializable
    {
        [SerializeField] protected bool _disableIfClose = true;

        [Inject] protected readonly CoroutineManager _coroutineManager;

        protected GameEnums.BannerPlacements _placement;
        private bool _isOpen;

        public virtual void Initialize()
        {
            if (!_isOpen && _disableIfClose)
            {
                DisableWindow();
            }
        }

        public override void OpenBanner()
        {
            if (_isOpen)
            {
                return;
            }
            _isOpen = true;
            gameObject.SetActive(true);
            // The back button then runs OnCloseClick, so a subclass that overrides it also changes
            // what the back button does.
            _backButtonManager.AddAction(OnCloseClick, _backObject, 1);
            OpenBannerAction.SafeInvoke();
        }

        public override void CloseBanner()
        {
            if (!_isOpen)
            {
                return;
            }
            _isOpen = false;
            _backButtonManager.RemoveAction(_backObject);
            CloseBannerAction.SafeInvoke();
            if (_disableIfClose)
            {
                DisableWindow();
            }
        }

        public void DisableWindow()
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnOpenClick()
        {
            OpenBanner();
        }

        protected virtual void OnCloseClick()
        {
            CloseBanner();
        }
    }
}
