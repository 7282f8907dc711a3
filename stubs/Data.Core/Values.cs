// Stand-in for the maker's framework (MelviRix.Data.Core): the value types and settings that
// src/ reads, with the members it calls.
namespace MelviRix.Data.Core
{
    public struct ColorValue
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;
    }

    /// <summary>A mark as a record: its number, group bits, data number and parameter label.</summary>
    public class DataMark
    {
        public int MarkNo;
        public long groupMask;
        public long dataNo;
        public string label;
    }

    /// <summary>The envelope of an LVRT mark: durations in ms, levels in percent of the rated value.</summary>
    public class MarkLVRTParam
    {
        public double beforeDropDurationMS;
        public double droppingDurationMS;
        public double droppedDurationMS;
        public double risingDurationMS;
        public double afterRecoverDurationMS;
        public double ceilingPercentageBeforeDrop;
        public double floorPercentageBeforeDrop;
        public double ceilingPercentageWhenDropped;
        public double floorPercentageWhenDropped;
        public double ceilingPercentageAfterRecover;
        public double floorPercentageAfterRecover;
        public bool fillRegion;
        public ColorValue regionColor;
    }

    /// <summary>An LVRT statistics mark: its kind (1 instant, 2 average, 3 change rate, 4 min,
    /// 5 max, 6 RMS), the window around cursor B in seconds and how it is shown.</summary>
    public class MarkLVRTStatisticsParam
    {
        public int type;
        public double deltaT1;
        public double deltaT2;
        public double lowerLimit;
        public double upperLimit;
        public double offsetY;
        public double timespan;
        public bool displayNoteLeft;
        public string extraInfo = "";
        public ColorValue color;
    }
}
