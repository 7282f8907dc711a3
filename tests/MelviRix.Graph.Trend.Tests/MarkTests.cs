/*
 * Appends marks of every kind to a Host's trend graph and draws the pane. It then checks their
 * labels, the pixels at computed points and the parameter strings they write back after a drag.
 * Samples come 10 ms apart on a 0..100 axis, so a gap of 100 data numbers reads as 1 s and a ramp
 * value at n is n % 100. Most tests end by deleting over a data-number range that covers the mark
 * and checking that the manager no longer returns it. MarkDataManager is checked as a store the
 * caller keeps in step with the graph through ValueChanged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MelviRix.Data.Core;
using MelviRix.Platform;
using Xunit;

namespace MelviRix.Graph.Trend.Tests
{
    /// <summary>The seven kinds of mark, appended through the trend graph of a form that Create() built.</summary>
    public class MarkTests
    {
        /// <summary>
        /// With no values a 500-sample ramp is used; either way every sample is fed.
        /// </summary>
        private static Host MakeHost(double[] values = null)
        {
            var host = new Host(values ?? Host.Ramp(500));
            host.Feed(values?.Length ?? 500);
            return host;
        }

        private static T Child<T>(Host host) where T : class
        {
            // as T gives null when the child found is not a T.
            return host.TrendScreen.GetChild(typeof(T)) as T;
        }

        /// <summary>
        /// Places the form 200 pixels right of the pane's edge, 400 wide, views from the data
        /// number on and draws twice, so the second draw follows the pads the first laid out.
        /// </summary>
        private static void ShowRightOfTheEdgeFrom(Host host, long dataNo)
        {
            host.Form.X = 200;
            host.Form.Width = 400;
            host.Pane.Display();
            host.TrendGraph.SetViewStartDataNo(dataNo);
            host.Pane.Display();
            host.Pane.Display();
        }

        [Fact]
        public void LineMarkDrawsItsTagAndLineFollowsTheViewAndIsDeleted()
        {
            var host = new Host(Host.Ramp(2000));
            host.Feed(2000);
            // The MarkData arguments are mark number, group pattern, data number and parameter
            // string.
            host.TrendGraph.AppendMark(new MarkData(1, MarkBase.MakeGroupPattern(0), 1500, "Mark;text=Start;time=1;lock=0"));
            MarkManager manager = (MarkManager)host.TrendGraph.GetChild(typeof(MarkManager));
            // The label's time is the data number times 10 ms: 1500 × 0.01 = 15.00 s.
            Assert.Equal("Start\n15.00s", manager.GetMark(0).GetLabel());

            Rectangle screen = Host.Location(host.TrendScreen);
            // With the view starting at 1000, the mark at 1500 sits 500 columns in.
            host.TrendGraph.SetViewStartDataNo(1000);
            host.Pane.Display();
            Assert.True(host.Shows("Start\n15.00s", 8, Host.MarkColor, Alignment.Center));
            Assert.Equal(Host.MarkColor, host.Pane.GetPixel(screen.Left + 500, screen.Top + 20));

            // At two samples per column the view start is read again, and the mark's column is
            // (1500 - start) / 2.
            host.TrendGraph.SetDataPerLine(2);
            host.Pane.Display();
            long start = host.TrendGraph.GetViewStartDataNo();
            Assert.Equal(Host.MarkColor, host.Pane.GetPixel(screen.Left + (int)(1500 - start) / 2, screen.Top + 20));

            // 1400..1600 covers 1500, so the manager's first slot is then empty.
            host.TrendGraph.DeleteMark(1400, 1600);
            Assert.Null(manager.GetMark(0));
        }

        [Fact]
        public void SetGroupShowsTheLineMarksOfThatGroup()
        {
            var host = MakeHost();
            host.TrendGraph.AppendMark(new MarkData(1, MarkBase.MakeGroupPattern(2), 100, "A"));
            host.TrendGraph.AppendMark(new MarkData(2, MarkBase.MakeGroupPattern(63), 200, "B"));
            MarkManager manager = (MarkManager)host.TrendGraph.GetChild(typeof(MarkManager));
            // Both marks start hidden, so only SetGroup can make one visible, here the one in
            // group 63.
            manager.GetMark(0).Visible = manager.GetMark(1).Visible = false;
            manager.SetGroup(63);
            Assert.Equal((false, true), (manager.GetMark(0).Visible, manager.GetMark(1).Visible));
        }

        [Fact]
        public void MarksWithNoWaveDrawNothingAndAPressStillPlacesTheCursor()
        {
            var host = MakeHost();
            // None of these parameter strings gives a wave the mark can draw against. Drawing must
            // still complete, and a press at 400, away from all of them, must reach the screen.
            host.TrendGraph.AppendMarkNote(new MarkData(2, -1, 150, "Note;wave=zero"));
            host.TrendGraph.AppendMarkVertical(new MarkData(4, -1, 200, "Vertical;wave=zero"));
            host.TrendGraph.AppendMarkLVRT(new MarkData(6, -1, 250, "LVRT;wave=0;rated=fifty"));
            var param = new MarkLVRTStatisticsParam { type = 2, timespan = 1, offsetY = 0.5 };
            host.TrendGraph.AppendMarkLVRTStatistics(new MarkData(7, -1, 300, DataMarkHelper.MakeMarkLVRTStatisticsParam(DataHelper.NUM_WavePerGroup, 7, param)));
            host.Pane.Display();

            host.Pane.MouseDown(MouseButtons.Left, host.At(400, 50));
            host.Pane.MouseUp(MouseButtons.Left, host.At(400, 50));
            host.Pane.Display();
            host.TrendGraph.GetCursor(out long a, out long b);
            Assert.Equal((400L, 400L), (a, b));
        }

        [Fact]
        public void APressOnTheLabelOfAHiddenNoteOrChannelMarkPlacesTheCursor()
        {
            var host = MakeHost();
            // Note at 150 with label pads 20, -30; channel mark at 350 with pads 30, -40.
            host.TrendGraph.AppendMarkNote(new MarkData(2, -1, 150, DataMarkHelper.MakeMarkNoteParam(0, 20, -30, "Hi", true, true, true, false)));
            host.TrendGraph.AppendMarkChannel(new MarkData(5, -1, 350, DataMarkHelper.MakeMarkChannelParam(new List<int> { 30 }, new List<int> { -40 }, true, true, false)));
            host.Pane.Display();
            // Both marks are hidden after the first draw has placed their labels.
            Child<MarkNoteManager>(host).GetMark(0).Visible = Child<MarkChannelManager>(host).GetMark(0).Visible = false;
            Point note = host.At(150, 50), channel = host.At(350, 50);
            // Each point lies where a hidden label was drawn, and the press must still place both
            // cursors at its column: At(150).X + 30 gives 180.
            foreach (Point label in new[] { new Point(note.X + 30, note.Y - 20), new Point(channel.X + 32, channel.Y - 38) })
            {
                host.Pane.MouseDown(MouseButtons.Left, label);
                host.Pane.MouseUp(MouseButtons.Left, label);
                host.TrendGraph.GetCursor(out long a, out long b);
                Assert.Equal((label.X - host.At(0, 0).X, label.X - host.At(0, 0).X), (a, b));
            }
        }

        [Fact]
        public void NoteMarkShowsTextChannelAndValueAndIsDeleted()
        {
            var host = MakeHost();
            host.TrendGraph.AppendMarkNote(new MarkData(2, -1, 450, DataMarkHelper.MakeMarkNoteParam(0, -120, 30, "Hi", true, true, true, false)));
            MarkNote note = Child<MarkNoteManager>(host).GetMark(0);
            // Channel 7 in three digits, the tag comment Flow, and the ramp's 450 % 100 = 50 with
            // one decimal and unit l.
            Assert.Equal("Hi\nCH007 Flow 50.0l", note.GetLabel());
            host.Pane.Display();
            Assert.True(host.Shows(note.GetLabel(), 8, Host.MarkColor));

            // With the form right of the pane's edge, the label stays while its anchor is past the view.
            ShowRightOfTheEdgeFrom(host, 170);
            Assert.True(host.Shows(note.GetLabel(), 8, Host.MarkColor));

            // 400..500 covers 450.
            host.TrendGraph.DeleteMarkNote(400, 500);
            Assert.Null(Child<MarkNoteManager>(host).GetMark(0));
        }

        [Fact]
        public void CursorMarkShowsTheTimeAndValueDifferencesAndIsDeleted()
        {
            var host = MakeHost();
            // Cursor A is the mark's data number 300 and B is 420; the arrow sits 30 % down the
            // screen.
            host.TrendGraph.AppendMarkCursor(new MarkData(3, -1, 300, DataMarkHelper.MakeMarkCursorParam(420, "T", 0.3, true, true)));
            MarkCursor mark = Child<MarkCursorManager>(host).GetMark(0);
            Assert.Equal(300, mark.CursorA);
            Assert.Equal(420, mark.CursorB);
            // 420 - 300 = 120 samples is 1.20 s, and the values 20 and 0 differ by 20.00.
            Assert.Equal("T\n1.20s\n(Flow) 20.00l\n", mark.GetLabel());
            host.Pane.Display();
            // The arrow is checked halfway between A and B, at column 360.
            Point arrow = new Point(host.At(360, 0).X, Host.Location(host.TrendScreen).Top + (int)(host.TrendScreen.Height * 0.3));
            Assert.Equal(Host.MarkColor, host.Pane.GetPixel(arrow.X, arrow.Y));

            // 250..350 covers A at 300.
            host.TrendGraph.DeleteMarkCursor(250, 350);
            Assert.Null(Child<MarkCursorManager>(host).GetMark(0));
        }

        [Fact]
        public void VerticalMarkShowsTheDifferenceOfItsEndsAndIsDeleted()
        {
            var host = MakeHost();
            host.TrendGraph.AppendMarkVertical(new MarkData(4, -1, 200, DataMarkHelper.MakeMarkVerticalParam(0, 10, 60, "V", true)));
            MarkVertical mark = Child<MarkVerticalManager>(host).GetMark(0);
            // The label shows 60 - 10 = 50.00 l.
            Assert.Equal("V\n50.00l", mark.GetLabel());
            host.Pane.Display();
            Assert.True(host.Shows(mark.GetLabel(), 8, Host.MarkColor));
            // 35 is halfway between the ends at 10 and 60.
            Point middle = host.At(200, 35);
            Assert.Equal(Host.MarkColor, host.Pane.GetPixel(middle.X, middle.Y));

            host.TrendGraph.DeleteMarkVertical(150, 250);
            Assert.Null(Child<MarkVerticalManager>(host).GetMark(0));
        }

        [Fact]
        public void ChannelMarkLabelsEachShownWaveAndIsDeleted()
        {
            // Flat samples of 50 make the wave a level line at the anchor's height.
            var host = MakeHost(Enumerable.Repeat(50.0, 500).ToArray());
            // Pads 250 and -40 put the label 250 pixels right of the anchor and 40 up.
            host.TrendGraph.AppendMarkChannel(new MarkData(5, -1, 250, DataMarkHelper.MakeMarkChannelParam(new List<int> { 250 }, new List<int> { -40 }, true, true, false)));
            MarkChannel mark = Child<MarkChannelManager>(host).GetMark(0);
            host.Pane.Display();
            // The label text is drawn in the wave's colour at fontBigSize - 4.
            Assert.True(host.Shows("CH007 Flow", DrawSetting.fontBigSize - 4, Host.WaveColor));
            Point anchor = host.At(250, 50);
            // A point 252 right of and 38 up from the anchor, next to the padded place, counts as
            // inside the mark.
            Assert.True(mark.IsPtInMark(new Point(anchor.X + 252, anchor.Y - 38)));

            // On a screen narrower than the label's reach, the mark left of the view still draws
            // the arrow to its label.
            host.Form.Width = 300;
            host.Pane.Display();
            // With the view from 260, the anchor at 250 is left of the view.
            host.TrendGraph.SetViewStartDataNo(260);
            host.Pane.Display();
            Rectangle screen = Host.Location(host.TrendScreen);
            int arrow = 0;
            for (int x = screen.Left; x < screen.Right; x++)
            {
                // Rows stop 2 above the anchor so the flat wave at 50 is not counted;
                // wave-coloured pixels above it come from the arrow.
                for (int y = screen.Top; y < anchor.Y - 2; y++) arrow += host.Pane.GetPixel(x, y) == Host.WaveColor ? 1 : 0;
            }
            Assert.True(arrow > 100);

            // 200..300 covers 250.
            host.TrendGraph.DeleteMarkChannel(200, 300);
            Assert.Null(Child<MarkChannelManager>(host).GetMark(0));
        }

        private static string MakeLVRTParam()
        {
            // Rated 50: 60..40 for a second before the drop, 20..10 for a second, 55..45 after.
            return DataMarkHelper.MakeMarkLVRTParam(0, 50, new MarkLVRTParam
            {
                beforeDropDurationMS = 1000, droppedDurationMS = 1000, afterRecoverDurationMS = 1000,
                ceilingPercentageBeforeDrop = 120, floorPercentageBeforeDrop = 80,
                ceilingPercentageWhenDropped = 40, floorPercentageWhenDropped = 20,
                ceilingPercentageAfterRecover = 110, floorPercentageAfterRecover = 90,
                fillRegion = true, regionColor = new ColorValue { A = 255, R = 255, B = 255 },
            });
        }

        [Fact]
        public void LVRTMarkFillsItsEnvelopeInValuesAndIsDeleted()
        {
            // LVRT mark at 200; with 1 s spans of 100 samples, the before-drop band covers data
            // 100..200 and the dropped band 200..300.
            var host = MakeHost();
            host.TrendGraph.AppendMarkLVRT(new MarkData(6, -1, 200, MakeLVRTParam()));
            host.Pane.Display();
            // The region colour is A 255, R 255, B 255 with G left at 0.
            Color region = Color.FromArgb(255, 0, 255);
            // 150,55 lies inside 40..60 before the drop; 250,15 lies inside 10..20 while dropped;
            // 250,30 is above that band.
            Point before = host.At(150, 55), dropped = host.At(250, 15), above = host.At(250, 30);
            Assert.Equal(region, host.Pane.GetPixel(before.X, before.Y));
            Assert.Equal(region, host.Pane.GetPixel(dropped.X, dropped.Y));
            Assert.NotEqual(region, host.Pane.GetPixel(above.X, above.Y));

            // 150..250 covers 200; after the redraw the point before the drop is no longer filled.
            host.TrendGraph.DeleteMarkLVRT(150, 250);
            host.Pane.Display();
            Assert.NotEqual(region, host.Pane.GetPixel(before.X, before.Y));
        }

        [Fact]
        public void LVRTStatisticsMarksShowTheAverageChangeRateAndRmsOfTheirWindow()
        {
            // A line rising 0.1 per sample, then samples alternating between 30 and -30.
            double[] values = new double[600];
            for (int i = 0; i < 600; i++) values[i] = i < 300 ? i / 10.0 : (i % 2 == 0 ? 30 : -30);
            var host = MakeHost(values);
            // Cursor B one second after A; the window runs 0.2 s either side of B.
            foreach (var (markNo, a, type) in new[] { (11, 0, 2), (12, 100, 3), (13, 350, 6) })
            {
                // For each mark, B = A + 100, and deltaT1 and deltaT2 of 0.2 s are 20 samples
                // each.
                var param = new MarkLVRTStatisticsParam { type = type, timespan = 1, deltaT1 = 0.2, deltaT2 = 0.2, upperLimit = 1, offsetY = 0.5, color = new ColorValue { A = 255, R = 255, B = 255 } };
                host.TrendGraph.AppendMarkLVRTStatistics(new MarkData(markNo, -1, a, DataMarkHelper.MakeMarkLVRTStatisticsParam(0, markNo, param)));
            }
            host.Pane.Display();
            Color color = Color.FromArgb(255, 0, 255);
            // Mark at 0: B is 100, window 80..120 of i / 10 = 8..12, average 10.00.
            Assert.True(host.Shows("avg: 10.00l", 8, color));
            // Mark at 100: B is 200, a rise of 0.1 per 10 ms sample is 10.00 l/s, over a window of
            // 0.4 s = 400 ms.
            Assert.True(host.Shows("10.00l/s\r\n400.00ms", 8, color));
            // Mark at 350: B is 450 among samples of +30 and -30, so the rms is 30.00.
            Assert.True(host.Shows("rms: 30.00l", 8, color));

            // With the form right of the pane's edge, the last mark still draws when scrolled to.
            ShowRightOfTheEdgeFrom(host, 100);
            Rectangle screen = Host.Location(host.TrendScreen);
            // With the view from 100, column 260 is data number 360, between the last mark's A at
            // 350 and its B at 450.
            Assert.Equal(color, host.Pane.GetPixel(screen.Left + 260, screen.Top + screen.Height / 2));

            // 0..1000 takes all three marks.
            host.TrendGraph.DeleteMarkLVRTStatistics(0, 1000);
            Assert.Null(Child<MarkLVRTStatisticsManager>(host).GetMark(0));
        }

        [Fact]
        public void MovedCursorMarkWritesItsNewPlaceBackIntoItsLabel()
        {
            var host = MakeHost();
            // The last flag is false, and the drag must not change it.
            host.TrendGraph.AppendMarkCursor(new MarkData(3, -1, 300, DataMarkHelper.MakeMarkCursorParam(420, "T", 0.3, true, false)));
            MarkCursorManager manager = Child<MarkCursorManager>(host);
            object changed = null;
            manager.ValueChanged += (sender, args) => changed = sender;
            host.Pane.Display();

            int y = Host.Location(host.TrendScreen).Top + (int)(host.TrendScreen.Height * 0.3);
            // Drags cursor B from 420 to 450 at the arrow's height.
            host.Drag(new Point(host.At(420, 0).X, y), new Point(host.At(450, 0).X, y));
            MarkCursor mark = manager.GetMark(0);
            Assert.Same(mark, changed);
            long cursorB = 0;
            string text = null;
            double offsetY = 0;
            // Seeded opposite to the expected values, so the check fails if the parse leaves them
            // untouched.
            bool showDiffInfo = false, showDiffTime = true;
            Assert.True(DataMarkHelper.TryParseMarkCursorParam(mark.Param, ref cursorB, ref text, ref offsetY, ref showDiffInfo, ref showDiffTime));
            Assert.Equal(450, cursorB);
            Assert.Equal(("T", 0.3, true, false), (text, offsetY, showDiffInfo, showDiffTime));
        }

        [Fact]
        public void LVRTMarkDraggedAlongTheTimeKeepsEveryOtherSetting()
        {
            var host = MakeHost();
            string label = MakeLVRTParam();
            host.TrendGraph.AppendMarkLVRT(new MarkData(6, -1, 200, label));
            host.Pane.Display();
            // The press at 150,55 is inside the filled band before the drop; moving 30 columns
            // shifts the mark from 200 to 230.
            host.Drag(host.At(150, 55), host.At(180, 55));
            MarkLVRT mark = Child<MarkLVRTManager>(host).GetMark(0);
            Assert.Equal(230, mark.DataNo);
            // The parameter string stays exactly as given.
            Assert.Equal(label, mark.Param);
        }

        [Fact]
        public void DraggedMarksWriteTheirLabelsBackWithEverySetting()
        {
            var host = MakeHost(Host.Ramp(600));
            host.TrendGraph.AppendMarkNote(new MarkData(2, -1, 150, DataMarkHelper.MakeMarkNoteParam(0, 20, -30, "Hi", true, false, true, false)));
            host.TrendGraph.AppendMarkVertical(new MarkData(4, -1, 300, DataMarkHelper.MakeMarkVerticalParam(0, 10, 60, "V", true)));
            var statistics = new MarkLVRTStatisticsParam { type = 2, timespan = 1, deltaT1 = 0.1, deltaT2 = 0.2, lowerLimit = 5, upperLimit = 9, offsetY = 0.5, displayNoteLeft = true, extraInfo = "E", color = new ColorValue { A = 255, R = 1, G = 2, B = 3 } };
            host.TrendGraph.AppendMarkLVRTStatistics(new MarkData(7, -1, 400, DataMarkHelper.MakeMarkLVRTStatisticsParam(0, 7, statistics)));
            host.TrendGraph.AppendMarkChannel(new MarkData(5, -1, 550, "Channel;x=;y=;chNo=1;chName=0;value=1"));
            host.Pane.Display();

            Point box = host.At(150, 50);
            // Grabs the note's label 23, -27 from the anchor, within its pads of 20, -30, and
            // moves it 10 right and 5 down, so the pads become 30, -25.
            host.Drag(new Point(box.X + 23, box.Y - 27), new Point(box.X + 33, box.Y - 22));
            int waveNo = 0, xPad = 0, yPad = 0;
            string text = null;
            bool showChNo = false, showChName = true, showValue = false, showTime = true;
            Assert.True(DataMarkHelper.TryParseMarkNoteParam(Child<MarkNoteManager>(host).GetMark(0).Param, ref waveNo, ref xPad, ref yPad, ref text, ref showChNo, ref showChName, ref showValue, ref showTime));
            Assert.Equal((0, 30, -25, "Hi", true, false, true, false), (waveNo, xPad, yPad, text, showChNo, showChName, showValue, showTime));

            // Drags the vertical mark's upper end from 60 to 70; the lower end stays at 10.
            host.Drag(host.At(300, 60), host.At(300, 70));
            double yMin = 0, yMax = 0;
            bool showDiff = false;
            Assert.True(DataMarkHelper.TryParseMarkVerticalParam(Child<MarkVerticalManager>(host).GetMark(0).Param, ref waveNo, ref yMin, ref yMax, ref text, ref showDiff));
            Assert.Equal((0, 10.0, "V", true), (waveNo, yMin, text, showDiff));
            Assert.Equal(70, yMax, 0);

            // Cursor B of the statistics mark is at 400 + 100 = 500; moving it 20 samples makes
            // the timespan 1.2 s.
            host.Drag(host.At(500, 50), host.At(520, 50));
            int markNo = 0;
            MarkLVRTStatisticsParam read = null;
            Assert.True(DataMarkHelper.TryParseMarkLVRTStatisticsParam(Child<MarkLVRTStatisticsManager>(host).GetMark(0).Param, ref waveNo, ref markNo, ref read));
            Assert.Equal(1.2, read.timespan, 9);
            // With the timespan set back, the rebuilt string must match the original, so every
            // other setting was written back unchanged.
            read.timespan = 1;
            Assert.Equal(DataMarkHelper.MakeMarkLVRTStatisticsParam(0, 7, statistics), DataMarkHelper.MakeMarkLVRTStatisticsParam(waveNo, markNo, read));

            // A channel mark whose label has no pads arranges its labels once and keeps them.
            Assert.True(DataMarkHelper.TryParseMarkChannelParam(Child<MarkChannelManager>(host).GetMark(0).Param, out List<int> xPads, out List<int> yPads, out showChNo, out showChName, out showValue));
            Assert.Equal((DataHelper.NUM_WavePerGroup, DataHelper.NUM_WavePerGroup), (xPads.Count, yPads.Count));
            // The flags chNo=1, chName=0 and value=1 are kept.
            Assert.Equal((true, false, true), (showChNo, showChName, showValue));
        }

        [Fact]
        public void LockedLineMarkStaysWhenDraggedAndWhenDeleted()
        {
            var host = MakeHost();
            host.TrendGraph.AppendMark(new MarkData(1, -1, 250, "Mark;text=Free;time=0;lock=0"));
            host.TrendGraph.AppendMark(new MarkData(2, -1, 350, "Mark;text=Held;time=0;lock=1"));
            MarkManager manager = (MarkManager)host.TrendGraph.GetChild(typeof(MarkManager));
            host.Pane.Display();

            // The unlocked mark moves from 250 to 280; the locked one stays at 350.
            host.Drag(host.At(250, 50), host.At(280, 50));
            host.Drag(host.At(350, 50), host.At(380, 50));
            Assert.Equal(280, manager.GetMark(0).DataNo);
            Assert.Equal(350, manager.GetMark(1).DataNo);

            // Deleting over 0..500 takes only the unlocked mark; the locked one moves up to index
            // 0, and index 1 is empty.
            host.TrendGraph.DeleteMark(0, 500);
            Assert.Equal("Held", manager.GetMark(0).GetLabel());
            Assert.Null(manager.GetMark(1));
        }

        [Fact]
        public void MarkDataManagerKeepsTheRecordsOfTheCaller()
        {
            var host = MakeHost();
            var store = new MarkDataManager();
            // Mark numbers 1 to 3 at 100, 200 and 300, in groups 0, 63 and 63; only number 2 is
            // locked.
            store.AppendMark(1, 0, 100, "Mark;text=A;time=0;lock=0");
            store.AppendMark(2, 63, 200, "Mark;text=B;time=0;lock=1");
            store.AppendMark(3, 63, 300, "Mark;text=C;time=0;lock=0");
            // 50..250 holds the data numbers 100 and 200.
            Assert.Equal(new[] { 1, 2 }, store.GetMark(50, 250).Select(m => m.MarkNo));

            // The record follows its mark on the graph when the mark is moved.
            host.TrendGraph.AppendMark(store.GetMark(1));
            MarkManager manager = (MarkManager)host.TrendGraph.GetChild(typeof(MarkManager));
            // The handler writes the moved mark's data number and parameter back into the store.
            manager.ValueChanged += (sender, args) => store.UpdateMark((MarkBase)sender, ((MarkBase)sender).DataNo, ((MarkBase)sender).Param);
            host.Pane.Display();
            host.Drag(host.At(100, 50), host.At(120, 50));
            Assert.Equal(120, store.GetMark(1).DataNo);

            // Group 63 takes mark 3 but keeps mark 2, which is locked; mark 1 in group 0 is
            // untouched.
            store.DeleteMark(63, 0, 1000);
            Assert.Equal(new[] { 1, 2 }, store.GetMark(0, 1000).Select(m => m.MarkNo));
            // Group -1 then takes mark 1, leaving only the locked mark 2.
            store.DeleteMark(-1, 0, 1000);
            Assert.Equal(new[] { 2 }, store.GetMark(0, 1000).Select(m => m.MarkNo));
            // DeleteAll removes the locked mark too.
            store.DeleteAll();
            Assert.Equal(0, store.GetMarkNum());
        }
    }
}
