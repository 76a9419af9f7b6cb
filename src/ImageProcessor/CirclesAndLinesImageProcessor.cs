/*
 * Runs the native circle-and-line detector on a camera frame and copies what it found into managed
 * arrays on an ImageExtractedInformation. ProcessImage calls CAL_ProcessImage first, which reports
 * the circle and line counts through its ref arguments. Only after that succeeds does it call
 * CAL_GetCurrentData to fill unmanaged buffers sized from those counts, so the two native calls
 * must stay in that order.
 */
using System;
using System.Runtime.InteropServices;
using norraRia.easyMarker.Utils;
using norraRia.easyMarker.Processing.MarkerTypeRecognizer;

namespace norraRia.easyMarker.Processing.ImageProcessor
{
    public class CirclesAndLinesImageProcessor
    {
        /// <summary>
        /// Any return value other than 1 makes ProcessImage give up and return null.
        /// </summary>
        [DllImport("norraRia.easyMarker.NativeProcessing.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CAL_ProcessImage(int lineTreshold, int minLineLen, int maxLineGap,
            ref RawImageInfo imgInfo, ref int numCircles, ref int numLines);

        [DllImport("norraRia.easyMarker.NativeProcessing.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int CAL_GetCurrentData(cvCircleInfo* circles, cvLineInfo* lines);

        /// <summary>
        /// On native failure this returns null and leaves finalInfo as passed in. Otherwise
        /// finalInfo is replaced, and its arrays stay unset when nothing was found or data
        /// retrieval failed.
        /// </summary>
        public unsafe System.Drawing.Bitmap ProcessImage(int lineTreshold, int minLineLen, int maxLineGap,
            CameraImage camImage, bool getProcessedImage,
            ref ImageExtractedInformation finalInfo
            )
        {
            RawImageInfo img = camImage.RawImage;

            int circlesCount = 0;
            int linesCount = 0;

            int ret = CAL_ProcessImage(lineTreshold, minLineLen, maxLineGap, ref img, ref circlesCount, ref linesCount);
            if (ret != 1)
                return null;

            System.Drawing.Bitmap result = camImage.BitmapImage;
            // The processed bitmap is built from img after the native call has run on it, with the
            // camera bitmap passed to ConvertToBitmap alongside it.
            if (getProcessedImage)
                result = ImageUtils.ConvertToBitmap(img, camImage.BitmapImage);

            finalInfo = new ImageExtractedInformation();
            if (circlesCount > 0 || linesCount > 0)
            {
                // Both buffers are sized from the counts reported by CAL_ProcessImage, so the
                // native side is expected to write exactly that many records into each.
                cvCircleInfo* pCircles = (cvCircleInfo*)Marshal.AllocHGlobal(Marshal.SizeOf(typeof(cvCircleInfo)) * circlesCount);
                cvLineInfo* pLines = (cvLineInfo*)Marshal.AllocHGlobal(Marshal.SizeOf(typeof(cvLineInfo)) * linesCount);

                if (CAL_GetCurrentData(pCircles, pLines) == 1)
                {
                    finalInfo.Circles = new cvCircleInfo[circlesCount];
                    finalInfo.Lines = new cvLineInfo[linesCount];
                    for (int c = 0; c < circlesCount; c++)
                    {
                        finalInfo.Circles[c].centerX = pCircles[c].centerX;
                        finalInfo.Circles[c].centerY = pCircles[c].centerY;
                        finalInfo.Circles[c].radius = pCircles[c].radius;
                    }
                    for (int c = 0; c < linesCount; c++)
                    {
                        finalInfo.Lines[c].x1 = pLines[c].x1;
                        finalInfo.Lines[c].y1 = pLines[c].y1;
                        finalInfo.Lines[c].x2 = pLines[c].x2;
                        finalInfo.Lines[c].y2 = pLines[c].y2;
                    }
                }

                // Both buffers are freed whether or not CAL_GetCurrentData succeeded.
                Marshal.FreeHGlobal((IntPtr)pCircles);
                Marshal.FreeHGlobal((IntPtr)pLines);
            }

            return result;
        }
    }
}
