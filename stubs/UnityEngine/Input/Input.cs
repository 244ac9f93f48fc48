// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity engine): pointer and touch state that the start sets (held until changed), with touch-to-mouse simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }

        // Stand-in only: a touch for Input.SetTouches (deltaPosition is worked out from the finger's last touch).
        public static Touch Create(int fingerId, Vector2 position, TouchPhase phase)
        {
            return new Touch { fingerId = fingerId, position = position, rawPosition = position, phase = phase, tapCount = 1 };
        }
    }

    public static class Input
    {
        private static Touch[] _touches = new Touch[0];
        private static readonly Dictionary<int, Vector2> _lastFingerPositions = new Dictionary<int, Vector2>();
        private static Vector2 _mousePosition;
        private static bool _mouseDown;
        private static float _scroll;
        private static bool _seenButton;
        private static int _buttonChangedFrame = -1;

        static Input()
        {
            Engine.OnReset += ResetAll;
        }

        // A device of the build the game targets (Android): touch is supported. Stand-in: settable.
        public static bool touchSupported { get; set; } = true;

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount
        {
            get { return multiTouchEnabled ? _touches.Length : Math.Min(1, _touches.Length); }
        }

        public static Touch[] touches
        {
            get
            {
                Touch[] result = new Touch[touchCount];
                Array.Copy(_touches, result, result.Length);
                return result;
            }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return _touches[index];
        }

        // With touches set (and simulation on) the mouse follows the first touch.
        public static Vector3 mousePosition
        {
            get { return SimulatingMouse ? _touches[0].position : _mousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return new Vector2(0f, _scroll); }
        }

        public static bool mousePresent
        {
            get { return true; }
        }

        private static bool SimulatingMouse
        {
            get { return simulateMouseWithTouches && _touches.Length > 0; }
        }

        private static bool RawButton
        {
            get
            {
                if (SimulatingMouse)
                {
                    TouchPhase phase = _touches[0].phase;
                    return phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
                }
                return _mouseDown;
            }
        }

        // The button's state as this frame sees it; a change is noticed at the first query in a frame and counts as
        // that frame's Down/Up for every query in it.
        private static bool Latch()
        {
            bool raw = RawButton;
            if (raw != _seenButton)
            {
                _seenButton = raw;
                _buttonChangedFrame = CurrentFrame;
            }
            return _seenButton;
        }

        private static int CurrentFrame
        {
            get { return Engine.InFrame ? Engine.Frame : Engine.Frame + 1; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && Latch();
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Latch() && _buttonChangedFrame == CurrentFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !Latch() && _buttonChangedFrame == CurrentFrame;
        }

        // Only the scroll wheel axis carries input here; other axes read 0.
        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? _scroll : 0f;
        }

        // Stand-in only: the touches of the coming frames, held until changed or cleared.
        public static void SetTouches(params Touch[] touches)
        {
            touches = touches ?? new Touch[0];
            for (int i = 0; i < touches.Length; i++)
            {
                Vector2 last;
                if (touches[i].phase != TouchPhase.Began && _lastFingerPositions.TryGetValue(touches[i].fingerId, out last))
                {
                    touches[i].deltaPosition = touches[i].position - last;
                    touches[i].deltaTime = Engine.FrameTime;
                }
                _lastFingerPositions[touches[i].fingerId] = touches[i].position;
            }
            _touches = (Touch[])touches.Clone();
        }

        public static void ClearTouches()
        {
            _touches = new Touch[0];
            _lastFingerPositions.Clear();
        }

        // Stand-in only: the mouse of the coming frames (left button, wheel), held until changed.
        public static void SetMouse(Vector2 position, bool down, float scroll = 0f)
        {
            _mousePosition = position;
            _mouseDown = down;
            _scroll = scroll;
        }

        private static void ResetAll()
        {
            ClearTouches();
            _mousePosition = Vector2.zero;
            _mouseDown = false;
            _scroll = 0f;
            _seenButton = false;
            _buttonChangedFrame = -1;
            multiTouchEnabled = true;
        }
    }
}
