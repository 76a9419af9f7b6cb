/*
 * Detects stars with a fixed number of arms in a camera image through a native library and returns
 * their enclosing circles. ProcessImage first calls ST_ProcessImage, which analyses the image and
 * reports how many stars it found. Only when that call returns 1 does ProcessImage allocate an
 * unmanaged buffer for that many cvCircleInfo, fill it with ST_GetCurrentData, copy it into
 * finalInfo.Circles and free it. The arm count and filled flag are set once per instance.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using norraRia.easyMarker;
using norraRia.easyMarker.Utils;
using norraRia.easyMarker.Processing.MarkerTypeRecognizer;

namespace norraRia.easyMarker.Processing.ImageProcessor
{
    public class StarsImageProcessor
    {
        private int _numArms;
        private bool _getFilled;

        /// <summary>
        /// Every option is an int, so ProcessImage converts each bool to 1 or 0; stars receives the
        /// number of detected stars.
        /// </summary>
        [DllImport("norraRia.easyMarker.NativeProcessing.dll", EntryPoint = "ST_ProcessImage", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ST_ProcessImage(ref RawImageInfo imgInfo,
                                                  int numArmsPerStar,
                                                  int getFilledStars,
                                                  int getContoursImage,
                                                  int drawContours,
                                                  int getBinaryImage,
                                                  int drawDefects,
                                                  ref int stars);
        
        [DllImport("norraRia.easyMarker.NativeProcessing.dll", EntryPoint = "ST_GetCurrentData", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int ST_GetCurrentData(cvCircleInfo* stars);
      
        public StarsImageProcessor(int numArms, bool getFilled)
        {
            _numArms = numArms;
            _getFilled = getFilled;
        }

        public unsafe Bitmap ProcessImage(bool getContoursImage,
            bool drawContours,
            bool getBinaryImage,
            bool drawDefects,
            CameraImage camImage,
            bool getProcessedImage,
            ref ImageExtractedInformation finalInfo )
        {
            // imgInfo is passed by ref, so the native call may write to it, and the possibly
            // updated copy is what ConvertToBitmap reads.
            RawImageInfo imgInfo = camImage.RawImage;

            int starsCount = 0;

            int retValue = ST_ProcessImage(ref imgInfo,
                                           _numArms, 
                                           _getFilled ? 1 : 0,
                                           getContoursImage ? 1 : 0,
                                           drawContours ? 1 : 0,
                                           getBinaryImage ? 1 : 0,
                                           drawDefects ? 1 : 0, 
                                           ref starsCount );

            // Any result other than 1 returns null and leaves finalInfo untouched.
            if( retValue != 1 )
            {
                return null;
            }

            // Without getProcessedImage the caller gets the original camera bitmap.
            Bitmap img = camImage.BitmapImage;
            if( getProcessedImage )
            {
                img = ImageUtils.ConvertToBitmap( imgInfo, camImage.BitmapImage );
            }
            // finalInfo is reset even when no stars are found, so Circles stays null for a count
            // of zero.
            finalInfo = new ImageExtractedInformation();
            if (starsCount > 0)
            {
                // Each cvCircleInfo holds three ints (12 bytes), so 5 stars need a 60-byte buffer.
                cvCircleInfo* stars = ( cvCircleInfo* )Marshal.AllocHGlobal( Marshal.SizeOf( typeof( cvCircleInfo ) ) * starsCount );
                // If fetching fails, Circles stays null, but the buffer is still freed below.
                if( ST_GetCurrentData( stars ) == 1 )
                {                    
                    finalInfo.Circles = new cvCircleInfo[ starsCount ];
                    for( int x = 0; x < starsCount; x++ )
                    {
                        finalInfo.Circles[ x ] = stars[ x ];
                    }                   
                }
                Marshal.FreeHGlobal( ( IntPtr )stars );
            }
         
            return img;
        }        
    }
}
