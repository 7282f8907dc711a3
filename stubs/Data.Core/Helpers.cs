// Stand-in for the maker's framework (MelviRix.Data.Core): value, status and tag texts, written
// from the calls that src/ makes.
using System;

namespace MelviRix.Data.Core
{
    public static class DataHelper
    {
        /// <summary>The number of wave slots a graph holds.</summary>
        public const int NUM_WavePerGroup = 16;

        private static readonly string[] prefixes = { "p", "n", "u", "m", "", "k", "M", "G", "T" };

        /// <summary>
        /// A value with an SI prefix and its unit, to the given significant digits and at most
        /// decimals places (all of them when decimals is negative); a status that is not Normal
        /// gives its label.
        /// </summary>
        public static string ConvertValueToString(double value, DataStatus status, int digits, string unit, int decimals = -1)
        {
            if (status != DataStatus.Normal)
            {
                return DataStatusHelper.GetStatusLabel(status);
            }
            int power = value == 0 || double.IsNaN(value) || double.IsInfinity(value) ? 0 : (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3);
            power = Math.Max(-4, Math.Min(4, power));
            double scaled = value / Math.Pow(1000, power);
            int intDigits = Math.Abs(scaled) >= 1 ? (int)Math.Floor(Math.Log10(Math.Abs(scaled))) + 1 : 1;
            int places = Math.Max(0, digits - intDigits);
            if (decimals >= 0)
            {
                places = Math.Min(places, decimals);
            }
            return scaled.ToString("F" + places) + prefixes[power + 4] + unit;
        }
    }

    public static class DataStatusHelper
    {
        public static string GetStatusLabel(DataStatus status)
        {
            return status.ToString();
        }
    }

    public static class TagInfoUtility
    {
        /// <summary>When set, makes the channel number text in place of "CH" and three digits.</summary>
        public static Func<TagInfo, string> ChannelNoConvertor;

        /// <summary>The title parts the mode's bits choose, or the tag comment when it chooses none.</summary>
        public static string GetTagDisplayTitle(TagInfo info, LabelMode mode)
        {
            int bits = (int)mode;
            string title = "";
            if ((bits & 1) != 0)
            {
                title = ChannelNoConvertor != null ? ChannelNoConvertor(info) : string.Format("CH{0:000}", info.channelInfo.no);
            }
            if ((bits & 2) != 0 || bits == 0)
            {
                title = (title + " " + info.tagComment).Trim();
            }
            if ((bits & 4) != 0)
            {
                title = (title + " [" + info.channelInfo.unit + "]").Trim();
            }
            return title;
        }
    }
}
