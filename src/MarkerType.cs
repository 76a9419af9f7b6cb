namespace norraRia.easyMarker.Processing
{
    /// <summary>
    /// Tipos de marcadores conocidos.
    /// </summary>
    public enum MarkerType
    {
        /// <summary>
        /// Marcador de tipo círculo.
        /// </summary>
        CircleOnly = 0,
        /// <summary>
        /// Marcador de tipo círculo y líneas.
        /// </summary>
        CircleAndLines = 1,
        /// <summary>
        /// Marcador de tipo cuadrado relleno.
        /// </summary>
        FilledSquare = 2,
        /// <summary>
        /// Marcador de tipo cuadrado hueco.
        /// </summary>
        HollowSquare = 3,
        /// <summary>
        /// Marcador de tipo cruz.
        /// </summary>
        CrossOnly = 4,
        /// <summary>
        /// Marcador de tipo estrella relleno.
        /// </summary>
        FilledStar = 5,
        /// <summary>
        /// Marcador de tipo estrella hueco.
        /// </summary>
        HollowStar = 6
    }
}
