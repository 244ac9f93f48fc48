/*
 * Same shape as the sharing signal: a read-only status plus a Func that yields the texture only
 * when called.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class ShowWinMenuWithImageSignal
    {
        public readonly GameEnums.SharingMenuStatus Status;
        public readonly System.Func<Texture> Texture;

        public ShowWinMenuWithImageSignal(GameEnums.SharingMenuStatus status, System.Func<Texture> texture)
        {
            Status = status;
            Texture = texture;
        }
    }
}
