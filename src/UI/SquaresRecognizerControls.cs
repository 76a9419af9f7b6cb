/*
 * Settings panel exposing two checkboxes, for showing contours and for retrieving the contours
 * image, as boolean properties mapped straight to their Checked state.
 */
using System.Windows.Forms;

namespace norraRia.easyMarker.Processing.UI
{
    public partial class SquaresRecognizerControls : UserControl
    {
        public bool ShowContours { get { return _showContours.Checked; } set { _showContours.Checked = value; } }
        public bool GetContoursImage { get { return _getContoursImage.Checked; } set { _getContoursImage.Checked = value; } }

        public SquaresRecognizerControls()
        {
            InitializeComponent();
        }
    }
}
