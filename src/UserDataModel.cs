/*
 * Holds per-user save data as fields that Newtonsoft.Json reads and writes under the snake_case
 * keys set on each one. Field initializers supply the defaults, so a fresh instance starts with
 * the running app version, a first-start time of the current UTC moment and empty collections. The
 * nested RewardedLimitModel keeps integer counters per remote-config key. Its accessors create a
 * missing dictionary or entry before touching it, so reads and writes never fail on an absent key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class UserDataModel : DataModel
{
    public const string FileName = "UserData.save";

    [JsonProperty("app_version")]
    public string AppVersion = Application.version;

    [JsonProperty("first_start", NullValueHandling = NullValueHandling.Ignore)]
    public DateTime FirstStart = DateTime.UtcNow;

    [JsonProperty("great_modify_time_stamp")]
    public long GreatModifyTimeStamp;
    
    /// <summary>
    /// NullValueHandling.Ignore skips null on writing, and a null in the JSON on reading leaves the
    /// initialized empty dictionary in place.
    /// </summary>
    [JsonProperty("purchases", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<GameEnums.PaymentKeys, SubscriptionModel> Purchases = new Dictionary<GameEnums.PaymentKeys, SubscriptionModel>();

    /// <summary>
    /// JsonIgnore keeps this field out of both saving and loading, so deserialization never fills
    /// it.
    /// </summary>
    [JsonIgnore]
    [Obsolete("Deprecated. Use Purchases")]
    public Dictionary<string, SubscriptionModel> Subscriptions;

    [JsonProperty("unlocked_musics", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, DateTime> UnlockedMusics = new Dictionary<string, DateTime>();

    [JsonProperty("completed_images", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, DateTime> CompletedImages = new Dictionary<string, DateTime>();

    [JsonProperty("tutorial_complete")] 
    public int TutorialComplete;

    [JsonProperty("day_one_time")]
    public int DayOneTime;

    /// <summary>
    /// DateTime.MinValue is earlier than any real timestamp until a value is loaded or assigned.
    /// </summary>
    [JsonProperty("last_daily_reward_time")]
    public DateTime LastDailyRewardTime = DateTime.MinValue;

    [JsonProperty("rewarded_limit")]
    public RewardedLimitModel RewardedLimit = new RewardedLimitModel();

    [JsonProperty("last_coloring_image_id")]
    public string LastColoringImageId;

    [JsonProperty("read_news")]
    public Dictionary<string, DateTime> ReadNews = new Dictionary<string, DateTime>();

    /// <summary>
    /// Each value is a Tuple, which Json.NET handles through its Item1 and Item2 properties.
    /// </summary>
    [JsonProperty("unlocked_images", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, Tuple<string, DateTime>> UnlockedImages = new Dictionary<string, Tuple<string, DateTime>>();

    [JsonProperty("deleted_images", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, DateTime> DeletedImages = new Dictionary<string, DateTime>();

    [Serializable]
    public class SubscriptionModel
    {
        [JsonProperty("timestamp")]
        public DateTime Timestamp;

        [JsonProperty("time")]
        public double Time;
    }

    [Serializable]
    public class RewardedLimitModel
    {
        [JsonProperty("timestamp")]
        public DateTime Timestamp;

        [JsonProperty("rewarded")]
        public Dictionary<GameEnums.RemoteConfigs, int> Rewarded;

        public RewardedLimitModel()
        {
            Timestamp = DateTime.MinValue;
            // Both listed keys start at zero, and other keys are added on first access.
            Rewarded = new Dictionary<GameEnums.RemoteConfigs, int>
            {
                { GameEnums.RemoteConfigs.WatchVideoColoring, 0 },
                { GameEnums.RemoteConfigs.WatchVideoGallery, 0 }
            };
        }

        public int GetValue(GameEnums.RemoteConfigs key)
        {
            // Rewarded can be null after loading a saved "rewarded": null, because this property
            // does not ignore nulls.
            if (Rewarded == null)
                Rewarded = new Dictionary<GameEnums.RemoteConfigs, int>();

            if (!Rewarded.ContainsKey(key))
            {
                // A missing key is stored as 0 on read, so a first GetValue(k) returns 0 and
                // leaves k in the dictionary.
                Rewarded.Add(key, 0);
                return 0;
            }

            return Rewarded[key];
        }

        public void SetValue(GameEnums.RemoteConfigs key, int value)
        {
            if (Rewarded == null)
                Rewarded = new Dictionary<GameEnums.RemoteConfigs, int>();

            if (!Rewarded.ContainsKey(key))
            {
                Rewarded.Add(key, value);
            }
            else
            {
                Rewarded[key] = value;
            }
        }

        public void IncValue(GameEnums.RemoteConfigs key, int value)
        {
            if (Rewarded == null)
                Rewarded = new Dictionary<GameEnums.RemoteConfigs, int>();

            if (!Rewarded.ContainsKey(key))
            {
                // A missing key takes the increment as its value, so IncValue(k, 2) gives 2, and a
                // later IncValue(k, 3) gives 5.
                Rewarded.Add(key, value);
            }
            else
            {
                Rewarded[key] += value;
            }
        }
    }
}
