/*
 * Base for circle-based recognizers, adding a point-in-circle test to the shared recognizer base.
 */
using norraRia.easyMarker.Interop;

using Debug = System.Diagnostics.Debug;
using System.Drawing.Imaging;
using norraRia.easyMarker.Model;
using norraRia.easyMarker.Processing.UI;

namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    public abstract class BaseCircleMarkerTypeRecognizer<ImageProcessorType> : BaseMarkerTypeRecognizer<ImageProcessorType>
    {
        protected BaseCircleMarkerTypeRecognizer(IMarkerTypeInfo ti, ImageProcessorType imageProcessor) : base(ti, imageProcessor) { }

        /// <summary>
        /// Compares the distance from the circle's center to vec with the radius, boundary
        /// included; a circle at (10,10) with radius 5 contains (13,14), which is exactly 5 away.
        /// </summary>
        protected bool isInCircle(cvCircleInfo circle, eMVector vec)
        {
            var circEMV = new eMVector(circle.centerX, circle.centerY);

            return ((circEMV - vec).Length <= circle.radius);
        }
    }          
}
