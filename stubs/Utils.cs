// Stand-in for the host's assembly (not part of the plug-in): the raw picture handed to the
// native library and its way back to a Bitmap, called members only.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace norraRia.easyMarker.Utils
{
    /// <summary>
    /// Pixels as the native library reads them: 24-bit BGR rows of Stride bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RawImageInfo
    {
        public int Width;
        public int Height;
        public int Stride;
        public int Channels;
        public IntPtr Data;
    }

    public static class ImageUtils
    {
        /// <summary>
        /// A new 24-bit Bitmap holding the raw pixels; the frame's own bitmap is left as it is.
        /// </summary>
        public static Bitmap ConvertToBitmap(RawImageInfo raw, Bitmap frame)
        {
            var bmp = new Bitmap(raw.Width, raw.Height, PixelFormat.Format24bppRgb);
            var data = bmp.LockBits(new Rectangle(0, 0, raw.Width, raw.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[raw.Width * 3];
            for (int y = 0; y < raw.Height; y++)
            {
                Marshal.Copy(raw.Data + y * raw.Stride, row, 0, row.Length);
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            bmp.UnlockBits(data);
            return bmp;
        }
    }
}
