/*
 * Recognizes hollow-star markers with a stars image processor built with 5 and false. No settings
 * are persisted: the four processing flags come straight from the UI control on every frame.
 * Recognition turns every circle in the extracted information into a marker from its center and
 * radius, without filtering.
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
    public class HollowStarMarkerTypeRecognizer : BaseMarkerTypeRecognizer<StarsImageProcessor>
    {
        private StarsRecognizerControls _controls;

        public HollowStarMarkerTypeRecognizer()
            : base(new MarkerTypeInfo(MarkerType.HollowStar), new StarsImageProcessor(5, false))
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
            // The control flags are read on every call, so a change applies to the next processed
            // frame.
            return ImageProcessor.ProcessImage(_controls.GetContoursImage, _controls.DrawContours, _controls.GetBinaryImage,
                _controls.DrawDefects, camImage, getProcessedImage, ref finalInfo);
        }



        public override void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo)
        {
            // Returns without adding markers when no circles were extracted.
            if (extractedInfo.Circles == null)
                return;

            foreach (cvCircleInfo circle in extractedInfo.Circles)
            {
                MarkerData md = new MarkerData(new eMVector(circle.centerX, circle.centerY), circle.radius);
                // Goes through addMarkerData, so the recognition mode decides whether this merges
                // into an existing marker or starts a new one.
                addMarkerData(md, settings, markers);
            }
        }

        #endregion
    }
}
