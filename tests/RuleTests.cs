/*
 * Unit tests on the recognizer's internal rules, mostly feeding hand-built detector output
 * (rectangles, lines and circles) straight into the individual marker type recognizers instead of
 * pictures. They pin down how a tracked Marker accepts readings, keeps a sliding window and ages,
 * how squares are told apart by nesting, how four line crossings make a cross, and how a line
 * crossing inside a circle separates the two circle types. The last two tests go through a Host
 * again to check recognition modes and the order in which a saved element, a fallback file and the
 * defaults supply settings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;
using norraRia.easyMarker.Processing.MarkerTypeRecognizer;
using Xunit;

namespace norraRia.easyMarker.Processing.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the marker window, the square overlap rules, the cross grouping,
    /// circle crossings, the recognition modes and the settings order.
    /// </summary>
    public class RuleTests
    {
        private static MarkerData Reading(double x, double y, double radius = 16)
        {
            return new MarkerData(new eMVector(x, y), radius);
        }

        [Fact]
        public void MarkerKeepsASlidingWindowAndItsLife()
        {
            // Five readings with life 2 and a window of 4: the count stops at 4, and 4 against a
            // window of 8 gives 50 percent.
            var marker = new Marker();
            for (int i = 0; i < 5; i++)
                marker.AddMarkerData(Reading(10, 10), 2, 4);
            Assert.Equal(4, marker.MarkerDataCount);
            Assert.Equal(50, marker.GetMarkerConfidentialityPercent(8));

            // With radius 16, a reading 16 pixels from the centre is accepted and one 16.1 pixels
            // away is rejected, so the limit is inclusive.
            Assert.True(marker.CheckMarkerData(Reading(26, 10)));
            Assert.False(marker.CheckMarkerData(Reading(26.1, 10)));

            // A life of 2 allows one tick that reports the marker still alive; the second reports
            // it expired.
            Assert.True(marker.LifeTick());
            Assert.False(marker.LifeTick());
        }

        [Fact]
        public void MarkerSpreadAboveAnEighthOfTheRadiusClearsTheWindow()
        {
            // With radius 16 an eighth is 2; a fourth reading 40 pixels away clears all four
            // readings, leaving a count of 0 and the centre back at 0.
            var marker = new Marker();
            for (int i = 0; i < 3; i++)
                marker.AddMarkerData(Reading(0, 0), 5, 8);
            marker.AddMarkerData(Reading(40, 0), 5, 8);
            Assert.Equal(0, marker.MarkerDataCount);
            Assert.Equal(0.0, marker.Center.X);
        }

        private static cvRectInfo Square(int x, int y, int side)
        {
            // Corners run top-left, top-right, bottom-right, bottom-left in image coordinates, y
            // growing downwards.
            return new cvRectInfo { pt0_x = x, pt0_y = y, pt1_x = x + side, pt1_y = y, pt2_x = x + side, pt2_y = y + side, pt3_x = x, pt3_y = y + side };
        }

        private static List<Marker> Execute(IMarkerTypeRecognizer recognizer, ImageExtractedInformation info)
        {
            var markers = new List<Marker>();
            // The type id in the settings is always FilledSquare; which rules apply is decided by
            // the recognizer instance passed in.
            recognizer.ExecuteRecognition(Host.Settings(MarkerType.FilledSquare), markers, info);
            return markers;
        }

        [Fact]
        public void SquaresAreFilledWhenAloneAndHollowWhenNested()
        {
            var apart = new ImageExtractedInformation { Rects = new[] { Square(0, 0, 10), Square(50, 50, 10) } };
            // The inner 12-pixel square lies wholly inside the 20-pixel one, and both are centred
            // at (10, 10).
            var nested = new ImageExtractedInformation { Rects = new[] { Square(0, 0, 20), Square(4, 4, 12) } };

            Assert.Equal(new[] { 5.0, 55.0 }, Execute(new FilledSquareMarkerTypeRecognizer(), apart).Select(m => m.Center.X));
            Assert.Empty(Execute(new FilledSquareMarkerTypeRecognizer(), nested));
            Assert.Empty(Execute(new HollowSquareMarkerTypeRecognizer(), apart));
            var hollow = Assert.Single(Execute(new HollowSquareMarkerTypeRecognizer(), nested));
            Assert.Equal(10.0, hollow.Center.X);
            // Both nested squares count as readings of the single hollow marker, so its window
            // holds 2.
            Assert.Equal(2, hollow.MarkerDataCount);
        }

        private static cvLineInfo Line(int x1, int y1, int x2, int y2)
        {
            return new cvLineInfo { x1 = x1, y1 = y1, x2 = x2, y2 = y2 };
        }

        /// <summary>
        /// The four edge lines of a thick plus sign centred at (cx, cy).
        /// </summary>
        private static cvLineInfo[] Plus(int cx, int cy, int arm = 50, int half = 8)
        {
            // The lines lie at cy - half, cy + half, cx - half and cx + half, each 2 * arm long,
            // crossing at the four points (cx +/- 8, cy +/- 8) by default.
            return new[] { Line(cx - arm, cy - half, cx + arm, cy - half), Line(cx - arm, cy + half, cx + arm, cy + half),
                           Line(cx - half, cy - arm, cx - half, cy + arm), Line(cx + half, cy - arm, cx + half, cy + arm) };
        }

        private static List<Marker> Crosses(cvLineInfo[] lines, params cvCircleInfo[] circles)
        {
            return Execute(new CrossOnlyMarkerTypeRecognizer(), new ImageExtractedInformation { Lines = lines, Circles = circles });
        }

        [Fact]
        public void CrossesAreFourMutuallyNearestCrossingsOfCentredLines()
        {
            var two = Crosses(Plus(100, 100).Concat(Plus(300, 100)).ToArray());
            Assert.Equal(new[] { 100.0, 300.0 }, two.Select(m => m.Center.X).OrderBy(x => x));
            // The expected radius matches sqrt(50 * 50 + 8 * 8), about 50.64, the distance from
            // the centre to a line end.
            Assert.InRange(two[0].Radius, 50.6, 50.7);

            // A stray line crossing one edge leaves that edge crossed three times.
            Assert.Empty(Crosses(Plus(100, 100).Concat(new[] { Line(60, 80, 60, 95) }).ToArray()));
            // Lines that run far past the crossings on one side only are not centred on it.
            Assert.Empty(Crosses(new[] { Line(50, 92, 250, 92), Line(50, 108, 250, 108), Line(92, 50, 92, 150), Line(108, 50, 108, 150) }));
            // A circle around the plus disqualifies it as a bare cross.
            Assert.Empty(Crosses(Plus(100, 100), new cvCircleInfo { centerX = 100, centerY = 100, radius = 20 }));
        }

        [Fact]
        public void CircleCrossingsDecideBetweenCircleOnlyAndCircleAndLines()
        {
            // A circle of radius 20 at (10, 10). In inside, the horizontal line crosses x = 12 at
            // (12, 10), within the circle, and x = 50 at (50, 10), 40 away and outside it; outside
            // keeps only that far crossing.
            var circle = new cvCircleInfo { centerX = 10, centerY = 10, radius = 20 };
            var inside = new ImageExtractedInformation { Circles = new[] { circle }, Lines = new[] { Line(0, 10, 60, 10), Line(12, 0, 12, 20), Line(50, 0, 50, 20) } };
            var outside = new ImageExtractedInformation { Circles = new[] { circle }, Lines = new[] { Line(0, 10, 60, 10), Line(50, 0, 50, 20) } };

            var marker = Assert.Single(Execute(new CircleAndLinesMarkerTypeRecognizer(), inside));
            // The expected centre (11, 10) lies halfway between the circle centre (10, 10) and the
            // crossing (12, 10).
            Assert.Equal(11.0, marker.Center.X);
            Assert.Equal(10.0, marker.Center.Y);
            Assert.Empty(Execute(new CircleAndLinesMarkerTypeRecognizer(), outside));
            Assert.Empty(Execute(new CircleOnlyMarkerTypeRecognizer(), inside));
            Assert.Single(Execute(new CircleOnlyMarkerTypeRecognizer(), outside));
        }

        [Fact]
        public void RecognitionModesAndLifeDecideWhatIsKept()
        {
            var ring = Host.Picture((g, p) => Host.Ring(g, p, 110, 120, 50));
            var result = new MarkerRecognizerResult();
            using (var host = new Host())
            {
                // In SinglePointMode two frames of the same ring give two markers instead of one
                // marker tracked across both.
                host.Recognize(MarkerType.CircleOnly, ring, MarkerRecognitionMode.SinglePointMode);
                Assert.Equal(2, host.Recognize(MarkerType.CircleOnly, ring, MarkerRecognitionMode.SinglePointMode).Count);
                // None clears the tracked markers and adds none.
                Assert.Empty(host.Recognize(MarkerType.CircleOnly, ring, MarkerRecognitionMode.None));
                // With a life of 1, the marker found in a frame is not among the markers returned
                // for that same frame.
                var shortLife = Host.Settings(MarkerType.CircleOnly, MarkerRecognitionMode.MultiPointsMode, 1);
                Assert.Empty(host.Recognizer.RecognizeMarkers(shortLife, new CameraImage(ring), ref result));
            }
        }


        [Fact]
        public void SettingsComeFromTheElementElseTheFileElseTheDefaults()
        {
            List<XmlElement> fromElement, fromFile;
            // Two saved element sets that differ only in line threshold: 60 for the element source
            // and 70 for the file source.
            using (var host = new Host(null, 60, 30, 10))
                host.Recognizer.SaveSettings(host, out fromElement);
            using (var host = new Host(null, 70, 30, 10))
                host.Recognizer.SaveSettings(host, out fromFile);
            // An element of the right name with an unknown child stands for a saved element that
            // cannot be read.
            var broken = new XmlDocument().CreateElement("CrossOnlyMarkerTypeRecognizerSettings");
            broken.InnerXml = "<Unknown/>";

            foreach (var pair in new[] { new { Elements = fromElement, Expected = 60 }, new { Elements = new List<XmlElement>(), Expected = 70 },
                                         new { Elements = new List<XmlElement> { broken }, Expected = 70 } })
            {
                var host = new Host();
                // The CrossOnly element saved with threshold 70 is written as the fallback file in
                // the new host's folder before LoadSettings runs again.
                File.WriteAllText(host.MapPath("eMMarkerTypeRec_CrossOnly.xml"), fromFile.First(e => e.Name == broken.Name).OuterXml);
                // Expected results: a readable element wins with 60, and both an empty list and
                // the unreadable element fall back to the file's 70; the default of 5 is not used.
                host.Recognizer.LoadSettings(host, pair.Elements, 5, 30, 10);
                Assert.Equal(pair.Expected, host.LinesPanel(MarkerType.CrossOnly).LineThreshold);
                host.Dispose();
            }
            // A fresh folder has no fallback file, so only the default of 5 remains.
            using (var host = new Host(null, 5, 30, 10))
                Assert.Equal(5, host.LinesPanel(MarkerType.CrossOnly).LineThreshold);
        }
    }
}
