/*
 * Runs a dialog in one of two modes. A confirm panel shows when confirm is true and a reward panel
 * otherwise. Open stores both callbacks and fires OnWindowSignal(true). Either button closes the
 * dialog, firing OnWindowSignal(false), before anything runs. Decline runs the decline action.
 * Confirm either runs the confirm action directly or, in reward mode, asks the AdsManager to play
 * a booster reward ad.
 */
using System;
using Briralix.Ixvatec;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Flow
{
    public class UIAllInDialog : MonoBehaviour
    {
        [SerializeField] private GameObject _confirmPanel;
        [SerializeField] private GameObject _rewardPanel;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _declineButton;

        [Inject] private readonly AdsManager _adsManager;
        [Inject] private readonly SignalBus _signalBus;

        private bool _confirm;
        private Action _confirmAction;
        private Action _declineAction;

        private void Awake()
        {
            _confirmButton.onClick.AddListener(OnConfirm);
            _declineButton.onClick.AddListener(OnDecline);
        }

        public void Open(bool confirm, Action confirmAction, Action declineAction)
        {
            _confirm = confirm;
            _confirmAction = confirmAction;
            _declineAction = declineAction;

            _confirmPanel.SetActive(confirm);
            _rewardPanel.SetActive(!confirm);
            gameObject.SetActive(true);
            _signalBus.Fire(new OnWindowSignal(true));
        }

        public void Close()
        {
            // Only an active dialog closes and fires the signal, so a second Close sends no extra
            // false signal.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                _signalBus.Fire(new OnWindowSignal(false));
            }
        }

        private void OnConfirm()
        {
            var action = _confirmAction;
            Close();

            if (_confirm)
            {
                action();
            }
            else
            {
                // Reward mode gives the ad manager both callbacks; which one runs is up to it.
                _adsManager.PlayBoosterRewardAd(action, _declineAction);
            }
        }

        private void OnDecline()
        {
            var action = _declineAction;
            Close();
            action();
        }
    }
}
