using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>The banners at the top of the picture library (db_top_banners), by name, and how they switch.</summary>
[Serializable]
public class TopBannersModel : DataModel
{
    public const string FileName = "TopBanners.save";

    [JsonProperty("banners")]
    public Dictionary<string, TopBannerModel> Banners = new Dictionary<string, TopBannerModel>();

    /// <summary>Seconds the switch from one banner to the next takes.</summary>
    [JsonProperty("switch_banner_animation_duration")]
    public float SwitchBannerAnimationDuration = 0.5f;

    /// <summary>The banner of a name; null when there is none.</summary>
    public TopBannerModel GetItem(string name)
    {
        if (string.IsNullOrEmpty(name) || Banners == null)
        {
            return null;
        }

        TopBannerModel banner;
        if (Banners.TryGetValue(name, out banner))
        {
            return banner;
        }

        foreach (var item in Banners.Values)
        {
            if (item.Name == name)
            {
                return item;
            }
        }

        return null;
    }

    public override bool CheckValid()
    {
        return Banners != null && Banners.Count > 0;
    }

    public override bool NeedWaiting()
    {
        return true;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.TopBanners;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (Banners == null)
        {
            return;
        }

        RemoveNullValues(Banners);
        foreach (var banner in Banners)
        {
            if (string.IsNullOrEmpty(banner.Value.Name))
            {
                banner.Value.Name = banner.Key;
            }
        }
    }

    [Serializable]
    public class TopBannerModel
    {
        /// <summary>The banner's name (its key in Banners when not sent).</summary>
        [JsonProperty("name")]
        public string Name;

        /// <summary>File name of the banner's asset bundle (in the top-banners folder).</summary>
        [JsonProperty("file")]
        public string File;

        /// <summary>What a tap does (name or number of GameEnums.TopBannerType).</summary>
        [JsonProperty("type")]
        public GameEnums.TopBannerType Type;

        /// <summary>The picture key (OPEN_IMAGE, UNLOCK_IMAGE, DAILY: set to the day's picture) or the address (OPEN_LINK).</summary>
        [JsonProperty("link_to")]
        public string LinkTo;

        /// <summary>Lower first.</summary>
        [JsonProperty("priority")]
        public int Priority;

        /// <summary>Seconds the banner stays before the next one.</summary>
        [JsonProperty("show_duration")]
        public float ShowDuration = 5f;

        /// <summary>Also shown to players who have a subscription.</summary>
        [JsonProperty("show_to_user_with_subscription")]
        public bool ShowToUserWithSubscription;

        /// <summary>Shown from this time on (UTC); none: from now.</summary>
        [JsonProperty("start_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StartDate;

        /// <summary>Shown until this time (UTC); none: with no end.</summary>
        [JsonProperty("end_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? EndDate;

        /// <summary>Whether now is within the banner's dates.</summary>
        [JsonIgnore]
        public bool IsAvailable
        {
            get
            {
                var now = DateTime.UtcNow;
                return (StartDate == null || StartDate.Value <= now) && (EndDate == null || now < EndDate.Value);
            }
        }
    }
}
