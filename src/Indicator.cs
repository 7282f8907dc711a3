/*
 * Draws a small filled triangle, tip on the left, at the height of the current value read from a
 * channel and mapped through a Y axis. Draw calls GetPosition, which gets the value from GetData,
 * converts it with the axis and checks that it lies inside the axis rectangle. Only a Normal
 * status leads to drawing. The axis and channel are set after construction; with no channel the
 * status stays Incomplete and nothing is drawn.
 */
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System.Drawing;

namespace MelviRix.Graph.Trend
{
    public class Indicator : GraphObj
    {
        private YAxis axis = null;
        /// <summary>
        /// Source of the displayed value; null until SetChannel is called.
        /// </summary>
        private IChannel channel;

        public Indicator(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, YAxis axis = null)
            : base(parent, x, y, width, height)
        {
            this.axis = axis;
            channel = null;
        }

        public void SetYAxis(YAxis axis)
        {
            this.axis = axis;
        }

        public void SetChannel(IChannel channel)
        {
            this.channel = channel;
        }

        public override void Draw(object dc)
        {
            if (!Visible) return;

            GetPosition(out Point point, out DataStatus status);
            if (status == DataStatus.Normal)
            {
                int left = point.X;
                int right = point.X + Width;
                // The triangle is Height tall and centred on the value's Y, e.g. Y 100 and Height
                // 10 give top 95, bottom 105 and the tip at (left, 100).
                int top = point.Y - Height / 2;
                int middle = point.Y;
                int bottom = point.Y + Height / 2;

                Point[] points = new Point[3];
                points[0].X = left; points[0].Y = middle;
                points[1].X = right; points[1].Y = bottom;
                points[2].X = right; points[2].Y = top;

                DrawIF.FillPolygon(dc, ForeColor, points);
            }
        }

        private void GetPosition(out Point point, out DataStatus status)
        {
            point = new Point(0, 0);
            status = DataStatus.Normal;

            GetData(out double data, out status);
            if (status == DataStatus.Normal)
            {
                point.Y = axis.GetY(data, ref status);
                // The axis must be set whenever the channel reports Normal. The Y from GetY is
                // range-checked before the axis origin is added, so the check uses the axis's
                // local coordinates.
                if ((point.Y >= axis.Rect.Top && point.Y < axis.Rect.Bottom))
                {
                    status = DataStatus.Normal;
                }
                else
                {
                    status = DataStatus.OutOfRange;
                }

                Point origin = new Point(0, 0);
                axis.GetOrigin(ref origin);
                point.Y += origin.Y;

                // X comes from this object's own origin plus its left edge, so the marker stays in
                // a fixed column and only its height follows the data.
                GetOrigin(ref origin);
                point.X = origin.X + Rect.Left;
            }
        }

        private void GetData(out double data, out DataStatus status)
        {
            data = 0;
            // Defaults to Incomplete so that Draw skips the marker when no channel is set; the
            // type byte filled by the channel is discarded.
            status = DataStatus.Incomplete;
            byte type = 0;

            if (channel != null)
                channel.GetData(ref data, ref status, ref type);
        }
    }
}
