using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;

using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Processing.UI;
using norraRia.easyMarker.Processing.ImageProcessor;
using norraRia.easyMarker.Model;


namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    /// <summary>
    /// The contract name must equal the type name for the embedded lookup to match.
    /// </summary>
    [DataContract(Name = "CrossOnlyMarkerTypeRecognizerSettings", Namespace = "norraRia.easyMarker.Processing")]
    public class CrossOnlyMarkerTypeRecognizerSettings
    {
        [DataMember]
        public int LineThreshold { get; set; }
        [DataMember]
        public int MinLineLen { get; set; }
        [DataMember]
        public int MaxLineGap { get; set; }
    }

    [Export(typeof(IMarkerTypeRecognizer))]
    public class CrossOnlyMarkerTypeRecognizer : BaseCircleMarkerTypeRecognizer<CirclesAndLinesImageProcessor>
    {
        private LinesRecognizerControls _controls;
        private CrossOnlyMarkerTypeRecognizerSettings _settings;

        public CrossOnlyMarkerTypeRecognizer()
            : base(new MarkerTypeInfo(MarkerType.CrossOnly), new CirclesAndLinesImageProcessor())
        {
            _controls = new LinesRecognizerControls();
            _controls.LineSettingsChanged += new EventHandler(_controls_LineSettingsChanged);
            // Sets the shared lines panel into its cross-only mode.
            _controls.ShowOnlyCrosses = true;

            _settings = new CrossOnlyMarkerTypeRecognizerSettings();
        }

        private void _controls_LineSettingsChanged(object sender, EventArgs e)
        {
            _settings.LineThreshold = _controls.LineThreshold;
            _settings.MinLineLen = _controls.MinLineLen;
            _settings.MaxLineGap = _controls.MaxLineGap;
        }


        public override System.Windows.Forms.UserControl RecognizerControls
        {
            get
            {
                return _controls;
            }
        }


        public override void LoadSettings(IFileSystemContext fsContext, List<XmlElement> xmlSettings, int defaultLineThreshold,
            int defaultMinLineLen, int defaultMaxLineGap)
        {
            string configFilePath = fsContext.MapPath(getRecognizerSettingsFile());

            // A null result means neither the embedded XML nor the file could be read, and the
            // given defaults are used.
            CrossOnlyMarkerTypeRecognizerSettings crossOnlyRecognizerSettings = loadRecognizerSettings<CrossOnlyMarkerTypeRecognizerSettings>(xmlSettings, configFilePath);

            if (crossOnlyRecognizerSettings != null)
            {
                _settings = crossOnlyRecognizerSettings;
            }
            else
            {
                _settings.LineThreshold = defaultLineThreshold;
                _settings.MaxLineGap = defaultMaxLineGap;
                _settings.MinLineLen = defaultMinLineLen;
            }

            // Re-assign result to controls
            _controls.LineThreshold = _settings.LineThreshold;
            _controls.MinLineLen = _settings.MinLineLen;
            _controls.MaxLineGap = _settings.MaxLineGap;
        }


        public override bool SaveSettings(IFileSystemContext fsContext, out XmlElement destElement)
        {
            string configFilePath = fsContext.MapPath(getRecognizerSettingsFile());
            return saveRecognizerSettings<CrossOnlyMarkerTypeRecognizerSettings>(_settings, configFilePath, out destElement);
        }


        public override Bitmap ProcessImage(CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo)
        {
            return ImageProcessor.ProcessImage(_settings.LineThreshold, _settings.MinLineLen, _settings.MaxLineGap,
                camImage, getProcessedImage, ref finalInfo);
        }



        /// <summary>
        /// The marker point is the average of the crossings inside the circle only; the circle
        /// center is not part of it.
        /// </summary>
        public override void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo)
        {
            // Processing only circles
            if (extractedInfo.Circles == null)
                return;

            List<eMVector> intersections = findLinesIntersections(extractedInfo.Lines);

            foreach (cvCircleInfo circle in extractedInfo.Circles)
            {
                eMVector center = new eMVector(circle.centerX, circle.centerY);
                // Starts at 0 because, unlike circle-and-lines, the center is not counted, though
                // its value stays in the sum.
                int centerCount = 0;

                foreach (eMVector intersection in intersections)
                {
                    if (isInCircle(circle, intersection))
                    {
                        center += intersection;
                        ++centerCount;
                    }
                }

                if (centerCount > 0)
                {
                    // Example: center (10,10) plus crossings (12,10) and (14,12) gives (36,32)/2 =
                    // (18,16), so the circle center weighs in without being counted.
                    center.X = center.X / centerCount;
                    center.Y = center.Y / centerCount;

                    // The average is dropped if it falls outside the circle, which the extra
                    // center term can cause.
                    if (isInCircle(circle, center))
                    {
                        MarkerData md = new MarkerData(center, circle.radius);
                        addMakerData(md, settings, markers);
                    }
                }
            }
        }
    }
}
