/*
 * Keys that the localization manager turns into text, as NativePopupManager does for popup titles,
 * messages and buttons.
 */
namespace Briralix.Localization
{
    public enum LocalizationKey
    {
        ok,
        no_button,
        error_message_title,
        error_message_cantload,
        no_permission,
        share_as,
        photo,
        video,
        sharing_message,
        sharing_subject,
        sharing_text_new,
        congratz_words,
        next_picture_text,
        all_pictures_finished
    }
}
