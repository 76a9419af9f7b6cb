/*
 * Base for square-marker recognizers, adding two polygon helpers: one turns a rectangle's four
 * corners into a point list, and one tests whether a point lies inside a polygon by even-odd ray
 * casting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using norraRia.easyMarker.Interop;

namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    public abstract class BaseSquareMarkerTypeRecognizer<ImageProcessorType> : BaseMarkerTypeRecognizer<ImageProcessorType>
    {
        protected BaseSquareMarkerTypeRecognizer(IMarkerTypeInfo ti, ImageProcessorType imageProcessor)
            : base(ti, imageProcessor)
        { }

        /// <summary>
        /// Corners are listed in the order pt0, pt3, pt2, pt1: the reverse of the rectangle's
        /// numbering, starting from pt0.
        /// </summary>
        protected List<eMVector> getPointsFromRect(cvRectInfo input)
        {
            List<eMVector> ret = new List<eMVector>();

            ret.Add(new eMVector(input.pt0_x, input.pt0_y));
            ret.Add(new eMVector(input.pt3_x, input.pt3_y));
            ret.Add(new eMVector(input.pt2_x, input.pt2_y));
            ret.Add(new eMVector(input.pt1_x, input.pt1_y));

            return ret;
        }


        /// <summary>
        /// bound needs at least one vertex, since an empty list throws at bound[0]. Example: square
        /// (0,0),(10,0),(10,10),(0,10) and point (5,5): both horizontal edges are skipped, edge
        /// x=10 counts, and edge x=0 fails point.X &lt;= 0, so the count is 1 (odd, inside); for
        /// (15,5) no edge counts, so it is outside.
        /// </summary>
        protected bool isPointInside(IList<eMVector> bound, eMVector point)
        {
            int totalHorizontalCutCount = 0;
            eMVector v1 = bound[0];

            // Calculating how many segments composing the bound are cut from an horizontal line passing from
            // the passed point (the point is assumed to be outside the bounding area if and only if this count is even)
            for (int i = 1; i <= bound.Count; i++)
            {
                // The modulo makes the final iteration use bound[0], closing the polygon with the
                // last-to-first edge.
                eMVector v2 = bound[i % bound.Count];

                // The half-open range (min, max] counts a vertex shared by two edges only once;
                // skipping horizontal edges also keeps the division below from dividing by zero.
                if (point.Y > Math.Min(v1.Y, v2.Y) && point.Y <= Math.Max(v1.Y, v2.Y) && point.X <= Math.Max(v1.X, v2.X) && v1.Y != v2.Y)
                {
                    double xIntersection = (point.Y - v1.Y) * (v2.X - v1.X) / (v2.Y - v1.Y) + v1.X;

                    if (v1.X == v2.X || point.X <= xIntersection)
                    {
                        totalHorizontalCutCount++;
                    }
                }
                
                v1 = v2;
            }

            if (totalHorizontalCutCount % 2 == 0)
                return false;

            return true;
        }
    }
}
