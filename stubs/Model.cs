// Stand-in for the host's assembly (not part of the plug-in): the settings the host passes with
// each frame and its file access, called members only.
namespace norraRia.easyMarker.Model
{
    public enum MarkerRecognitionMode
    {
        None,
        SinglePointMode,
        MultiPointsMode
    }

    public class MarkerRecognizerSettings
    {
        public int MarkerTypeId { get; set; }
        public bool RetrieveProcessedImage { get; set; }
        public MarkerRecognitionMode RecognitionMode { get; set; }
        public int MaxMarkerLifeTicks { get; set; }
        public int MaxMarkerDataCount { get; set; }
    }

    public interface IFileSystemContext
    {
        /// <summary>
        /// Full path of a file name in the host's settings folder.
        /// </summary>
        string MapPath(string fileName);
    }
}
