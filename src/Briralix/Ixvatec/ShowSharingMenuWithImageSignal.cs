/*
 * Carries a read-only sharing-menu status and a texture getter; the texture is produced only when
 * a receiver invokes the Func.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class ShowSharingMenuWithImageSignal
    {
        public readonly GameEnums.SharingMenuStatus Status;
        public readonly System.Func<Texture> Texture;

        public ShowSharingMenuWithImageSignal(GameEnums.SharingMenuStatus status, System.Func<Texture> texture)
        {
            Status = status;
            Texture = texture;
        }
    }
}
