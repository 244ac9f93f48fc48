/*
 * A ScriptableObject asset holding ad setup: consent and banner flags, a log level, and
 * per-platform configs with ad unit keys and network IDs. The public key properties read through
 * the private _config property into Config. Config's Mopub picks the phone or tablet key set on
 * each access by asking ScreenHelper.IsTablet, so the device check first runs when any key is
 * read.
 */
using UnityEngine;

namespace MopubWrapperPackage
{
    [CreateAssetMenu(fileName = "MopubSettings", menuName = "MopubSettings")]
    public class MopubSettings : ScriptableObject
    {
        public bool WaitConsentBeforeRequestAds;
        public bool HiddenBannerByDefault;

        public MoPubBase.LogLevel LogsLevel;

        [SerializeField] private Config _androidConfig;
        [SerializeField] private Config _iosConfig;

        /// <summary>
        /// Every key and ID property below reads through here, and it returns the Android config.
        /// </summary>
        private Config _config
        {
            get
            {
                return _androidConfig;
            }
        }

        public string BannerKey { get { return _config.MopubKeys.Banner; } }
        public string InterstitialKey { get { return _config.MopubKeys.Inter; } }
        public string RewardedKey { get { return _config.MopubKeys.Rewarded; } }
        public string ApplovinSDK => _config.ApplovinSDK;
        public string GADAppId => _config.GADAppId;
        public string InneractiveId => _config.InneractiveId;

        [System.Serializable]
        internal class Config
        {
            [SerializeField] Mopub _mopub;

            public Mopub.Keys MopubKeys { get { return _mopub.GetKeys; } }

            [SerializeField] public string ApplovinSDK;
            [SerializeField] public string GADAppId;
            [SerializeField] public string InneractiveId;

            [System.Serializable]
            internal class Mopub
            {
                [SerializeField] Keys _phone;
                [SerializeField] Keys _tablet;

                public Keys GetKeys
                {
                    // Evaluated on every read, but IsTablet caches its answer, so the chosen set
                    // stays the same for the life of the process.
                    get { return ScreenHelper.IsTablet() ? _tablet : _phone; }
                }

                [System.Serializable]
                internal class Keys
                {
                    [SerializeField] public string Banner;
                    [SerializeField] public string Inter;
                    [SerializeField] public string Rewarded;
                }
            }
        }
    }
}
