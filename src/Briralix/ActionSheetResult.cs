/*
 * Lists three outcomes of an action sheet: photo, video, or cancel.
 */
namespace Briralix
{
    public enum ActionSheetResult
    {
        Photo,
        Video,
        Cancel
    }
}
