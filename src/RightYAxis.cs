/*
 * Draws a data axis that sits on the right of the plot, with tick marks starting at its left edge,
 * numbers to their right and a vertical label at its right edge. SetMinMax refreshes the number
 * format after each range change, so DrawNumbers works with a format that matches the current
 * range. The grid step is the first entry of the inherited grids, except when the enclosing
 * YAxisScreen is in Auto zone mode.
 */
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System.Drawing;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// 右データ軸のクラス。
    /// </summary>
    public class RightYAxis : YAxis
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="parent">親オブジェクト</param>
        /// <param name="x">X軸下限値</param>
        /// <param name="y">Y軸下限値</param>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        public RightYAxis(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0) : base(parent, x, y, width, height)
        {
        }

        /// <summary>
        /// Y軸下限上限を設定する
        /// </summary>
        /// <param name="min">下限値</param>
        /// <param name="max">上限値</param>
        public override void SetMinMax(double min, double max)
        {
            base.SetMinMax(min, max);
            // The format is built after the base stores the new limits, so it is based on the new
            // min and max rather than the old ones.
            SetupFormat();
        }

        /// <summary>
        /// Y軸描画
        /// </summary>
        /// <param name="dc">描画オブジェクト</param>
        /// <param name="rect">描画領域</param>
        /// <param name="color">色</param>
        protected override void DrawYAxis(object dc, Rectangle rect, PColor color)
        {
            // グリッド描画
            double grid = grids[0];
            if (((YAxisScreen)GetParent(typeof(YAxisScreen))).GetZoneType() == ZoneType.Auto)
            {
                // In Auto zone mode the step is made larger than any finite axis range.
                grid = double.MaxValue;
            }
            Rectangle rectGrid = new Rectangle(rect.Left, rect.Top, majorGridLength, rect.Height);
            // The step's sign follows the axis direction: an inverted axis (axisMin above axisMax)
            // gets a negated step, so it still runs from axisMin toward axisMax.
            if (axisMin < axisMax)
            {
                DrawIF.DrawHorizontalLines(dc, rectGrid, axisMin, axisMax, grid, DashStyle.Solid, color);
            }
            else
            {
                DrawIF.DrawHorizontalLines(dc, rectGrid, axisMin, axisMax, -grid, DashStyle.Solid, color);
            }
            // The axis line runs down the left edge to Bottom - 1, so it stays inside rect.
            DrawIF.DrawLine(dc, new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Bottom - 1), color);

            // メモリ，ラベル描画
            Rectangle rectNumber = new Rectangle(rect.Left + majorGridLength, rect.Top, rect.Width - majorGridLength, rect.Height);
            // The same sign rule as the grid lines applies, so each number lines up with its tick.
            if (axisMin < axisMax)
            {
                DrawNumbers(dc, rectNumber.Left, rectNumber.Top, rectNumber.Height, axisMin, axisMax, grid, Alignment.Near, color, FontSize, format);
            }
            else
            {
                DrawNumbers(dc, rectNumber.Left, rectNumber.Top, rectNumber.Height, axisMin, axisMax, -grid, Alignment.Near, color, FontSize, format);
            }
            DrawLabel(dc, rect, color);
        }

        private void DrawLabel(object dc, Rectangle rect, PColor color)
        {
            string label = GetDisplayLabel();
            // Example with FontSize 10 and XS as identity: the box starts 16 px left of rect.Right
            // and is 22 px wide, so it reaches 6 px past the right edge.
            int left = rect.Right - XS(FontSize * 2 - 4);
            Rectangle rcv = new Rectangle(left, rect.Top, XS(FontSize * 2 + 2), rect.Height);
            // 実測値だと２ドットほど余分に幅がとられているためマイナスチューニングしている
            DrawIF.DrawMinSuitableVText(dc, rcv, FontSize, label, color, Alignment.Center);
        }
    }
}
