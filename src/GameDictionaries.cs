// Serializable dictionaries of the GameConfig asset, keyed by the game's enums (JSON object keys are the enum names).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameDictionaries
{
    /// <summary>Scene names, by scene.</summary>
    [Serializable]
    public class ScenesDictionary : Dictionary<GameEnums.Scenes, string>
    {
    }

    /// <summary>Layer names (as LayerMask.NameToLayer takes them), by layer.</summary>
    [Serializable]
    public class LayersDictionary : Dictionary<GameEnums.Layers, string>
    {
    }

    /// <summary>Audio clips, by sound.</summary>
    [Serializable]
    public class SoundsDictionary : Dictionary<GameEnums.Sounds, AudioClip>
    {
    }

    /// <summary>Timeouts in seconds, by name.</summary>
    [Serializable]
    public class TimeoutsDictionary : Dictionary<GameEnums.Timeouts, float>
    {
    }

    /// <summary>Fonts, by font id.</summary>
    [Serializable]
    public class FontsDictionary : Dictionary<GameEnums.Fonts, Font>
    {
    }

    /// <summary>Localisation keys ("en", "ru"...), by system language.</summary>
    [Serializable]
    public class LanguageDictionary : Dictionary<SystemLanguage, string>
    {
    }

    /// <summary>Game settings (paths, file names, server methods), by key.</summary>
    [Serializable]
    public class GameConfigDictionary : Dictionary<GameEnums.GameConfigs, string>
    {
    }

    /// <summary>Default remote configuration values, by key; the remote values replace them.</summary>
    [Serializable]
    public class RemoteConfigDictionary : Dictionary<GameEnums.RemoteConfigs, string>
    {
    }
}
