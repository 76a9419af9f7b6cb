/*
 * Handles settings and image processing for the cross-only recognizer. It keeps the same three
 * persisted line-detection parameters as the circle-and-lines recognizer, in its own serializable
 * settings type, and the UI control is switched to its crosses-only display. Settings load from an
 * inline XML element or a fallback file, fall back to caller defaults, and are then pushed into
 * the control. Changes made in the control are copied back into the settings object, and that
 * object feeds every ProcessImage call.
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
    /// Its DataContract name equals the class name, which is the element name
    /// loadRecognizerSettings searches for, and it is distinct from the circle-and-lines settings.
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
    public partial class CrossOnlyMarkerTypeRecognizer : BaseCircleMarkerTypeRecognizer<CirclesAndLinesImageProcessor>
    {
        private LinesRecognizerControls _controls;
        private CrossOnlyMarkerTypeRecognizerSettings _settings;

        public CrossOnlyMarkerTypeRecognizer()
            : base(new MarkerTypeInfo(MarkerType.CrossOnly), new CirclesAndLinesImageProcessor())
        {
            _controls = new LinesRecognizerControls();
            _controls.LineSettingsChanged += new EventHandler(_controls_LineSettingsChanged);
            // ShowOnlyCrosses is set right after construction, before the control is handed out
            // through RecognizerControls.
            _controls.ShowOnlyCrosses = true;

            // The fields start at 0 until LoadSettings runs or the control reports a change.
            _settings = new CrossOnlyMarkerTypeRecognizerSettings();
        }

        /// <summary>
        /// Writes into the current _settings object, so replacing it in LoadSettings does not break
        /// the link to the control.
        /// </summary>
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
            // The fallback file name comes from MarkerType.CrossOnly, so it does not collide with
            // the circle-and-lines file.
            string configFilePath = fsContext.MapPath(getRecognizerSettingsFile());

            CrossOnlyMarkerTypeRecognizerSettings crossOnlyRecognizerSettings = loadRecognizerSettings<CrossOnlyMarkerTypeRecognizerSettings>(xmlSettings, configFilePath);

            if (crossOnlyRecognizerSettings != null)
            {
                // The loaded instance replaces the field; the defaults fill the existing object
                // only when loading returned null.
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
            // Saves the instance currently held in _settings, including values most recently
            // copied from the control.
            return saveRecognizerSettings<CrossOnlyMarkerTypeRecognizerSettings>(_settings, configFilePath, out destElement);
        }


        public override Bitmap ProcessImage(CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo)
        {
            // Passes the current line settings through to the shared circles-and-lines processor
            // on every call.
            return ImageProcessor.ProcessImage(_settings.LineThreshold, _settings.MinLineLen, _settings.MaxLineGap,
                camImage, getProcessedImage, ref finalInfo);
        }
    }
}
