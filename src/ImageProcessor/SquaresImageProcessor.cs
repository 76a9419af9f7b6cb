/*
 * Runs the native square detector on a camera frame and copies the rectangles it found into an
 * ImageExtractedInformation. SQ_ProcessImage must run first, since it reports the count that sizes
 * the buffer SQ_GetCurrentData then fills. The boolean options reach native code as 1 or 0.
 */
using System;
using System.Runtime.InteropServices;
using norraRia.easyMarker.Utils;
using norraRia.easyMarker.Processing.MarkerTypeRecognizer;

namespace norraRia.easyMarker.Processing.ImageProcessor
{
    public class SquaresImageProcessor
    {
        [DllImport("norraRia.easyMarker.NativeProcessing.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SQ_ProcessImage( ref RawImageInfo imgInfo, int getContoursImage, int drawContours, ref int squares );

        [DllImport("norraRia.easyMarker.NativeProcessing.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int SQ_GetCurrentData( cvRectInfo* squares );

        /// <summary>
        /// On native failure this returns null without touching finalInfo. Otherwise finalInfo is
        /// replaced, and Rects stays unset when no squares were found or retrieval failed.
        /// </summary>
        public unsafe System.Drawing.Bitmap ProcessImage( bool getContoursImage, bool drawContours, 
            CameraImage camImage, bool getProcessedImage,
            ref ImageExtractedInformation finalInfo)
        {
            RawImageInfo img = camImage.RawImage;
            int squaresCount = 0;

            int ret = SQ_ProcessImage( ref img, getContoursImage ? 1 : 0, drawContours ? 1 : 0, ref squaresCount );
            if (ret != 1)
                return null;

            System.Drawing.Bitmap result = camImage.BitmapImage;
            if (getProcessedImage)
                result = ImageUtils.ConvertToBitmap(img, camImage.BitmapImage);

            finalInfo = new ImageExtractedInformation();
            if (squaresCount > 0)
            {
                cvRectInfo* pRectangles = (cvRectInfo*)Marshal.AllocHGlobal(Marshal.SizeOf(typeof(cvRectInfo)) * squaresCount);
                if (SQ_GetCurrentData(pRectangles) == 1)
                {
                    finalInfo.Rects = new cvRectInfo[squaresCount];
                    for (int c = 0; c < squaresCount; c++)
                    {
                        finalInfo.Rects[c] = pRectangles[c];
                    }
                }

                // The buffer is freed whether or not SQ_GetCurrentData succeeded.
                Marshal.FreeHGlobal((IntPtr)pRectangles);
            }

            return result;
        }
    }
}
