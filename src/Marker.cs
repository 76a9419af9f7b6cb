/*
 * Tracks one marker across frames as a rolling window of circle observations, whose averaged
 * center and radius give the marker's current position and size. AddMarkerData appends an
 * observation and trims the window to its maximum size. Once more than three observations are
 * held, it measures how far each lies from the current center. It clears the window when that
 * spread is too wide, and otherwise drops outliers and re-averages. Each accepted observation
 * refreshes a life counter that LifeTick counts down, so a caller can drop markers that stop
 * receiving data.
 */
using norraRia.easyMarker.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace norraRia.easyMarker.Processing
{
    public struct MarkerData
    {
        public eMVector Center { get; set; }
        public double Radius { get; set; }

        public MarkerData(eMVector cen, double rad) : this()
        {
            Center = cen;
            Radius = rad;
        }
    }

    public class Marker : IImageSpaceMarker
    {
        private eMVector _center;
        private double _radius;
        private List<MarkerData> _data;

        /// <summary>
        /// _curMedian and _curDeviation stay at -1.0 until an AddMarkerData call holding more than
        /// three observations computes them.
        /// </summary>
        private double _curMedian;
        private double _curDeviation;

        private int _markerLife;

        public eMVector Center { get { return _center; } }
        
        public double Radius { get { return _radius; } }

        public int MarkerLife { get { return _markerLife; } }

        public int MarkerDataCount { get { return _data.Count; } }

        public double Median { get { return _curMedian; } }

        public double Deviation { get { return _curDeviation; } }

        public Marker()
        {
            _center = new eMVector();
            _radius = 0.0;
            _data = new List<MarkerData>();

            _curDeviation = -1.0;
            _curMedian = -1.0;
        }

        /// <summary>
        /// The share of a full window that is currently held, rounded to a whole percent: 7
        /// observations with maxMarkerDataCount 10 gives 70.
        /// </summary>
        public int GetMarkerConfidentialityPercent(int maxMarkerDataCount)
        {
            return (int)Math.Round(((float)MarkerDataCount / maxMarkerDataCount) * 100.0f);
        }

        /// <summary>
        /// True when the observation's center lies within the current radius of the current center,
        /// with the boundary included.
        /// </summary>
        public bool CheckMarkerData(MarkerData md)
        {
            return ((md.Center - _center).Length <= _radius);
        }

        /// <summary>
        /// The counter is decremented before the test, so a life of 3 yields true, true, then false
        /// over three calls, and a life of 0 returns false at once.
        /// </summary>
        public bool LifeTick()
        {
            _markerLife--;
            if (_markerLife <= 0)
                return false;
            else
                return true;
        }

        public void Reset()
        {
            _data.Clear();
            _markerLife = 0;
        }

        public void AddMarkerData(MarkerData newMarkerData, int maxMarkerLife, int maxMarkerDataCount)
        {
            _data.Add(newMarkerData);

            if (_data.Count > maxMarkerDataCount)
                _data.RemoveAt(0);

            // Three or fewer observations are too few for statistics, so the marker only
            // re-averages and stays alive.
            if (_data.Count <= 3)
            {
                updateCenterRadius();
                _markerLife = maxMarkerLife;
                return;
            }

            // Finds the mean distance from the current center, which is computed before this
            // observation is averaged in, and then the population standard deviation of those
            // distances.
            var deltaCenter = 0.0;
            //calculate variance
            foreach (var md in _data)
            {
                deltaCenter += (md.Center - Center).Length;
            }
            deltaCenter /= _data.Count;
            var sqsVar = 0.0;

            foreach (var md in _data)
            {
                var delta = (md.Center - Center).Length;
                sqsVar += ((delta - deltaCenter) * (delta - deltaCenter));
            }

            _curDeviation = Math.Sqrt(sqsVar / _data.Count); //standard deviation = sqrt of variance
            _curMedian = calcMedian();

            // A spread above an eighth of the radius empties the window; with radius 16, deviation
            // may be up to 2. Center, radius and life are left as they were, so LifeTick keeps
            // counting down.
            if (_curDeviation > _radius / 8.0)
            {
                _data.Clear(); //variance too big. lost all markers
                return;
            }

            // The band is centered on the median distance, with a half-width of ten deviations
            // capped at the radius. With median 3, deviation 0.5 and radius 16, distances between
            // -2 and 8 are kept.
            var upperBound = _curMedian + Math.Min(_curDeviation * 10, _radius);
            var lowerBound = _curMedian - Math.Min(_curDeviation * 10, _radius);

            int i = 0;
            // The index advances only when nothing was removed, because RemoveAt shifts the later
            // elements down into the current slot.
            while (i < _data.Count)
            {
                var distance = (_data[i].Center - Center).Length;
                if (distance > upperBound || distance < lowerBound)
                    _data.RemoveAt(i);
                else
                    i++;
            }

            updateCenterRadius();
            _markerLife = maxMarkerLife;
        }

        /// <summary>
        /// Takes the median of the distances to the current center: a count of 5 picks sorted index
        /// 2, and a count of 4 averages indices 1 and 2. It is only reached with more than three
        /// observations.
        /// </summary>
        private double calcMedian()
        {
            var distances = new List<double>();
            foreach (var md in _data)
            {
                distances.Add((md.Center - Center).Length);
            }
            distances.Sort();

            if (distances.Count % 2 > 0)
            {
                var i = ((distances.Count + 1) / 2) - 1;
                return distances[i];
            }

            var j = distances.Count / 2;
            return (distances[j] + distances[j - 1]) / 2;
        }

        /// <summary>
        /// Replaces center and radius with the plain means over every observation in the window.
        /// </summary>
        private void updateCenterRadius()
        {
            eMVector summedCenter = new eMVector();
            double summedRadius = 0.0;
            foreach (var md in _data)
            {
                summedCenter += md.Center;
                summedRadius += md.Radius;
            }
            _center = new eMVector(summedCenter.X / _data.Count, summedCenter.Y / _data.Count);
            _radius = summedRadius / _data.Count;
        }
    }
}
