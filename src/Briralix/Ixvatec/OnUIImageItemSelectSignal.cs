/*
 * A signal for a selected image item. It carries the item, a flag for finished, and a delegate
 * that produces the texture only when the receiver calls it.
 */
using System;
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class OnUIImageItemSelectSignal
    {
        public readonly UIImageItem ImageItem;
        public readonly Func<Texture> GetTexture;
        public readonly bool Finished;

        public OnUIImageItemSelectSignal(UIImageItem imageItem, Func<Texture> getTexture, bool finished)
        {
            ImageItem = imageItem;
            GetTexture = getTexture;
            Finished = finished;
        }
    }
}
