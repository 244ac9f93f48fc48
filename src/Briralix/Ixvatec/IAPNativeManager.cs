namespace Briralix.Ixvatec
{
    /// <summary>
    /// What the device's side asks of the store screens: the product a native entry (a promotion of the store, a link
    /// that opened the app) wants offered first. The paid banners open with it selected and then clear it.
    /// </summary>
    public class IAPNativeManager
    {
        #region Static vars & methods

        private static IAPNativeManager _instance;

        /// <summary>The one manager; it exists before the installers inject it.</summary>
        public static IAPNativeManager Instance
        {
            get => _instance ?? (_instance = new IAPNativeManager());
        }

        /// <summary>The product to offer first; none when nothing asked for one.</summary>
        public static GameEnums.PaymentKeys DefaultProduct { get; set; } = GameEnums.PaymentKeys.none;

        #endregion

        #region Private Fields

        private IAPNativeManager()
        {
        }

        #endregion
    }
}
