// Plays the host: loads the plug-in through MEF and drives it on pictures, as the host program does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using norraRia.easyMarker;
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;

namespace norraRia.easyMarker.Example
{
    /// <summary>
    /// Acts as its own IFileSystemContext; Main creates one instance solely to supply the folder
    /// that MapPath resolves file names against.
    /// </summary>
    class Program : IFileSystemContext
    {
        /// <summary>
        /// Either the settings file's folder or, without --settings, the current directory; fixed
        /// for the run.
        /// </summary>
        private readonly string _folder;

        private Program(string folder)
        {
            _folder = folder;
        }

        public string MapPath(string fileName)
        {
            return Path.Combine(_folder, fileName);
        }

        static int Main(string[] args)
        {
            // Needs at least the type id plus one more argument, but a lone option with no picture
            // also passes this check.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: norraRia.easyMarker.Example.exe TYPE_ID [--mode None|SinglePointMode|MultiPointsMode] [--settings FILE.xml] [--panel] [--out PROCESSED.png] PICTURE...");
                return 1;
            }
            // Defaults before the options are read: multi-point tracking, a marker life of 10 and
            // a window of 10 readings, which also scales the confidence printed per marker.
            var settings = new MarkerRecognizerSettings
            {
                MarkerTypeId = int.Parse(args[0]),
                RecognitionMode = MarkerRecognitionMode.MultiPointsMode,
                MaxMarkerLifeTicks = 10,
                MaxMarkerDataCount = 10
            };
            string settingsFile = null, output = null;
            bool showPanel = false;
            var pictures = new List<string>();
            // Starts after args[0], the type id; any argument that is not a known option is taken
            // as a picture path.
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // Enum.Parse here is case-sensitive, so the mode must be spelled exactly as
                    // None, SinglePointMode or MultiPointsMode.
                    case "--mode": settings.RecognitionMode = (MarkerRecognitionMode)Enum.Parse(typeof(MarkerRecognitionMode), args[++i]); break;
                    // Stored as a full path so Path.GetDirectoryName below yields a real folder
                    // for MapPath.
                    case "--settings": settingsFile = Path.GetFullPath(args[++i]); break;
                    case "--panel": showPanel = true; break;
                    case "--out": output = args[++i]; break;
                    default: pictures.Add(args[i]); break;
                }
            }
            // The recognizer is asked for a processed picture only when --out names somewhere to
            // save it.
            settings.RetrieveProcessedImage = output != null;

            // 1. The plug-in, found through MEF in this program's folder.
            IMarkerRecognizer recognizer = ServiceLocator.Instance.GetInstances<IMarkerRecognizer>().Single();
            recognizer.SetCulture(CultureInfo.CurrentUICulture);

            // 2. Its settings: the file's elements, with its folder for the fallback files.
            var context = new Program(settingsFile != null ? Path.GetDirectoryName(settingsFile) : Directory.GetCurrentDirectory());
            var elements = new List<XmlElement>();
            // A missing or absent settings file leaves the list empty, so the recognizer falls
            // back to its own files and the three line defaults.
            if (settingsFile != null && File.Exists(settingsFile))
            {
                var doc = new XmlDocument();
                doc.Load(settingsFile);
                elements.AddRange(doc.DocumentElement.ChildNodes.OfType<XmlElement>());
            }
            // Per the interface, 40, 30 and 30 are the default line threshold, minimum line length
            // and maximum line gap.
            recognizer.LoadSettings(context, elements, 40, 30, 30);

            // 3. The marker types.
            foreach (var type in recognizer.AvailableMarkerTypes.OrderBy(t => t.TypeId))
                Console.WriteLine("type {0}: {1}", type.TypeId, type.Name);

            // 4. The type's panel; what is set there is used from the first frame on.
            var panel = recognizer.GetRecognizerControls(settings);
            // Application.Run blocks until the window is closed, so the panel's values are in
            // place before the first picture is processed.
            if (showPanel && panel != null)
            {
                var form = new Form { Text = "Marker type " + settings.MarkerTypeId, ClientSize = panel.Size };
                form.Controls.Add(panel);
                Application.Run(form);
                form.Controls.Remove(panel);
            }

            // 5. One frame a picture.
            CameraImage frame = null;
            // The recognizer and settings are shared across all pictures, so markers tracked in
            // one picture carry into the next.
            foreach (var picture in pictures)
            {
                frame = new CameraImage(new Bitmap(picture));
                var result = new MarkerRecognizerResult();
                // result is filled in by the recognizer; Circles and Lines may stay null, hence
                // the null checks when counting.
                var found = recognizer.RecognizeMarkers(settings, frame, ref result);
                // A null sequence, unlike an empty one, means no recognizer handles the type id;
                // the recognizer is still disposed before exiting.
                if (found == null)
                {
                    Console.WriteLine("no recognizer handles marker type {0}", settings.MarkerTypeId);
                    recognizer.Dispose();
                    return 1;
                }
                // Materialised once so the count and the loop enumerate the same markers.
                var markers = found.ToList();
                Console.WriteLine("{0}: {1} circles, {2} lines, {3} markers", picture,
                    result.Circles == null ? 0 : result.Circles.Count(), result.Lines == null ? 0 : result.Lines.Count(), markers.Count);
                foreach (var marker in markers)
                    Console.WriteLine("  marker at ({0:0.#}, {1:0.#}) radius {2:0.#} confidence {3}%", marker.Center.X, marker.Center.Y,
                        marker.Radius, marker.GetMarkerConfidentialityPercent(settings.MaxMarkerDataCount));
            }
            // Only the last frame is saved; frame stays null when no picture was given.
            if (output != null && frame != null)
                frame.BitmapImage.Save(output);

            // 6. The settings go back into the file.
            List<XmlElement> saved;
            // Called even without a settings file; the elements are then discarded.
            recognizer.SaveSettings(context, out saved);
            if (settingsFile != null)
            {
                var doc = new XmlDocument();
                // Any root name works for loading, which reads only the root's child elements.
                doc.AppendChild(doc.CreateElement("eMSettings"));
                foreach (var element in saved)
                    doc.DocumentElement.AppendChild(doc.ImportNode(element, true));
                doc.Save(settingsFile);
            }
            recognizer.Dispose();
            return 0;
        }
    }
}
