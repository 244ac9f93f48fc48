/*
 * Animates the viewer camera into and out of a sharing preview, driven by signals from a
 * SignalBus. On zoom-in it remembers the current zoom and camera position, unless the image is
 * complete, in which case it uses 1 and the origin. It then runs zoom and translate coroutines
 * toward ZoomCoef 1 and a preview position computed in Awake. Zoom-out runs the same pair back to
 * the remembered values. Each direction fires a finished signal once both coroutines have cleared
 * their handles.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class CameraManager : MonoBehaviour
	{
		public Vector3 GetPreviewPosition
		{
			get
			{
				return this._previewPosition;
			}
		}

		private void Awake()
		{
			this._signalBus.Subscribe<OnSharingZoominSignal>(this.PreviewActivate);
			this._signalBus.Subscribe<OnSharingZoomoutSignal>(this.PreviewDeactivate);
			this._signalBus.Subscribe<CompleteImageSignal>(this.CompleteImage);
			this._signalBus.Subscribe<ContinueColoringImageSignal>(this.ContinueColoringImage);
			// Mathf.Lerp clamps the aspect ratio to 0..1, so landscape screens use
			// _verticalCoefTable. A 1080x1920 portrait screen gives 1.2 + (0.57 - 1.2) * 0.5625 =
			// 0.8456, or 0.8156 after the offset below.
			float heightRatio = Mathf.Lerp(this._verticalCoef, this._verticalCoefTable, (float)Screen.width / Screen.height);
			heightRatio -= 0.03f;
			Vector3 worldPoint = this._camera.ScreenToWorldPoint(new Vector2(0f, (float)Screen.height * heightRatio));
			// The screen row at that height is converted to world space, and its y is negated to
			// give the camera target.
			this._previewPosition = new Vector2(0f, -worldPoint.y);
		}

		private void CompleteImage()
		{
			this._completeImage = true;
		}

		/// <summary>
		/// Resets the restore targets so a later zoom-out returns to the pinch zoom's starting
		/// coefficient and the origin.
		/// </summary>
		private void ContinueColoringImage(ContinueColoringImageSignal signal)
		{
			this._completeImage = false;
			this._currentZoomKoef = this._pinchZoom.StartZoomCoef;
			this._currentCameraPosition = Vector3.zero;
		}

		public float GetScaleCoef()
		{
			float aspectRatio = (float)Screen.width / Screen.height;
			// Example: 1920 / 0.5625 / 200 ≈ 17.07 on a 1080x1920 screen.
			return this.horizontalResolution / aspectRatio / this.t;
		}

		private void PreviewActivate()
		{
			// These saved values are where PreviewDeactivate will return the camera.
			if (!this._completeImage)
			{
				this._currentZoomKoef = this._pinchZoom.ZoomCoef;
				this._currentCameraPosition = this._camera.transform.position;
			}
			else
			{
				this._currentZoomKoef = 1f;
				this._currentCameraPosition = Vector3.zero;
			}
			if (this._currentZoomCoroutine != null)
			{
				this._coroutineManager.StopCoroutine(this._currentZoomCoroutine);
			}
			// Passing false drives ZoomCoef up to 1 and moves the camera to _previewPosition.
			this._currentZoomCoroutine = this._coroutineManager.StartCoroutine(this.PreviewZoomingCoroutine(false, delegate()
			{
				this._signalBus.Fire<OnSharingZoominFinishedSignal>();
			}));
		}

		private void PreviewDeactivate()
		{
			this._completeImage = false;
			if (this._currentZoomCoroutine != null)
			{
				this._coroutineManager.StopCoroutine(this._currentZoomCoroutine);
			}
			this._currentZoomCoroutine = this._coroutineManager.StartCoroutine(this.PreviewZoomingCoroutine(true, delegate()
			{
				this._signalBus.Fire<OnSharingZoomoutFinishedSignal>();
			}));
		}

		/// <summary>
		/// Starts the zoom and translate coroutines together, then waits until both have set their
		/// handles back to null before calling the callback.
		/// </summary>
		private IEnumerator PreviewZoomingCoroutine(bool zooming, Action callback)
		{
			this.OnZooming(zooming, zooming ? this._currentZoomKoef : 1f, -1f, 1f);
			this.OnTranslate(zooming, zooming ? this._currentCameraPosition : this._previewPosition, -1f);
			yield return new WaitUntil(() => this._currentTranslateCoroutine == null && this._currentZoomingCoroutine == null);
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// The target is clamped to 0..1. Any zoom animation already running is stopped first, so
		/// only one runs at a time.
		/// </summary>
		public void OnZooming(bool zoomin, float finishValue, float speed = -1f, float coef = 1f)
		{
			this.OnZoomingStop();
			finishValue = Mathf.Clamp01(finishValue);
			this._currentZoomingCoroutine = this._coroutineManager.StartCoroutine(this.PreviewZoomCoroutine(zoomin, finishValue, speed, coef));
		}

		public void OnZoomingStop()
		{
			if (this._currentZoomingCoroutine != null)
			{
				this._coroutineManager.StopCoroutine(this._currentZoomingCoroutine);
				this._currentZoomingCoroutine = null;
			}
		}

		private IEnumerator PreviewZoomCoroutine(bool zoomin, float finishValue, float speed, float coef)
		{
			if (speed < 0f)
			{
				speed = this._previewZoomingSpeed;
			}
			speed *= coef;
			this._previewZoomZ = this._pinchZoom.ZoomCoef;
			// With zoomin false, ZoomCoef rises toward the target. With zoomin true, it falls
			// toward it. Each step is clamped so it never passes the target.
			while ((!zoomin && this._previewZoomZ < finishValue) || (zoomin && this._previewZoomZ > finishValue))
			{
				if (!zoomin)
				{
					this._previewZoomZ += Time.deltaTime * speed;
					if (this._previewZoomZ > finishValue)
					{
						this._previewZoomZ = finishValue;
					}
				}
				else
				{
					this._previewZoomZ -= Time.deltaTime * speed;
					if (this._previewZoomZ < finishValue)
					{
						this._previewZoomZ = finishValue;
					}
				}
				this._pinchZoom.ZoomCoef = this._previewZoomZ;
				yield return null;
			}
			this._currentZoomingCoroutine = null;
			yield break;
		}

		public void OnTranslate(bool zoomin, Vector2 finishValue, float speed = -1f)
		{
			this.OnTranslateStop();
			this._currentTranslateCoroutine = this._coroutineManager.StartCoroutine(this.PreviewTranslateCoroutine(zoomin, finishValue, speed));
		}

		public void OnTranslateStop()
		{
			if (this._currentTranslateCoroutine != null)
			{
				this._coroutineManager.StopCoroutine(this._currentTranslateCoroutine);
				this._currentTranslateCoroutine = null;
			}
		}

		private IEnumerator PreviewTranslateCoroutine(bool zoomin, Vector2 finishValue, float speed)
		{
			if (speed < 0f)
			{
				speed = this._previewTranslateSpeed;
			}
			Vector3 startPosition = this._camera.transform.position;
			Vector3 finishPosition = new Vector3(finishValue.x, finishValue.y, startPosition.z);
			this._previewTranslateProgress = 0f;
			// Progress grows by deltaTime * speed, so with speed 1 the move takes about one
			// second. Vector3.Lerp clamps past 1, so the last frame lands exactly on the target,
			// and the camera's z is kept.
			while (this._previewTranslateProgress < 1f)
			{
				this._previewTranslateProgress += Time.deltaTime * speed;
				this._camera.transform.position = Vector3.Lerp(startPosition, finishPosition, this._previewTranslateProgress);
				yield return null;
			}
			this._currentTranslateCoroutine = null;
			yield break;
		}

		[SerializeField]
		private float _verticalCoef = 1.2f;

		[SerializeField]
		private float _verticalCoefTable = 0.57f;

		[SerializeField]
		private float horizontalResolution = 1920f;

		[SerializeField]
		private Vector3 _previewPosition = Vector2.zero;

		[SerializeField]
		private float _previewZoomingSpeed = 1f;

		[SerializeField]
		private float _previewTranslateSpeed = 1f;

		[SerializeField]
		private float t = 200f;

		[SerializeField]
		private Camera _camera;

		[Inject]
		private readonly ViewerCameraManager _pinchZoom;

		[Inject]
		private readonly CoroutineManager _coroutineManager;

		[Inject]
		private readonly SignalBus _signalBus;

		private float _currentZoomKoef;

		private Vector3 _currentCameraPosition;

		private Coroutine _currentZoomCoroutine;

		private Coroutine _currentZoomingCoroutine;

		private Coroutine _currentTranslateCoroutine;

		private bool _completeImage;

		private float _previewZoomZ;

		private float _previewTranslateProgress;
	}
}
