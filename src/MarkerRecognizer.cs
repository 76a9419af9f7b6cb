/*
 * Exposes marker recognition as an exported IMarkerRecognizer that hands image processing to
 * pluggable type recognizers, chosen by the settings' marker type id. It keeps a list of tracked
 * markers between calls. LoadSettings finds the recognizers through the service locator and is the
 * only place that fills _typeRecognizers, so it must run before RecognizeMarkers, SaveSettings or
 * GetRecognizerControls. Each RecognizeMarkers call processes one image and copies detected
 * circles, lines and rectangle edges into the caller's result. It then lets the recognizer update
 * the marker list, and finally ages the markers and drops expired ones. The constructor and
 * Dispose bracket the native memory storage.
 */
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using norraRia.easyMarker.Processing.MarkerTypeRecognizer;
using System.Xml;
using System.Windows.Forms;
using norraRia.easyMarker.Processing.UI;

using Debug = System.Diagnostics.Debug;

namespace norraRia.easyMarker.Processing
{
    [Export(typeof(IMarkerRecognizer))]
    public class MarkerRecognizer : IMarkerRecognizer, IDisposable
    {
        /// <summary>
        /// The list persists across RecognizeMarkers calls so markers can be followed from frame to
        /// frame. It is emptied by ResetMarkers or by the None recognition mode.
        /// </summary>
        private List<Marker> _markers;
        private IEnumerable<IMarkerTypeRecognizer> _typeRecognizers;

        public IEnumerable<IMarkerTypeInfo> AvailableMarkerTypes { get; private set; }

        public MarkerRecognizer()
        {
            _markers = new List<Marker>();

            NativeProcessing.InitMemStorage();
        }

        /// <summary>
        /// A null result is left untouched. Circles and Lines are first reset to null so values
        /// from an earlier call do not survive. Circles is a deferred LINQ query over
        /// finalInfo.Circles, read only when enumerated. Each rectangle becomes four lines joining
        /// its corners in order, with pt3 closing back to pt0.
        /// </summary>
        private void fillRecognizerResultFromInfo(ImageExtractedInformation finalInfo, ref MarkerRecognizerResult result)
        {
            if (result != null)
            {
                result.Circles = null;
                result.Lines = null;
                if (finalInfo.Circles != null)
                {
                    result.Circles =
                        finalInfo.Circles.Select(c => new CircleInfo { Center = new System.Drawing.Point(c.centerX, c.centerY), Radius = c.radius });
                }
                if (finalInfo.Lines != null || finalInfo.Rects != null)
                {
                    var lines = new List<LineInfo>();
                    if (finalInfo.Lines != null)
                    {
                        lines.AddRange(
                            finalInfo.Lines.Select(l => new LineInfo { Start = new Point(l.x1, l.y1), End = new Point(l.x2, l.y2) }));
                    }
                    if (finalInfo.Rects != null)
                    {
                        foreach (var rect in finalInfo.Rects)
                        {
                            lines.Add(new LineInfo { Start = new Point(rect.pt0_x, rect.pt0_y), End = new Point(rect.pt1_x, rect.pt1_y) });
                            lines.Add(new LineInfo { Start = new Point(rect.pt1_x, rect.pt1_y), End = new Point(rect.pt2_x, rect.pt2_y) });
                            lines.Add(new LineInfo { Start = new Point(rect.pt2_x, rect.pt2_y), End = new Point(rect.pt3_x, rect.pt3_y) });
                            lines.Add(new LineInfo { Start = new Point(rect.pt3_x, rect.pt3_y), End = new Point(rect.pt0_x, rect.pt0_y) });
                        }
                    }
                    result.Lines = lines;
                }
            }
        }

        /// <summary>
        /// Returns null and leaves result unchanged when no recognizer has the requested type id.
        /// </summary>
        public IEnumerable<IImageSpaceMarker> RecognizeMarkers(MarkerRecognizerSettings settings, CameraImage camImage, ref MarkerRecognizerResult result)
        {
            var recognizer = _typeRecognizers.FirstOrDefault(x => x.MarkerTypeInfo.TypeId == settings.MarkerTypeId);

            if (recognizer == null)
                return null;

            var finalInfo = new ImageExtractedInformation();

            System.Drawing.Bitmap processedImageResult = recognizer.ProcessImage(camImage, settings.RetrieveProcessedImage, ref finalInfo);

            // The camera image is replaced only when a processed image was both requested and
            // produced.
            if (settings.RetrieveProcessedImage && processedImageResult != null)
                camImage.BitmapImage = processedImageResult;

            fillRecognizerResultFromInfo(finalInfo, ref result);

            return findMarkers(recognizer, finalInfo, settings);
        }

        public void LoadSettings(IFileSystemContext fsContext, List<XmlElement> xmlSettings, int defaultLineThreshold, int defaultMinLineLen, int defaultMaxLineGap)
        {
            initMarkerTypes();
            foreach (var rec in _typeRecognizers)
            {
                rec.LoadSettings(fsContext, xmlSettings, defaultLineThreshold, defaultMinLineLen, defaultMaxLineGap);
            }
        }

        /// <summary>
        /// A recognizer that fails to save makes the return value false, but the remaining
        /// recognizers are still saved. Null elements are skipped rather than added.
        /// </summary>
        public bool SaveSettings(IFileSystemContext fsContext, out List<XmlElement> savedXmlSettings)
        {
            savedXmlSettings = new List<XmlElement>();
            bool ok = true;
            foreach (var rec in _typeRecognizers)
            {
                XmlElement settings = null;
                if (!rec.SaveSettings(fsContext, out settings))
                {
                    ok = false;
                    continue; //settings are not saved for this recognizer, continue with others.
                }
                if (settings != null)
                    savedXmlSettings.Add(settings);
            }

            return ok;
        }

        public UserControl GetRecognizerControls(MarkerRecognizerSettings settings)
        {
            var recognizer = _typeRecognizers.FirstOrDefault(x => x.MarkerTypeInfo.TypeId == settings.MarkerTypeId);

            if (recognizer == null)
                return null;

            return recognizer.RecognizerControls;
        }

        public void ResetMarkers()
        {
            _markers.Clear();
        }

        public void Dispose()
        {
            NativeProcessing.ReleaseMemStorage();
        }

        public void SetCulture(CultureInfo culture)
        {
            ProcesingResource.Culture = culture;
        }

        private void initMarkerTypes()
        {
            _typeRecognizers = ServiceLocator.Instance.GetInstances<IMarkerTypeRecognizer>();
            // ToList fixes the type list at load time instead of re-querying the recognizers on
            // each read.
            AvailableMarkerTypes = _typeRecognizers.Select(x => x.MarkerTypeInfo).ToList();                        
        }

        private IEnumerable<IImageSpaceMarker> findMarkers(IMarkerTypeRecognizer recognizer, ImageExtractedInformation extractedInfo,  MarkerRecognizerSettings settings)
        {
            //reset markers if needed
            if (settings.RecognitionMode == MarkerRecognitionMode.None)
            {
                _markers.Clear();
            }

            recognizer.ExecuteRecognition(settings, _markers, extractedInfo);

            //clean unseen markers         
            int i = 0;
            // Every marker ages by one per call. If its life is set to 5 during a call, this tick
            // leaves 4, and without another refresh it is removed on the fourth following call.
            while (i < _markers.Count)
            {
                if (!_markers[i].LifeTick())
                    _markers.RemoveAt(i);
                else
                    i++;
            }

            // The returned sequence is backed by _markers, so later calls change what it yields.
            return _markers.Cast<IImageSpaceMarker>();
        }
    }

    /// <summary>
    /// Cdecl entry points into the native library. Their int results are not inspected by the
    /// callers shown.
    /// </summary>
    public class NativeProcessing
    {
        [DllImport("norraRia.easyMarker.NativeProcessing.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitMemStorage();

        [DllImport("norraRia.easyMarker.NativeProcessing.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReleaseMemStorage();
    }
}
