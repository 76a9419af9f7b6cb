/*
 * Recognizes circle-and-lines markers: each detected circle that contains intersections of
 * detected line segments becomes a marker centered on the average of the circle center and those
 * intersections. The three line-detection parameters live in a serializable settings object that
 * is loaded from XML or a file, falls back to caller defaults, is pushed into the UI control, and
 * is updated back from the control whenever its LineSettingsChanged event fires.
 */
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
    /// The DataContract name equals the class name, which loadRecognizerSettings uses when it looks
    /// up the matching element in the XML settings list.
    /// </summary>
    [DataContract(Name = "CircleAndLinesMarkerTypeRecognizerSettings", Namespace = "norraRia.easyMarker.Processing")]
    public class CircleAndLinesMarkerTypeRecognizerSettings
    {
        [DataMember]
        public int LineThreshold { get; set; }
        [DataMember]
        public int MinLineLen { get; set; }
        [DataMember]
        public int MaxLineGap { get; set; }
    }


    [Export(typeof(IMarkerTypeRecognizer))]
    public class CircleAndLinesMarkerTypeRecognizer : BaseCircleMarkerTypeRecognizer<CirclesAndLinesImageProcessor>
    {
        private LinesRecognizerControls _controls;
        private CircleAndLinesMarkerTypeRecognizerSettings _settings;

        public CircleAndLinesMarkerTypeRecognizer()
            : base(new MarkerTypeInfo(MarkerType.CircleAndLines), new CirclesAndLinesImageProcessor())
        {
            _controls = new LinesRecognizerControls();
            _controls.LineSettingsChanged += new EventHandler(_controls_LineSettingsChanged);

            // All three values start at 0 and stay there until LoadSettings runs or the control
            // raises LineSettingsChanged.
            _settings = new CircleAndLinesMarkerTypeRecognizerSettings();
        }

        /// <summary>
        /// Writes into whatever object _settings holds at that moment, so the control stays linked
        /// even after LoadSettings replaces the object.
        /// </summary>
        private void _controls_LineSettingsChanged(object sender, EventArgs e)
        {
            _settings.LineThreshold = _controls.LineThreshold;
            _settings.MinLineLen = _controls.MinLineLen;
            _settings.MaxLineGap = _controls.MaxLineGap;
        }


        #region IMarkerTypeRecognizer Members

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

            CircleAndLinesMarkerTypeRecognizerSettings circleAndLinesRecognizerSettings = loadRecognizerSettings<CircleAndLinesMarkerTypeRecognizerSettings>(xmlSettings, configFilePath);

            if (circleAndLinesRecognizerSettings != null)
            {
                // The loaded object replaces the field outright; the defaults apply only when
                // loading returned null.
                _settings = circleAndLinesRecognizerSettings;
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
            return saveRecognizerSettings<CircleAndLinesMarkerTypeRecognizerSettings>(_settings, configFilePath, out destElement);
        }


        public override Bitmap ProcessImage(CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo)
        {
            // The current line settings are passed on every frame, so a change made in the control
            // affects the next processed image.
            return ImageProcessor.ProcessImage(_settings.LineThreshold, _settings.MinLineLen, _settings.MaxLineGap, 
                camImage, getProcessedImage, ref finalInfo);
        }


        public override void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo)
        {
            // Processing (if found) circle + lines markers
            if (extractedInfo.Circles == null)
                return;

            // A null Lines array gives an empty list and so an early return.
            List<eMVector> intersections = findLinesIntersections(extractedInfo.Lines);

            // If no intersection is present, then can't find circle + lines marker
            if (intersections.Count == 0)
            {
                return;
            }

            foreach (cvCircleInfo circle in extractedInfo.Circles)
            {
                eMVector center = new eMVector(circle.centerX, circle.centerY);
                // Starts at 1 because the circle's own center is already in the sum.
                int centerCount = 1;

                foreach (eMVector intersection in intersections)
                {
                    if (isInCircle(circle, intersection))
                    {
                        center += intersection;
                        ++centerCount;
                    }

                    // Caps the average at the circle center plus ten intersections; further ones
                    // are ignored.
                    if (centerCount > 10)
                    {
                        break;
                    }
                }

                // Circles with no intersection inside produce no marker. Example: center (100,100)
                // with inside intersections (104,100) and (96,106) sums to (300,306), divided by 3
                // gives (100,102).
                if (centerCount != 1)
                {
                    center = new eMVector(center.X / centerCount, center.Y / centerCount);

                    MarkerData md = new MarkerData(center, circle.radius);
                    addMarkerData(md, settings, markers);
                }
            }
        }

        #endregion
    }
}
