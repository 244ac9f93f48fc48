/*
 * Holds the picture library read from JSON. After deserializing, null entries are dropped, and
 * each picture's Key is overwritten with its dictionary key, so an ImageModel passed on its own
 * still knows its key. GetImage returns null for an empty key, a null map or an unknown key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>The pictures of the library (db_images), by key.</summary>
[Serializable]
public class ImagesModel : DataModel
{
    public const string FileName = "Images.save";

    [JsonProperty("images")]
    public Dictionary<string, ImageModel> Images = new Dictionary<string, ImageModel>();

    /// <summary>The picture of a key; null when there is none.</summary>
    public ImageModel GetImage(string key)
    {
        if (string.IsNullOrEmpty(key) || Images == null)
        {
            return null;
        }

        ImageModel image;
        return Images.TryGetValue(key, out image) ? image : null;
    }

    public override bool CheckValid()
    {
        return Images != null && Images.Count > 0;
    }

    public override bool NeedWaiting()
    {
        return true;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.Images;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (Images == null)
        {
            return;
        }

        // The nulls must go before the loop, or setting Key on a null entry would throw.
        RemoveNullValues(Images);
        foreach (var image in Images)
        {
            // The dictionary key wins over any key in the JSON. For example, entry "cat01" with
            // "key": "x" ends with Key "cat01".
            image.Value.Key = image.Key;
        }
    }
}
