/*
 * Recognizes circle-only markers: circles that contain no intersection of detected line segments
 * are reported as markers at their own centers and radii, which is the complement of the
 * circle-and-lines case. It has no UI control or stored settings, and it runs the shared image
 * processor with fixed line parameters.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using norraRia.easyMarker.Processing.ImageProcessor;
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;


namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    [Export(typeof(IMarkerTypeRecognizer))]
    public class CircleOnlyMarkerTypeRecognizer : BaseCircleMarkerTypeRecognizer<CirclesAndLinesImageProcessor>
    {
        public CircleOnlyMarkerTypeRecognizer()
            : base(new MarkerTypeInfo(MarkerType.CircleOnly), new CirclesAndLinesImageProcessor())
        {}


        #region IMarkerTypeRecognizer Members

        public override System.Windows.Forms.UserControl RecognizerControls
        {
            get
            {
                return null;
            }
        }


        public override void LoadSettings(IFileSystemContext fsContext, List<XmlElement> xmlSettings, int defaultLineThreshold, 
            int defaultMinLineLen, int defaultMaxLineGap)
        {        
        }


        /// <summary>
        /// Nothing is persisted, so the caller gets a null element along with success.
        /// </summary>
        public override bool SaveSettings(IFileSystemContext fsContext, out XmlElement destElement)
        {
            destElement = null;
            return true;
        }


        public override Bitmap ProcessImage(CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo)
        {
            // Fixed values in the positions that the other recognizers fill with LineThreshold,
            // MinLineLen and MaxLineGap.
            return ImageProcessor.ProcessImage(40, 30, 10, camImage, getProcessedImage, ref finalInfo);
        }



        public override void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo)
        {
            // Processing only circles
            if (extractedInfo.Circles == null)
                return;

            List<eMVector> intersections = findLinesIntersections(extractedInfo.Lines);

            foreach (cvCircleInfo circle in extractedInfo.Circles)
            {
                eMVector center = new eMVector(circle.centerX, circle.centerY);
                // Used only as a flag: it becomes 1 when any intersection falls inside the circle.
                int centerCount = 0;

                foreach (eMVector intersection in intersections)
                {
                    if (isInCircle(circle, intersection))
                    {
                        centerCount = 1;
                        break;
                    }
                }

                // A marker is produced only when no intersection lies in the circle; with a null
                // or empty Lines array every circle qualifies.
                if (centerCount <= 0)
                {
                    MarkerData md = new MarkerData(center, circle.radius);
                    addMarkerData(md, settings, markers);
                }
                
            }
        }


        #endregion
    }
}
