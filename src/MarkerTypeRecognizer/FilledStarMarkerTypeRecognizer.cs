/*
 * Recognizes filled-star markers with a stars image processor built with 5 and true. It stores no
 * settings: the four drawing and output flags are read live from the UI control on every frame.
 * Recognition turns each circle in the extracted information into a marker with that circle's
 * center and radius, without further filtering.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Processing.UI;
using norraRia.easyMarker.Processing.ImageProcessor;
using norraRia.easyMarker.Model;

namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    [Export(typeof(IMarkerTypeRecognizer))]
    public class FilledStarMarkerTypeRecognizer : BaseMarkerTypeRecognizer<StarsImageProcessor>
    {
        private StarsRecognizerControls _controls;

        public FilledStarMarkerTypeRecognizer()
            : base(new MarkerTypeInfo(MarkerType.FilledStar), new StarsImageProcessor(5, true))
        {
            _controls = new StarsRecognizerControls();
        }
        

        #region IMarkerTypeRecognizer Members

        public override System.Windows.Forms.UserControl RecognizerControls
        {
            get
            {
                return _controls;
            }
        }


        /// <summary>
        /// No settings are loaded, and the default line values are ignored.
        /// </summary>
        public override void LoadSettings(IFileSystemContext fsContext, List<XmlElement> xmlSettings, int defaultLineThreshold,
            int defaultMinLineLen, int defaultMaxLineGap)
        {
        }


        /// <summary>
        /// Reports success with a null element, since there is nothing to save.
        /// </summary>
        public override bool SaveSettings(IFileSystemContext fsContext, out XmlElement destElement)
        {
            destElement = null;
            return true;
        }


        public override Bitmap ProcessImage(CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo)
        {
            // The control's current flags are read on every call, so toggling them affects the
            // next frame.
            return ImageProcessor.ProcessImage(_controls.GetContoursImage, _controls.DrawContours, _controls.GetBinaryImage,
                _controls.DrawDefects, camImage, getProcessedImage, ref finalInfo);
        }



        public override void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo)
        {
            // Returns without adding markers when the processor reported no circles.
            if (extractedInfo.Circles == null)
                return;

            foreach (cvCircleInfo circle in extractedInfo.Circles)
            {
                MarkerData md = new MarkerData(new eMVector(circle.centerX, circle.centerY), circle.radius);
                // Each circle goes through addMarkerData, so in MultiPointsMode it may merge into
                // an existing marker.
                addMarkerData(md, settings, markers);
            }
        }

        #endregion
    }
}
