using System;
using System.Linq;
using UnityEngine.Purchasing;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// The game's side of the store (Unity IAP): offers the subscription products named by GameEnums.PaymentKeys (the
    /// keys of the server's PaidItems), buys and restores them, keeps the user's purchases in
    /// RuntimeGameConfig.Subscriptions and answers whether a subscription is active.
    /// </summary>
    public class IAPManager : IStoreListener, IInitializable
    {
        #region Static vars & methods

        private static IAPManager _instance;

        /// <summary>The one manager; it exists before the installers inject it.</summary>
        public static IAPManager Instance
        {
            get => _instance ?? (_instance = new IAPManager());
        }

        /// <summary>Asks the store to restore the user's purchases (a restored subscription ends as a successful purchase).</summary>
        public static void RestorePurchases()
        {
            Instance.Restore();
        }

        private static bool TryGetKey(Product product, out GameEnums.PaymentKeys key)
        {
            key = GameEnums.PaymentKeys.none;
            if (product == null || product.definition == null || string.IsNullOrEmpty(product.definition.id) ||
                !Enum.TryParse(product.definition.id, false, out key) || key.ToString() != product.definition.id)
            {
                key = GameEnums.PaymentKeys.none;
            }

            return key != GameEnums.PaymentKeys.none;
        }

        private static bool IsOwnedSubscription(Product product)
        {
            GameEnums.PaymentKeys key;
            return product.hasReceipt && !string.IsNullOrEmpty(product.receipt) &&
                   product.definition.type == ProductType.Subscription && TryGetKey(product, out key);
        }

        /// <summary>
        /// How long one confirmation of the store keeps a saved purchase active when the store cannot be asked (a start
        /// without connection): the product's first period, from its id (a 3-day trial, a week, a month).
        /// </summary>
        private static TimeSpan GetPeriod(GameEnums.PaymentKeys key)
        {
            string name = key.ToString();
            if (name.Contains("month"))
            {
                return TimeSpan.FromDays(30);
            }

            if (name.EndsWith("_3d"))
            {
                return TimeSpan.FromDays(3);
            }

            return TimeSpan.FromDays(7);
        }

        private static DateTime ToUtc(DateTime time)
        {
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
        }

        /// <summary>A saved purchase is active from its timestamp for Time seconds; a clock set before the timestamp ends it.</summary>
        private static bool IsActive(UserDataModel.SubscriptionModel purchase, DateTime utcNow)
        {
            if (purchase == null || double.IsNaN(purchase.Time) || purchase.Time <= 0)
            {
                return false;
            }

            TimeSpan elapsed = utcNow - ToUtc(purchase.Timestamp);
            return elapsed >= TimeSpan.Zero && elapsed.TotalSeconds < purchase.Time;
        }

        #endregion

        #region Inspector

        [Inject] private readonly SignalBus _signalBus;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;

        #endregion

        #region Private Fields

        private IStoreController _storeController;
        private IExtensionProvider _extensions;
        private bool _initializing;
        private GameEnums.PaymentKeys _pendingProduct = GameEnums.PaymentKeys.none;
        private bool _restoring;
        private int _restoredCount;
#if UNITY_WEBGL
        private bool _purchasingCancelled;
#endif

        private RuntimeGameConfig Config
        {
            get => _runtimeGameConfig ?? RuntimeGameConfig.Instance;
        }

        private IAPManager()
        {
        }

        #endregion

        #region Main Methods

        /// <summary>True once the store answered with its products.</summary>
        public bool Initialized
        {
            get => _storeController != null;
        }

        public void Initialize()
        {
            if (Initialized)
            {
                // A later scene's banners learn the store's data that came before they existed.
                OnIapInitialize(true);
                return;
            }

            InitializePurchasing();
        }

        /// <summary>Tells the store the products and waits for its answer (IAPInitializeSignal).</summary>
        private void InitializePurchasing()
        {
            if (Initialized || _initializing)
            {
                return;
            }

            _initializing = true;
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (GameEnums.PaymentKeys key in Enum.GetValues(typeof(GameEnums.PaymentKeys)))
            {
                if (key != GameEnums.PaymentKeys.none)
                {
                    builder.AddProduct(key.ToString(), ProductType.Subscription);
                }
            }

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>Tells the banners that the store's data (or the paid items they show) changed.</summary>
        public void OnIapInitialize(bool status)
        {
            FireSignal(new IAPInitializeSignal(status));
        }

        /// <summary>The store's title and price of a product; null while the store has not answered or does not sell it.</summary>
        public ProductMetadata GetProductInfo(GameEnums.PaymentKeys key)
        {
            if (!Initialized || key == GameEnums.PaymentKeys.none)
            {
                return null;
            }

            Product product = _storeController.products.WithID(key.ToString());
            return product != null && product.availableToPurchase ? product.metadata : null;
        }

        /// <summary>
        /// True while the user owns an active subscription: the store's receipts once it answered, before that (or when
        /// it cannot be reached) the purchases it confirmed earlier, each for its period.
        /// </summary>
        public bool HasSubscription()
        {
            if (Initialized)
            {
                return _storeController.products.all.Any(IsOwnedSubscription);
            }

            RuntimeGameConfig config = Config;
            if (config == null)
            {
                return false;
            }

            DateTime utcNow = DateTime.UtcNow;
            return config.Subscriptions.Values.Any(purchase => IsActive(purchase, utcNow));
        }

        /// <summary>True when the user never had a subscription (the free-trial offers are for them).</summary>
        public bool NonSubscriptions()
        {
            if (Initialized && _storeController.products.all.Any(IsOwnedSubscription))
            {
                return false;
            }

            RuntimeGameConfig config = Config;
            return config == null || config.Subscriptions.Count == 0;
        }

        /// <summary>Asks the store to buy a product; the answer comes as OnBuySubscriptionSuccessful/Error/CancelSignal.</summary>
        public void BuyProduct(GameEnums.PaymentKeys key)
        {
#if UNITY_WEBGL
            if (_purchasingCancelled)
            {
                DebugManager.LogWarningFormat("IAPManager: purchasing is off, {0} not bought", key);
                return;
            }
#endif
            if (_pendingProduct != GameEnums.PaymentKeys.none)
            {
                DebugManager.LogWarningFormat("IAPManager: {0} is being bought, {1} not started", _pendingProduct, key);
                return;
            }

            if (!Initialized)
            {
                DebugManager.LogWarningFormat("IAPManager: the store is not ready, {0} not bought", key);
                InitializePurchasing();
                OnPurchaseError(key);
                return;
            }

            Product product = key == GameEnums.PaymentKeys.none ? null : _storeController.products.WithID(key.ToString());
            if (product == null || !product.availableToPurchase)
            {
                DebugManager.LogWarningFormat("IAPManager: the store does not sell {0}", key);
                OnPurchaseError(key);
                return;
            }

            DebugManager.LogFormat("IAPManager: buying {0}", key);
            _pendingProduct = key;
            _storeController.InitiatePurchase(product);
        }

#if UNITY_WEBGL
        /// <summary>Turns purchasing off (true) or on again (false).</summary>
        public void CancelPurchasing(bool cancel)
        {
            _purchasingCancelled = cancel;
        }
#endif

        private void Restore()
        {
            if (!Initialized)
            {
                DebugManager.LogWarning("IAPManager: the store is not ready, nothing restored");
                InitializePurchasing();
                return;
            }

            if (_restoring)
            {
                return;
            }

#if UNITY_ANDROID
            IGooglePlayStoreExtensions store = _extensions.GetExtension<IGooglePlayStoreExtensions>();
#else
            IAppleExtensions store = _extensions.GetExtension<IAppleExtensions>();
#endif
            if (store == null)
            {
                DebugManager.LogWarning("IAPManager: the store cannot restore purchases");
                return;
            }

            _restoring = true;
            _restoredCount = 0;
            store.RestoreTransactions(OnTransactionsRestored);
        }

        private void OnTransactionsRestored(bool success)
        {
            _restoring = false;
            DebugManager.LogFormat("IAPManager: restore {0}, {1} purchases restored", success ? "finished" : "failed", _restoredCount);
            if (_restoredCount > 0)
            {
                _restoredCount = 0;
                FireSignal(new OnBuySubscriptionSuccessfulSignal());
            }
        }

        /// <summary>Keeps a purchase the store confirmed now, active for the product's period.</summary>
        private void RecordPurchase(GameEnums.PaymentKeys key)
        {
            RuntimeGameConfig config = Config;
            if (config == null || !RuntimeGameConfig.IsInitialized)
            {
                // The user's data is not loaded yet: saving now would write over it. The store's receipt still counts.
                return;
            }

            config.Subscriptions[key] = new UserDataModel.SubscriptionModel
            {
                Timestamp = DateTime.UtcNow,
                Time = GetPeriod(key).TotalSeconds
            };
            config.SaveUserData(true);
        }

        /// <summary>Brings the saved purchases in line with the store's receipts: owned ones renewed, lapsed ones ended now.</summary>
        private void SyncSavedPurchases()
        {
            RuntimeGameConfig config = Config;
            if (config == null || !RuntimeGameConfig.IsInitialized)
            {
                return;
            }

            DateTime utcNow = DateTime.UtcNow;
            bool changed = false;
            foreach (Product product in _storeController.products.all)
            {
                GameEnums.PaymentKeys key;
                if (!TryGetKey(product, out key))
                {
                    continue;
                }

                UserDataModel.SubscriptionModel purchase;
                config.Subscriptions.TryGetValue(key, out purchase);
                if (IsOwnedSubscription(product))
                {
                    config.Subscriptions[key] = new UserDataModel.SubscriptionModel
                    {
                        Timestamp = utcNow,
                        Time = GetPeriod(key).TotalSeconds
                    };
                    changed = true;
                }
                else if (IsActive(purchase, utcNow))
                {
                    purchase.Time = (utcNow - ToUtc(purchase.Timestamp)).TotalSeconds;
                    changed = true;
                }
            }

            if (changed)
            {
                config.SaveUserData(true);
            }
        }

        private void FireSignal<TSignal>(TSignal signal)
        {
            if (_signalBus == null)
            {
                DebugManager.LogWarningFormat("IAPManager: not injected yet, {0} not fired", typeof(TSignal).Name);
                return;
            }

            _signalBus.Fire(signal);
        }

        private void OnPurchaseError(GameEnums.PaymentKeys key)
        {
            AnalyticsManager.LogSubscrFail(key.ToString());
            FireSignal(new OnBuySubscriptionErrorSignal());
        }

        #endregion

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _initializing = false;
            _storeController = controller;
            _extensions = extensions;
            DebugManager.LogFormat("IAPManager: the store is ready with {0} products", controller.products.all.Length);
            SyncSavedPurchases();
            OnIapInitialize(true);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _initializing = false;
            DebugManager.LogWarningFormat("IAPManager: the store failed to initialise: {0}", error);
            OnIapInitialize(false);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            GameEnums.PaymentKeys key;
            if (!TryGetKey(product, out key))
            {
                DebugManager.LogWarningFormat("IAPManager: purchase of an unknown product {0}",
                    product != null && product.definition != null ? product.definition.id : "null");
                return PurchaseProcessingResult.Complete;
            }

            bool requested = key == _pendingProduct;
            if (requested)
            {
                _pendingProduct = GameEnums.PaymentKeys.none;
            }

            if (!product.hasReceipt || string.IsNullOrEmpty(product.receipt))
            {
                // No proof of payment: nothing is granted.
                DebugManager.LogWarningFormat("IAPManager: purchase of {0} without a receipt", key);
                if (requested)
                {
                    OnPurchaseError(key);
                }

                return PurchaseProcessingResult.Complete;
            }

            DebugManager.LogFormat("IAPManager: {0} purchased ({1})", key, product.transactionID);
            RecordPurchase(key);
            if (requested)
            {
                AnalyticsManager.LogPurchase(product.metadata.localizedPrice, product.metadata.isoCurrencyCode, key);
                AnalyticsManager.LogSubscrSuccess(key);
            }

            if (_restoring)
            {
                _restoredCount++;
            }
            else
            {
                FireSignal(new OnBuySubscriptionSuccessfulSignal());
            }

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            GameEnums.PaymentKeys key;
            if (!TryGetKey(product, out key))
            {
                key = _pendingProduct;
            }

            if (key == _pendingProduct)
            {
                _pendingProduct = GameEnums.PaymentKeys.none;
            }

            DebugManager.LogWarningFormat("IAPManager: purchase of {0} failed: {1}", key, reason);
            if (reason == PurchaseFailureReason.UserCancelled)
            {
                AnalyticsManager.LogSubscrCancel(key.ToString());
                FireSignal(new OnBuySubscriptionCancelSignal());
            }
            else
            {
                OnPurchaseError(key);
            }
        }

        #endregion
    }
}
