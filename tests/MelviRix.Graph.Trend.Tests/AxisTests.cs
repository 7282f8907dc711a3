/*
 * Checks that the first Y axis lines up with the trend screen vertically, and that a value turned
 * into a row turns back into the same value.
 */
using MelviRix.Data.Core;
using Xunit;

namespace MelviRix.Graph.Trend.Tests
{
    public class AxisTests
    {
        [Fact]
        public void YAxisSpansTheTrendScreenAndPlacesAValueOnItsRow()
        {
            var host = new Host(Host.Ramp(10));
            YAxis axis = host.Form.GetYAxis(0);
            Assert.Equal(host.TrendScreen.Y, axis.Y);
            Assert.Equal(host.TrendScreen.Height, axis.Height);

            DataStatus status = DataStatus.Normal;
            // 25 is expected three quarters of the way down from the axis top, over Height - 1
            // rows, with the int cast truncating.
            int y = axis.GetY(25, ref status);
            Assert.Equal(DataStatus.Normal, status);
            Assert.Equal((int)(axis.Y + 0.75 * (axis.Height - 1)), y);
            double value = 0;
            axis.GetValue(y, ref value);
            // Precision 0 compares after rounding to whole numbers, which allows for the snap to a
            // pixel row.
            Assert.Equal(25, value, 0);
        }
    }
}
