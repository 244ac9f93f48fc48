using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>Local notifications to schedule when the game goes to the background (db_pushes), by key.</summary>
[Serializable]
public class LocalPushesModel : DataModel
{
    public const string FileName = "LocalPushes.save";

    [JsonProperty("items")]
    public Dictionary<string, LocalPushModel> Items = new Dictionary<string, LocalPushModel>();

    public override bool CheckValid()
    {
        return Items != null && Items.Count > 0;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.LocalPushes;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RemoveNullValues(Items);
    }

    [Serializable]
    public class LocalPushModel
    {
        /// <summary>Localisation key of the title.</summary>
        [JsonProperty("title")]
        public string Title;

        /// <summary>Localisation key of the text.</summary>
        [JsonProperty("text")]
        public string Text;

        /// <summary>Days after the game was last left.</summary>
        [JsonProperty("days")]
        public int Days;

        /// <summary>Local time of day, "HH:mm".</summary>
        [JsonProperty("time")]
        public string Time;
    }
}
