/*
 * Turns player input into movement of the main orthographic camera each frame. A one-finger or
 * left-mouse drag pans it, a two-finger pinch or the scroll wheel zooms it, and a double tap asks
 * CameraManager to zoom and move. Tick picks touch or mouse handling and skips input while sharing
 * is active. All moves end in PanCameraToPos and ZoomCamera, which clamp the camera's position to
 * the config bounds and its size to the scaled limits. Initialize must run before Tick, because it
 * sets the camera, the zoom limits and the speeds. Signals from the bus reset drag state or pause
 * input.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

namespace Briralix.Ixvatec
{
	public class ViewerCameraManager : IInitializable, ITickable
	{
		[Inject] private readonly RuntimeGameConfig _runtimeGameConfig = null;
		[Inject] private readonly GameConfig _gameConfig = null;
		[Inject] private readonly UIBlackoutImage _blur = null;
		[Inject] private readonly TutorialManager _tutorialManager = null;
		[Inject] private readonly CameraManager _cameraManager = null;
		private Camera _camera;

		[Inject] private readonly SignalBus _signalBus;


		Vector3 _lastPanPosition = Vector3.zero;
		Vector3 _firstPanPosition = Vector3.zero;
		bool _wasZoomingLastFrame = false;// Touch mode only
		bool _wasMoveLastFrame;
		Vector2[] _lastZoomPositions = null;// Touch mode only
		Vector2[] _newZoomPositions = null;
		float _oldDistance = 0f;// Touch mode only
		float _lastTapTime = 0f;
		Vector2 _lastTapPosition = Vector2.zero;
		Vector2 _cameraMinMaxOrthoZoom;
		/// <summary>
		/// Holds the smallest size in x and the largest in y, both scaled by
		/// CameraManager.GetScaleCoef.
		/// </summary>
		public Vector2 CameraMinMaxOrthoZoom => _cameraMinMaxOrthoZoom;
		private Transform transform => _camera.transform;
		float _cameraStartOrthoZoom = 0f;
		/// <summary>
		/// The start size divided by the largest size: a start of 6 with a largest of 12 gives 0.5.
		/// </summary>
		public float StartZoomCoef => _cameraStartOrthoZoom / _cameraMinMaxOrthoZoom.y;
		bool _sharingActivate = false;
		PointerEventData _eventDataCurrentPosition;
		readonly List<RaycastResult> _raycastsResults = new List<RaycastResult>();
		public delegate void ZoomCoefParameter(float coef);
		public event ZoomCoefParameter onZooming;// Мастштаб на 0-1
		/// <summary>
		/// The getter divides the current size by the largest size. The setter scales the value
		/// back up and clamps it. With limits 2..10, setting 0.1 gives size 2, so the coefficient
		/// reported to onZooming is 0.2.
		/// </summary>
		public float ZoomCoef
		{
			get
			{
				return _camera.orthographicSize / _cameraMinMaxOrthoZoom.y;
			}
			set
			{
				_camera.orthographicSize = Mathf.Clamp(value * _cameraMinMaxOrthoZoom.y, _cameraMinMaxOrthoZoom.x, _cameraMinMaxOrthoZoom.y);
				if (onZooming != null) { onZooming(ZoomCoef); }
			}
		}

		private float _cameraOrthoZoomSpeed;
		private float _cameraOrthoZoomSpeedMouse;
		private float _cameraTranslateSpeed;
		private float _cameraTranslateSpeedMouse;

		/// <summary>
		/// The lowest value ZoomCoef can reach.
		/// </summary>
		public float MinZoomCoef => _cameraMinMaxOrthoZoom.x / _cameraMinMaxOrthoZoom.y;

		private Vector3 _mousePos;
		private Vector3 _newPosition;
		private float _distance;
		private float _newDistance;
		private float _speedMooving;
		private Vector3 _lastMouseWorldPosition = Vector3.zero;
		private float _doubleTapZoomValue;
		private float _doubleTapZoomCoef;
		private Touch _touch0, _touch1;

		/// <summary>
		/// Canceled means no gesture is in progress. Tick checks for UI under the pointer only in
		/// that state, so a drag that began in the world keeps working when it passes over UI.
		/// </summary>
		private TouchPhase _touchPhase = TouchPhase.Canceled;
		public TouchPhase TouchPhase => _touchPhase;

		public ViewerCameraManager(
			SignalBus signalBus
		)
		{

			_signalBus = signalBus;
		}

		public void Initialize()
		{
			if (_camera == null)
			{
				_camera = Camera.main;
			}

			_cameraMinMaxOrthoZoom = _gameConfig.CameraMinMaxOrthoZoom * _cameraManager.GetScaleCoef();
			_cameraStartOrthoZoom = _gameConfig.CameraStartOrthoZoom * _cameraManager.GetScaleCoef();

			_camera.orthographicSize = _cameraStartOrthoZoom;

			_signalBus.Subscribe<UseSymbolSignal>(OnUseSymbol);

			_signalBus.Subscribe<OnSharingZoominSignal>(OnSharingZoomin);
			_signalBus.Subscribe<OnSharingZoomoutFinishedSignal>(OnSharingZoomoutFinished);
			_signalBus.Subscribe<ShowSharingMenuSignal>(OnShowSharingMenu);

			_cameraOrthoZoomSpeed = _gameConfig.GetCameraOrthoZoomSpeed;
			_cameraOrthoZoomSpeedMouse = _gameConfig.GetCameraOrthoZoomSpeedMouse;
			_cameraTranslateSpeed = _gameConfig.GetCameraTranslateSpeed;
			_cameraTranslateSpeedMouse = _gameConfig.GetCameraTranslateSpeedMouse;
		}

		public void Tick()
		{
			if (_sharingActivate)
			{
				return;
			}

			if (_touchPhase != TouchPhase.Canceled || !IsPointerOverUIObject())
			{
				// WebGL always takes the mouse path, even on devices that report touch support.
				if (Input.touchSupported && Application.platform != RuntimePlatform.WebGLPlayer)
				{
					HandleTouch();
				}
				else
				{
					HandleMouse();
				}
			}
		}

		/// <summary>
		/// Counts a tap as the second of a double tap when it comes within DoubleTapDelay of the
		/// last one and lies within 2 × ZoomCoef world units of it. Positions are compared in world
		/// space.
		/// </summary>
		private void CheckDoubleTap()
		{
			if (!_runtimeGameConfig.Settings.DoubleClickEnable)
			{
				return;
			}

			_newPosition = _camera.ScreenToWorldPoint(_touch0.position);

			if (Time.timeSinceLevelLoad - _lastTapTime < _gameConfig.DoubleTapDelay && Vector2.Distance(_lastTapPosition, _newPosition) < 2f * ZoomCoef)
			{
				// Acts only when the tap lies inside the pan bounds: x between .x and .z, y
				// between .y and .w.
				if (_newPosition.x >= _gameConfig.CameraTranslateMinMaxValue.x && _newPosition.x <= _gameConfig.CameraTranslateMinMaxValue.z && _newPosition.y >= _gameConfig.CameraTranslateMinMaxValue.y && _newPosition.y <= _gameConfig.CameraTranslateMinMaxValue.w)
				{
					_doubleTapZoomValue = -1f;
					_doubleTapZoomCoef = ZoomCoef;

					// Picks the target coefficient. Above 0.5 it targets 0.3, above 0.15 it
					// targets 0.1, and otherwise it stays at -1, meaning no zoom. For example, a
					// coefficient of 0.4 targets 0.1, with an amount of 0.3.
					if (_doubleTapZoomCoef > 0.5f)
					{
						_doubleTapZoomValue = 0.3f;
					}
					else if (_doubleTapZoomCoef > 0.15f)
					{
						_doubleTapZoomValue = 0.1f;
					}

					if (_doubleTapZoomValue > 0f)
					{
						// In both branches the target is below the current coefficient, so this is
						// true.
						var zoomIn = _doubleTapZoomCoef > _doubleTapZoomValue;
						_cameraManager.OnZooming(
							zoomIn,
							_doubleTapZoomValue,
							-1f,
							Mathf.Abs(_doubleTapZoomValue - _doubleTapZoomCoef)
						);

						_cameraManager.OnTranslate(
							zoomIn,
							_newPosition,
							-1f
						);
					}
				}

				// Clears the time so a third tap cannot pair with the second one.
				_lastTapTime = 0f;
			}
			else
			{
				// The -1 marker set by OnUseSymbol is only cleared here, so this tap does not
				// become the first half of a double tap.
				if (_lastTapTime < 0f)
				{
					_lastTapTime = 0f;
				}
				else
				{
					_lastTapTime = Time.timeSinceLevelLoad;
				}
			}

			_lastTapPosition = _newPosition;
		}

		private void HandleTouch()
		{
			switch (Input.touchCount)
			{
				// With no fingers down, the gesture ends and the blur started by a drag is
				// removed.
				case 0: // No touches - UNZOOM and UNPAN
					_touchPhase = TouchPhase.Canceled;

					_wasZoomingLastFrame = false;

					if (_wasMoveLastFrame)
					{
						_wasMoveLastFrame = false;
						_blur.DeactivateOnlyRaw(false);
					}
					break;
				case 1: // PAN
					_mousePos = Input.mousePosition;
					if (_mousePos.x < 0 || _mousePos.x >= Screen.width || _mousePos.y < 0 || _mousePos.y >= Screen.height)
					{
						return;
					}

					_wasZoomingLastFrame = false;

					_touch0 = Input.GetTouch(0);

					switch (_touch0.phase)
					{
						case TouchPhase.Began: //----BEGAN
							_touchPhase = TouchPhase.Began;
							_firstPanPosition = _touch0.position;
							_lastPanPosition = _mousePos;
							break;
						case TouchPhase.Moved:
							// A touch counts as a pan only after moving more than 10 pixels from
							// where it began; the blur is turned on at that moment.
							if (!_wasMoveLastFrame && _touchPhase == TouchPhase.Began && Vector2.Distance(_firstPanPosition, _touch0.position) > 10)
							{
								_touchPhase = TouchPhase.Moved;
								_wasMoveLastFrame = true;
								_blur.ActivateOnlyRaw();
							}

							if (_wasMoveLastFrame)
							{
								// The offset is the previous point minus the current one, so the
								// camera moves against the finger and the scene follows it.
								PanCamera(_lastPanPosition - _mousePos, _cameraTranslateSpeed);
								_lastPanPosition = _mousePos;
							}
							break;
						case TouchPhase.Ended: //----END
							if (!TutorialManager.Activate)
							{
								CheckDoubleTap();
							}

							if (_wasMoveLastFrame)
							{
								_wasMoveLastFrame = false;
								_blur.DeactivateOnlyRaw(false);
							}

							// CheckDoubleTap has already run above. Zeroing the time here keeps
							// the end of a drag from starting a double tap.
							if (_touchPhase == TouchPhase.Moved)
							{
								_touchPhase = TouchPhase.Ended;
								_lastTapTime = 0f;
							}
							break;
					}
					break;
				case 2: // ZOOM & PAN
					_mousePos = Input.mousePosition;
					if (_mousePos.x < 0 || _mousePos.x >= Screen.width || _mousePos.y < 0 || _mousePos.y >= Screen.height)
					{
						return;
					}

					_touch0 = Input.GetTouch(0);
					_touch1 = Input.GetTouch(1);

					if (!_wasMoveLastFrame)
					{
						if (_touch0.phase == TouchPhase.Began || _touch1.phase == TouchPhase.Began)
						{
							// Starts a two-finger gesture only when the earlier single touch was
							// still in Began, or when both fingers landed in the same frame.
							if (_touchPhase == TouchPhase.Began || (_touch0.phase == TouchPhase.Began && _touch1.phase == TouchPhase.Began))
							{
								_blur.ActivateOnlyRaw();
								_wasMoveLastFrame = true;
							}
						}
					}

					if (_wasMoveLastFrame)
					{
						if (_touchPhase != TouchPhase.Moved)
						{
							_touchPhase = TouchPhase.Moved;
							_lastTapTime = 0f;
						}

						_newZoomPositions = new Vector2[]
						{
						_touch0.position,
						_touch1.position
						};

						// On the first pinch frame it records only the baseline distance and pan
						// point; zooming starts on the next frame.
						if (!_wasZoomingLastFrame)
						{
							_lastZoomPositions = _newZoomPositions;
							_wasZoomingLastFrame = true;
							_lastPanPosition = _mousePos;

							_oldDistance = Vector2.Distance(_lastZoomPositions[0], _lastZoomPositions[1]);
						}
						else
						{
							_newDistance = Vector2.Distance(_newZoomPositions[0], _newZoomPositions[1]);


							// Stores the world point under the pan point before zooming. After the
							// zoom, the camera is shifted by how far that point moved, so it stays
							// under the fingers.
							_lastMouseWorldPosition = _camera.ScreenToWorldPoint(_mousePos);
							// Spreading the fingers gives a positive offset, which shrinks the
							// size. The speed is multiplied by ZoomCoef, so each pixel changes the
							// size less when zoomed in.
							ZoomCamera(_newDistance - _oldDistance, _cameraOrthoZoomSpeed * ZoomCoef);
							PanCameraToPos(_lastMouseWorldPosition - _camera.ScreenToWorldPoint(_mousePos));

							_lastZoomPositions = _newZoomPositions;
							_oldDistance = _newDistance;


							_distance = Vector3.Distance(_lastPanPosition, _mousePos);
							if (_distance > 0)
							{
								PanCamera(_lastPanPosition - _mousePos, _cameraTranslateSpeed);
								_lastPanPosition = _mousePos;
							}
						}

						// When one finger lifts, the pinch baseline is reset and panning continues
						// from the remaining finger.
						if (_touch0.phase == TouchPhase.Ended || _touch1.phase == TouchPhase.Ended)
						{
							_wasZoomingLastFrame = false;

							if (_touch0.phase == TouchPhase.Ended && _touch1.phase == TouchPhase.Ended)
							{
								_wasMoveLastFrame = false;
								_blur.DeactivateOnlyRaw(false);

								_touchPhase = TouchPhase.Ended;
								_lastTapTime = 0f;
							}
							else if (_touch0.phase == TouchPhase.Ended)
							{
								_lastPanPosition = _touch1.position;
							}
							else if (_touch1.phase == TouchPhase.Ended)
							{
								_lastPanPosition = _touch0.position;
							}
						}
					}
					break;
			}
		}

		private void HandleMouse()
		{
			_mousePos = Input.mousePosition;
			if (_mousePos.x < 0 || _mousePos.x >= Screen.width || _mousePos.y < 0 || _mousePos.y >= Screen.height)
			{
				return;
			}

			// On mouse down, capture it's position.
			// Otherwise, if the mouse is still down, pan the camera.
			if (Input.GetMouseButtonDown(0))
			{
				_lastPanPosition = _mousePos;
				_touchPhase = TouchPhase.Began;
			}
			else if (Input.GetMouseButton(0))
			{
				_distance = Vector3.Distance(_lastPanPosition, _mousePos);
				if (_distance > 0f)
				{
					PanCamera(_lastPanPosition - _mousePos, _cameraTranslateSpeedMouse);
					_lastPanPosition = _mousePos;
				}

				// A click turns into a drag after more than 0.1 pixels of movement.
				if (_touchPhase == TouchPhase.Began && _distance > 0.1f)
				{
					_touchPhase = TouchPhase.Moved;
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (_touchPhase == TouchPhase.Moved)
				{
					_touchPhase = TouchPhase.Ended;
				}
			}
			else
			{
				// With the button idle, the state returns to Canceled, which turns the UI check in
				// Tick back on.
				_touchPhase = TouchPhase.Canceled;
			}

			// Check for zoom scroll action
			float mouseScrollWheelAxis = Input.GetAxis("Mouse ScrollWheel");
			// A positive scroll zooms in, keeping the world point under the cursor fixed the same
			// way as a pinch.
			if (Mathf.Abs(mouseScrollWheelAxis) > 0.001f)
			{
				_lastMouseWorldPosition = _camera.ScreenToWorldPoint(_mousePos);
				ZoomCamera(mouseScrollWheelAxis, _cameraOrthoZoomSpeedMouse);
				PanCameraToPos(_lastMouseWorldPosition - _camera.ScreenToWorldPoint(_mousePos));
			}
		}

		/// <summary>
		/// Translates the camera and subsequently clamps it within set bounds
		/// </summary>
		/// <param name="offset">Value by which the camera is moved</param>
		/// <param name="speed">Speed movement of camera</param>
		private void PanCamera(Vector3 offset, float speed)
		{
			if (!TutorialManager.Activate)
			{
				// Converts pixels to world units. The size is half the view height, so with size
				// 5, a full-height viewport and a 1000-pixel screen, one pixel is 0.01 units.
				_speedMooving = _camera.orthographicSize / _camera.rect.height / Screen.height * 2;
				PanCameraToPos(offset * _speedMooving * speed);
			}
		}

		/// <summary>
		/// Move camera to value
		/// </summary>
		/// <param name="moveToPosition">Value</param>
		private void PanCameraToPos(Vector3 moveToPosition)
		{
			// Moves the camera first, then clamps x and y to the configured bounds; z is left
			// unchanged.
			transform.Translate(moveToPosition, Space.World);
			_newPosition = transform.position;

			_newPosition.x = Mathf.Clamp(transform.position.x, _gameConfig.CameraTranslateMinMaxValue.x, _gameConfig.CameraTranslateMinMaxValue.z);
			_newPosition.y = Mathf.Clamp(transform.position.y, _gameConfig.CameraTranslateMinMaxValue.y, _gameConfig.CameraTranslateMinMaxValue.w);

			transform.position = _newPosition;
		}

		/// <summary>
		/// Zooms the camera and subsequently clamps it within set bounds
		/// </summary>
		/// <param name="offset">Value by which the camera is zoomed</param>
		/// <param name="speed">Speed zooming of camera</param>
		private void ZoomCamera(float offset, float speed)
		{
			if (Mathf.Abs(offset) < 0.001f)
			{
				return;
			}

			// While a tutorial is active, zooming is allowed only if the tutorial accepts the
			// matching zoom-in or zoom-out action.
			if (!TutorialManager.Activate || _tutorialManager.CheckAction(offset > 0 ? GameEnums.TutorialAction.ZoomIn : GameEnums.TutorialAction.ZoomOut))
			{
				// For example, a size of 8 with an offset of 2 and a speed of 0.5 becomes 7, then
				// is kept within the limits.
				_camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize - offset * speed, _cameraMinMaxOrthoZoom.x, _cameraMinMaxOrthoZoom.y);

				if (onZooming != null)
				{
					onZooming(ZoomCoef);
				}
			}
		}

		/// <summary>
		/// Raycasts every event-system raycaster at the pointer position. A thrown exception is
		/// logged instead of propagating.
		/// </summary>
		public bool IsPointerOverUIObject()
		{
			_eventDataCurrentPosition = new PointerEventData(EventSystem.current)
			{
				position = Input.mousePosition
			};

			try
			{
				_raycastsResults.Clear();
				EventSystem.current.RaycastAll(_eventDataCurrentPosition, _raycastsResults);
			}
			catch (System.Exception ex)
			{
				DebugManager.LogException(ex);
			}

			return _raycastsResults != null && _raycastsResults.Count > 0;
		}

		private void OnUseSymbol(UseSymbolSignal signal)
		{
			// Sets the marker that CheckDoubleTap treats as "ignore the next tap".
			_lastTapTime = -1;
		}

		private void OnSharingZoomin()
		{
			// Stops Tick from handling input until the zoom-out finished signal arrives.
			_sharingActivate = true;
		}

		private void OnSharingZoomoutFinished()
		{
			_sharingActivate = false;
		}


		private void OnShowSharingMenu(ShowSharingMenuSignal signal)
		{
			// Ends any drag in progress the same way lifting the finger would, removing the blur
			// and keeping the drag from counting as a tap.
			if (_wasMoveLastFrame)
			{
				_wasMoveLastFrame = false;
				_blur.DeactivateOnlyRaw(false);
			}

			if (_touchPhase == TouchPhase.Moved)
			{
				_touchPhase = TouchPhase.Ended;
				_lastTapTime = 0f;
			}
		}

	}
}
