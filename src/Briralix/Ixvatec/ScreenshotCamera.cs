/*
 * Unity ensures an object with this component also has a Camera.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    [RequireComponent(typeof(Camera))]
    public class ScreenshotCamera : MonoBehaviour
    {
        public Camera Camera;
    }
}
