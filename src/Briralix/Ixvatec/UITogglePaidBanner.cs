/*
 * Paid banner driven by a shared on/off status. Every toggler reports changes through
 * OnSetCurrentStatus, which pushes the status back to all togglers, plays the tweeners and moves
 * each scroll snap to page 1 when on or page 0 when off. The close callback is also attached to
 * the skip button, and activation resets the status to off.
 */
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    public class UITogglePaidBanner : UIPaidBanner
    {
        [SerializeField]
        protected Button _skipButton;
        [SerializeField]
        protected UIToggler[] _togglers;
        [SerializeField]
        protected UnityEngine.UI.Extensions.ScrollSnapBase[] _scrollSnaps;
        [SerializeField]
        protected IUITweener[] _tweeners;

        private bool _currentStatus;

        protected override void Awake()
        {
            base.Awake();
            foreach (var toggler in _togglers)
            {
                toggler.Initialize(false, _coroutineManager, OnSetCurrentStatus);
            }
            SetCloseCallback(LogCloseClick);
        }

        public override void SetCloseCallback(UnityEngine.Events.UnityAction callback)
        {
            base.SetCloseCallback(callback);
            // The skip button closes the banner the same way as the base close button.
            _skipButton.onClick.AddListener(callback);
        }

        protected virtual void LogCloseClick()
        {
            AnalyticsManager.LogSkipPaidBanner(gameObject.name);
        }

        public override string ActivateBanner(bool nonSubscriptions, CoroutineManager coroutineManager)
        {
            base.ActivateBanner(nonSubscriptions, coroutineManager);
            foreach (var toggler in _togglers)
            {
                toggler.SetCoroutineManager(_coroutineManager);
            }
            // _currentStatus starts false, so on first activation this does nothing; later it
            // resets a banner left in the on state.
            OnSetCurrentStatus(false);
            return gameObject.name;
        }

        protected virtual void OnSetCurrentStatus(bool status)
        {
            // Repeated statuses are ignored, so togglers, tweeners and snaps react only to an
            // actual change.
            if (_currentStatus == status)
            {
                return;
            }
            _currentStatus = status;
            foreach (var toggler in _togglers)
            {
                toggler.IsEnable = status;
            }

            foreach (var tweener in _tweeners)
            {
                tweener.Play(status, _coroutineManager);
            }

            foreach (var scrollSnap in _scrollSnaps)
            {
                scrollSnap.ChangePage(status ? 1 : 0);
            }
        }
    }
}
