using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>The game's texts (db_localization): per language ("en", "fr"...), the text of each key.</summary>
[Serializable]
public class LocalizationModel : DataModel
{
    public const string FileName = "Localization.save";

    /// <summary>Language -> (text key -> text).</summary>
    [JsonProperty("localization")]
    public Dictionary<string, Dictionary<string, string>> Localization =
        new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// The texts of a language; for a regional language ("pt-BR", "pt_BR") without texts of its own, those of the
    /// language ("pt"). Null when there are none.
    /// </summary>
    public Dictionary<string, string> GetLocalization(string language)
    {
        if (string.IsNullOrEmpty(language) || Localization == null)
        {
            return null;
        }

        Dictionary<string, string> texts;
        if (Localization.TryGetValue(language, out texts) && texts != null)
        {
            return texts;
        }

        var separator = language.IndexOfAny(new[] { '-', '_' });
        if (separator > 0 && Localization.TryGetValue(language.Substring(0, separator), out texts))
        {
            return texts;
        }

        return null;
    }

    public override bool CheckValid()
    {
        return Localization != null && Localization.Count > 0;
    }

    public override bool NeedWaiting()
    {
        return true;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.Localization;
    }
}
