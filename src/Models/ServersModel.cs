using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>The game servers to try, in order (db_servers); the sync moves to the next when one fails.</summary>
[Serializable]
public class ServersModel : DataModel
{
    public const string FileName = "Servers.save";

    /// <summary>Base addresses ("http://host:port"); the API path and the method are appended.</summary>
    [JsonProperty("servers")]
    public List<string> Servers = new List<string>();

    public override bool CheckValid()
    {
        return Servers != null && Servers.Exists(s => !string.IsNullOrEmpty(s));
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.Servers;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (Servers != null)
        {
            Servers.RemoveAll(string.IsNullOrEmpty);
        }
    }
}
