using System.Runtime.InteropServices;

namespace norraRia.easyMarker.Processing
{
    /// <summary>
    /// Información relativa a una línea extraida de una imagen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cvLineInfo
    {
        /// <summary>
        /// Posición X línea, punto 1.
        /// </summary>
        public int x1;
        /// <summary>
        /// Posición Y línea, punto 1.
        /// </summary>
        public int y1;
        /// <summary>
        /// Posición X línea, punto 2.
        /// </summary>
        public int x2;
        /// <summary>
        /// Posición Y línea, punto 2.
        /// </summary>
        public int y2;
    }
}
