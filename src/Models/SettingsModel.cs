using System;
using Newtonsoft.Json;

/// <summary>The player's settings (the settings menu's switches).</summary>
[Serializable]
public class SettingsModel : DataModel
{
    public const string FileName = "Settings.save";

    [JsonProperty("sounds")]
    public bool Sounds = true;

    [JsonProperty("musics")]
    public bool Musics = true;

    [JsonProperty("vibration_right")]
    public bool VibrationRight = true;

    [JsonProperty("vibration_wrong")]
    public bool VibrationWrong = true;

    [JsonProperty("hints_enable")]
    public bool HintsEnable = true;

    [JsonProperty("double_click_enable")]
    public bool DoubleClickEnable = true;

    [JsonProperty("one_hand_control")]
    public bool OneHandControl;

    /// <summary>Lower frame rate, no extra effects.</summary>
    [JsonProperty("green_mode")]
    public bool GreenMode;

    [JsonProperty("disable_animations")]
    public bool DisableAnimations;

    /// <summary>Completed pictures are left out of the lists.</summary>
    [JsonProperty("hide_completed")]
    public bool HideCompleted;

    /// <summary>Progress is synchronised with the cloud.</summary>
    [JsonProperty("sync_enable")]
    public bool SyncEnable;
}
