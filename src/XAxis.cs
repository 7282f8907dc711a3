/*
 * Draws a horizontal axis: a line along the top edge of its rectangle, evenly spaced tick marks
 * between axisMin and axisMax, and a centered label below. SetMinMax and SetGrid set the range and
 * tick step that DrawPrivate reads, and GetX maps a data number onto the axis width with the same
 * range. The other data-area methods return zeros or do nothing in this class and are virtual.
 */
using System;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Trend
{
    public class XAxis : Axis
    {
        #region Data

        /// <summary>
        /// Range and tick step in data units; the defaults 0..240 with step 120 give ticks at 0,
        /// 120 and 240.
        /// </summary>
        protected double axisMin;
        protected double axisMax;
        protected double axisGrid;
        #endregion

        #region Constructor and destructor

        public XAxis(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0)
            : base(parent, x, y, width, height)
        {
            axisMin = 0;
            axisMax = 240;
            axisGrid = 120;
        }
        #endregion

        #region Paint related

        public override void DrawPrivate(object dc)
        {
            Rectangle rect = Rectangle.Empty;

            GetLocation(ref rect);

            //Axis Line
            DrawIF.DrawLine(dc, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top), ForeColor);

            //time gap
            int gapNum = (int)Math.Floor((axisMax - axisMin) / axisGrid) + 1;

            // The tick count is floor(span / step) + 1, so 0..240 with step 120 gives 3 ticks, and
            // with step 30 gives 9 ticks.
            for (int i = 0; i < gapNum; i++)
            {
                // DrawHelper turns the tick value into a pixel offset within rect.Width, which is
                // added to rect.Left.
                int px = (int)DrawHelper.GetPositionFromMin(rect.Width, axisMin, axisMax, i * axisGrid);

                DrawIF.DrawLine(dc, new Point(rect.Left + px, rect.Top), new Point(rect.Left + px, rect.Top + majorGridLength), ForeColor);
            }

            DrawLabel(dc);
        }

        public override void DrawLabel(object dc)
        {
            Rectangle rect = Rectangle.Empty;

            GetLocation(ref rect);
            // The label area starts below the tick marks plus a scaled gap of font size plus 8,
            // and spans the axis width.
            Rectangle labelRect = new Rectangle(rect.Left, rect.Top + majorGridLength + YS(FontSize + 8), rect.Width, rect.Height - majorGridLength);

            string str = GetDisplayLabel();
            DrawIF.DrawText(dc, labelRect, FontSize, str, ForeColor, Alignment.MiddleCenter, null);
        }
        #endregion

        #region Scale and Position

        public override void SetScale(bool print, double xScale, double yScale)
        {
            base.SetScale(print, xScale, yScale);

            // Ticks on a horizontal axis are vertical, so their lengths are scaled with YS rather
            // than XS.
            majorGridLength = YS(5);
            minorGridLength = YS(3);
        }
        #endregion

        #region XAxis and Data Area Relationship

        public virtual int GetX(long no, ref DataStatus status)
        {
            // Linear mapping of the range onto the axis width; with X 10, Width 240 and range
            // 0..240, item 60 lands at 10 + 60 = 70.
            return (int)(X + Width * ((double)no - axisMin) / (axisMax - axisMin));
        }

        public virtual void GetDrawArea(out long start, out long end)
        {
            start = 0;
            end = 0;
        }

        public virtual void GetDrawArea(int vx0, int vx1, out long start, out long end)
        {
            start = 0;
            end = 0;
        }

        public virtual long GetDataNo(long vx)
        {
            return 0;
        }

        public virtual void CalcParameter()
        {
        }
        #endregion

        #region Zoom and Pan

        public void SetMinMax(double min, double max)
        {
            this.axisMin = min;
            this.axisMax = max;
            // The step becomes one eighth of the span, so 0..240 gives a step of 30 and nine
            // ticks; a later SetGrid call replaces it.
            axisGrid = (max - min) / 8;
        }

        public void GetMinMax(out double min, out double max)
        {
            min = this.axisMin;
            max = this.axisMax;
        }

        public void SetGrid(double grid)
        {
            axisGrid = grid;
        }
        #endregion

    }
}
