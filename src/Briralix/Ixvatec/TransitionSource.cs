namespace Briralix.Ixvatec
{
    /// <summary>Where the viewer was opened from, when it is not a picture list (RuntimeGameConfig.ViewerSource).</summary>
    public enum TransitionSource
    {
        settings
    }
}
