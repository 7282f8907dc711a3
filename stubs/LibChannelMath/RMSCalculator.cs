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
            for (long no = no1; no <= no2; no++)
            {
                double value = 0;
                DataStatus status = DataStatus.NG;
                byte alarm = 0;
                channel.GetData(no, ref value, ref status, ref alarm);
                if (status == DataStatus.Normal)
                {
                    sum += value * value;
                    count++;
                }
            }
            return count > 0 ? Math.Sqrt(sum / count) : double.NaN;
        }
    }
}
