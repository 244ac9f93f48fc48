using System;

namespace Briralix.Ixvatec
{
    public partial class FileManager
    {
        /// <summary>
        /// Turns raw pixel rows upside down in place (a texture's rows go bottom-up, an image file's top-down).
        /// </summary>
        private static void InverseArray(ref byte[] bytes, int rowSize)
        {
            if (bytes == null || rowSize <= 0)
                return;

            var rows = bytes.Length / rowSize;
            var row = new byte[rowSize];
            for (int top = 0, bottom = rows - 1; top < bottom; top++, bottom--)
            {
                Buffer.BlockCopy(bytes, top * rowSize, row, 0, rowSize);
                Buffer.BlockCopy(bytes, bottom * rowSize, bytes, top * rowSize, rowSize);
                Buffer.BlockCopy(row, 0, bytes, bottom * rowSize, rowSize);
            }
        }
    }
}
