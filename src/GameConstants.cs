// Fixed values of the game's save and screenshot files.
public static class GameConstants
{
    /// <summary>Bytes written before the PNG data of a signed screenshot (FileManager.SaveScreenshot).</summary>
    public static readonly byte[] LodePngSignature = { 0x42, 0x52, 0x58, 0x53 };

    /// <summary>Bytes appended to a replaced save (the .old copy) so that it never equals the new save byte for byte.</summary>
    public static readonly byte[] AntiduplicateSignature = { 0x42, 0x52, 0x58, 0x41 };
}
