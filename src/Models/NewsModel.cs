using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>News shown in the game (db_news), by key; UserDataModel.ReadNews holds the keys read.</summary>
[Serializable]
public class NewsModel : DataModel
{
    public const string FileName = "News.save";

    [JsonProperty("items")]
    public Dictionary<string, NewsItemModel> Items = new Dictionary<string, NewsItemModel>();

    public override bool CheckValid()
    {
        return Items != null && Items.Count > 0;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.News;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RemoveNullValues(Items);
    }

    [Serializable]
    public class NewsItemModel
    {
        /// <summary>Lower first.</summary>
        [JsonProperty("priority")]
        public int Priority;

        /// <summary>Title per language.</summary>
        [JsonProperty("title")]
        public Dictionary<string, string> Title = new Dictionary<string, string>();

        /// <summary>Text per language.</summary>
        [JsonProperty("text")]
        public Dictionary<string, string> Text = new Dictionary<string, string>();

        /// <summary>Image file name (downloaded from the news folder).</summary>
        [JsonProperty("image")]
        public string Image;

        /// <summary>Address opened from the news; may be empty.</summary>
        [JsonProperty("link")]
        public string Link;
    }
}
