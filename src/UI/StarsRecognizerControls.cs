/*
 * Settings panel exposing four checkboxes, for drawing contours and defects and for retrieving
 * binary and contour images, as boolean properties mapped straight to Checked. The class defines
 * no change event, so callers read the values when they need them.
 */
using System.Windows.Forms;

namespace norraRia.easyMarker.Processing.UI
{
    public partial class StarsRecognizerControls : UserControl
    {
        public bool GetContoursImage { get { return _getContoursImage.Checked; } set { _getContoursImage.Checked = value; } }
        public bool DrawContours { get { return _drawContours.Checked; } set { _drawContours.Checked = value; } }
        public bool GetBinaryImage { get { return _getBinaryImage.Checked; } set { _getBinaryImage.Checked = value; } }
        public bool DrawDefects { get { return _drawDefects.Checked; } set { _drawDefects.Checked = value; } }

        public StarsRecognizerControls()
        {
            InitializeComponent();
        }
    }
}
