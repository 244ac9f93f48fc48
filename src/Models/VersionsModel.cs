using System;
using Newtonsoft.Json;

/// <summary>
/// The server's versions list (db_versions): one version per content model, and the game's switches (Config).
/// A model is fetched again when its version here is newer than the one it holds (DataModel.NeedUpdate).
/// </summary>
[Serializable]
public class VersionsModel : DataModel
{
    public const string FileName = "Versions.save";

    [JsonProperty("servers")]
    public long Servers;

    [JsonProperty("categories")]
    public long Categories;

    [JsonProperty("images")]
    public long Images;

    [JsonProperty("localization")]
    public long Localization;

    [JsonProperty("paid_items")]
    public long PaidItems;

    [JsonProperty("musics")]
    public long Musics;

    [JsonProperty("our_games")]
    public long OurGames;

    [JsonProperty("events")]
    public long Events;

    [JsonProperty("local_pushes")]
    public long LocalPushes;

    [JsonProperty("news")]
    public long News;

    [JsonProperty("top_banners")]
    public long TopBanners;

    [JsonProperty("config", NullValueHandling = NullValueHandling.Ignore)]
    public ConfigModel Config;

    public override bool CheckValid()
    {
        return Config != null || Servers > 0 || Categories > 0 || Images > 0 || Localization > 0 || PaidItems > 0 ||
               Musics > 0 || OurGames > 0 || Events > 0 || LocalPushes > 0 || News > 0 || TopBanners > 0;
    }

    /// <summary>The game's switches sent with the versions list (also saved alone as Configs.save).</summary>
    [Serializable]
    public class ConfigModel
    {
        public const string FileName = "Configs.save";

        [JsonProperty("enable_premium_images")]
        public bool EnablePremiumImages = true;

        [JsonProperty("show_banner_after_gdpr")]
        public bool ShowBannerAfterGdpr;

        [JsonProperty("show_free_trial_button_after_gdpr")]
        public bool ShowFreeTrialButtonAfterGdpr;

        /// <summary>False: pictures that are new to the player are not premium (locked) at all.</summary>
        [JsonIgnore]
        public bool GetEnablePremiumImages => EnablePremiumImages;

        /// <summary>Open the paid banner once, right after the terms (GDPR) are accepted at the first start.</summary>
        [JsonIgnore]
        public bool GetShowBannerAfterGdpr => ShowBannerAfterGdpr;

        /// <summary>Show the free-trial button on the banner opened after the terms.</summary>
        [JsonIgnore]
        public bool GetShowFreeTrialButtonAfterGdpr => ShowFreeTrialButtonAfterGdpr;
    }
}
