// Stand-in for the maker's framework (MelviRix.Data.Core): the data a trend is drawn from. The
// library's caller implements IChannel and IDataProvider and hands them in.
using System;

namespace MelviRix.Data.Core
{
    /// <summary>The samples of one channel, numbered from 0 up to GetNextNo() - 1.</summary>
    public interface IChannel
    {
        void GetData(long no, ref double value, ref DataStatus status, ref byte alarm);
        /// <summary>The latest sample.</summary>
        void GetData(ref double value, ref DataStatus status, ref byte alarm);
        /// <summary>The alarm bits of a sample, one bit per level.</summary>
        void GetAlarm(long no, out byte alarm);
        /// <summary>Extremes over start..end; the alarm bits of all those samples are or-ed.</summary>
        void GetMinMax(long start, long end, out double min, out double max, out DataStatus status, out byte alarm);
        /// <summary>Extremes over the Normal samples of start..end.</summary>
        void GetNormalMinMax(long start, long end, ref double min, ref double max, ref DataStatus status, ref byte alarm);
        double GetAverage(long start, long end, out int count);
        long GetNextNo();
        /// <summary>Seconds between samples.</summary>
        double GetInterval();
        TagInfo GetTagInfo();
        string GetUnit();
    }

    /// <summary>The time base shared by the channels on a graph.</summary>
    public interface IDataProvider
    {
        long DataNum { get; }
        /// <summary>Seconds between samples.</summary>
        double Interval { get; }
        long NextNo { get; }
        /// <summary>The oldest sample still held.</summary>
        long OriginNo { get; }
        /// <summary>The time of the origin sample.</summary>
        DateTime OriginTime { get; }
    }

    public class ChannelInfo
    {
        public int no;
        public string unit = "";
    }

    public class TagInfo
    {
        public ChannelInfo channelInfo = new ChannelInfo();
        public string tagComment = "";
        public int decimalPoint;
    }
}
