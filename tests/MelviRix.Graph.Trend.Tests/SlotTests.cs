/*
 * Tests the parts each wave slot carries beside its wave, using a Host built from Host.Ramp(400)
 * that renders into a pane whose pixels can be read back. Each test builds its own host and
 * changes a setting through the Y-axis screen, the form, the trend graph or one of its children.
 * It then calls Display where the change must be redrawn and checks axis geometry or exact pixel
 * colors.
 */
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Platform;
using Xunit;

namespace MelviRix.Graph.Trend.Tests
{
    /// <summary>The parts each wave slot has beside its wave: Y scale, alarm band, trips and indicator.</summary>
    public class SlotTests
    {
        /// <summary>
        /// Pixels are compared by exact ARGB, so Orange and Red must match the slot and trip colors
        /// exactly; White is the color expected wherever a grid line should be.
        /// </summary>
        private static readonly Color Orange = Color.FromArgb(255, 128, 0), Red = Color.FromArgb(255, 0, 0), White = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Feeds all 400 samples so every screen holds data before any assertion; tests that need a
        /// partial feed or an alarm array build their own host instead.
        /// </summary>
        private static Host MakeHost()
        {
            var host = new Host(Host.Ramp(400));
            host.Feed(400);
            return host;
        }

        [Fact]
        public void EachZoneTypePlacesTheScalesAndAValueMapsIntoItsZone()
        {
            var host = MakeHost();
            host.AddSlot(1, Orange, 0, 70);
            host.AddSlot(2, Color.FromArgb(200, 0, 255), 0, 100);
            // The trend screen's top and height are the reference every zone position below is
            // measured from.
            int top = host.TrendScreen.Y, height = host.TrendScreen.Height;
            // Index 0 is the host's own slot and indexes 1 and 2 are the slots just added.
            YAxis[] axes = { host.Form.GetYAxis(0), host.Form.GetYAxis(1), host.Form.GetYAxis(2) };

            host.YAxisScreen.SetYAxisZone(ZoneType.Full);
            host.Pane.Display();
            foreach (YAxis axis in axes)
            {
                // In Full every axis spans the whole trend screen and cannot be edited.
                Assert.Equal((top, height, false), (axis.Y, axis.Height, axis.Editable));
            }

            host.YAxisScreen.SetYAxisZone(ZoneType.Slide);
            host.Pane.Display();
            for (int k = 0; k < 3; k++)
            {
                // In Slide axis k moves down by 2.5% of the height per step and spans 95%; with a
                // height of 400, axis 2 starts at top+20 and runs 380 pixels. The one-pixel
                // tolerances allow for rounding to whole pixels.
                Assert.InRange(axes[k].Y, top + height * 0.025 * k - 1, top + height * 0.025 * k + 1);
                Assert.InRange(axes[k].Height, height * 0.95 - 2, height * 0.95);
            }

            host.YAxisScreen.SetYAxisZone(ZoneType.Auto);
            host.Pane.Display();
            for (int k = 0; k < 3; k++)
            {
                // In Auto the height is cut into thirds and axis k starts at top + k*height/3.
                Assert.InRange(axes[k].Y, top + height * k / 3.0 - 1, top + height * k / 3.0 + 1);
            }
            DataStatus status = DataStatus.Normal;
            // Slot 1's range 0..70 maps its maximum to the zone's first row and its minimum to the
            // last row, Y+Height-1, so both ends stay inside the zone.
            Assert.Equal(axes[1].Y, axes[1].GetY(70, ref status));
            Assert.Equal(axes[1].Y + axes[1].Height - 1, axes[1].GetY(0, ref status));
            // Each wave is drawn against its own scale.
            Point wave = host.At(60, 60, 1);
            Assert.Equal(Orange, host.Pane.GetPixel(wave.X, wave.Y));

            // The user zone 20..80 places axis 2 from 20% down over 60% of the height once Free is
            // selected, and Free makes that axis editable.
            host.YAxisScreen.SetUserZone(2, 20, 80);
            host.YAxisScreen.SetYAxisZone(ZoneType.Free);
            host.Pane.Display();
            Assert.InRange(axes[2].Y, top + height * 0.2 - 1, top + height * 0.2 + 1);
            Assert.InRange(axes[2].Height, height * 0.6 - 1, height * 0.6);
            Assert.True(axes[2].Editable);
        }

        [Fact]
        public void TheActiveColumnDrawsItsGridAndThePanelShowsThatColumn()
        {
            var host = MakeHost();
            host.AddSlot(1, Orange, 0, 70);
            YAxis first = host.Form.GetYAxis(0), second = host.Form.GetYAxis(1);
            // Position 1 returns the same object as the form's axis 1.
            Assert.Same(second, host.YAxisScreen.GetYAxisFromPos(1));
            int x = host.At(50, 0).X;
            Assert.Equal(White, host.Pane.GetPixel(x, host.At(0, 40).Y));
            Assert.True(host.Shows("100", 12, Host.WaveColor));
            Rectangle marker = Host.Location(first);
            // The first axis carries a cyan mark just below its lower left corner before the
            // active slot changes.
            Assert.Equal(Color.FromArgb(0, 255, 255), host.Pane.GetPixel(marker.Left + 3, marker.Bottom + 4));

            // Changing the active slot moves the grid to slot 1's scale, so the row for 40 on the
            // first scale loses its white line and the row for 20 on slot 1 gains one.
            host.Form.SetActiveNo(1);
            host.Pane.Display();
            Assert.NotEqual(White, host.Pane.GetPixel(x, host.At(0, 40).Y));
            Assert.Equal(White, host.Pane.GetPixel(x, host.At(0, 20, 1).Y));
            // The panel that holds the scales now contains slot 1's axis, and the first axis lies
            // wholly to its left.
            Rectangle panel = Host.Location(host.Form.GetChild(typeof(YAxisGraph)));
            Assert.InRange(Host.Location(second).Left, panel.Left, panel.Right);
            Assert.True(Host.Location(first).Right < panel.Left);
            // The first scale, scrolled out of the panel, leaves nothing on the trend screen.
            Rectangle hidden = Rectangle.Intersect(Host.Location(first), Host.Location(host.TrendScreen));
            for (int i = hidden.Left; i < hidden.Right; i++)
            {
                for (int j = hidden.Top; j < hidden.Bottom; j++) Assert.NotEqual(Host.WaveColor, host.Pane.GetPixel(i, j));
            }
        }

        [Fact]
        public void ScaleLabelsGridLimitAndPan()
        {
            var host = MakeHost();
            YAxis axis = host.Form.GetYAxis(0);
            host.YAxisScreen.SetLabel(0, "Flow");
            host.YAxisScreen.SetUnit(0, "l");
            // Without a title, the display label joins the slot's name, the label and the unit in
            // brackets; a title replaces all of it.
            Assert.Equal("W01:Flow [l]", axis.GetDisplayLabel());
            host.YAxisScreen.SetTitle(0, "Tank");
            Assert.Equal("Tank", axis.GetDisplayLabel());

            // A step of the user's own survives a new range.
            host.YAxisScreen.SetUserGridOn(0, true);
            // The grid step is set before the range on purpose: the white line at 25 and none at
            // 40 show that SetMinMax keeps the user's step.
            host.YAxisScreen.SetGrid(0, 25);
            host.YAxisScreen.SetMinMax(0, 0, 100);
            host.Pane.Display();
            int x = host.At(50, 0).X;
            Assert.Equal(White, host.Pane.GetPixel(x, host.At(0, 25).Y));
            Assert.NotEqual(White, host.Pane.GetPixel(x, host.At(0, 40).Y));

            DataStatus status = DataStatus.Normal;
            // With the limit on, values outside 0..100 are clipped to one pixel outside the axis,
            // so 150 gives Y-1 and -50 gives Y+Height.
            host.YAxisScreen.SetLimit(true);
            Assert.Equal(axis.Y - 1, axis.GetY(150, ref status));
            Assert.Equal(axis.Y + axis.Height, axis.GetY(-50, ref status));

            // Panning by 10 shifts both ends and keeps the span of 100.
            host.YAxisScreen.PaneAxis(0, 10);
            Assert.Equal((10.0, 110.0), (axis.axisMin, axis.axisMax));
        }

        [Fact]
        public void AnAlarmBitGivesItsBandOverThoseSamplesAndAClearBitNone()
        {
            byte[] alarms = new byte[400];
            // Only samples 100..199 carry the value 2; every other sample stays 0.
            for (int i = 100; i < 200; i++) alarms[i] = 2;
            var host = new Host(Host.Ramp(400), alarms);
            host.Feed(400);
            host.Pane.Display();
            Rectangle screen = Host.Location(host.TrendScreen);
            // Bands of 3 pixels from the bottom up for levels 3..0: level 1 fills rows 8 and 7 up.
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(screen.Left + 150, screen.Bottom - 8));
            // Column 250 lies past the alarmed samples, and row 11 belongs to the next band up.
            Assert.NotEqual(Host.WaveColor, host.Pane.GetPixel(screen.Left + 250, screen.Bottom - 8));
            Assert.NotEqual(Host.WaveColor, host.Pane.GetPixel(screen.Left + 150, screen.Bottom - 11));

            // With two samples a column the band is found from the extremes of each column.
            host.TrendGraph.SetDataPerLine(2);
            host.Pane.Display();
            // At two samples a column, samples 100..199 fall into columns 50..99, so column 75
            // shows the band and column 125 does not.
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(screen.Left + 75, screen.Bottom - 8));
            Assert.NotEqual(Host.WaveColor, host.Pane.GetPixel(screen.Left + 125, screen.Bottom - 8));

            ((AlarmScreen)host.TrendScreen.GetChild(typeof(AlarmScreen))).SetAlarmHeight(5);
            host.Pane.Display();
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(screen.Left + 75, screen.Bottom - 12));

            // Hiding slot 0 removes its band as well as its wave.
            host.Form.SetVisible(0, false);
            host.Pane.Display();
            Assert.NotEqual(Host.WaveColor, host.Pane.GetPixel(screen.Left + 75, screen.Bottom - 12));
        }

        [Fact]
        public void TripsReadBackAndShowWhileTheirColumnIsVisible()
        {
            var host = MakeHost();
            TripManager trips = (TripManager)host.TrendGraph.GetChild(typeof(TripManager));
            Assert.False(trips.IsTripVisible());
            trips.SetTripA(0, true, 1, 80);
            trips.SetTripB(0, true, DigitFormat.Exp, 2, 20);
            // TripA uses one fixed digit, giving "80.0", while TripB's exponent format with two
            // digits gives "2.00E+1".
            Assert.Equal(("80.0", "2.00E+1"), (trips.GetTripA(0).GetLabel(), trips.GetTripB(0).GetLabel()));
            Assert.True(trips.IsTripVisible());

            host.Pane.Display();
            Point marker = new Point(Host.Location(trips).Left + 5, host.At(0, 80).Y);
            Assert.Equal(Red, host.Pane.GetPixel(marker.X, marker.Y));
            int line = 0;
            // Counts red pixels along the trip's row across the first 200 samples; the range
            // 50..150 checks that a trip line is drawn over part of that width.
            for (int x = host.At(0, 0).X; x < host.At(200, 0).X; x++) line += host.Pane.GetPixel(x, marker.Y) == Red ? 1 : 0;
            Assert.InRange(line, 50, 150);

            trips.Visible = false;
            host.Pane.Display();
            // With the trips hidden, the trend screen starts at the trend graph's left edge.
            Assert.Equal(Host.Location(host.TrendGraph).Left, Host.Location(host.TrendScreen).Left);

            ColorValue green = new ColorValue { A = 255, G = 255 };
            // The four array entries go to trips A to D in order, so enabling only the third shows
            // TripC at 55 and leaves TripA hidden.
            trips.UpdateSetting(0, new[] { false, false, true, false }, new[] { 0, 0, 55.0, 0 }, new[] { green, green, green, green });
            trips.GetTripC(0).GetValue(out double value);
            Assert.Equal((true, 55.0, false), (trips.GetTripC(0).Visible, value, trips.GetTripA(0).Visible));
            // Default arrays have every flag false, so no trip stays visible.
            trips.UpdateSetting(0, new bool[4], new double[4], new ColorValue[4]);
            Assert.False(trips.IsTripVisible());
        }

        [Fact]
        public void TheIndicatorPointsAtTheLatestValue()
        {
            var host = new Host(Host.Ramp(400));
            int x = Host.Location(host.TrendGraph.GetChild(typeof(IndicatorGroup))).Left + 4;
            host.Feed(150);
            host.Feed(170);
            // After the second feed the indicator is drawn at the row for 69 and not at the row
            // for 49.
            Assert.Equal(Host.WaveColor, host.Pane.GetPixel(x, host.At(0, 69).Y));
            Assert.NotEqual(Host.WaveColor, host.Pane.GetPixel(x, host.At(0, 49).Y));

            host.TrendGraph.ShowIndicator(false);
            // Turning the indicator off clears it without a further call to Display.
            Assert.NotEqual(Host.WaveColor, host.Pane.GetPixel(x, host.At(0, 69).Y));
        }
    }
}
