/*
 * Integration tests, one per job of the host's list, each driving the recognizer only as the host
 * would: through a Host, ServiceLocator, LoadSettings and RecognizeMarkers on drawn pictures. Most
 * shape tests go through AssertFinds, which expects exactly one marker on the matching picture and
 * none on a look-alike picture of a related type, calling ResetMarkers in between so the first
 * marker does not survive into the second frame. Other tests check tracking over several frames,
 * the shapes and processed picture handed back in the result, saving and loading of line settings,
 * and that each settings panel lays out readably and steers the next frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;
using norraRia.easyMarker.Processing.UI;
using Xunit;

namespace norraRia.easyMarker.Processing.Tests
{
    /// <summary>
    /// One test a job of the host's list, each through ServiceLocator and LoadSettings as the host does.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Every picture centres its shape at (110, 120), which is where AssertOneMarker looks; the
        /// ring has radius 50 and the default pen width 6.
        /// </summary>
        private static readonly Bitmap RingPicture = Host.Picture((g, p) => Host.Ring(g, p, 110, 120, 50));
        private static readonly Bitmap RingCrossPicture = Host.Picture((g, p) => { Host.Ring(g, p, 110, 120, 50); Host.Cross(g, p, 110, 120, 50); });
        /// <summary>
        /// An 80 x 80 square spanning 70 to 150 and 80 to 160, centred at (110, 120); half its
        /// diagonal is 40 * sqrt(2), about 56.6, the radius the square tests expect.
        /// </summary>
        private static readonly Bitmap FilledSquarePicture = Host.Picture((g, p) => g.FillRectangle(Brushes.Black, 70, 80, 80, 80));
        private static readonly Bitmap HollowSquarePicture = Host.Picture((g, p) => g.DrawRectangle(p, 70, 80, 80, 80));
        private static readonly Bitmap FilledStarPicture = Host.Picture((g, p) => g.FillPolygon(Brushes.Black, Host.Star(110, 120, 70)));
        /// <summary>
        /// Round joins stop the stroke from jutting out past the star's sharp tips the way miter
        /// joins can.
        /// </summary>
        private static readonly Bitmap HollowStarPicture = Host.Picture((g, p) => { p.LineJoin = LineJoin.Round; g.DrawPolygon(p, Host.Star(110, 120, 70)); });
        private static readonly Bitmap Blank = Host.Picture((g, p) => { });

        /// <summary>
        /// The centre must lie within 2 pixels on each axis and the radius within the given
        /// tolerance, 5 by default.
        /// </summary>
        private static void AssertOneMarker(List<IImageSpaceMarker> markers, double x, double y, double radius, double radiusTolerance = 5)
        {
            var m = Assert.Single(markers);
            Assert.InRange(m.Center.X, x - 2, x + 2);
            Assert.InRange(m.Center.Y, y - 2, y + 2);
            Assert.InRange(m.Radius, radius - radiusTolerance, radius + radiusTolerance);
        }

        private static void AssertFinds(MarkerType type, Bitmap marker, Bitmap other, double x, double y, double radius, double radiusTolerance = 5)
        {
            using (var host = new Host())
            {
                AssertOneMarker(host.Recognize(type, marker), x, y, radius, radiusTolerance);
                // Without a reset, the marker from the first picture would still be alive (life 3)
                // and would be returned for the second.
                host.Recognizer.ResetMarkers();
                Assert.Empty(host.Recognize(type, other));
            }
        }

        [Fact]
        public void Job1_ListsTheSevenTypesAndDisposeReleasesNativeStorage()
        {
            // No using block here, because the recognizer is called again after Dispose.
            var host = new Host();
            host.Recognizer.SetCulture(CultureInfo.InvariantCulture);
            // Names are compared under the invariant culture, ordered by type id, with ids 0 to 6.
            Assert.Equal(new[] { "Circle Only", "Circle and Lines", "Filled Square", "Hollow Square", "Cross Only", "Filled Star", "Hollow Star" },
                host.Recognizer.AvailableMarkerTypes.OrderBy(t => t.TypeId).Select(t => t.Name));
            Assert.Equal(Enumerable.Range(0, 7), host.Recognizer.AvailableMarkerTypes.Select(t => t.TypeId).OrderBy(i => i));

            // Dispose releases the recognizer and deletes the folder, yet RecognizeMarkers must
            // still be callable afterwards, returning nothing and leaving result.Circles null.
            host.Dispose();
            var result = new MarkerRecognizerResult();
            Assert.Empty(host.Recognizer.RecognizeMarkers(Host.Settings(MarkerType.CircleOnly), new CameraImage(RingPicture), ref result));
            Assert.Null(result.Circles);
        }

        [Fact]
        public void Job2_CircleOnly() { AssertFinds(MarkerType.CircleOnly, RingPicture, RingCrossPicture, 110, 120, 50); }

        [Fact]
        public void Job3_CircleAndLines() { AssertFinds(MarkerType.CircleAndLines, RingCrossPicture, RingPicture, 110, 120, 50); }

        /// <summary>
        /// The cross is drawn with a 16-pixel pen so its arms have edges the line detector can pair
        /// up; the enclosing ring, radius 75 and pen 6, must stop it from counting as a bare cross.
        /// </summary>
        [Fact]
        public void Job4_CrossOnly()
        {
            // Expected marker radius 60 equals the cross's arm length.
            var cross = Host.Picture((g, p) => Host.Cross(g, p, 110, 120, 60), 16);
            var crossInRing = Host.Picture((g, p) => { Host.Cross(g, p, 110, 120, 60); Host.Ring(g, new Pen(Color.Black, 6), 110, 120, 75); }, 16);
            AssertFinds(MarkerType.CrossOnly, cross, crossInRing, 110, 120, 60);
        }

        [Fact]
        public void Job5_FilledSquare() { AssertFinds(MarkerType.FilledSquare, FilledSquarePicture, HollowSquarePicture, 110, 120, 40 * Math.Sqrt(2)); }

        [Fact]
        public void Job6_HollowSquare() { AssertFinds(MarkerType.HollowSquare, HollowSquarePicture, FilledSquarePicture, 110, 120, 40 * Math.Sqrt(2)); }

        [Fact]
        public void Job7_FilledStar() { AssertFinds(MarkerType.FilledStar, FilledStarPicture, HollowStarPicture, 110, 120, 70); }

        [Fact]
        public void Job8_HollowStar() { AssertFinds(MarkerType.HollowStar, HollowStarPicture, FilledStarPicture, 110, 120, 70); }

        /// <summary>
        /// Rings at x = 100, 102, 104 and 106 over four frames; the marker centre is expected
        /// within 2 pixels of their mean, 103.
        /// </summary>
        [Fact]
        public void Job9_TracksAMovingMarkerUntilItExpiresOrIsReset()
        {
            using (var host = new Host())
            {
                List<IImageSpaceMarker> markers = null;
                foreach (int x in new[] { 100, 102, 104, 106 })
                    markers = host.Recognize(MarkerType.CircleOnly, Host.Picture((g, p) => Host.Ring(g, p, x, 120, 40)));
                AssertOneMarker(markers, 103, 120, 40);
                // Four readings in a window of 8 give 4 / 8 = 50 percent.
                Assert.Equal(50, markers[0].GetMarkerConfidentialityPercent(8));

                // After the ring disappears, the marker is still returned for one blank frame and
                // is gone after the second.
                Assert.Single(host.Recognize(MarkerType.CircleOnly, Blank));
                Assert.Empty(host.Recognize(MarkerType.CircleOnly, Blank));

                host.Recognize(MarkerType.CircleOnly, RingPicture);
                // ResetMarkers drops a live marker at once, so the next blank frame returns
                // nothing.
                host.Recognizer.ResetMarkers();
                Assert.Empty(host.Recognize(MarkerType.CircleOnly, Blank));

                var result = new MarkerRecognizerResult();
                // Type id 7 is beyond the seven known types, so null is returned instead of an
                // empty sequence.
                Assert.Null(host.Recognizer.RecognizeMarkers(new MarkerRecognizerSettings { MarkerTypeId = 7 }, new CameraImage(RingPicture), ref result));
            }
        }

        [Fact]
        public void Job10_ReturnsTheFoundShapesAndTheProcessedPicture()
        {
            using (var host = new Host())
            {
                var result = new MarkerRecognizerResult();
                var camImage = new CameraImage(FilledSquarePicture);
                host.Recognizer.RecognizeMarkers(Host.Settings(MarkerType.FilledSquare), camImage, ref result);
                // With RetrieveProcessedImage false, the frame keeps the very same Bitmap object.
                Assert.Same(FilledSquarePicture, camImage.BitmapImage);
                var edges = result.Lines.ToList();
                Assert.Equal(4, edges.Count);
                // The four edges form a closed loop: each edge ends where the next begins, with
                // edge 3 wrapping round to edge 0.
                for (int i = 0; i < 4; i++)
                    Assert.Equal(edges[i].End, edges[(i + 1) % 4].Start);
                // The sum of the x and y spans is about 80 for an axis-aligned side of the
                // 80-pixel square, whichever way the edge runs.
                Assert.All(edges, e => Assert.InRange(Math.Abs(e.End.X - e.Start.X) + Math.Abs(e.End.Y - e.Start.Y), 75, 85));

                var settings = Host.Settings(MarkerType.CircleOnly);
                settings.RetrieveProcessedImage = true;
                camImage = new CameraImage(RingPicture);
                // The same result object is reused; the call overwrites its shapes with those of
                // the ring.
                host.Recognizer.RecognizeMarkers(settings, camImage, ref result);
                var circle = Assert.Single(result.Circles);
                Assert.Equal(new Point(110, 120), circle.Center);
                // The pixel at the circle's right edge on the centre row must be pure green in the
                // processed picture.
                Assert.Equal(Color.FromArgb(0, 255, 0), camImage.BitmapImage.GetPixel(110 + circle.Radius, 120));

                ((StarsRecognizerControls)host.Recognizer.GetRecognizerControls(Host.Settings(MarkerType.FilledStar))).GetBinaryImage = true;
                // settings still has RetrieveProcessedImage set; GetBinaryImage was set on the
                // star panel fetched just above, and that panel's state applies to this frame.
                settings.MarkerTypeId = (int)MarkerType.FilledStar;
                camImage = new CameraImage(FilledStarPicture);
                host.Recognizer.RecognizeMarkers(settings, camImage, ref result);
                // The binary picture is inverted relative to the drawing: the white background
                // comes back black and the black star comes back white.
                Assert.Equal(Color.FromArgb(0, 0, 0), camImage.BitmapImage.GetPixel(5, 5));
                Assert.Equal(Color.FromArgb(255, 255, 255), camImage.BitmapImage.GetPixel(110, 120));
            }
        }

        private static int[] LineValues(LinesRecognizerControls lines)
        {
            return new[] { lines.LineThreshold, lines.MinLineLen, lines.MaxLineGap };
        }

        [Fact]
        public void Job11_LineSettingsSurviveASaveAndALoad()
        {
            List<XmlElement> saved;
            // Line defaults 50, 35 and 20 with no elements must show up unchanged on the CrossOnly
            // panel.
            using (var host = new Host(null, 50, 35, 20))
            {
                Assert.Equal(new[] { 50, 35, 20 }, LineValues(host.LinesPanel(MarkerType.CrossOnly)));
                Assert.True(host.Recognizer.SaveSettings(host, out saved));
            }
            // Defaults of 1, 1, 1 must lose to the saved elements, for both line-based types.
            using (var host = new Host(saved, 1, 1, 1))
            {
                foreach (var type in new[] { MarkerType.CircleAndLines, MarkerType.CrossOnly })
                    Assert.Equal(new[] { 50, 35, 20 }, LineValues(host.LinesPanel(type)));
            }
        }

        /// <summary>
        /// Setting TrackBar.Value from code does not raise Scroll, so the protected OnScroll is
        /// invoked through reflection to act like a user drag; the value must lie within the track
        /// bar's range or the setter throws.
        /// </summary>
        private static void RaiseScroll(Control panel, string trackName, int value)
        {
            var track = (TrackBar)panel.Controls.Find(trackName, true).Single();
            track.Value = value;
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(track, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void Job12_PanelsOpenReadableAndTheirTrackbarsSteerTheNextFrame()
        {
            // CircleOnly has no panel at all; each of the other six types must return the listed
            // control class.
            using (var host = new Host())
            {
                Assert.Null(host.Recognizer.GetRecognizerControls(Host.Settings(MarkerType.CircleOnly)));
                var expected = new Dictionary<MarkerType, Type>
                {
                    { MarkerType.CircleAndLines, typeof(LinesRecognizerControls) }, { MarkerType.CrossOnly, typeof(LinesRecognizerControls) },
                    { MarkerType.FilledSquare, typeof(SquaresRecognizerControls) }, { MarkerType.HollowSquare, typeof(SquaresRecognizerControls) },
                    { MarkerType.FilledStar, typeof(StarsRecognizerControls) }, { MarkerType.HollowStar, typeof(StarsRecognizerControls) },
                };
                foreach (var pair in expected)
                {
                    var panel = host.Recognizer.GetRecognizerControls(Host.Settings(pair.Key));
                    Assert.IsType(pair.Value, panel);
                    // The panel is shown in a form and DoEvents runs so layout has happened before
                    // sizes and positions are checked.
                    using (var form = new Form { ClientSize = panel.Size })
                    {
                        form.Controls.Add(panel);
                        form.Show();
                        Application.DoEvents();
                        AssertReadable(panel);
                        // The panel is removed before the using block disposes the form, which
                        // would otherwise dispose the panel the recognizer still holds.
                        form.Controls.Remove(panel);
                    }
                }

                // Arms of 60 make each edge line about 120 pixels long, so a minimum line length
                // of 200 hides the cross on the next frame.
                var cross = Host.Picture((g, p) => Host.Cross(g, p, 110, 120, 60), 16);
                Assert.Single(host.Recognize(MarkerType.CrossOnly, cross));
                host.Recognizer.ResetMarkers();
                RaiseScroll(host.LinesPanel(MarkerType.CrossOnly), "_minLineLenTrack", 200);
                Assert.Empty(host.Recognize(MarkerType.CrossOnly, cross));

                List<XmlElement> saved;
                host.Recognizer.SaveSettings(host, out saved);
                // The scrolled value must also reach the saved CrossOnly element.
                Assert.Contains(saved, e => e.Name == "CrossOnlyMarkerTypeRecognizerSettings" && e["MinLineLen"].InnerText == "200");
            }
        }

        /// <summary>
        /// Every text is set, every control lies inside its parent and no two siblings overlap.
        /// </summary>
        private static void AssertReadable(Control parent)
        {
            // Checks recurse through every level of nested controls; only labels, check boxes and
            // group boxes need text.
            var children = parent.Controls.Cast<Control>().ToList();
            foreach (var c in children)
            {
                if (c is Label || c is CheckBox || c is GroupBox)
                    Assert.False(string.IsNullOrWhiteSpace(c.Text), c.Name);
                Assert.True(parent.ClientRectangle.Contains(c.Bounds), c.Name + " " + c.Bounds + " outside " + parent.ClientRectangle);
                foreach (var other in children.Where(o => o != c))
                    Assert.False(c.Bounds.IntersectsWith(other.Bounds), c.Name + " overlaps " + other.Name);
                AssertReadable(c);
            }
        }
    }
}
