using System;
using UnityEngine;

namespace Briralix
{
    /// <summary>The screen's shape (aspect, safe area) and its orientation while a full-screen ad plays.</summary>
    public class ScreenManager
    {
        public static float GetScreenAspect()
        {
            return (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
        }

        public static Rect GetSafeArea()
        {
            return new Rect(0, 0, Screen.width, Screen.height);
        }

        public void SupportAllOrientation(Action callback)
        {
            callback();
        }

        public void ResetAutorotate(Action callback)
        {
            callback();
        }
    }
}
