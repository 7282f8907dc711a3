using System;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Trend.Example;
using MelviRix.Platform;
using Xunit;

// The graph is drawn from one thread, as in its host window, and its classes share static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelviRix.Graph.Trend.Tests
{
    /// <summary>
    /// The caller's side for the tests: a form made by Create() in a pane, with slot 0 showing a
    /// channel of the given samples (0..100 on its axis) taken every 10 ms.
    /// </summary>
    class Host
    {
        public readonly WaveForm Form;
        public readonly GraphPane Pane;
        public readonly TrendGraph TrendGraph;
        public readonly TrendScreen TrendScreen;
        public readonly YAxisScreen YAxisScreen;
        public readonly ArrayChannel Channel;
        public readonly Provider Provider = new Provider { Interval = 0.01, OriginTime = new DateTime(2026, 12, 13, 9, 30, 0) };

        public Host(double[] values, byte[] alarms = null, int width = 800, int height = 400)
        {
            Form = new WaveForm();
            Form.Create();
            Pane = new GraphPane(width, height, Form);
            TrendGraph = (TrendGraph)Form.GetChild(typeof(TrendGraph));
            TrendScreen = (TrendScreen)TrendGraph.scroll;
            YAxisScreen = (YAxisScreen)Form.GetChild(typeof(YAxisGraph)).GetChild(typeof(YAxisScreen));
            Channel = new ArrayChannel(values, alarms ?? new byte[values.Length], Provider.Interval, new TagInfo { tagComment = "Flow", decimalPoint = 1, channelInfo = new ChannelInfo { no = 7, unit = "l" } });
            Form.Setup(Provider);
            Form.SetChannel(0, Channel);
            Form.SetColor(0, new PColor(0, 255, 0));
            Form.SetVisible(0, true);
            YAxisScreen.SetMinMax(0, 0, 100);
            Pane.Display();
        }

        /// <summary>Makes the first count samples available and hands them to the form.</summary>
        public void Feed(long count)
        {
            Provider.NextNo = Channel.NextNo = count;
            Form.UpdateData();
        }

        public static double[] Ramp(int count)
        {
            double[] values = new double[count];
            for (int i = 0; i < count; i++) values[i] = i % 100;
            return values;
        }
    }
}
