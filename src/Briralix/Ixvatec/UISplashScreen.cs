/*
 * Keeps one persistent splash overlay that switches between three screens: an initial one, a
 * default one, and a viewer that animates an incoming image into place. Initialize registers the
 * first instance, keeps its object across scene loads and subscribes to the scene-loaded signal.
 * The Show overloads activate the object and choose the current screen, and the Hide overloads
 * stop the animations and deactivate it. Non-forced hiding is gated by _canHide, which Show clears
 * and OnSceneLoaded sets again. Delayed and tween-waiting hides run on the global coroutine
 * manager and are kept in _hideCoroutine so that a later Show can cancel them.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
	public partial class UISplashScreen : MonoBehaviour, IInitializable
	{
		public const string PrefabName = "UISplashScreen";
		/// <summary>
		/// Set only by the first call to Initialize.
		/// </summary>
		private static UISplashScreen _instance;
		
		public static UISplashScreen Instance => _instance;

		[SerializeField] private Screen _initializeSplashScreen;
		[SerializeField] private Screen _defaultSplashScreen;
		[SerializeField] private ViewerScreen _viewerSplashScreen;

		[Inject] private readonly GlobalCoroutineManager _globalCoroutineManager;
		[Inject] private readonly MonoBehaviourManager _monoBehaviourManager;
		[Inject(Optional = true)] private readonly TexturesManager _texturesManager;

		private Screen _currentSplashScreen;
		private Coroutine _hideCoroutine;

		/// <summary>
		/// Only the first call does the setup; every call, including later ones, activates the
		/// current screen of the registered instance.
		/// </summary>
		public void Initialize()
		{
			if(_instance == null)
			{
				_instance = this;
				DontDestroyOnLoad(gameObject);

				_currentSplashScreen = _initializeSplashScreen;

				_defaultSplashScreen.Deactive();
				_viewerSplashScreen.Deactive();

				_monoBehaviourManager.OnSceneLoadedSignal += OnSceneLoaded;
			}

			_instance._currentSplashScreen.Active();
		}

		/// <summary>
		/// _canHide starts true, so this deactivates the object until a Show.
		/// </summary>
		private void Awake()
		{
			Hide();
		}

		private void OnDisable()
		{
			
		}

        #region DefaultSplashScreen

        /// <summary>
        /// _canHide is false from a Show until the next scene load. _autoHide decides whether that
        /// scene load schedules a hide.
        /// </summary>
        private bool _canHide  = true;
        private bool _autoHide = true;

        public void Show(bool autoHide = true, bool setDefaultViewer = true)
        {   
            StopHidding();

            // If the object is already visible, the call only cancels a pending hide and leaves
            // the flags and the current screen unchanged.
            if(gameObject.activeSelf == false)
            {   
            	_canHide  = false;
            	_autoHide = autoHide;

                gameObject.SetActive(true);

                // When this is false the previously chosen screen stays current, as the viewer
                // overload relies on.
                if(setDefaultViewer)
                {
                    _currentSplashScreen = _defaultSplashScreen;

                    _viewerSplashScreen.Deactive();
                    _initializeSplashScreen.Deactive();
                }

                _currentSplashScreen.Active();
                _currentSplashScreen.PlayAnimation(_globalCoroutineManager);
            }
        }
        
        private void StopHidding()
        {
            if(_hideCoroutine != null)
            {
                _globalCoroutineManager.StopCoroutine(_hideCoroutine);
                _hideCoroutine = null;
            }
        }

        public void Hide(bool force = false)
        {
            // force skips the gate that Show closes.
            if(_canHide || force)
            {
                _viewerSplashScreen.StopAnimation();
                _initializeSplashScreen.StopAnimation();
                _defaultSplashScreen.StopAnimation();

                // The viewer's texture is destroyed on each hide that passes the gate.
                if(_viewerSplashScreen._rawImage.texture != null)
                {
                    Destroy(_viewerSplashScreen._rawImage.texture);
                }

                gameObject.SetActive(false);
            }
        }

        public void Hide(float delay)
        {
            // Outside an active hierarchy it hides at once, still subject to the _canHide gate.
            if(gameObject.activeInHierarchy)
            {
                _hideCoroutine = _globalCoroutineManager.StartCoroutine(HideCoroutine(delay));
            } else
            {
                Hide();
            }
        }

        /// <summary>
        /// Starts the loading tweens when the viewer is shown, then waits for all four viewer
        /// tweens before hiding and running the callback. When the object is inactive, only the
        /// callback runs.
        /// </summary>
        public void Hide(Action callback, bool force = false)
        {
            if(_viewerSplashScreen.Transform.gameObject.activeSelf)
            {
                _viewerSplashScreen._loadingPositionTweener.Play(false);
                _viewerSplashScreen._loadingBackgroundTweener.Play(true);
            }

            if(gameObject.activeInHierarchy)
            {
                _hideCoroutine = _globalCoroutineManager.StartCoroutine(WaitingTweensCoroutine(() =>
                {
                    Hide(force);
                    callback();
                }));
            }
            else
            {
                callback();
            }
        }

        private IEnumerator HideCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);

            Hide();

            // Cleared once the coroutine finishes, so StopHidding has nothing to stop.
            _hideCoroutine = null;
        }

        #endregion

        #region Viewer
        
        public void Show(RawImage image, Vector2 sizeDelta, Vector2 position, Action callback)
        {
            // With a null image this falls back to the default screen with autoHide off.
            if(image == null)
            {
                Show(false);
                return;
            }

            StopHidding();

            if(gameObject.activeSelf == false)
            {
                image.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                image.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);

                // First throws unless the image sits under a canvas that has no parent.
                var canvas = image.GetComponentsInParent<Canvas>().First(c => c.transform.parent == null);
                
                // The world-space position becomes a local point of that root canvas and is used
                // as the image's starting spot.
                _viewerSplashScreen._rawImage.rectTransform.anchoredPosition = canvas.transform.InverseTransformPoint(position);

                // Passing false keeps the local values, so the anchoredPosition set next is
                // measured in the viewer's container.
                image.transform.SetParent(_viewerSplashScreen._rawImage.transform.parent, false);

                image.rectTransform.anchoredPosition = _viewerSplashScreen._rawImage.rectTransform.anchoredPosition;
                image.rectTransform.sizeDelta        = sizeDelta;

                // The image's own tweeners take over and inherit the old tweeners' finish values,
                // so the image moves from its source spot to the viewer's target.
                var finishPosition = _viewerSplashScreen._imagePositionTweener;
                _viewerSplashScreen._imagePositionTweener = image.GetComponent<UIRectTransformTweenPosition>();
                _viewerSplashScreen._imagePositionTweener.SetFinishValue(finishPosition.GetFinishValue());

                var finishScale = _viewerSplashScreen._imageScaleTweener;
                _viewerSplashScreen._imageScaleTweener = image.GetComponent<UIRectTransformTweenScale>();
                _viewerSplashScreen._imageScaleTweener.SetFinishValue(finishScale.GetFinishValue());

                // The incoming image replaces the viewer's previous image object.
                Destroy(_viewerSplashScreen._rawImage.gameObject);

                // The texture is removed from the textures manager by name when that manager is
                // injected; Hide later destroys it.
                if(image.texture != null && _texturesManager != null)
                {
                    _texturesManager.RemoveImageTexture(image.texture.name);
                }

                _viewerSplashScreen._rawImage = image;

                _viewerSplashScreen._loadingPositionTweener.Reset();
                
                _initializeSplashScreen.Deactive();
                _defaultSplashScreen.Deactive();

                _currentSplashScreen = _viewerSplashScreen;

                // autoHide is off and the viewer stays the current screen, so a scene load will
                // not hide it.
                Show(false, false);

                _viewerSplashScreen._imagePositionTweener.Reset();
                _viewerSplashScreen._imageScaleTweener.Reset();
                
                _viewerSplashScreen._imagePositionTweener.Play();
                _viewerSplashScreen._imageScaleTweener.Play();

                _viewerSplashScreen._loadingPositionTweener.Play();
                _viewerSplashScreen._loadingBackgroundTweener.Reset();

                // This coroutine is not kept in _hideCoroutine, so StopHidding cannot cancel it.
                _globalCoroutineManager.StartCoroutine(WaitingTweensCoroutine(callback));
            }
        }
        
        /// <summary>
        /// Checks once per frame until none of the four viewer tweeners is active.
        /// </summary>
        private IEnumerator WaitingTweensCoroutine(Action callback)
        {
            yield return new WaitUntil(() => _viewerSplashScreen._imageScaleTweener.Active == false &&
                                             _viewerSplashScreen._imagePositionTweener.Active == false &&
                                             _viewerSplashScreen._loadingBackgroundTweener.Active == false && 
                                             _viewerSplashScreen._loadingPositionTweener.Active == false);

            callback();
            
            _hideCoroutine = null;
        }

        #endregion

        /// <summary>
        /// Reopens the gate; with autoHide set, the overlay hides one second later.
        /// </summary>
        private void OnSceneLoaded()
        {
            _canHide = true;

            if(_autoHide)
            {
                Hide(1f);
            }
        }
	}
}
