// Stand-in for the maker's channel maths (LibChannelMath), written from the calls that src/
// makes: a least-squares line over a channel's Normal samples between two data numbers.
using MelviRix.Data.Core;

namespace LibChannelMath
{
    public class StraightLineFit
    {
        private readonly long startNo;
        private readonly double interval;
        /// <summary>Change per second, and the fitted value at the first data number.</summary>
        private readonly double rate = double.NaN;
        private readonly double start = double.NaN;

        public StraightLineFit(IChannel channel, long no1, long no2)
        {
            startNo = no1;
            interval = channel.GetInterval();
            // Fitted against t = (no - no1) * interval, in seconds.
            double n = 0, sumT = 0, sumV = 0, sumTT = 0, sumTV = 0;
            foreach (var (no, value) in Samples.Normal(channel, no1, no2))
            {
                double t = (no - no1) * interval;
                n++;
                sumT += t;
                sumV += value;
                sumTT += t * t;
                sumTV += t * value;
            }
            double denominator = n * sumTT - sumT * sumT;
            if (n >= 2 && denominator != 0)
            {
                rate = (n * sumTV - sumT * sumV) / denominator;
                start = (sumV - rate * sumT) / n;
            }
        }

        /// <summary>The slope in units per second and the fitted value at the first data number;
        /// both are NaN when fewer than two samples could be fitted.</summary>
        public void GetLineFitParam(out double rate, out double start)
        {
            rate = this.rate;
            start = this.start;
        }

        public double GetFitValue(long no)
        {
            return start + rate * (no - startNo) * interval;
        }

        public static string GetChangeRateUnit(IChannel channel)
        {
            return channel.GetUnit() + "/s";
        }
    }
}
