// Stand-in for the maker's channel maths (LibChannelMath), written from the calls that src/ makes.
using System;
using MelviRix.Data.Core;

namespace LibChannelMath
{
    public class RMSCalculator
    {
        /// <summary>The root mean square of the Normal samples between the two data numbers; NaN
        /// when there are none.</summary>
        public double CalcRMS(IChannel channel, long no1, long no2)
        {
            double sum = 0;
            int count = 0;
            foreach (var (no, value) in Samples.Normal(channel, no1, no2))
            {
                sum += value * value;
                count++;
            }
            return count > 0 ? Math.Sqrt(sum / count) : double.NaN;
        }
    }
}
