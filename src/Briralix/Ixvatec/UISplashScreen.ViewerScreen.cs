/*
 * Adds serialized references to a RawImage and four more tweeners on top of the base panel. The
 * inherited animation methods iterate only Tweeners, so these fields run only if they are also
 * placed there or are driven elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public partial class UISplashScreen
    {
        [System.Serializable]
        public class ViewerScreen : Screen
        {
            [SerializeField] public RawImage                   _rawImage;
            [SerializeField] public UIRectTransformTweenPosition _imagePositionTweener;
            [SerializeField] public UIRectTransformTweenScale    _imageScaleTweener;

            [SerializeField] public UICanvasAlphaTween _loadingPositionTweener;
            [SerializeField] public IUITweener         _loadingBackgroundTweener;
        }
    }
}
