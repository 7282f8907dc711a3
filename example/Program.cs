/*
 * Draws two synthetic waves on a trend graph and saves the result as an image, at the path in the
 * first argument or at trend.png. Each ArrayChannel serves samples from its arrays, but only the
 * samples numbered below its NextNo. Main therefore releases the data in blocks. For each block it
 * raises NextNo on the provider and on both channels to the same value, then calls UpdateData. The
 * provider is handed to the form before the channels are set and before any data arrives.
 */
using System;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Trend;
using MelviRix.Platform;

namespace MelviRix.Graph.Trend.Example
{
    /// <summary>The caller's data: one channel over arrays of samples and alarm bits.</summary>
    public class ArrayChannel : IChannel
    {
        /// <summary>
        /// Samples and alarm bits indexed by sample number. Every method reads them directly for
        /// any number below NextNo, so NextNo must never exceed their length.
        /// </summary>
        private readonly double[] values;
        private readonly byte[] alarms;
        private readonly double interval;
        private readonly TagInfo tagInfo;
        /// <summary>
        /// How many samples are released so far. Numbers 0..NextNo-1 read as Normal; any other
        /// number reads as NoData with value and alarm 0.
        /// </summary>
        public long NextNo { get; set; }

        public ArrayChannel(double[] values, byte[] alarms, double interval, TagInfo tagInfo)
        {
            this.values = values;
            this.alarms = alarms;
            this.interval = interval;
            this.tagInfo = tagInfo;
        }

        public void GetData(long no, ref double value, ref DataStatus status, ref byte alarm)
        {
            bool held = no >= 0 && no < NextNo;
            value = held ? values[no] : 0;
            alarm = held ? alarms[no] : (byte)0;
            status = held ? DataStatus.Normal : DataStatus.NoData;
        }

        public void GetData(ref double value, ref DataStatus status, ref byte alarm)
        {
            // The latest sample is NextNo-1. When NextNo is 0 this asks for -1, which falls
            // outside the held range and gives NoData.
            GetData(NextNo - 1, ref value, ref status, ref alarm);
        }

        public void GetAlarm(long no, out byte alarm)
        {
            alarm = no >= 0 && no < NextNo ? alarms[no] : (byte)0;
        }

        public void GetMinMax(long start, long end, out double min, out double max, out DataStatus status, out byte alarm)
        {
            // The extremes start inverted. If start..end holds no released sample, the loop never
            // runs, min stays above max, and the status becomes NoData.
            min = double.MaxValue;
            max = double.MinValue;
            alarm = 0;
            // The range is clipped to the released samples. For example, start=1990, end=2100 and
            // NextNo=2000 visit 1990..1999.
            for (long no = Math.Max(0, start); no <= Math.Min(end, NextNo - 1); no++)
            {
                min = Math.Min(min, values[no]);
                max = Math.Max(max, values[no]);
                // The bits are or-ed, so a range that holds any voltage sample above 0.9 reports
                // bit 1.
                alarm |= alarms[no];
            }
            status = min <= max ? DataStatus.Normal : DataStatus.NoData;
        }

        public void GetNormalMinMax(long start, long end, ref double min, ref double max, ref DataStatus status, ref byte alarm)
        {
            // Every released sample here is Normal, so the Normal-only extremes equal the plain
            // ones.
            GetMinMax(start, end, out min, out max, out status, out alarm);
        }

        public double GetAverage(long start, long end, out int count)
        {
            double sum = 0;
            count = 0;
            // count rises with each visited sample. An empty range leaves it at 0 and the result
            // is NaN.
            for (long no = Math.Max(0, start); no <= Math.Min(end, NextNo - 1); no++, count++)
            {
                sum += values[no];
            }
            return count > 0 ? sum / count : double.NaN;
        }

        public long GetNextNo() { return NextNo; }
        public double GetInterval() { return interval; }
        public TagInfo GetTagInfo() { return tagInfo; }
        public string GetUnit() { return tagInfo.channelInfo.unit; }
    }

    /// <summary>The caller's time base: samples 0..NextNo-1, taken every Interval seconds from OriginTime.</summary>
    public class Provider : IDataProvider
    {
        public long NextNo { get; set; }
        /// <summary>
        /// Nothing is ever dropped (OriginNo is 0), so the number of samples held equals NextNo.
        /// </summary>
        public long DataNum { get { return NextNo; } }
        public double Interval { get; set; }
        public long OriginNo { get { return 0; } }
        public DateTime OriginTime { get; set; }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : "trend.png";
            const int count = 2000;
            const double interval = 0.01;

            double[] sine = new double[count], ramp = new double[count];
            byte[] sineAlarms = new byte[count], rampAlarms = new byte[count];
            for (int i = 0; i < count; i++)
            {
                // One sine cycle takes 400 samples, which is 4 s at the 0.01 s interval. The level
                // wave takes 1500 samples per cycle and swings between 10 and 90.
                sine[i] = Math.Sin(i * 2 * Math.PI / 400);
                ramp[i] = 50 + 40 * Math.Sin(i * 2 * Math.PI / 1500);
                // The two channels use different alarm bits: 1 for voltage above 0.9 and 2 for
                // level above 80.
                sineAlarms[i] = (byte)(sine[i] > 0.9 ? 1 : 0);
                rampAlarms[i] = (byte)(ramp[i] > 80 ? 2 : 0);
            }
            var voltage = new ArrayChannel(sine, sineAlarms, interval, new TagInfo { tagComment = "Voltage", decimalPoint = 3, channelInfo = new ChannelInfo { no = 1, unit = "V" } });
            var level = new ArrayChannel(ramp, rampAlarms, interval, new TagInfo { tagComment = "Level", decimalPoint = 1, channelInfo = new ChannelInfo { no = 2, unit = "%" } });
            var provider = new Provider { Interval = interval, OriginTime = new DateTime(2026, 12, 13, 9, 30, 0) };

            var form = new SkWaveForm();
            form.Create();
            var pane = new GraphPane(960, 480, form);
            var trendGraph = form.GetChild(typeof(TrendGraph)) as TrendGraph;
            var yAxisScreen = form.GetChild(typeof(YAxisGraph)).GetChild(typeof(YAxisScreen)) as YAxisScreen;

            // The provider goes in before the channels and before any UpdateData call, so the
            // graph and its marks have a time base.
            form.Setup(provider);
            form.SetChannel(0, voltage);
            form.SetColor(0, new PColor(0, 200, 255));
            form.SetVisible(0, true);
            // A scale of -1.5..1.5 leaves headroom around the sine's ±1 peaks.
            yAxisScreen.SetMinMax(0, -1.5, 1.5);
            yAxisScreen.SetLabel(0, "Voltage");
            yAxisScreen.SetUnit(0, "V");
            form.SetChannel(1, level);
            form.SetColor(1, new PColor(255, 160, 0));
            form.SetVisible(1, true);
            // A scale of 0..100 holds the 10..90 swing of the level wave.
            yAxisScreen.SetMinMax(1, 0, 100);
            yAxisScreen.SetLabel(1, "Level");
            yAxisScreen.SetUnit(1, "%");
            // Each wave gets its own band, so both scales share the panel's column.
            yAxisScreen.SetYAxisZone(ZoneType.Auto);
            pane.Display();

            // The samples arrive in blocks, as from a recorder.
            for (long next = 250; next <= count; next += 250)
            {
                // The provider and both channels must agree on NextNo. There are eight blocks of
                // 250 samples, ending at 2000, which is all of the arrays.
                provider.NextNo = voltage.NextNo = level.NextNo = next;
                form.UpdateData();
            }
            // The cursors sit at samples 1300 and 1650, which are 13 s and 16.5 s after
            // OriginTime.
            trendGraph.UpdateCursor(1300, 1650);
            // The label is in the "Mark" form: the text Peak, time shown (1), and not locked (0).
            trendGraph.AppendMark(new MarkData(1, MarkBase.MakeGroupPattern(0), 1450, "Mark;text=Peak;time=1;lock=0"));
            // The pane is displayed again so the cursor and the mark are drawn before the image is
            // saved.
            pane.Display();
            pane.SaveImage(path);
            Console.WriteLine("Wrote " + path);
            return 0;
        }
    }
}
