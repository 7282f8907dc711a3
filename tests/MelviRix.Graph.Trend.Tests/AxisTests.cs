using MelviRix.Data.Core;
using MelviRix.Platform;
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
            int y = axis.GetY(25, ref status);
            Assert.Equal(DataStatus.Normal, status);
            Assert.Equal((int)(axis.Y + 0.75 * (axis.Height - 1)), y);
            double value = 0;
            axis.GetValue(y, ref value);
            Assert.Equal(25, value, 0);
        }

        [Fact]
        public void TrendAxisMapsDataNumbersToColumnsAndBack()
        {
            var host = new Host(Host.Ramp(2000));
            TrendAxis axis = host.TrendGraph.XAxis;
            DataStatus status = DataStatus.Normal;

            host.TrendGraph.SetDataPerLine(4);
            Assert.Equal(250, axis.GetVX(1000, ref status));
            Assert.Equal(1000, axis.GetDataNo(250));

            host.TrendGraph.SetDataPerLine(-3);
            Assert.Equal(300, axis.GetVX(100, ref status));
            Assert.Equal(100, axis.GetDataNo(300));
        }

        [Fact]
        public void TimeAxisLabelComesFromTheResources()
        {
            var host = new Host(Host.Ramp(10));
            TrendAxis axis = host.TrendGraph.XAxis;
            Assert.StartsWith("Absolute Time", axis.GetDisplayLabel());
            axis.SetDispMode(TimeMode.Relative);
            Assert.StartsWith("Relative Time", axis.GetDisplayLabel());
        }
    }
}
