using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>
/// One picture of the library (an entry of ImagesModel.Images): its asset bundle, its previews (screenshots) per
/// quality, and how it is offered (premium, hidden bonus, daily picture of a date).
/// </summary>
[Serializable]
public class ImageModel
{
    /// <summary>The picture's key: always its key in ImagesModel.Images (set from it when read).</summary>
    [JsonProperty("key")]
    public string Key;

    /// <summary>File name of the picture's asset bundle.</summary>
    [JsonProperty("asset")]
    public string Asset;

    /// <summary>Keys of the categories that hold this picture.</summary>
    [JsonProperty("categories")]
    public string[] Categories = new string[0];

    /// <summary>Locked for players without a subscription.</summary>
    [JsonProperty("premium")]
    public bool Premium;

    /// <summary>A bonus picture: not shown until unlocked.</summary>
    [JsonProperty("hidden")]
    public bool Hidden;

    /// <summary>A daily picture (of DailyDate).</summary>
    [JsonProperty("daily")]
    public bool Daily;

    [JsonProperty("popular")]
    public bool Popular;

    /// <summary>A hard picture (many regions).</summary>
    [JsonProperty("hard")]
    public bool Hard;

    /// <summary>When the picture was added or changed on the server; newer first in the lists.</summary>
    [JsonProperty("update_date")]
    public DateTime UpdateDate;

    /// <summary>Preview file name at high quality (also the name of the player's own screenshot).</summary>
    [JsonProperty("screenshot")]
    public string Screenshot;

    [JsonProperty("screenshot_medium")]
    public string ScreenshotMedium;

    [JsonProperty("screenshot_low")]
    public string ScreenshotLow;

    private DateTime _dailyDate;

    /// <summary>The day of a daily picture (date only, no time of day).</summary>
    [JsonProperty("daily_date")]
    public DateTime DailyDate
    {
        get => _dailyDate;
        set => _dailyDate = value.Date;
    }

    /// <summary>The preview file name at a quality; null when the server gave none for it.</summary>
    public string GetScreenshot(GameEnums.DevicePower power)
    {
        switch (power)
        {
            case GameEnums.DevicePower.HIGHT:
                return Screenshot;
            case GameEnums.DevicePower.MEDIUM:
                return ScreenshotMedium;
            case GameEnums.DevicePower.LOW:
                return ScreenshotLow;
            default:
                return null;
        }
    }

    public bool ContainsScreenshot(GameEnums.DevicePower power)
    {
        return !string.IsNullOrEmpty(GetScreenshot(power));
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (Categories == null)
        {
            Categories = new string[0];
        }
    }

    /// <summary>Daily pictures are the same when they are of the same day (one picture a day).</summary>
    [Serializable]
    public class DailyComparer : IEqualityComparer<KeyValuePair<string, ImageModel>>, IEqualityComparer<ImageModel>
    {
        public bool Equals(KeyValuePair<string, ImageModel> x, KeyValuePair<string, ImageModel> y)
        {
            return Equals(x.Value, y.Value);
        }

        public int GetHashCode(KeyValuePair<string, ImageModel> obj)
        {
            return GetHashCode(obj.Value);
        }

        public bool Equals(ImageModel x, ImageModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.DailyDate == y.DailyDate;
        }

        public int GetHashCode(ImageModel obj)
        {
            return obj == null ? 0 : obj.DailyDate.GetHashCode();
        }
    }
}
