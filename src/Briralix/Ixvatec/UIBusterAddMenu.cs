/*
 * Offers a booster through rewarded ads. The first ad gives one unit and swaps in the
 * double-reward button; the double ad gives _doubleFactor units and closes the menu. Opening and
 * closing fire OnWindowSignal with true and false, so other code can track the open window. The
 * close callback runs only after at least one reward in the current opening.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIBusterAddMenu : MonoBehaviour
    {
        [SerializeField] private Button _rewardButton;
        [SerializeField] private Button _doubleRewardButton;
        [SerializeField] private Button _closeButton;
        /// <summary>
        /// Passed unchanged to the reward callback and to analytics; default 2.
        /// </summary>
        [SerializeField] private uint _doubleFactor = 2;

        [Inject] private readonly AdsManager _adsManager;
        [Inject] private readonly SignalBus _signalBus;

        private GameEnums.SymbolItems _item;
        private Action<uint> _rewardCallback;
        private Action _closeCallback;
        private bool _rewarded;

        private void Awake()
        {
            _rewardButton.onClick.AddListener(OnRewardClick);
            _doubleRewardButton.onClick.AddListener(OnDoubleRewardClick);
            _closeButton.onClick.AddListener(Close);
        }

        public void OpenBanner(GameEnums.SymbolItems item, Action<uint> rewardCallback, Action closeCallback)
        {
            _item = item;
            _rewardCallback = rewardCallback;
            _closeCallback = closeCallback;
            // Reset on each opening, so a reward from an earlier opening cannot trigger the close
            // callback.
            _rewarded = false;

            _rewardButton.gameObject.SetActive(true);
            // The double offer stays hidden until the first reward lands.
            _doubleRewardButton.gameObject.SetActive(false);
            gameObject.SetActive(true);
            _signalBus.Fire(new OnWindowSignal(true));
        }

        private void OnRewardClick()
        {
            AnalyticsManager.LogRewardedAdBooster(RuntimeGameConfig.ImageItemKey, _item.ToString(), UIActionItem.LastColor);
            // The reward and the button swap happen only inside the ad's completion callback.
            _adsManager.PlayBoosterRewardAd(() =>
            {
                _rewardCallback(1);
                _rewarded = true;
                _rewardButton.gameObject.SetActive(false);
                _doubleRewardButton.gameObject.SetActive(true);
            });
        }

        private void OnDoubleRewardClick()
        {
            AnalyticsManager.LogDoubleRewardedAdBooster(RuntimeGameConfig.ImageItemKey, _item.ToString(), UIActionItem.LastColor, _doubleFactor);
            _adsManager.PlayDoubleBoosterRewardAd(() =>
            {
                // The callback receives the factor itself, e.g. 2 with the default.
                _rewardCallback(_doubleFactor);
                // _rewarded is already true here, so Close runs the close callback.
                Close();
            });
        }

        private void Close()
        {
            gameObject.SetActive(false);
            _signalBus.Fire(new OnWindowSignal(false));
            // closed without a reward: the booster stays empty and is not selected
            if (_rewarded)
            {
                _closeCallback();
            }
        }
    }
}
