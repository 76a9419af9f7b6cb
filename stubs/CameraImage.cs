// Stand-in for the host's assembly (not part of the plug-in): a camera frame and the marker type
// description, called members only.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using norraRia.easyMarker.Utils;

namespace norraRia.easyMarker
{
    public interface IMarkerTypeInfo
    {
        int TypeId { get; }
        string Name { get; }
    }

    /// <summary>
    /// One frame. RawImage copies the bitmap into a 24-bit BGR buffer that this frame owns, so the
    /// native side may draw into it and the result can be read back after the call.
    /// </summary>
    public class CameraImage
    {
        private byte[] _pixels;
        private GCHandle _pin;

        public Bitmap BitmapImage { get; set; }

        public CameraImage(Bitmap bitmap)
        {
            BitmapImage = bitmap;
        }

        ~CameraImage()
        {
            if (_pin.IsAllocated)
                _pin.Free();
        }

        public RawImageInfo RawImage
        {
            get
            {
                var bmp = BitmapImage;
                var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    int size = data.Stride * data.Height;
                    if (_pixels == null || _pixels.Length != size)
                    {
                        if (_pin.IsAllocated)
                            _pin.Free();
                        _pixels = new byte[size];
                        _pin = GCHandle.Alloc(_pixels, GCHandleType.Pinned);
                    }
                    Marshal.Copy(data.Scan0, _pixels, 0, size);
                    return new RawImageInfo
                    {
                        Width = data.Width,
                        Height = data.Height,
                        Stride = data.Stride,
                        Channels = 3,
                        Data = _pin.AddrOfPinnedObject()
                    };
                }
                finally
                {
                    bmp.UnlockBits(data);
                }
            }
        }
    }
}
