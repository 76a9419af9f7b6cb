/*
 * Recognises filled square markers from the rectangles that SquaresImageProcessor extracts.
 * ProcessImage forwards the contour options from its SquaresRecognizerControls to the processor.
 * ExecuteRecognition turns each rectangle that overlaps no other rectangle into a marker centred
 * on the mean of its points. The recognizer keeps no settings: LoadSettings does nothing, and
 * SaveSettings yields no element while reporting success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using norraRia.easyMarker.Processing.ImageProcessor;
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Processing.UI;
using System.ComponentModel.Composition;
using System.Xml;
using norraRia.easyMarker.Model;

namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    /// <summary>
    /// Exported through MEF as an IMarkerTypeRecognizer.
    /// </summary>
    [Export(typeof(IMarkerTypeRecognizer))]
    public class FilledSquareMarkerTypeRecognizer : BaseSquareMarkerTypeRecognizer<SquaresImageProcessor>
    {
        /// <summary>
        /// Supplies the contour options read in ProcessImage and is shown as RecognizerControls.
        /// </summary>
        SquaresRecognizerControls _controls;

        public FilledSquareMarkerTypeRecognizer()
            : base(new MarkerTypeInfo(MarkerType.FilledSquare), new SquaresImageProcessor())
        {
            this._controls = new SquaresRecognizerControls();
        }

        public override UserControl RecognizerControls
        {
            get { return this._controls; }
        }

        public override void LoadSettings(IFileSystemContext fsContext, List<System.Xml.XmlElement> xmlSettings, int defaultLineThreshold, int defaultMinLineLen, int defaultMaxLineGap)
        {
        }

        public override bool SaveSettings(IFileSystemContext fsContext, out System.Xml.XmlElement destElement)
        {
            // Reports success with no element to store.
            destElement = null;
            return true;
        }

        public override System.Drawing.Bitmap ProcessImage(CameraImage camImage, bool getProcessedImage, ref ImageExtractedInformation finalInfo)
        {
            return this.ImageProcessor.ProcessImage(
                this._controls.GetContoursImage, this._controls.ShowContours,
                camImage, getProcessedImage, ref finalInfo
                );
        }

        public override void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo)
        {
            // No rectangles, whether the array is null or empty, means no markers.
            if (extractedInfo.Rects == null || extractedInfo.Rects.Length == 0)
                return;

            bool[] discardedRects = new bool[extractedInfo.Rects.Length];
            for (int c = 0; c < discardedRects.Length; c++)
                discardedRects[c] = false;

            for (int c = 0; c < extractedInfo.Rects.Length; c++)
            {
                var curRect = extractedInfo.Rects[c];
                List<eMVector> curPoints = getPointsFromRect(curRect);

                for (int o = c + 1; o < extractedInfo.Rects.Length; o++)
                {
                    var otherRect = extractedInfo.Rects[o];
                    List<eMVector> otherPoints = getPointsFromRect(otherRect);

                    // When a point of either rectangle lies inside the other, both are discarded,
                    // so overlapping or nested rectangles never become filled-square markers. Each
                    // unordered pair is checked once.
                    if (otherPoints.Any(pt => isPointInside(curPoints, pt)) || curPoints.Any(pt => isPointInside(otherPoints, pt)))
                    {
                        discardedRects[c] = true;
                        discardedRects[o] = true;
                    }
                }
            }

            for (int c = 0; c < extractedInfo.Rects.Length; c++)
            {
                if (!discardedRects[c])
                {
                    var curRect = extractedInfo.Rects[c];
                    List<eMVector> curPoints = getPointsFromRect(curRect);

                    eMVector markerCenter = new eMVector( 0.0, 0.0 );
                    foreach (eMVector point in curPoints)
                        markerCenter += point;
                    // The centre is the mean of the rectangle's points, and avgLen is the mean
                    // distance from it. For example, points (0,0), (10,0), (10,10) and (0,10) give
                    // centre (5,5) and avgLen about 7.07.
                    markerCenter = new eMVector( markerCenter.X / curPoints.Count, markerCenter.Y / curPoints.Count );

                    double avgLen = 0.0;
                    foreach (eMVector point in curPoints)
                        avgLen += ( point - markerCenter ).Length;
                    avgLen /= curPoints.Count;

                    MarkerData markerData = new MarkerData( markerCenter, avgLen );
                    addMarkerData( markerData, settings, markers);
                }
            }
        }
    }
}
