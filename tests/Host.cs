/*
 * A test host that plays the real host program for the recognizer plug-in. Each Host creates a
 * fresh temporary folder, obtains the one exported recognizer through ServiceLocator and loads its
 * settings with the given line defaults, with MapPath resolving settings file names into that
 * folder. Dispose releases the recognizer and deletes the folder with any files written there. The
 * static helpers build settings objects and draw the 240 x 240 test pictures that the tests feed
 * in as camera frames.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Xml;
using norraRia.easyMarker;
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;
using norraRia.easyMarker.Processing.UI;

namespace norraRia.easyMarker.Processing.Tests
{
    /// <summary>
    /// Plays the host: the recognizer through ServiceLocator, settings files in a folder of its own.
    /// </summary>
    public class Host : IFileSystemContext, IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each Host gets its own folder and
        /// tests cannot read each other's settings files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "eMTests" + Guid.NewGuid().ToString("N"));
        public readonly IMarkerRecognizer Recognizer;

        public Host(List<XmlElement> xmlSettings = null, int lineThreshold = 40, int minLineLen = 30, int maxLineGap = 30)
        {
            Directory.CreateDirectory(Folder);
            // Single throws unless exactly one IMarkerRecognizer export is found.
            Recognizer = ServiceLocator.Instance.GetInstances<IMarkerRecognizer>().Single();
            // A null list becomes an empty one, so only a settings file in the new, empty folder
            // or the three defaults can apply.
            Recognizer.LoadSettings(this, xmlSettings ?? new List<XmlElement>(), lineThreshold, minLineLen, maxLineGap);
        }

        public string MapPath(string fileName)
        {
            return Path.Combine(Folder, fileName);
        }

        /// <summary>
        /// Defaults used by most tests: a marker lives 3 ticks and the confidence window holds 8
        /// readings.
        /// </summary>
        public static MarkerRecognizerSettings Settings(MarkerType type, MarkerRecognitionMode mode = MarkerRecognitionMode.MultiPointsMode, int life = 3, int window = 8)
        {
            return new MarkerRecognizerSettings { MarkerTypeId = (int)type, RecognitionMode = mode, MaxMarkerLifeTicks = life, MaxMarkerDataCount = window };
        }

        public List<IImageSpaceMarker> Recognize(MarkerType type, Bitmap picture, MarkerRecognitionMode mode = MarkerRecognitionMode.MultiPointsMode)
        {
            var result = new MarkerRecognizerResult();
            // Each call wraps the picture in a new CameraImage and discards the shapes in result;
            // ToList throws ArgumentNullException if the recognizer returns null for an unhandled
            // type.
            return Recognizer.RecognizeMarkers(Settings(type, mode), new CameraImage(picture), ref result).ToList();
        }

        public LinesRecognizerControls LinesPanel(MarkerType type)
        {
            // Throws InvalidCastException for types whose panel is a different control class,
            // while a null panel passes the cast.
            return (LinesRecognizerControls)Recognizer.GetRecognizerControls(Settings(type));
        }

        public void Dispose()
        {
            Recognizer.Dispose();
            // Recursive, so any settings files written into the folder are removed with it.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// A white 240 x 240 picture with black pen strokes drawn by the given action.
        /// </summary>
        public static Bitmap Picture(Action<Graphics, Pen> draw, float penWidth = 6)
        {
            var bmp = new Bitmap(240, 240);
            using (var g = Graphics.FromImage(bmp))
            using (var pen = new Pen(Color.Black, penWidth))
            {
                g.Clear(Color.White);
                // Anti-aliasing gives the strokes grey edge pixels, as a camera picture would
                // have.
                g.SmoothingMode = SmoothingMode.AntiAlias;
                draw(g, pen);
            }
            return bmp;
        }

        public static void Ring(Graphics g, Pen pen, float cx, float cy, float r)
        {
            // DrawEllipse takes a bounding box, so a ring of radius 50 at (110, 120) spans 60 to
            // 160 across.
            g.DrawEllipse(pen, cx - r, cy - r, 2 * r, 2 * r);
        }

        public static void Cross(Graphics g, Pen pen, float cx, float cy, float arm)
        {
            g.DrawLine(pen, cx - arm, cy, cx + arm, cy);
            g.DrawLine(pen, cx, cy - arm, cx, cy + arm);
        }

        /// <summary>
        /// Ten vertices alternating between the outer radius r and an inner radius of 0.4 r, 36
        /// degrees apart and starting straight up; with r = 70 vertex 0 lies at (cx, cy - 70) and
        /// vertex 1 at radius 28.
        /// </summary>
        public static PointF[] Star(float cx, float cy, float r)
        {
            return Enumerable.Range(0, 10).Select(i =>
            {
                double a = -Math.PI / 2 + i * Math.PI / 5;
                double rr = i % 2 == 0 ? r : r * 0.4;
                return new PointF((float)(cx + rr * Math.Cos(a)), (float)(cy + rr * Math.Sin(a)));
            }).ToArray();
        }
    }
}
