/*
 * Generic tween base that fixes the tweened object type to RectTransform.
 */
using UnityEngine;

namespace Briralix
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIRectTransformTween<T> : UITweener<RectTransform, T> { }
}
