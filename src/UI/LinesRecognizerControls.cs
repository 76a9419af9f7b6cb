/*
 * Settings panel for three line-detection values, each held by a trackbar with a label showing its
 * number. Moving a trackbar updates its label and raises LineSettingsChanged. The properties read
 * and write the trackbar values directly.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace norraRia.easyMarker.Processing.UI
{
    public partial class LinesRecognizerControls : UserControl
    {
        public int LineThreshold
        {
            get { return _lineTresholdTrack.Value; }
            set
            {
                // The value is clamped to the trackbar's range (1 to 200 as designed), so 250
                // stores 200 and 0 stores 1 instead of throwing. The label is updated here because
                // the setter does not pass through the Scroll handler, and it does not raise
                // LineSettingsChanged.
                _lineTresholdTrack.Value = Math.Min(_lineTresholdTrack.Maximum, Math.Max(_lineTresholdTrack.Minimum, value));
                _lineTreshold.Text = _lineTresholdTrack.Value.ToString();
            }
        }

        public int MinLineLen
        {
            get { return _minLineLenTrack.Value; }
            set
            {
                // Same clamping and label update as LineThreshold, for the minimum line length
                // trackbar.
                _minLineLenTrack.Value = Math.Min(_minLineLenTrack.Maximum, Math.Max(_minLineLenTrack.Minimum, value));
                _minLineLen.Text = _minLineLenTrack.Value.ToString();
            }
        }

        public int MaxLineGap
        {
            get { return _maxLineGapTrack.Value; }
            set
            {
                // Same clamping and label update as LineThreshold, for the maximum line gap
                // trackbar.
                _maxLineGapTrack.Value = Math.Min(_maxLineGapTrack.Maximum, Math.Max(_maxLineGapTrack.Minimum, value));
                _maxLineGap.Text = _maxLineGapTrack.Value.ToString();
            }
        }

        /// <summary>
        /// Set by the cross-only recognizer, which shares this panel.
        /// </summary>
        public bool ShowOnlyCrosses { get; set; }

        /// <summary>
        /// Raised after any of the three trackbars is scrolled, with this control as sender and no
        /// detail, so subscribers re-read the properties.
        /// </summary>
        public event EventHandler LineSettingsChanged;

        public LinesRecognizerControls()
        {
            InitializeComponent();
        }

        private void _lineTresholdTrack_Scroll(object sender, EventArgs e)
        {
            _lineTreshold.Text = _lineTresholdTrack.Value.ToString();

            if (LineSettingsChanged != null)
                LineSettingsChanged(this, EventArgs.Empty);
        }

        private void _minLineLenTrack_Scroll(object sender, EventArgs e)
        {
            _minLineLen.Text = _minLineLenTrack.Value.ToString();
            if (LineSettingsChanged != null)
                LineSettingsChanged(this, EventArgs.Empty);
        }

        private void _maxLineGapTrack_Scroll(object sender, EventArgs e)
        {
            _maxLineGap.Text = _maxLineGapTrack.Value.ToString();
            if (LineSettingsChanged != null)
                LineSettingsChanged(this, EventArgs.Empty);
        }
    }

}
