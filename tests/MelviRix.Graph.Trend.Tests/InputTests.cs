/*
 * Drives the trend graph the way its host window would. Each test builds a Host over a ramp of
 * samples and feeds them all. It then sends presses, moves, releases, gestures, double-clicks or
 * timer ticks to the pane. Finally it checks cursors, view start, axes, marks or raised events.
 * Points come from Host.At, so data number n lands n columns right of the screen's left edge while
 * the view starts at 0. Small helpers turn a press and release into a click, find an object's
 * centre and count pixels of one colour.
 */
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using Xunit;

namespace MelviRix.Graph.Trend.Tests
{
    /// <summary>Presses, moves, releases, gestures and timer ticks delivered to the pane as a host would.</summary>
    public class InputTests
    {
        /// <summary>
        /// Feeds all count samples at once, so the whole ramp, valued n % 100 at data number n, is
        /// available before any input arrives.
        /// </summary>
        private static Host MakeHost(int count = 500)
        {
            var host = new Host(Host.Ramp(count));
            host.Feed(count);
            return host;
        }

        private static Point Centre(GraphObj obj)
        {
            // Integer halves, for example a box at left 10 and 101 wide gives x 10 + 50 = 60.
            Rectangle rect = Host.Location(obj);
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        private static void Click(Host host, Point point, MouseButtons button = MouseButtons.Left)
        {
            // Press then release at the same point with no move between, so nothing is dragged.
            host.Pane.MouseDown(button, point);
            host.Pane.MouseUp(button, point);
        }

        private static int Count(Bitmap image, Rectangle area, Color color)
        {
            int count = 0;
            // Right and Bottom are exclusive, so an area 1 wide checks exactly one column.
            for (int i = area.Left; i < area.Right; i++)
            {
                for (int j = area.Top; j < area.Bottom; j++) count += image.GetPixel(i, j) == color ? 1 : 0;
            }
            return count;
        }

        [Fact]
        public void LeftClickPlacesBothCursorsAndDraggingOneMovesIt()
        {
            var host = MakeHost();
            // A click with no drag sets both cursors to the pressed data number.
            Click(host, host.At(100, 50));
            host.TrendGraph.GetCursor(out long a, out long b);
            Assert.Equal((100L, 100L), (a, b));

            // Pressing where both cursors sit picks up B, so only B follows the drag from 100 to
            // 160.
            host.Drag(host.At(100, 50), host.At(160, 50));
            host.TrendGraph.GetCursor(out a, out b);
            Assert.Equal((100L, 160L), (a, b));
        }

        [Fact]
        public void CursorDraggedPastTheEdgeScrollsOnItsTimerUntilReleased()
        {
            // 3000 samples leave enough data before the view start for it to scroll back twice.
            var host = MakeHost(3000);
            // Starts as Realtime so the final check proves UpdateModeChanged really reported
            // Playback.
            UpdateMode reported = UpdateMode.Realtime;
            host.Form.UpdateModeChanged += mode => reported = mode;
            long start = host.TrendGraph.GetViewStartDataNo();
            // outside is 40 pixels left of the screen, at the same height as the press.
            Point inView = host.At(200, 50), outside = new Point(Host.Location(host.TrendScreen).Left - 40, inView.Y);
            Click(host, inView);
            // The click set both cursors at start + 200; this second press picks one of them up
            // and the move drags it past the left edge.
            host.Pane.MouseDown(MouseButtons.Left, inView);
            host.Pane.MouseMove(MouseButtons.Left, outside);
            // Each tick while the button is held scrolls the view further back, so start > once >
            // twice; cursor A keeps start + 200 and B ends before the new view start.
            host.Pane.Tick(50);
            long once = host.TrendGraph.GetViewStartDataNo();
            host.Pane.Tick(50);
            long twice = host.TrendGraph.GetViewStartDataNo();
            Assert.True(start > once && once > twice);
            host.TrendGraph.GetCursor(out long a, out long b);
            Assert.Equal(start + 200, a);
            Assert.True(b < twice);

            // After the release a tick no longer scrolls, and the graph has gone from Realtime to
            // Playback.
            host.Pane.MouseUp(MouseButtons.Left, outside);
            host.Pane.Tick(50);
            Assert.Equal(twice, host.TrendGraph.GetViewStartDataNo());
            Assert.Equal((UpdateMode.Playback, UpdateMode.Playback), (host.Form.GetUpdateMode(), reported));
        }

        [Fact]
        public void RightClickOnACursorAsksForItsMenuAndATapAsksForAMark()
        {
            var host = MakeHost();
            // Cursors at 100 and 200, so the right press at column 200 lands on cursor B.
            host.TrendGraph.UpdateCursor(100, 200);
            TrendCursor cursor = (TrendCursor)host.TrendScreen.GetChild(typeof(TrendCursor));
            bool menu = false, mark = false;
            cursor.ContextActivated += (sender, args) => menu = true;
            host.TrendScreen.AppendMark += (sender, args) => mark = true;

            // A right press on a cursor raises its ContextActivated and leaves both cursors where
            // they were.
            Click(host, host.At(200, 50), MouseButtons.Right);
            Assert.True(menu);
            host.TrendGraph.GetCursor(out long a, out long b);
            Assert.Equal((100L, 200L), (a, b));

            // A tap gesture on the screen raises AppendMark instead.
            host.Pane.MouseDown(MouseButtons.Left, host.At(300, 50), new TapGesture());
            Assert.True(mark);
        }

        [Fact]
        public void DraggingARangeEdgeMovesTheRangeAndPastTheEdgeScrolls()
        {
            var host = MakeHost(3000);
            long start = host.TrendGraph.GetViewStartDataNo();
            TrendRange range = (TrendRange)host.TrendScreen.GetChild(typeof(TrendRange));
            // The range covers columns 100 to 200 of the current view.
            range.SetRangePos(start + 100, start + 200);
            long reportedA = -1, reportedB = -1;
            host.Form.RangeChanged += (rangeA, rangeB) => { reportedA = rangeA; reportedB = rangeB; };
            host.Pane.Display();

            // Grabbing the range at its end at column 200 and dropping at 250 shifts both ends by
            // 50, as RangeChanged reports.
            host.Drag(host.At(200, 50), host.At(250, 50));
            Assert.Equal((start + 150, start + 250), (reportedA, reportedB));

            // Column 150 is now the range's A end. Dragging it 30 pixels left of the screen and
            // ticking once scrolls the view back, while the range keeps its width of 100.
            host.Pane.MouseDown(MouseButtons.Left, host.At(150, 50));
            host.Pane.MouseMove(MouseButtons.Left, new Point(Host.Location(host.TrendScreen).Left - 30, host.At(150, 50).Y));
            host.Pane.Tick(50);
            host.Pane.MouseUp(MouseButtons.Left, new Point(Host.Location(host.TrendScreen).Left - 30, host.At(150, 50).Y));
            Assert.True(host.TrendGraph.GetViewStartDataNo() < start);
            range.GetRangePos(out long rangeA2, out long rangeB2);
            Assert.Equal(100, rangeB2 - rangeA2);
            Assert.True(rangeA2 < start);
        }

        [Fact]
        public void TapOnTheTimeAxisSwitchesBetweenAbsoluteAndRelativeTime()
        {
            var host = MakeHost();
            Point axis = Centre(host.TrendGraph.XAxis);
            // Each tap on the time axis flips its display mode; in relative mode the label starts
            // with "Relative Time".
            host.Pane.MouseDown(MouseButtons.Left, axis, new TapGesture());
            Assert.Equal(TimeMode.Relative, host.TrendGraph.XAxis.GetDispMode());
            Assert.StartsWith("Relative Time", host.TrendGraph.XAxis.GetDisplayLabel());
            host.Pane.MouseDown(MouseButtons.Left, axis, new TapGesture());
            Assert.Equal(TimeMode.Absolute, host.TrendGraph.XAxis.GetDispMode());
        }

        [Fact]
        public void DraggingATripMarkerMovesItsValueAndTellsItsSlotAndLetter()
        {
            var host = MakeHost();
            TripManager trips = (TripManager)host.TrendGraph.GetChild(typeof(TripManager));
            trips.SetTripB(0, true, 1, 50);
            trips.SetTripD(0, true, 1, 30);
            // Trip D is left with no y-axis, and the drag from the y of 50 must pick trip B.
            trips.GetTripD(0).SetYAxis(null);
            host.Pane.Display();
            Trip moved = null;
            // Every child trip reports to the same handler, so moved names whichever one the drag
            // changed.
            foreach (GraphObj child in trips.children) child.ValueChanged += (sender, args) => moved = (Trip)sender;

            // x is 10 pixels into the trip column; the drag runs from the y of value 50 to that of
            // 60 on slot 0's axis.
            int x = Host.Location(trips).Left + 10;
            host.Drag(new Point(x, host.At(0, 50).Y), new Point(x, host.At(0, 60).Y));
            Assert.Same(trips.GetTripB(0), moved);
            trips.GetTripWaveInfo(moved, out int waveNo, out int tripNo);
            Assert.Equal((0, 1), (waveNo, tripNo));
            moved.GetValue(out double value);
            // The last argument is a precision of 0 decimal places, so the dragged value only has
            // to round to 60.
            Assert.Equal(60, value, 0);
        }

        [Fact]
        public void ClickOnTheActiveAxisZoomsItInWithTheLeftButtonAndOutWithTheRight()
        {
            var host = MakeHost();
            YAxis axis = host.Form.GetYAxis(0);
            // A left click on the active axis halves its span around the middle, turning 0..100
            // into 25..75; a right click doubles it back to 0..100.
            Click(host, Centre(axis));
            Assert.Equal((25.0, 75.0), (axis.axisMin, axis.axisMax));
            Click(host, Centre(axis), MouseButtons.Right);
            Assert.Equal((0.0, 100.0), (axis.axisMin, axis.axisMax));
        }

        [Fact]
        public void PinchZoomsAndPanMovesAnEditableAxisAndDoubleClickResetsIt()
        {
            var host = MakeHost();
            YAxis axis = host.Form.GetYAxis(0);
            int height = axis.Height;
            // Pinch scale 0.7 shrinks the axis to 70 % of its height within 2 pixels; a pan of 20
            // pixels down then moves its top by 20 within 1.
            host.Pane.MouseDown(MouseButtons.Left, Centre(axis), new PinchGesture());
            host.Pane.MouseMove(MouseButtons.Left, Centre(axis), new PinchGesture { Scale = 0.7f });
            host.Pane.MouseUp(MouseButtons.Left, Centre(axis), new PinchGesture());
            Assert.InRange(axis.Height, height * 0.7 - 2, height * 0.7 + 2);

            int top = axis.Y;
            host.Pane.MouseDown(MouseButtons.Left, Centre(axis), new PanGesture());
            host.Pane.MouseMove(MouseButtons.Left, Centre(axis), new PanGesture { Translation = new Point(0, 20) });
            host.Pane.MouseUp(MouseButtons.Left, Centre(axis), new PanGesture());
            Assert.InRange(axis.Y, top + 19, top + 21);

            // A double-click brings the axis back to the top and height of the trend screen.
            host.Pane.MouseDoubleClick(MouseButtons.Left, Centre(axis));
            Assert.Equal((host.TrendScreen.Y, host.TrendScreen.Height), (axis.Y, axis.Height));
        }

        [Fact]
        public void PressOnAnotherAxisMakesItsSlotActiveAndATapOnThePanelStepsTheZoneType()
        {
            var host = MakeHost();
            // Slot 1 shows the same ramp on a 0..1000 axis, and the zone type is Auto before the
            // presses.
            host.AddSlot(1, Color.FromArgb(255, 128, 0), 0, 1000);
            host.YAxisScreen.SetYAxisZone(ZoneType.Auto);
            host.Pane.Display();
            // A plain press and release on axis 1 makes slot 1 active for both the form and the
            // screen.
            host.Pane.MouseDown(MouseButtons.Left, Centre(host.Form.GetYAxis(1)));
            host.Pane.MouseUp(MouseButtons.Left, Centre(host.Form.GetYAxis(1)));
            Assert.Equal(1, host.Form.GetActiveYAxisNo());
            Assert.Equal(1, host.TrendScreen.GetActiveNo());

            // A tap on the axis steps the zone type from Auto to Free, where axis 1 becomes
            // editable.
            host.Pane.MouseDown(MouseButtons.Left, Centre(host.Form.GetYAxis(1)), new TapGesture());
            Assert.Equal(ZoneType.Free, host.Form.GetYAxisZone());
            Assert.True(host.Form.GetYAxis(1).Editable);
        }

        [Fact]
        public void LineMarkTakesThePressOverTheScreenAndRaisesItsEvents()
        {
            var host = MakeHost();
            host.TrendGraph.AppendMark(new MarkData(1, -1, 250, "Mark;text=M;time=0;lock=0"));
            MarkManager manager = (MarkManager)host.TrendGraph.GetChild(typeof(MarkManager));
            bool activated = false, menu = false;
            manager.Activated += (sender, args) => activated = true;
            manager.ContextActivated += (sender, args) => menu = true;
            host.Pane.Display();

            // Hovering over the line mark gives the up-down cursor.
            host.Pane.MouseMove(host.At(250, 50));
            Assert.Equal(CursorType.UD, host.Pane.Cursor);
            // The mark takes the double-click and the right press, raising Activated and
            // ContextActivated, and the cursors remain at -1, so the screen never placed them.
            host.Pane.MouseDoubleClick(MouseButtons.Left, host.At(250, 50));
            Click(host, host.At(250, 50), MouseButtons.Right);
            Assert.True(activated);
            Assert.True(menu);
            host.TrendGraph.GetCursor(out long a, out long b);
            Assert.Equal((-1L, -1L), (a, b));
        }

        [Fact]
        public void PrintDrawsThePrintLayoutAndTheScreenLayoutComesBack()
        {
            var host = MakeHost();
            // cursor is the colour looked for on the cursor line.
            Color second = Color.FromArgb(255, 128, 0), cursor = Color.FromArgb(255, 255, 0);
            host.AddSlot(1, second, 0, 1000);
            host.TrendGraph.UpdateCursor(100, 300);
            WaveForm form = host.Form;

            // Scale 2 on a 1600 by 800 page doubles the 800 by 400 pane; Arrange lays the children
            // out for that size before drawing.
            form.SetScale(true, 2, 2);
            form.Width = 1600;
            form.Height = 800;
            form.Arrange();
            host.TrendGraph.SetDataPerLine(1, false);
            using (Bitmap page = new Bitmap(1600, 800))
            using (Graphics g = Graphics.FromImage(page))
            {
                form.Draw(g);
                // The print grid steps by 2 s at this scale, and only the active axis is drawn.
                Assert.True(Host.Shows(page, "09:30:02", 12, Color.White, Alignment.Center));
                Assert.False(Host.Shows(page, "09:30:01", 12, Color.White, Alignment.Center));
                Rectangle panel = Host.Location(form.GetChild(typeof(YAxisGraph)));
                Assert.True(Count(page, panel, Host.WaveColor) > 0);
                Assert.Equal(0, Count(page, panel, second));
                // The cursor line is dotted.
                Rectangle screen = Host.Location(host.TrendScreen);
                DataStatus status = DataStatus.Normal;
                // XAxis.GetX gives x within the trend graph, so the graph's left is added to get a
                // page x.
                int x = host.TrendGraph.XAxis.GetX(100, ref status) + Host.Location(host.TrendGraph).Left;
                // A one-pixel column down the screen at data number 100, where cursor A was put.
                int dots = Count(page, new Rectangle(x, screen.Top, 1, screen.Height), cursor);
                // At least one pixel but at most three quarters of the height, so the line is
                // drawn but not solid.
                Assert.InRange(dots, 1, screen.Height * 3 / 4);
            }

            // Scale, size and samples per line go back to the screen layout. At 10 ms a sample
            // from 09:30:00, data number 100 reads 09:30:01, which the pane shows again.
            form.SetScale(false, 1, 1);
            form.Width = 800;
            form.Height = 400;
            host.TrendGraph.SetDataPerLine(1);
            host.Pane.Display();
            Assert.True(host.Shows("09:30:01", 12, Color.White, Alignment.Center));
        }
    }
}
