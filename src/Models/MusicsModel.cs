using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>The background music tracks (db_musics), by key; UserDataModel.UnlockedMusics holds the unlocked keys.</summary>
[Serializable]
public class MusicsModel : DataModel
{
    public const string FileName = "Musics.save";

    [JsonProperty("items")]
    public Dictionary<string, MusicModel> Items = new Dictionary<string, MusicModel>();

    public override bool CheckValid()
    {
        return Items != null && Items.Count > 0;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.Musics;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RemoveNullValues(Items);
    }

    [Serializable]
    public class MusicModel
    {
        /// <summary>Localisation key of the track's title.</summary>
        [JsonProperty("title")]
        public string Title;

        /// <summary>Audio file name (downloaded from the server's audio folder).</summary>
        [JsonProperty("file")]
        public string File;

        /// <summary>Cover image file name.</summary>
        [JsonProperty("image")]
        public string Image;

        /// <summary>Lower first.</summary>
        [JsonProperty("priority")]
        public int Priority;

        /// <summary>Unlocked by completing pictures (remote config CompleteImageForUnlockMusic) or a subscription.</summary>
        [JsonProperty("premium")]
        public bool Premium;
    }
}
