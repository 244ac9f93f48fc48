// Stand-in for the LodePNG native plugin (LodePngPlugin.Encode32): RGBA pixels encoded to PNG by StbImageWriteSharp.
using System.IO;
using StbImageWriteSharp;
using Stubs;

public static class LodePngPlugin
{
    private static readonly object _lock = new object();

    // Rows as given (first row on top); null when the buffer is smaller than width x height x 4.
    public static byte[] Encode32(ref byte[] bytes, uint width, uint height)
    {
        long needed = (long)width * height * 4;
        if (bytes == null || width == 0 || height == 0 || bytes.Length < needed)
        {
            StubLog.Record("LodePng", "encode " + width + "x" + height + " refused: " + (bytes == null ? 0 : bytes.Length) + " bytes");
            return null;
        }
        using (var stream = new MemoryStream())
        {
            lock (_lock)
            {
                new ImageWriter().WritePng(bytes, (int)width, (int)height, ColorComponents.RedGreenBlueAlpha, stream);
            }
            var png = stream.ToArray();
            StubLog.Record("LodePng", "encode " + width + "x" + height + " -> " + png.Length + " bytes");
            return png;
        }
    }
}
