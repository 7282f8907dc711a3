// Stand-in for the maker's channel maths (LibChannelMath): the samples both calculations read.
using System.Collections.Generic;
using MelviRix.Data.Core;

namespace LibChannelMath
{
    internal static class Samples
    {
        /// <summary>The data numbers and values of the Normal samples from no1 to no2.</summary>
        public static IEnumerable<(long no, double value)> Normal(IChannel channel, long no1, long no2)
        {
            for (long no = no1; no <= no2; no++)
            {
                double value = 0;
                DataStatus status = DataStatus.NG;
                byte alarm = 0;
                channel.GetData(no, ref value, ref status, ref alarm);
                if (status == DataStatus.Normal)
                {
                    yield return (no, value);
                }
            }
        }
    }
}
