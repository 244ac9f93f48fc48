// Stand-in for the TextureScaler native plugin (TextureScalerPlugin.ResizeTextureBytes): RGBA pixels resampled for real (bicubic).
using System;
using Stubs;
using Unity.Collections;

public static class TextureScalerPlugin
{
    public enum ImageFilterMode
    {
        BiCubic
    }

    // Pixels are 32-bit RGBA ints (R in the low byte); the result is width x height x 4 bytes in the same row order.
    // The quality argument is recorded; the Catmull-Rom kernel does not use it.
    public static byte[] ResizeTextureBytes(NativeArray<int> data, int inWidth, int inHeight, int outWidth, int outHeight,
        ImageFilterMode mode, float quality)
    {
        if (inWidth <= 0 || inHeight <= 0 || outWidth <= 0 || outHeight <= 0 || data.Length < inWidth * inHeight)
        {
            StubLog.Record("TextureScaler", "resize " + inWidth + "x" + inHeight + " -> " + outWidth + "x" + outHeight + " refused");
            return null;
        }
        var source = new int[inWidth * inHeight];
        for (int i = 0; i < source.Length; i++)
        {
            source[i] = data[i];
        }
        var result = new byte[outWidth * outHeight * 4];
        float scaleX = (float)inWidth / outWidth;
        float scaleY = (float)inHeight / outHeight;
        var wx = new float[4];
        var wy = new float[4];
        var sum = new float[4];
        for (int y = 0; y < outHeight; y++)
        {
            float sy = (y + 0.5f) * scaleY - 0.5f;
            int y0 = (int)Math.Floor(sy);
            Weights(sy - y0, wy);
            for (int x = 0; x < outWidth; x++)
            {
                float sx = (x + 0.5f) * scaleX - 0.5f;
                int x0 = (int)Math.Floor(sx);
                Weights(sx - x0, wx);
                Array.Clear(sum, 0, 4);
                for (int j = 0; j < 4; j++)
                {
                    int row = Math.Clamp(y0 - 1 + j, 0, inHeight - 1) * inWidth;
                    for (int i = 0; i < 4; i++)
                    {
                        int pixel = source[row + Math.Clamp(x0 - 1 + i, 0, inWidth - 1)];
                        float w = wx[i] * wy[j];
                        for (int c = 0; c < 4; c++)
                        {
                            sum[c] += ((pixel >> (8 * c)) & 0xFF) * w;
                        }
                    }
                }
                int o = (y * outWidth + x) * 4;
                for (int c = 0; c < 4; c++)
                {
                    result[o + c] = (byte)Math.Clamp((int)Math.Round(sum[c]), 0, 255);
                }
            }
        }
        StubLog.Record("TextureScaler", "resize " + inWidth + "x" + inHeight + " -> " + outWidth + "x" + outHeight + " " + mode + " quality " + quality);
        return result;
    }

    // Catmull-Rom weights of the four neighbours for a fractional offset t in [0, 1).
    private static void Weights(float t, float[] w)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        w[0] = 0.5f * (-t3 + 2f * t2 - t);
        w[1] = 0.5f * (3f * t3 - 5f * t2 + 2f);
        w[2] = 0.5f * (-3f * t3 + 4f * t2 + t);
        w[3] = 0.5f * (t3 - t2);
    }
}
