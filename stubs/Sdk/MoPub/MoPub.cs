// Stand-in for the MoPub Unity SDK (MoPubBase, MoPubAndroid, MoPubManager): ads load and show at once, with the SDK's events on the next frames.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;

public class MoPubBase
{
    public enum LogLevel
    {
        MPLogLevelDebug = 20,
        MPLogLevelInfo = 30,
        MPLogLevelNone = 70
    }

    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public class Consent
    {
        public enum Status
        {
            Unknown,
            Denied,
            DoNotTrack,
            PotentialWhitelist,
            Consented
        }
    }

    public class MediatedNetwork
    {
        public string AdapterConfigurationClassName { get; set; }
        public Dictionary<string, object> NetworkConfiguration { get; set; }
    }

    public static class SupportedNetwork
    {
        public class AppLovin : MediatedNetwork { public AppLovin() { AdapterConfigurationClassName = "com.mopub.mobileads.AppLovinAdapterConfiguration"; } }
        public class Facebook : MediatedNetwork { public Facebook() { AdapterConfigurationClassName = "com.mopub.mobileads.FacebookAdapterConfiguration"; } }
        public class AdMob : MediatedNetwork { public AdMob() { AdapterConfigurationClassName = "com.mopub.mobileads.GooglePlayServicesAdapterConfiguration"; } }
        public class Tapjoy : MediatedNetwork { public Tapjoy() { AdapterConfigurationClassName = "com.mopub.mobileads.TapjoyAdapterConfiguration"; } }
        public class Unity : MediatedNetwork { public Unity() { AdapterConfigurationClassName = "com.mopub.mobileads.UnityAdsAdapterConfiguration"; } }
        public class Vungle : MediatedNetwork { public Vungle() { AdapterConfigurationClassName = "com.mopub.mobileads.VungleAdapterConfiguration"; } }
        public class IronSource : MediatedNetwork { public IronSource() { AdapterConfigurationClassName = "com.mopub.mobileads.IronSourceAdapterConfiguration"; } }
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
        public LogLevel LogLevel;
        public MediatedNetwork[] MediatedNetworks;
    }
}

// The SDK's events, raised by the stand-in on later frames.
public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogShownEvent;
    public static event Action<string, float> OnAdLoadedEvent;
    /// <summary>
    /// OnAdFailedEvent, OnInterstitialFailedEvent, OnInterstitialExpiredEvent,
    /// OnRewardedVideoFailedEvent, OnRewardedVideoExpiredEvent and the three consent dialog events
    /// are never raised by this stub, while the SDK raises them when a load fails, an ad expires or
    /// the consent dialog loads, fails or shows.
    /// </summary>
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    internal static void SdkInitialized(string adUnitId) { OnSdkInitializedEvent?.Invoke(adUnitId); }
    internal static void ConsentChanged(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollect) { OnConsentStatusChangedEvent?.Invoke(oldStatus, newStatus, canCollect); }
    internal static void BannerLoaded(string adUnitId, float height) { OnAdLoadedEvent?.Invoke(adUnitId, height); }
    internal static void InterstitialLoaded(string adUnitId) { OnInterstitialLoadedEvent?.Invoke(adUnitId); }
    internal static void InterstitialShown(string adUnitId) { OnInterstitialShownEvent?.Invoke(adUnitId); }
    internal static void InterstitialDismissed(string adUnitId) { OnInterstitialDismissedEvent?.Invoke(adUnitId); }
    internal static void RewardedLoaded(string adUnitId) { OnRewardedVideoLoadedEvent?.Invoke(adUnitId); }
    internal static void RewardedFailedToPlay(string adUnitId, string error) { OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error); }
    internal static void RewardedShown(string adUnitId) { OnRewardedVideoShownEvent?.Invoke(adUnitId); }
    internal static void RewardedReward(string adUnitId, string label, float amount) { OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount); }
    internal static void RewardedClosed(string adUnitId) { OnRewardedVideoClosedEvent?.Invoke(adUnitId); }
}

public class MoPubAndroid : MoPubBase
{
    private const string Who = "Ads";
    /// <summary>
    /// Every banner load reports this fixed height, whereas the SDK reports the height of the ad it
    /// actually loaded.
    /// </summary>
    private const float BannerHeight = 50f;

    private static readonly HashSet<string> _loadedInterstitials = new HashSet<string>();
    private static readonly HashSet<string> _loadedRewarded = new HashSet<string>();
    private static readonly Dictionary<string, bool> _banners = new Dictionary<string, bool>();

    static MoPubAndroid()
    {
        UnityEngine.Engine.OnReset += () =>
        {
            _loadedInterstitials.Clear();
            _loadedRewarded.Clear();
            _banners.Clear();
            CurrentConsentStatus = Consent.Status.Unknown;
        };
    }

    public static Consent.Status CurrentConsentStatus { get; private set; } = Consent.Status.Unknown;

    /// <summary>
    /// Records the configuration and always reports success one frame later; the
    /// NetworkConfiguration values are never read.
    /// </summary>
    public static void InitializeSdk(SdkConfiguration config)
    {
        var networks = config.MediatedNetworks ?? new MediatedNetwork[0];
        StubLog.Record(Who, "initialize SDK, ad unit " + config.AdUnitId + ", log level " + config.LogLevel + ", networks: "
            + string.Join(", ", networks.Select(n => n.AdapterConfigurationClassName)));
        SdkFrames.After(1, () => MoPubManager.SdkInitialized(config.AdUnitId));
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) { StubLog.Record(Who, "banner plugins for " + string.Join(", ", adUnitIds)); }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) { StubLog.Record(Who, "interstitial plugins for " + string.Join(", ", adUnitIds)); }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { StubLog.Record(Who, "rewarded video plugins for " + string.Join(", ", adUnitIds)); }

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        _banners[adUnitId] = true;
        StubLog.Record(Who, "banner created " + adUnitId + " at " + position);
        SdkFrames.After(1, () =>
        {
            if (_banners.ContainsKey(adUnitId))
            {
                StubLog.Record(Who, "banner loaded " + adUnitId);
                MoPubManager.BannerLoaded(adUnitId, BannerHeight);
            }
        });
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        if (_banners.ContainsKey(adUnitId))
        {
            _banners[adUnitId] = shouldShow;
        }
        StubLog.Record(Who, "banner " + (shouldShow ? "shown " : "hidden ") + adUnitId + (_banners.ContainsKey(adUnitId) ? "" : " (no banner)"));
    }

    public static void SetAutorefresh(string adUnitId, bool enabled)
    {
        StubLog.Record(Who, "banner autorefresh " + (enabled ? "on " : "off ") + adUnitId);
    }

    public static void DestroyBanner(string adUnitId)
    {
        bool existed = _banners.Remove(adUnitId);
        StubLog.Record(Who, "banner destroyed " + adUnitId + (existed ? "" : " (no banner)"));
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        StubLog.Record(Who, "interstitial requested " + adUnitId);
        // Every request succeeds one frame later, whereas the SDK fetches an ad over the network
        // and may raise OnInterstitialFailedEvent instead.
        SdkFrames.After(1, () =>
        {
            _loadedInterstitials.Add(adUnitId);
            StubLog.Record(Who, "interstitial loaded " + adUnitId);
            MoPubManager.InterstitialLoaded(adUnitId);
        });
    }

    // Shown on the next frame, dismissed on the one after.
    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!_loadedInterstitials.Remove(adUnitId))
        {
            StubLog.Record(Who, "interstitial show ignored, not loaded: " + adUnitId);
            return;
        }
        StubLog.Record(Who, "interstitial show " + adUnitId);
        SdkFrames.After(1, () =>
        {
            StubLog.Record(Who, "interstitial shown " + adUnitId);
            MoPubManager.InterstitialShown(adUnitId);
        });
        // The dismissal comes one frame after the ad is shown, with no user action; in the SDK it
        // waits until the user closes the ad.
        SdkFrames.After(2, () =>
        {
            StubLog.Record(Who, "interstitial dismissed " + adUnitId);
            MoPubManager.InterstitialDismissed(adUnitId);
        });
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        StubLog.Record(Who, "rewarded video requested " + adUnitId);
        SdkFrames.After(1, () =>
        {
            _loadedRewarded.Add(adUnitId);
            StubLog.Record(Who, "rewarded video loaded " + adUnitId);
            MoPubManager.RewardedLoaded(adUnitId);
        });
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return _loadedRewarded.Contains(adUnitId);
    }

    // Shown, watched to the end (reward), closed: one frame each.
    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!_loadedRewarded.Remove(adUnitId))
        {
            StubLog.Record(Who, "rewarded video show failed, not loaded: " + adUnitId);
            SdkFrames.After(1, () => MoPubManager.RewardedFailedToPlay(adUnitId, "No ad loaded"));
            return;
        }
        StubLog.Record(Who, "rewarded video show " + adUnitId);
        SdkFrames.After(1, () =>
        {
            StubLog.Record(Who, "rewarded video shown " + adUnitId);
            MoPubManager.RewardedShown(adUnitId);
        });
        SdkFrames.After(2, () =>
        {
            StubLog.Record(Who, "rewarded video reward " + adUnitId);
            // The label is always empty and the amount always 1, whereas the SDK passes the reward
            // configured for the ad unit.
            MoPubManager.RewardedReward(adUnitId, "", 1f);
        });
        SdkFrames.After(3, () =>
        {
            StubLog.Record(Who, "rewarded video closed " + adUnitId);
            MoPubManager.RewardedClosed(adUnitId);
        });
    }

    public static class PartnerApi
    {
        public static void GrantConsent() { SetConsent(Consent.Status.Consented); }

        public static void RevokeConsent() { SetConsent(Consent.Status.Denied); }

        private static void SetConsent(Consent.Status status)
        {
            var old = CurrentConsentStatus;
            CurrentConsentStatus = status;
            StubLog.Record(Who, "consent " + status);
            if (old != status)
            {
                SdkFrames.After(1, () => MoPubManager.ConsentChanged(old, status, status == Consent.Status.Consented));
            }
        }
    }
}
