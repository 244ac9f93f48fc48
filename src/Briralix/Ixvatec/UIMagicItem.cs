/*
 * Keeps a stored count for one magic item and drives the button that spends it. Start reads the
 * count from RuntimeGameConfig and binds a symbol, and SetSymbol subscribes to use, add and
 * subscription signals. Selecting goes ahead when the item has stock or the player has a
 * subscription, and otherwise opens a purchase or reward menu. That menu fires AddMagicItemSignal,
 * which returns to OnAddMagicItem to raise the count. A use signal for this symbol lowers it.
 * After Start, count changes go through the CurrentCount setter, which shows and saves them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIMagicItem : UIActionItem
    {
        [SerializeField]
        protected GameEnums.SymbolItems _magicItem;

        /// <summary>
        /// Default multiplier for added items, replaced in SetSymbol when the config's
        /// rewarded-count map has an entry for this item.
        /// </summary>
        [SerializeField]
        protected uint _rewardedCount = 1;

        [SerializeField]
        protected bool _setSymbolAfterUsing;

        [SerializeField]
        protected Text _countText;

        [Inject]
        protected readonly UIBusterAddMenu _busterAddMenu;

        [Inject]
        protected readonly IAPManager _iapManager;

        [Inject]
        protected readonly AdsManager _adsManager;

        [Inject]
        protected readonly UIPaidBannerManager _paidBanner;

        protected uint _currentCount;
        /// <summary>
        /// Read in SetSymbol, read again when the add menu closes, and set to true by the
        /// subscription signal.
        /// </summary>
        protected bool _hasSubscription;

        public virtual uint CurrentCount
        {
            get => _currentCount;
            // Each assignment updates the label, writes the shared booster map and saves it, so
            // every single increment or decrement is saved.
            protected set
            {
                _currentCount = value;
                _countText.text = value.ToString();
                RuntimeGameConfig.Instance.Boosters[_magicItem] = value;
                RuntimeGameConfig.Instance.SaveMagicItems();
            }
        }

        /// <summary>
        /// With a count of 0 and no subscription this is false, so selection falls through to
        /// OnAddClick.
        /// </summary>
        protected virtual bool CanUse => CurrentCount > 0 || _hasSubscription;
        /// <summary>
        /// A subscriber keeps the count unless a tutorial is active, and a manual debug build never
        /// spends. For example, a count of 3 with a subscription and no tutorial stays at 3.
        /// </summary>
        protected virtual bool CanDecrement => CurrentCount > 0 && (!_hasSubscription || TutorialManager.Activate) && !DebugModeManager.isManualDebugBuild;

        protected virtual void Start()
        {
            _firstStart = false;
            // Writes the field directly, so nothing is saved at startup; an item with no stored
            // entry starts at 0.
            RuntimeGameConfig.Instance.Boosters.TryGetValue(_magicItem, out _currentCount);
            _countText.text = _currentCount.ToString();

            var symbol = new LayerSymbolItem
            {
                ItemType = _magicItem
            };

            SetSymbol(symbol, 0);
        }

        public override void SetSymbol(LayerSymbolItem symbol, int index, int count = 1)
        {
            _hasSubscription = _iapManager.HasSubscription();

            base.SetSymbol(symbol, index, count);

            _signalBus.Subscribe<UseSymbolSignal>(OnUseSymbol);
            _signalBus.Subscribe<AddMagicItemSignal>(OnAddMagicItem);
            _signalBus.Subscribe<OnBuySubscriptionSignal>(OnBuySubscription);

            var boostersCounts = _gameConfig.GetBoostersRewardedCount;

            if (boostersCounts.ContainsKey(_magicItem))
            {
                _rewardedCount = boostersCounts[_magicItem];
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_signalBus != null && _symbol != null)
            {
                _signalBus.TryUnsubscribe<UseSymbolSignal>(OnUseSymbol);
                _signalBus.TryUnsubscribe<AddMagicItemSignal>(OnAddMagicItem);
                _signalBus.TryUnsubscribe<OnBuySubscriptionSignal>(OnBuySubscription);
            }
        }

        protected override void SelectSymbol()
        {
            var needUse = true;

            // During a tutorial the tutorial manager decides whether the click counts; items not
            // listed are checked against Initialize.
            if (TutorialManager.Activate)
            {
                GameEnums.TutorialAction actionType = GameEnums.TutorialAction.Initialize;

                switch (_magicItem)
                {
                    case GameEnums.SymbolItems.MagicWand: actionType = GameEnums.TutorialAction.MagicWardSelect; break;
                    case GameEnums.SymbolItems.AllIn: actionType = GameEnums.TutorialAction.AllInSelect; break;
                    case GameEnums.SymbolItems.Hint: actionType = GameEnums.TutorialAction.UseHint; break;
                }

                needUse = _tutorialManager.CheckAction(actionType);
            }

            if (needUse)
            {
                if (CanUse)
                {
                    AudioManager.PlayOneShot(GameEnums.Sounds.Click);
                    base.SelectSymbol();
                }
                else
                {
                    // With nothing to spend, a click opens the add flow instead.
                    OnAddClick();
                }
            }
        }

        /// <summary>
        /// Applies the same stock-or-subscription gate to any other guarded action.
        /// </summary>
        protected override void CanUseChecker(Action action)
        {
            if (CanUse)
            {
                action();
            }
            else
            {
                OnAddClick();
            }
        }

        protected override void OnSetSymbol(LayerSymbolItem symbol)
        {
            // Other symbols always pass through, but this item's own symbol is applied only when
            // it can be used.
            if (!ReferenceEquals(symbol, _symbol) || CanUse)
            {
                base.OnSetSymbol(symbol);

                if (!TutorialManager.Activate && ReferenceEquals(symbol, _symbol))
                {
                    AnalyticsManager.LogBoosterItemSelect(
                        RuntimeGameConfig.ImageItemKey,
                        _magicItem.ToString(),
                        LastColor,
                        CurrentCount
                    );
                }
            }
        }

        protected virtual void OnAddMagicItem(AddMagicItemSignal signal)
        {
            OnAddMagicItem(signal.SymbolKey, signal.Count);
        }

        protected virtual void OnAddMagicItem(GameEnums.SymbolItems item, uint amount)
        {
            if (item == _magicItem)
            {
                // Outside a tutorial, an amount of 2 with _rewardedCount 3 adds 6; inside one, the
                // amount is added unscaled.
                CurrentCount += amount * (TutorialManager.Activate ? 1 : _rewardedCount);

                if (!TutorialManager.Activate)
                {
                    if (_symbol.AutoSelect)
                    {
                        SelectSymbol();
                    }

                    AnalyticsManager.LogBoosterItemAdd(
                        RuntimeGameConfig.ImageItemKey,
                        _magicItem.ToString(),
                        LastColor,
                        CurrentCount,
                        amount
                    );
                }
            }
        }

        protected virtual void OnAddClick()
        {
            if (!TutorialManager.Activate)
            {
                AudioManager.PlayOneShot(GameEnums.Sounds.ClickOff);

                // When no booster rewarded ad is available and the config enables the special
                // banner, the paid banner is shown instead of the add menu.
                if (!_adsManager.CanBoosterRewardAd() && _gameConfig.ShowSpecialBanner)
                {
                    _paidBanner.OpenBanner((result) =>
                    {
                        if (result && _symbol.AutoSelect)
                        {
                            SelectSymbol();
                        }
                    }, GameEnums.BannerPlacements.ChangeAppSpecial);
                }
                else
                {
                    _busterAddMenu.OpenBanner(
                        _symbol.ItemType,
                        (factor) =>
                        {
                            // Turns the menu's factor into a signal amount: 3 becomes 2, and 1 or
                            // less becomes 1. OnAddMagicItem then scales it, so 2 with
                            // _rewardedCount 3 outside a tutorial adds 6.
                            if (factor > 1)
                            {
                                factor--;
                            }
                            else
                            {
                                factor = 1;
                            }

                            _signalBus.Fire(new AddMagicItemSignal(_magicItem, factor));
                        },
                        () =>
                        {
                            // Reads the subscription again when the menu closes, so one bought
                            // there unlocks use at once.
                            _hasSubscription = _iapManager.HasSubscription();

                            if (_symbol.AutoSelect)
                            {
                                SelectSymbol();
                            }
                        }
                    );
                }
            }
        }

        protected virtual void OnUseSymbol(UseSymbolSignal signal)
        {
            OnUseSymbol(signal.SymbolItem);
        }

        protected virtual void OnUseSymbol(LayerSymbolItem symbol)
        {
            // Reacts only to its own symbol instance, not to other items that share the signal.
            if (ReferenceEquals(_symbol, symbol))
            {
                if (CanDecrement)
                {
                    CurrentCount--;
                }

                if (_setSymbolAfterUsing)
                {
                    SetSymbolAfterUsing();
                }

                // The use is logged even when the count was not lowered, such as for a subscriber.
                LogUsed();
            }
        }

        protected virtual void SetSymbolAfterUsing()
        {
            if (!TutorialManager.Activate)
            {
                // Calls the base methods directly, so it skips this class's CanUse gate and
                // tutorial check and re-selects the item even when the count has reached 0.
                base.OnSetSymbol(_symbol);
                base.SelectSymbol();
            }
        }

        protected virtual void LogUsed()
        {
            if (!TutorialManager.Activate)
            {
                AnalyticsManager.LogBoosterItemUse(
                    RuntimeGameConfig.ImageItemKey,
                    _magicItem.ToString(),
                    LastColor,
                    CurrentCount
                );
            }
        }

        protected virtual void OnBuySubscription()
        {
            // Sets the flag from the signal alone, without asking IAPManager.
            _hasSubscription = true;
        }
    }
}
