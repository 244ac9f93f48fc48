using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>The studio's other games (db_our_games), by key, and the studio's own store page (Links).</summary>
[Serializable]
public class OurGamesModel : DataModel
{
    public const string FileName = "OurGames.save";

    [JsonProperty("items")]
    public Dictionary<string, OurGameModel> Items = new Dictionary<string, OurGameModel>();

    /// <summary>The studio's page in each store ("our apps" in the settings).</summary>
    [JsonProperty("links", NullValueHandling = NullValueHandling.Ignore)]
    public LinksModel Links;

    public override bool CheckValid()
    {
        return Items != null && Items.Count > 0;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.OurGames;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RemoveNullValues(Items);
    }

    [Serializable]
    public class OurGameModel
    {
        /// <summary>Title per language.</summary>
        [JsonProperty("title")]
        public Dictionary<string, string> Title = new Dictionary<string, string>();

        /// <summary>Icon file name (downloaded from the our-games folder).</summary>
        [JsonProperty("image")]
        public string Image;

        /// <summary>Lower first.</summary>
        [JsonProperty("priority")]
        public int Priority;

        /// <summary>The game's page in each store; a game without an Android link is not listed.</summary>
        [JsonProperty("links", NullValueHandling = NullValueHandling.Ignore)]
        public LinksModel Links;
    }

    [Serializable]
    public class LinksModel
    {
        [JsonProperty("android")]
        public string Android;

        [JsonProperty("ios")]
        public string Ios;
    }
}
