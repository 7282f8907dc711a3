using System;
using System.Drawing;
using System.IO;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Trend.Example;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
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
        public static readonly Color WaveColor = Color.FromArgb(0, 128, 255);
        public static readonly Color MarkColor = Color.FromArgb(0, 255, 0);

        public readonly WaveForm Form;
        public readonly GraphPane Pane;
        public readonly TrendGraph TrendGraph;
        public readonly TrendScreen TrendScreen;
        public readonly YAxisScreen YAxisScreen;
        public readonly ArrayChannel Channel;
        private readonly double[] values;
        public readonly Provider Provider = new Provider { Interval = 0.01, OriginTime = new DateTime(2026, 12, 13, 9, 30, 0) };

        public Host(double[] values, byte[] alarms = null, WaveForm form = null)
        {
            this.values = values;
            Form = form ?? new WaveForm();
            Form.Create();
            Pane = new GraphPane(800, 400, Form);
            TrendGraph = (TrendGraph)Form.GetChild(typeof(TrendGraph));
            TrendScreen = (TrendScreen)TrendGraph.scroll;
            YAxisScreen = (YAxisScreen)Form.GetChild(typeof(YAxisGraph)).GetChild(typeof(YAxisScreen));
            Channel = new ArrayChannel(values, alarms ?? new byte[values.Length], Provider.Interval, new TagInfo { tagComment = "Flow", decimalPoint = 1, channelInfo = new ChannelInfo { no = 7, unit = "l" } });
            Form.Setup(Provider);
            Form.SetChannel(0, Channel);
            Form.SetColor(0, new PColor(WaveColor.R, WaveColor.G, WaveColor.B));
            Form.SetVisible(0, true);
            YAxisScreen.SetMinMax(0, 0, 100);
            Pane.Display();
        }

        /// <summary>Shows a second channel of the same samples in the slot, on an axis of min..max.</summary>
        public void AddSlot(int no, Color color, double min, double max)
        {
            var channel = new ArrayChannel(values, new byte[values.Length], Provider.Interval, new TagInfo());
            channel.NextNo = Channel.NextNo;
            Form.SetChannel(no, channel);
            Form.SetColor(no, new PColor(color.R, color.G, color.B));
            Form.SetVisible(no, true);
            YAxisScreen.SetMinMax(no, min, max);
            Pane.Display();
        }

        /// <summary>Makes the first count samples available and hands them to the form.</summary>
        public void Feed(long count)
        {
            Provider.NextNo = Channel.NextNo = count;
            Form.UpdateData();
        }

        /// <summary>Samples going up by one from 0 to 99, over and over.</summary>
        public static double[] Ramp(int count)
        {
            double[] values = new double[count];
            for (int i = 0; i < count; i++) values[i] = i % 100;
            return values;
        }

        public static Rectangle Location(GraphObj obj)
        {
            Rectangle rect = Rectangle.Empty;
            obj.GetLocation(ref rect);
            return rect;
        }

        /// <summary>The pane point of a data number and a value of a slot, at one sample per column from the start.</summary>
        public Point At(long dataNo, double value, int slot = 0)
        {
            DataStatus status = DataStatus.Normal;
            YAxis axis = Form.GetYAxis(slot);
            return new Point(Location(TrendScreen).Left + (int)dataNo, axis.GetY(value, ref status) + Location(axis).Top - axis.Y);
        }

        public void Drag(Point from, Point to, MouseButtons button = MouseButtons.Left)
        {
            Pane.MouseDown(button, from);
            Pane.MouseMove(button, to);
            Pane.MouseUp(button, to);
        }

        /// <summary>Whether the pane shows the text in the colour on black, as DrawIF draws it with that alignment.</summary>
        public bool Shows(string text, int fontSize, Color color, Alignment alignment = Alignment.Default)
        {
            string path = Path.GetTempFileName();
            try
            {
                Pane.SaveImage(path);
                using (Bitmap image = new Bitmap(path))
                {
                    return Shows(image, text, fontSize, color, alignment);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        public static bool Shows(Bitmap image, string text, int fontSize, Color color, Alignment alignment = Alignment.Default)
        {
            Size size = DrawIF.MeasureString(null, text, fontSize);
            int[,] ink;
            using (Bitmap expected = new Bitmap(size.Width + 2, size.Height + 2))
            using (Graphics g = Graphics.FromImage(expected))
            {
                g.Clear(Color.Black);
                int x = alignment == Alignment.Center ? expected.Width / 2 : alignment == Alignment.Right ? expected.Width - 1 : 0;
                DrawIF.DrawText(g, x, 0, fontSize, text, new PColor(color.R, color.G, color.B), alignment);
                ink = Ink(expected);
            }
            int[,] screen = new int[image.Width, image.Height];
            for (int i = 0; i < image.Width; i++)
            {
                for (int j = 0; j < image.Height; j++) screen[i, j] = image.GetPixel(i, j).ToArgb();
            }
            for (int left = 0; left + ink.GetLength(0) <= image.Width; left++)
            {
                for (int top = 0; top + ink.GetLength(1) <= image.Height; top++)
                {
                    if (Matches(screen, ink, left, top)) return true;
                }
            }
            return false;
        }

        /// <summary>The pixels of the smallest box around all that is not black.</summary>
        private static int[,] Ink(Bitmap image)
        {
            int black = Color.Black.ToArgb(), left = image.Width, top = image.Height, right = -1, bottom = -1;
            for (int i = 0; i < image.Width; i++)
            {
                for (int j = 0; j < image.Height; j++)
                {
                    if (image.GetPixel(i, j).ToArgb() == black) continue;
                    left = Math.Min(left, i);
                    right = Math.Max(right, i);
                    top = Math.Min(top, j);
                    bottom = Math.Max(bottom, j);
                }
            }
            int[,] ink = new int[right - left + 1, bottom - top + 1];
            for (int i = 0; i < ink.GetLength(0); i++)
            {
                for (int j = 0; j < ink.GetLength(1); j++) ink[i, j] = image.GetPixel(left + i, top + j).ToArgb();
            }
            return ink;
        }

        private static bool Matches(int[,] screen, int[,] ink, int left, int top)
        {
            for (int i = 0; i < ink.GetLength(0); i++)
            {
                for (int j = 0; j < ink.GetLength(1); j++)
                {
                    if (screen[left + i, top + j] != ink[i, j]) return false;
                }
            }
            return true;
        }
    }
}
