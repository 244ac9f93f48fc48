/*
 * The menu listens only after Zenject calls Initialize, while Awake wires the buttons. A drawn
 * reward stays in _boosters until a button applies it. Reward adds it to the stored booster
 * counts, saves, stamps the claim time, schedules the next day's reminder push and hides the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    // The daily bonus: when the reward time has passed since the last one (or when forced), CheckDailyRewardSignal shows
    // boosters drawn from the configured kinds ("item-count" pairs, the count times a drawn factor); a rewarded video doubles them.
    public class UIDailyRewardMenu : MonoBehaviour, IInitializable
    {
        [SerializeField] private Text _boostersText;
        [SerializeField] private Button _rewardButton;
        [SerializeField] private Button _doubleRewardButton;
        [SerializeField] private uint _doubleFactor = 2;

        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly AdsManager _adsManager;
        [Inject] private readonly SignalBus _signalBus;

        /// <summary>
        /// Set by OnCheckDailyReward; Reward reads it, so the buttons only work after the menu has
        /// been shown.
        /// </summary>
        private Dictionary<GameEnums.SymbolItems, uint> _boosters;

        public void Initialize()
        {
            _signalBus.Subscribe<CheckDailyRewardSignal>(OnCheckDailyReward);
        }

        private void Awake()
        {
            _rewardButton.onClick.AddListener(() => Reward(1));
            _doubleRewardButton.onClick.AddListener(OnDoubleRewardClick);
        }

        private void OnCheckDailyReward(CheckDailyRewardSignal signal)
        {
            // Configured minutes, local time: with 1440 and a last reward 1200 minutes ago, the
            // menu stays hidden; Force skips the check.
            if (!signal.Force && DateTime.Now - _runtimeGameConfig.UserData.LastDailyRewardTime < TimeSpan.FromMinutes(_gameConfig.GetDailyRewardTime()))
            {
                return;
            }

            // Unity's int Range excludes its max, hence +1: min 1 and max 3 draw 1, 2 or 3 kinds.
            var kinds = UnityEngine.Random.Range(_gameConfig.GetDailyRewardMinBoosters, _gameConfig.GetDailyRewardMaxBoosters + 1);
            // Ordering by a random value shuffles the pairs and Take keeps the first ones, or all
            // if fewer exist. Each count gets its own draw: value 5 times draw 2 gives 10.
            _boosters = _gameConfig.GetDailyRewardBoosters.OrderBy(b => UnityEngine.Random.value).Take(kinds).ToDictionary(b => b.Key,
                b => (uint)(b.Value * UnityEngine.Random.Range(_gameConfig.GetDailyRewardMinBoostersCount, _gameConfig.GetDailyRewardMaxBoostersCount + 1)));
            // One line per booster: the enum name, a space, the count.
            _boostersText.text = string.Join("\n", _boosters.Select(b => b.Key + " " + b.Value));
            gameObject.SetActive(true);
        }

        private void OnDoubleRewardClick()
        {
            AnalyticsManager.LogDailyRewardsDouble(_adsManager.CanBoosterRewardAd(), _doubleFactor);
            _adsManager.PlayDoubleDailyRewardAd(() => Reward(_doubleFactor));
        }

        private void Reward(uint factor)
        {
            foreach (var booster in _boosters)
            {
                // A booster not held yet leaves count at 0, so the sum starts from zero.
                _runtimeGameConfig.Boosters.TryGetValue(booster.Key, out var count);
                // E.g. 3 held plus 10 drawn times factor 2 gives 23.
                _runtimeGameConfig.Boosters[booster.Key] = count + booster.Value * factor;
            }

            _runtimeGameConfig.SaveMagicItems();
            AnalyticsManager.LogDailyRewards(_boosters.ToDictionary(b => b.Key.ToString(), b => (object)b.Value), factor);
            // The next eligibility counts from the claim, not from when the menu was shown.
            _runtimeGameConfig.UserData.LastDailyRewardTime = DateTime.Now;
            _runtimeGameConfig.SaveUserData();
            // Scheduled for tomorrow's local midnight plus the configured minutes, e.g. 600 gives
            // 10:00, whatever the claim time.
            LocalPushesManager.CreateNotification((int)GameEnums.NotificationType.DailyReward,
                DateTime.Today.AddDays(1).AddMinutes(_gameConfig.GetDailyRewardTimeNotification()),
                LocalizationManager.GetValue("daily_reward_push_title"), LocalizationManager.GetValue("daily_reward_push_text"),
                GameEnums.NotificationType.DailyReward);
            gameObject.SetActive(false);
        }
    }
}
