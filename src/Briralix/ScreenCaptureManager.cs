/*
 * Captures a camera's view into a new Texture2D. The camera renders into an enlarged temporary
 * render texture, and a region of the requested size is read from an offset inside it. The render
 * targets and the camera's enabled state are put back afterwards.
 */
using UnityEngine;
using Zenject;

namespace Briralix
{
    public class ScreenCaptureManager
    {
        private const float SizeKoef = 0.55f;
        private const float ZoneCoef = 0.22222222f;

        public Texture2D OnScreenCaptureFromCamera(Vector2Int resolution, TextureFormat textureFormat,
            Camera camera = null, bool mipMaps = false)
        {
            return OnScreenCaptureFromCamera(resolution[0], resolution[1], textureFormat, camera, mipMaps);
        }

        private static Texture2D OnScreenCaptureFromCamera(int width, int height, TextureFormat textureFormat,
            Camera camera = null, bool mipMaps = false)
        {
            // Without a given camera the main camera is used, and null is returned when there is
            // none.
            if (camera == null)
                camera = Camera.main;

            if (camera == null)
                return null;

            // A disabled camera is enabled only for this render.
            var cameraEnabledChange = !camera.enabled;
            if (cameraEnabledChange)
                camera.enabled = true;

            // For example, 1000x500 gives a 1818x909 render texture, read from about (404, 202).
            var size = GetSize(width, height);
            var inZone = new[] {size[0] * ZoneCoef, size[1] * ZoneCoef};

            var newTarget = RenderTexture.GetTemporary(size[0], size[1]);
            newTarget.Create();
            var oldTarget = RenderTexture.active;

            RenderTexture.active = newTarget;
            camera.targetTexture = newTarget;
            camera.Render();
            var screenShot = new Texture2D(width, height, textureFormat, mipMaps);
            screenShot.ReadPixels(new Rect(inZone[0], inZone[1], screenShot.width, screenShot.height), 0, 0);

            camera.targetTexture = null;
            // Outside play mode the active render texture is cleared instead of restored.
            RenderTexture.active = Application.isPlaying ? oldTarget : null;
            RenderTexture.ReleaseTemporary(newTarget);

            if (cameraEnabledChange)
                camera.enabled = false;

            return screenShot;
        }

        private static int[] GetSize(int width, int height)
        {
            return new[] {(int) (width / SizeKoef), (int) (height / SizeKoef)};
        }
    }
}
