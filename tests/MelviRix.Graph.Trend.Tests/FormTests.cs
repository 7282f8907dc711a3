/*
 * Drives the trend form through a Host helper that feeds samples, sends pointer input to a pane
 * and reads back pixels and drawn texts. Each test builds its own Host, feeds a number of samples,
 * then works the graph through its API (cursors, zoom, view start, time display mode) or through
 * presses, drags and pinches. It then checks the update mode, the view position, the axis
 * conversions, pixel colours or labels. Switching from realtime to playback, zoom arithmetic for
 * positive and negative data-per-line values, and where the wave, alarm band, indicator and grid
 * lines are drawn are the main things pinned down.
 */
using System;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using Xunit;

namespace MelviRix.Graph.Trend.Tests
{
    /// <summary>The jobs of the form that Create() builds, driven as its caller and host would.</summary>
    public class FormTests
    {
        [Fact]
        public void RealtimeKeepsTheNewestSampleAtTheRightEdgeAndAUserScrollSwitchesToPlayback()
        {
            var host = new Host(Host.Ramp(3000));
            UpdateMode reported = UpdateMode.Realtime;
            host.Form.UpdateModeChanged += mode => reported = mode;
            host.Feed(2000);
            DataStatus status = DataStatus.Normal;
            TrendAxis axis = host.TrendGraph.XAxis;
            // With data numbers 0 to 1999 fed, the newest one, 1999, is expected on the last pixel
            // column, Width - 1 from the axis's left.
            Assert.Equal(host.TrendScreen.Width - 1, axis.GetX(1999, ref status) - axis.X);

            Rectangle bar = Host.Location(host.TrendGraph.hScrollbar);
            // The press starts 30 pixels in from the bar's right end and is dragged 300 pixels to
            // the left, back through older data.
            Point press = new Point(bar.Right - 30, bar.Top + bar.Height / 2);
            host.Pane.MouseDown(MouseButtons.Left, press);
            host.Pane.MouseMove(MouseButtons.Left, new Point(press.X - 300, press.Y));
            host.Pane.MouseUp(MouseButtons.Left, new Point(press.X - 300, press.Y));
            Assert.Equal(UpdateMode.Playback, host.Form.GetUpdateMode());
            Assert.Equal(UpdateMode.Playback, reported);

            long start = host.TrendGraph.GetViewStartDataNo();
            // In realtime the view would start at 2000 - Width, one sample per column ending at
            // 1999, so a smaller start shows that the drag moved the view back.
            Assert.True(start < 2000 - host.TrendScreen.Width);
            // Another 1000 samples arrive, and in Playback the view start must not follow them.
            host.Feed(3000);
            Assert.Equal(start, host.TrendGraph.GetViewStartDataNo());
        }

        [Fact]
        public void SkWaveFormReportsScrollsOfItsOwnScrollbar()
        {
            var host = new Host(Host.Ramp(3000), form: new SkWaveForm());
            host.Feed(3000);
            Assert.IsType<SimpleHScrollbar>(host.TrendGraph.hScrollbar);
            Rectangle bar = Host.Location(host.TrendGraph.hScrollbar);
            // The same gesture as the realtime test: a press 30 pixels in from the right end,
            // dragged 300 pixels left. Here it goes to the scrollbar type that this form builds.
            host.Drag(new Point(bar.Right - 30, bar.Top + bar.Height / 2), new Point(bar.Right - 330, bar.Top + bar.Height / 2));
            Assert.Equal(UpdateMode.Playback, host.Form.GetUpdateMode());
        }

        [Fact]
        public void SetChannelReachesTheWaveTheAlarmBandAndTheIndicatorOfItsSlot()
        {
            // Every sample is 50 with alarm byte 1, so the wave, the band and the indicator sit at
            // fixed places whatever part of the data is in view.
            double[] values = new double[100];
            byte[] alarms = new byte[100];
            for (int i = 0; i < 100; i++)
            {
                values[i] = 50;
                alarms[i] = 1;
            }
            var host = new Host(values, alarms);
            host.Feed(100);
            // The pane is displayed before its pixels are read.
            host.Pane.Display();
            Assert.Same(host.Channel, host.TrendScreen.GetWave(0).GetChannel());

            Rectangle screen = Host.Location(host.TrendScreen);
            YAxis yAxis = host.Form.GetYAxis(0);
            // 50 is expected halfway down the axis, half of Height - 1 rows below its top.
            int row = Host.Location(yAxis).Top + (int)(0.5 * (yAxis.Height - 1));
            // The wave runs along 50, the level-0 alarm band lies along the screen's bottom, and
            // the indicator points at the latest value from the right edge.
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(screen.Left + 30, row));
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(screen.Left + 30, screen.Bottom - 11));
            Rectangle indicators = Host.Location(host.TrendGraph.GetChild(typeof(IndicatorGroup)));
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(indicators.Left + 4, row));
        }

        [Fact]
        public void InRealtimeAWaveAtItsAxisMinimumAndTheWholeSecondsLandOnTheirRowAndColumn()
        {
            var host = new Host(new double[3100]);
            host.Feed(2900);
            // The last 200 samples arrive one count per call, so the position is checked after
            // many small realtime advances rather than one large feed.
            for (long count = 2901; count <= 3100; count++) host.Feed(count);
            Rectangle screen = Host.Location(host.TrendScreen);
            // The first argument is data number 3000 made relative to the view start. Zero is the
            // axis minimum, so its row is the screen's bottom one.
            Point zero = host.At(3000 - host.TrendGraph.GetViewStartDataNo(), 0);
            Assert.Equal(screen.Bottom - 1, zero.Y);
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(zero.X, zero.Y));
            // 09:30:30 is sample 3000.
            Assert.Equal(Color.FromArgb(255, 255, 255), host.Pane.GetPixel(zero.X, screen.Top + 10));
        }

        [Fact]
        public void TimeZoomAndViewWindow()
        {
            var host = new Host(Host.Ramp(10000));
            host.Feed(10000);
            int width = host.TrendScreen.Width;
            TrendAxis axis = host.TrendGraph.XAxis;
            DataStatus status = DataStatus.Normal;

            // A positive value packs that many samples into each column. At 4, Width * 4 samples
            // fit, and sample 1000 lands at virtual column 1000 / 4 = 250, which GetDataNo maps
            // back to 1000.
            host.TrendGraph.SetDataPerLine(4);
            Assert.Equal(width * 4, host.TrendGraph.GetViewDataNum());
            Assert.Equal(250, axis.GetVX(1000, ref status));
            Assert.Equal(1000, axis.GetDataNo(250));
            host.TrendGraph.SetViewStartDataNo(4000);
            Assert.Equal(4000, host.TrendGraph.GetViewStartDataNo());

            // A negative value spreads one sample over that many columns. Sample 100 lands at 100
            // * 4 = 400, and Width / 4 + 1 samples are in view.
            host.TrendGraph.SetDataPerLine(-4);
            Assert.Equal(width / 4 + 1, host.TrendGraph.GetViewDataNum());
            Assert.Equal(400, axis.GetVX(100, ref status));
            Assert.Equal(100, axis.GetDataNo(400));
            host.TrendGraph.SetViewStartDataNo(1000);
            // The virtual x is in pixels from data number 0, so a start of 1000 at 4 columns per
            // sample gives 1000 * 4 = 4000.
            host.TrendGraph.GetVPosition(out long x, out long y);
            Assert.Equal(4000, x);

            // Reset returns the graph and its axis to one sample per column.
            host.TrendGraph.Reset();
            Assert.Equal(1, host.TrendGraph.GetDataPerLine());
            Assert.Equal(1, host.TrendGraph.XAxis.DataPerLine);
        }

        [Fact]
        public void TimeLabelsShowTheTimeOfDayOrTheTimeSinceTheOrigin()
        {
            var host = new Host(Host.Ramp(2000));
            host.Feed(2000);
            TrendAxis axis = host.TrendGraph.XAxis;
            host.TrendGraph.SetViewStartDataNo(0);
            host.Pane.Display();
            // With the view starting at sample 0, a time-of-day label is expected centred, in
            // white, at size 12.
            Assert.True(host.Shows("09:30:01", 12, Color.White, Alignment.Center));

            axis.SetDispMode(TimeMode.Relative);
            host.Pane.Display();
            // In relative mode the labels count the time since the origin, and the time-of-day
            // text must no longer be drawn.
            Assert.True(host.Shows("00:01", 12, Color.White, Alignment.Center));
            Assert.False(host.Shows("09:30:01", 12, Color.White, Alignment.Center));
        }

        [Fact]
        public void PinchZoomsTheTimeAxis()
        {
            var host = new Host(Host.Ramp(2000));
            host.Feed(2000);
            Rectangle screen = Host.Location(host.TrendScreen);
            Point point = new Point(screen.Left + 100, screen.Top + 100);

            host.Pane.MouseDown(MouseButtons.Left, point, new PinchGesture());
            host.Pane.MouseMove(MouseButtons.Left, point, new PinchGesture { Velocity = 1 });
            // One outward pinch step (positive velocity) goes from one sample per column to one
            // sample over two columns, which is -2.
            Assert.Equal(-2, host.TrendGraph.GetDataPerLine());
            host.Pane.MouseMove(MouseButtons.Left, point, new PinchGesture { Velocity = -1 });
            host.Pane.MouseMove(MouseButtons.Left, point, new PinchGesture { Velocity = -1 });
            host.Pane.MouseUp(MouseButtons.Left, point, new PinchGesture());
            // Two inward steps (negative velocity) from -2 end at two samples per column, which is
            // 2.
            Assert.Equal(2, host.TrendGraph.GetDataPerLine());
        }

        [Fact]
        public void CursorChangedCarriesTheCursorPositions()
        {
            var host = new Host(Host.Ramp(500));
            host.Feed(500);
            long a = -1, b = -1;
            host.Form.CursorChanged += (cursorA, cursorB) => { a = cursorA; b = cursorB; };
            host.TrendGraph.UpdateCursor(100, 200);

            // A right click away from both cursors moves cursor B to the clicked sample.
            Rectangle screen = Host.Location(host.TrendScreen);
            host.Pane.MouseDown(MouseButtons.Right, new Point(screen.Left + 300, screen.Top + 50));
            host.Pane.MouseUp(MouseButtons.Right, new Point(screen.Left + 300, screen.Top + 50));
            // Cursor A keeps its 100 and B becomes 300, so the click in column 300 is expected to
            // pick sample 300, and the event carries both values.
            Assert.Equal(100, a);
            Assert.Equal(300, b);
        }
    }
}
