using System;

/// <summary>
/// A locale the game knows (GameConfig.LocalizationLocales, set in the GameConfig asset): the language keys it
/// covers, and whether its texts run right to left (the layout is mirrored). The entry without keys is the default.
/// </summary>
[Serializable]
public class LocalizationItem
{
    /// <summary>Language keys of this locale ("ar", "he"...); empty for the default locale.</summary>
    public string[] Keys = new string[0];

    /// <summary>Right-to-left: anchors, positions and scales are mirrored horizontally.</summary>
    public bool InverseAnchor;
}
