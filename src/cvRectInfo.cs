using System.Runtime.InteropServices;

namespace norraRia.easyMarker.Processing
{
    /// <summary>
    /// Información relativa a un rectángulo extraido de una imagen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cvRectInfo
    {
        /// <summary>
        /// Posición X punto 0 del rectángulo.
        /// </summary>
        public int pt0_x;
        /// <summary>
        /// Posición Y punto 0 del rectángulo.
        /// </summary>
        public int pt0_y;
        /// <summary>
        /// Posición X punto 1 del rectángulo.
        /// </summary>
        public int pt1_x;
        /// <summary>
        /// Posición Y punto 1, del rectángulo.
        /// </summary>
        public int pt1_y;
        /// <summary>
        /// Posición X punto 2 del rectángulo.
        /// </summary>
        public int pt2_x;
        /// <summary>
        /// Posición Y punto 2 del rectángulo.
        /// </summary>
        public int pt2_y;
        /// <summary>
        /// Posición X punto 3 del rectángulo.
        /// </summary>
        public int pt3_x;
        /// <summary>
        /// Posición Y punto 3 del rectángulo.
        /// </summary>
        public int pt3_y;
    }
}
