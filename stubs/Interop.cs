// Stand-in for the host's assembly (not part of the plug-in): geometry, the recognizer contract,
// its results and the MEF service locator, called members only.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using norraRia.easyMarker.Model;

namespace norraRia.easyMarker.Interop
{
    public struct eMVector
    {
        public double X { get; private set; }
        public double Y { get; private set; }

        public eMVector(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double LengthSquared { get { return X * X + Y * Y; } }

        public double Length { get { return Math.Sqrt(LengthSquared); } }

        public static eMVector operator +(eMVector a, eMVector b)
        {
            return new eMVector(a.X + b.X, a.Y + b.Y);
        }

        public static eMVector operator -(eMVector a, eMVector b)
        {
            return new eMVector(a.X - b.X, a.Y - b.Y);
        }
    }

    public class Segment
    {
        private readonly eMVector _start;
        private readonly eMVector _end;

        public Segment(double x1, double y1, double x2, double y2)
        {
            _start = new eMVector(x1, y1);
            _end = new eMVector(x2, y2);
        }

        /// <summary>
        /// True only where both segments contain the crossing point; parallel segments never cross.
        /// </summary>
        public bool Intersection(Segment other, out eMVector point)
        {
            point = new eMVector();
            eMVector r = _end - _start;
            eMVector s = other._end - other._start;
            eMVector qp = other._start - _start;
            double denom = r.X * s.Y - r.Y * s.X;
            if (denom == 0.0)
                return false;

            double t = (qp.X * s.Y - qp.Y * s.X) / denom;
            double u = (qp.X * r.Y - qp.Y * r.X) / denom;
            if (t < 0.0 || t > 1.0 || u < 0.0 || u > 1.0)
                return false;

            point = new eMVector(_start.X + t * r.X, _start.Y + t * r.Y);
            return true;
        }
    }

    public interface IImageSpaceMarker
    {
        eMVector Center { get; }
        double Radius { get; }
        int GetMarkerConfidentialityPercent(int maxMarkerDataCount);
    }

    public class CircleInfo
    {
        public Point Center { get; set; }
        public int Radius { get; set; }
    }

    public class LineInfo
    {
        public Point Start { get; set; }
        public Point End { get; set; }
    }

    public class MarkerRecognizerResult
    {
        public IEnumerable<CircleInfo> Circles { get; set; }
        public IEnumerable<LineInfo> Lines { get; set; }
    }

    /// <summary>
    /// What a marker recognizer plug-in offers the host.
    /// </summary>
    public interface IMarkerRecognizer : IDisposable
    {
        IEnumerable<IMarkerTypeInfo> AvailableMarkerTypes { get; }
        IEnumerable<IImageSpaceMarker> RecognizeMarkers(MarkerRecognizerSettings settings, CameraImage camImage, ref MarkerRecognizerResult result);
        void LoadSettings(IFileSystemContext fsContext, List<XmlElement> xmlSettings, int defaultLineThreshold, int defaultMinLineLen, int defaultMaxLineGap);
        bool SaveSettings(IFileSystemContext fsContext, out List<XmlElement> savedXmlSettings);
        UserControl GetRecognizerControls(MarkerRecognizerSettings settings);
        void ResetMarkers();
        void SetCulture(CultureInfo culture);
    }

    /// <summary>
    /// Finds the MEF exports of the assemblies in the application's own folder. Each call composes
    /// new instances.
    /// </summary>
    public class ServiceLocator
    {
        private static readonly ServiceLocator _instance = new ServiceLocator();

        public static ServiceLocator Instance { get { return _instance; } }

        public IEnumerable<T> GetInstances<T>()
        {
            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*.dll");
            var container = new CompositionContainer(catalog);
            return container.GetExportedValues<T>();
        }
    }
}
