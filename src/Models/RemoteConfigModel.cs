using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>The last remote configuration received (key -> value, as GameConfig.RemoteConfigs holds it), kept for the next start.</summary>
[Serializable]
public class RemoteConfigModel : DataModel
{
    public const string FileName = "RemoteConfig.save";

    /// <summary>Null until a remote configuration was received.</summary>
    [JsonProperty("configs", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, string> Configs;

    public override bool CheckValid()
    {
        return Configs != null && Configs.Count > 0;
    }
}
