/*
 * Immutable message carrying one sharing-menu status, fixed when it is constructed.
 */
namespace Briralix.Ixvatec
{
    public class ShowSharingMenuSignal
    {
        public readonly GameEnums.SharingMenuStatus Status;

        public ShowSharingMenuSignal(GameEnums.SharingMenuStatus status)
        {
            Status = status;
        }
    }
}
