/*
 * A magic-item button that stays hidden and inert until the image's progress crosses a configured
 * threshold, then reveals itself and can offer an all-in dialog. Progress signals drive it: past
 * the threshold, for non-subscribers with enough progressed images, a pending flag starts a wait
 * coroutine that holds while banners or sharing zoom cover the screen, then opens a reward dialog;
 * in other cases DeclineReward reveals and enables the item. Selecting an enabled item with uses
 * asks for confirmation, and declining restores the previously set symbol. Stopping coloring hides
 * it again and resets the cover count.
 */
using System;
using System.Collections;
using Briralix.Flow;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIMagicAllInItem : UIMagicItem
    {
        [Inject] private readonly ViewerManager _viewerManager;
        [Inject] private readonly UIAllInDialog _allInDialog;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;

        /// <summary>
        /// Starts true, so no reward dialog is queued until a non-full viewer tween clears it while
        /// the item is hidden; the next qualifying progress signal sets it back to true, so each
        /// clear queues at most one dialog.
        /// </summary>
        private bool _showProgressDialog;
        /// <summary>
        /// True while the item is zero-sized and ignores selection and symbol changes;
        /// DeclineReward clears it, and a stop-coloring signal sets it again outside the tutorial.
        /// </summary>
        private bool _deactivate;
        private LayerSymbolItem _oldSymbolItem;
        /// <summary>
        /// Number of views currently covering the screen, raised and lowered by banner and
        /// sharing-zoom signals; the wait coroutine opens nothing until it is zero, so unbalanced
        /// signals would hold the dialog back.
        /// </summary>
        private int _coveringViews;
        private Coroutine _openDialogWaitCoroutine;

        protected override void Awake()
        {
            base.Awake();

            _showProgressDialog = true;
            _deactivate = true;

            // Zero size keeps the item invisible until DeclineReward scales it.
            _rectTransform.sizeDelta = Vector3.zero;
        }

        public override void SetSymbol(LayerSymbolItem symbol, int index, int count = 1)
        {
            base.SetSymbol(symbol, index, count);

            _signalBus.Subscribe<ProgressImageItemsSignal>(OnProgressImageSignal);
            // In the tutorial only progress signals are handled, which is why OnDestroy uses
            // TryUnsubscribe for handlers that may never have been added.
            if (!TutorialManager.Activate)
            {
                _signalBus.Subscribe<ContinueColoringImageSignal>(OnContinueColoringImage);
                _signalBus.Subscribe<ScrollBannerViewSignal>(OnAdsBannerView);
                _signalBus.Subscribe<OnSharingZoominSignal>(OnSharingZoomin);
                _signalBus.Subscribe<OnSharingZoomoutFinishedSignal>(OnSharingZoomoutFinished);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_signalBus != null && _symbol != null)
            {
                _signalBus.TryUnsubscribe<ProgressImageItemsSignal>(OnProgressImageSignal);
                _signalBus.TryUnsubscribe<ContinueColoringImageSignal>(OnContinueColoringImage);
                _signalBus.TryUnsubscribe<ScrollBannerViewSignal>(OnAdsBannerView);
                _signalBus.TryUnsubscribe<OnSharingZoominSignal>(OnSharingZoomin);
                _signalBus.TryUnsubscribe<OnSharingZoomoutFinishedSignal>(OnSharingZoomoutFinished);
            }
        }

        /// <summary>
        /// Hidden items ignore taps; any pending wait dialog is cancelled so it cannot open over
        /// the one shown here.
        /// </summary>
        protected override void SelectSymbol()
        {
            if (_deactivate)
            {
                return;
            }
            
            if (_openDialogWaitCoroutine != null)
            {
                _coroutineManager.StopCoroutine(_openDialogWaitCoroutine);
                _openDialogWaitCoroutine = null;
            }

            if (TutorialManager.Activate)
            {
                base.SelectSymbol();
                return;
            }
            if (CanUse)
            {
                base.SelectSymbol();
                OpenDialog(true);
                return;
            }

            // No uses left, so the base add flow runs instead of the confirmation.
            OnAddClick();
        }

        protected override void PlayViewerTween(PlayViewerTweenSignal signal)
        {
            base.PlayViewerTween(signal);
            
            if (_deactivate && !signal.Full)
            {
                _showProgressDialog = false;
            }
        }

        protected override void OnSetSymbol(LayerSymbolItem symbol)
        {
            // Any other non-null symbol is remembered even while hidden, so DeclineAllIn can send
            // the selection back to it.
            if (symbol != _symbol && symbol != null)
            {
                _oldSymbolItem = symbol;
            }

            if (_deactivate)
            {
                return;
            }

            base.OnSetSymbol(symbol);
        }

        protected virtual void OpenDialog(bool confirm)
        {
            if (confirm)
            {
                _allInDialog.Open(true, ConfirmAllIn, DeclineAllIn);
            }
            else
            {
                _coroutineManager.StartCoroutine(OpenDialogCoroutine());
            }
        }

        protected virtual IEnumerator OpenDialogCoroutine()
        {
            // One-second delay on top of the wait coroutine's own second before the reward offer
            // appears.
            yield return new WaitForSeconds(1f);
            _allInDialog.Open(false, ConfirmReward, DeclineReward);
        }

        /// <summary>
        /// Grants one use, asks to confirm using it, then reveals and enables the item whatever the
        /// answer.
        /// </summary>
        protected virtual void ConfirmReward()
        {
            CurrentCount++;
            
            OpenDialog(true);
            
            DeclineReward();
        }

        protected virtual void DeclineReward()
        {
            // Shows the item at the disabled size.
            OnScaleSymbolItem(_gameConfig.UISymbolDisabledSize, false, 10);

            _deactivate = false;
        }

        protected virtual void ConfirmAllIn()
        {
            _viewerManager.ClickAction(_symbol);
        }

        protected virtual void DeclineAllIn()
        {
            _signalBus.Fire(new SetSymbolSignal(_oldSymbolItem, CanUseChecker, false));
        }

        protected override void OnAddMagicItem(GameEnums.SymbolItems item, uint amount)
        {
            if (item == _magicItem)
            {
                // Added uses also reveal the item and ask for confirmation, except in the
                // tutorial.
                CurrentCount += amount;
                
                if (!TutorialManager.Activate)
                {
                    OpenDialog(true);
                    DeclineReward();
                    AnalyticsManager.LogBoosterItemAdd(RuntimeGameConfig.ImageItemKey,
                        _magicItem.ToString(), UISymbolItem.LastColor, CurrentCount, 1);
                }
            }
        }

        private void OnContinueColoringImage(ContinueColoringImageSignal signal)
        {
            if (!signal.Continue)
            {
                if (_openDialogWaitCoroutine != null)
                {
                    _coroutineManager.StopCoroutine(_openDialogWaitCoroutine);
                    _openDialogWaitCoroutine = null;
                }
                
                if (!TutorialManager.Activate)
                {
                    _deactivate = true;
                    _rectTransform.sizeDelta = Vector3.zero;
                    _coveringViews = 0;
                }
            }
        }

        private void OnProgressImageSignal(ProgressImageItemsSignal itemsSignal)
        {
            OnProgressImageSignal(itemsSignal.Progress);
        }

        /// <summary>
        /// Example: with an activate factor of 0.8, a progress of 0.9 after a partial tween starts
        /// the wait coroutine if more than two seconds have passed since level load; a later 1.0
        /// cancels it and closes the dialog. Below the factor nothing happens.
        /// </summary>
        private void OnProgressImageSignal(float progress)
        {
            if (progress >= _gameConfig.MagicAllInActivateFactor)
            {
                if (!TutorialManager.Activate && !_hasSubscription
                    && _runtimeGameConfig.ProgressImagesGlobal.Images != null
                    && _runtimeGameConfig.ProgressImagesGlobal.Images.Count > _gameConfig.GetImageBeforeShowHatWindow)
                {
                    if (!_showProgressDialog)
                    {
                        _showProgressDialog = true;

                        // A finished image (progress 1) or the first two seconds after level load
                        // queue nothing, yet the flag is still consumed.
                        if (progress < 1 && Time.timeSinceLevelLoad > 2 && _openDialogWaitCoroutine == null)
                        {
                            _openDialogWaitCoroutine = _coroutineManager.StartCoroutine(OpenDialogWaitCoroutine());
                        }
                    }
                    else if (progress >= 1)
                    {
                        if (_openDialogWaitCoroutine != null)
                        {
                            _coroutineManager.StopCoroutine(_openDialogWaitCoroutine);
                            _openDialogWaitCoroutine = null;
                        }
                        _allInDialog.Close();
                    }
                    
                    else if (_deactivate)
                    {
                        DeclineReward();
                    }
                }
                else
                {
                    // Tutorial, subscribers or too few progressed images skip the dialog and just
                    // reveal the item.
                    DeclineReward();
                }
            }
        }

        private void OnAdsBannerView(ScrollBannerViewSignal signal)
        {
            if (signal.Show)
            {
                _coveringViews++;
            }
            else
            {
                _coveringViews--;
            }
        }

        private void OnSharingZoomin()
        {
            _coveringViews++;
        }
        
        private void OnSharingZoomoutFinished()
        {
            _coveringViews--;
        }

        private IEnumerator OpenDialogWaitCoroutine()
        {
            yield return new WaitForSeconds(1f);
            
            yield return new WaitUntil(() => _coveringViews == 0);

            // Subscription is checked again because it may have changed during the wait; clearing
            // the handle afterwards lets a later crossing queue a new dialog.
            if (!_iapManager.HasSubscription())
            {
                OpenDialog(false);
            }
            _openDialogWaitCoroutine = null;
        }
    }
}
