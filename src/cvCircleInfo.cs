using System.Runtime.InteropServices;

namespace norraRia.easyMarker.Processing
{
    /// <summary>
    /// Información relativa a un círculo extraido de una imagen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cvCircleInfo
    {
        /// <summary>
        /// Posición centro circulo, eje X.
        /// </summary>
        public int centerX;
        /// <summary>
        /// Posición centro círculo, eje Y.
        /// </summary>
        public int centerY;
        /// <summary>
        /// Radio del círculo.
        /// </summary>
        public int radius;
    }
}
