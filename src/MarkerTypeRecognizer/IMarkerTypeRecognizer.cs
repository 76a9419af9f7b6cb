using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using norraRia.easyMarker;
using norraRia.easyMarker.Model;
using norraRia.easyMarker.Interop;

namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    /// <summary>
    /// Interface that marker processor recognizer should implement.
    /// </summary>
    public interface IMarkerTypeRecognizer
    {
        /// <summary>
        /// Returns generic information for the marker type to be recognized.
        /// </summary>
        IMarkerTypeInfo MarkerTypeInfo { get; }

        /// <summary>
        /// Gets the recognizer specific controls.
        /// </summary>
        UserControl RecognizerControls { get; }

        /// <summary>
        /// Process a image and extract the marker locations and transformations.
        /// </summary>
        /// <param name="camImage">Image to be analysed.</param>
        /// <param name="getProcessedImage">True, returns the processed image.</param>
        /// <param name="finalInfo">Location and transformation of markers retrieved.</param>
        /// <returns>Resulting processed image.</returns>
        Bitmap ProcessImage(CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo);

        /// <summary>
        /// Execute the recognition of a list of markers attached to the extracted image information.
        /// </summary>
        /// <param name="settings">Setting information.</param>
        /// <param name="markers">List of markers to be recognized.</param>
        /// <param name="extractedInfo">Extracted information containing the location and transformation of the markers.</param>
        void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo);

        /// <summary>
        /// Load the internal settings of the recognizer.
        /// </summary>
        /// <param name="fsContext">File system accesor.</param>
        /// <param name="xmlSettings">XML settings.</param>
        /// <param name="defaultLineThreshold">Default line threshold value.</param>
        /// <param name="defaultMinLineLen">Default minimum line length value.</param>
        /// <param name="defaultMaxLineGap">Default maximum line gap value.</param>
        void LoadSettings(IFileSystemContext fsContext, List<XmlElement> xmlSettings, int defaultLineThreshold, int defaultMinLineLen, int defaultMaxLineGap);

        /// <summary>
        /// Save the internal settings.
        /// </summary>
        /// <param name="fsContext">File system accesor.</param>
        /// <param name="destElement">XML containing the current settings.</param>
        /// <returns>True when the settings have been saved properly.</returns>
        bool SaveSettings(IFileSystemContext fsContext, out XmlElement destElement);
    }

    /// <summary>
    /// Image information extract from the processed image.
    /// </summary>
    public struct ImageExtractedInformation
    {
        /// <summary>
        /// Information about circles present in the image.
        /// </summary>
        public cvCircleInfo[] Circles;

        /// <summary>
        /// Information about lines present in the image.
        /// </summary>
        public cvLineInfo[] Lines;

        /// <summary>
        /// Information about diamonds present in the image.
        /// </summary>
        public cvRectInfo[] Rects;
    }

    /// <summary>
    /// Information about an intersections between two lines.
    /// </summary>
    public struct IntersectionInfo
    {
        /// <summary>
        /// Intersection location.
        /// </summary>
        public eMVector Intersection;

        /// <summary>
        /// Index of the first line that generates the intersection.
        /// </summary>
        public int FirstIdx;

        /// <summary>
        /// Index of the second line that generates the intersection.
        /// </summary>
        public int SecondIdx;
    }
}
