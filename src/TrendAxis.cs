/*
 * Maps data numbers to horizontal pixels and to time on a trend's X axis. dataPerLine sets
 * compression: a positive value packs that many data into each pixel column, and a negative value
 * spreads each datum over -dataPerLine columns. interval is the time of one datum. CalcParameter
 * turns the scroll position into axisMin and axisMax, and adds origin (seconds since midnight) in
 * absolute mode. SetDataPerLine and SetInterval pick a grid step and rebuild the unit text. The
 * parent must be a TrendGraph, since it is cast without a check.
 */
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System;
using System.Drawing;
using System.Resources;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// トレンドなどのX軸のクラス。
    /// </summary>
    public class TrendAxis : XAxis
    {
        /// <summary>
        /// These are screen grid steps in seconds, in ascending order. CalcGrid rounds its raw step
        /// down to a multiple of the largest entry that does not exceed it.
        /// </summary>
        private static readonly double[] grids
        = new double[]
        {
            0.00001, 0.00002, 0.00005, 0.0001, 0.0002, 0.0005, 0.001, 0.002, 0.005, 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1.0,
            5, 10, 15, 30, 60, 300, 600, 900, 1800, 3600, 43200, 86400
        };

        /// <summary>
        /// These are the print grid steps, which start coarser at 0.1 s. They are used when isPrint
        /// is set.
        /// </summary>
        private static readonly double[] printGrids
        = new double[]
        {
            0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 30.0, 60.0, 300.0, 600.0, 1200.0, 1800.0, 3600.0, 43200.0, 86400.0
        };

        /// <summary>
        /// 1ラインあたりの時間オフセット長を保持する変数
        /// </summary>
        private int dataPerLine;

        /// <summary>
        /// オリジン座標（時刻表示で用いられる）
        /// </summary>
        protected double origin;

        /// <summary>
        /// オリジン年月日（時刻表示で用いられる）
        /// </summary>
        protected DateTime originDate;
        /// <summary>
        /// 1データの時間間隔
        /// </summary>
        protected double interval;

        /// <summary>
        /// 相対時刻のオリジンとして用いるデータ番号
        /// </summary>
        protected long originDataNo;

        /// <summary>
        /// 時刻表示モード
        /// </summary>
        protected TimeMode dispMode;

        /// <summary>
        /// There is no setter, so every change goes through SetDataPerLine, which also recomputes
        /// the grid.
        /// </summary>
        public int DataPerLine
        {
            get
            {
                return dataPerLine;
            }
        }

        /// <summary>
        /// This is the right end of the visible time range under zoom. Example: axisMin 0, axisMax
        /// 100 and Zoom 2 give 50.
        /// </summary>
        public double ZoomAxisMax
        {
            get { return axisMin + (axisMax - axisMin) / Zoom; }
        }
        /// <summary>
        /// Zoom multiplies pixel offsets in GetVX and divides them back out in GetDataNo.
        /// </summary>
        public double Zoom { get; set; } = 1.0;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="parent">親オブジェクト</param>
        /// <param name="x">X軸下限値</param>
        /// <param name="y">Y軸下限値</param>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        public TrendAxis(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0) : base(parent, x, y, width, height)
        {
            // The defaults are one datum per column, an interval of 1, absolute mode and an origin
            // of now.
            dataPerLine = 1;
            origin = 0;
            originDate = DateTime.Now;
            originDataNo = 0;
            interval = 1;
            dispMode = TimeMode.Absolute;
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="dc">デバイスコンテキスト</param>
        public override void DrawPrivate(object dc)
        {
            // 一回計算しないといけないみたい
            CalcParameter();
            PColor color = GetBackground();
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);
            DrawIF.FillRectangle(dc, color, rect);

            // グリッド計算
            Rectangle rectGrid = new Rectangle(rect.Left, rect.Top, rect.Width, majorGridLength);
            // The date and scale text band sits XS(35) above the bottom of the axis and is XS(20)
            // tall.
            Rectangle rectNumber = new Rectangle(rect.Left, rect.Bottom - XS(35), Width, XS(20));

            // 軸メモリ領域描画
            if (dispMode == TimeMode.Absolute)
            {
                // The label helper is chosen by step size: below 1 ms, below 10 ms, below 1 s,
                // below 1 h, below 1 day, and otherwise whole dates. Example: a 0.5 s step uses
                // DrawDetailTimes.
                if (axisGrid < 1.0 / 1000.0)
                {
                    AxisDrawHelper.DrawMillTimes(dc, rectGrid.Left, rectGrid.Bottom, Width, originDate, axisMin, ZoomAxisMax, axisGrid, ForeColor, FontSize);
                }
                else if (axisGrid < 1.0 / 100.0)
                {
                    AxisDrawHelper.DrawSecondMillTimes(dc, rectGrid.Left, rectGrid.Bottom, Width, originDate, axisMin, ZoomAxisMax, axisGrid, ForeColor, FontSize);
                }
                else if (axisGrid < 1.0)
                {
                    AxisDrawHelper.DrawDetailTimes(dc, rectGrid.Left, rectGrid.Bottom, Width, originDate, axisMin, ZoomAxisMax, axisGrid, ForeColor, FontSize);
                }
                else if (axisGrid < 3600.0)
                {
                    AxisDrawHelper.DrawTimes(dc, rectGrid.Left, rectGrid.Bottom, Width, originDate, axisMin, ZoomAxisMax, axisGrid, ForeColor, FontSize);
                }
                else if (axisGrid < 86400.0)
                {
                    AxisDrawHelper.DrawDateTimes(dc, rectGrid.Left, rectGrid.Bottom, Width, originDate, axisMin, ZoomAxisMax, axisGrid, ForeColor, FontSize);
                }
                else
                {
                    AxisDrawHelper.DrawDates(dc, rectGrid.Left, rectGrid.Bottom, Width, originDate, axisMin, ZoomAxisMax, axisGrid, ForeColor, FontSize);
                }

                // 経過時間から現在日付取得
                TimeSpan elapsedTime;
                // axisMin already includes origin (seconds since midnight), so adding it to
                // originDate gives the date at the left edge.
                AxisDrawHelper.GetTimeSpan(axisMin, out elapsedTime);
                DateTime time = originDate + elapsedTime;
                // The vertical offset is the font height converted from points to pixels at 96/72,
                // plus 2. Example: FontSize 9 gives 12 + 2 = 14 before XS scaling.
                AxisDrawHelper.DrawDate(dc, rectNumber.Left + 1, rectNumber.Top + XS((int)Math.Round((FontSize * 96.0 / 72.0)) + 2), ForeColor, color, FontSize, time);
            }
            else
            {
                // Relative labels shift the range by originDataNo × interval. Example:
                // originDataNo 100 and interval 0.5 shift the range by 50 s.
                AxisDrawHelper.DrawRelativeTimes(dc, rectGrid.Left, rectGrid.Bottom, Width, axisMin + (originDataNo * interval), ZoomAxisMax + (originDataNo * interval), axisGrid, ForeColor, FontSize);
            }
            // 垂直線
            if (dispMode == TimeMode.Absolute)
            {
                // The lines use the same range as the labels, so each line lines up with its
                // label.
                DrawIF.DrawVerticalLines(dc, rectGrid, axisMin, ZoomAxisMax, axisGrid, DashStyle.Solid, ForeColor);
            }
            else
            {
                DrawIF.DrawVerticalLines(dc, rectGrid, axisMin + (originDataNo * interval), ZoomAxisMax + (originDataNo * interval), axisGrid, DashStyle.Solid, ForeColor);
            }
            DrawIF.DrawLine(dc, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top), ForeColor);

            // The scale badge is skipped on narrow axes and when printing.
            if (Width > 120 && !isPrint)
            {
                DrawScaleText(dc, rectNumber.Right - 2, rectNumber.Top + XS((int)Math.Round((FontSize * 96.0 / 72.0)) + 2), dataPerLine);
            }

            // 軸ラベルを描画する。
            if (Width > 310)
            {
                DrawLabel(dc);
            }
        }

        /// <summary>
        /// Draws this axis's grid lines down another area, between pos00 and pos01. The range is
        /// recomputed first so the lines match the current scroll position.
        /// </summary>
        public override void DrawGrid(object dc, int pos00, int pos01, PColor color)
        {
            CalcParameter();
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);
            // A zero-height axis draws no grid.
            if (this.Height == 0)
            {
                return;
            }

            if (dispMode == TimeMode.Absolute)
            {
                DrawIF.DrawVerticalLines(dc, rect.Left, pos00, rect.Right - 1, pos01, axisMin, ZoomAxisMax, axisGrid, DashStyle.Solid, color);
            }
            else
            {
                DrawIF.DrawVerticalLines(dc, rect.Left, pos00, rect.Right - 1, pos01, axisMin + (originDataNo * interval), ZoomAxisMax + (originDataNo * interval), axisGrid, DashStyle.Solid, color);
            }
        }

        public override int GetX(long no, ref DataStatus status)
        {
            // Converts the virtual pixel from GetVX to a screen pixel by subtracting the scroll
            // offset and adding the axis X.
            return GetVX(no, ref status) - (int)((TrendGraph)parent).scroll.viewPointX + X;
        }

        /// <summary>
        /// データ配列範囲を取得する。
        /// </summary>
        /// <param name="start">開始位置</param>
        /// <param name="end">終了位置</param>
        public override void GetDrawArea(out long start, out long end)
        {
            // Returns the range of data numbers covered by the whole scroll window. Example:
            // dataPerLine 4, viewPointX 10, scroll width 100 and origin number 8 give start 48 and
            // end 448.
            Scroll scroll = ((TrendGraph)parent).scroll;
            long viewPoint = GetOriginNo();
            if (dataPerLine > 0)
            {
                start = scroll.viewPointX * dataPerLine + viewPoint;
                end = start + scroll.Width * dataPerLine;
            }
            else
            {
                // For magnified data, integer division truncates, and the +1 covers a partly shown
                // datum. Example: dataPerLine -3, viewPointX 10, width 100 and origin 0 give start
                // 3 and end 37.
                start = scroll.viewPointX / -dataPerLine + viewPoint;
                end = (scroll.viewPointX + scroll.Width) / -dataPerLine + 1 + viewPoint;
            }
        }

        /// <summary>
        /// Returns the data range for pixel columns vx0 to vx1, widened by one column on each side,
        /// with the left side clamped at 0.
        /// </summary>
        public override void GetDrawArea(int vx0, int vx1, out long start, out long end)
        {
            long viewPoint = GetOriginNo();
            if (vx0 > 0)
            {
                vx0--;
            }
            else
            {
                vx0 = 0;
            }
            vx1++;
            if (dataPerLine > 0)
            {
                start = vx0 * dataPerLine + viewPoint;
                // Example: dataPerLine 4, vx0 5, vx1 20 and origin 0 widen to 4 and 21. That gives
                // start 16 and end 91, and start is then pulled back one group to 12.
                end = (vx1 + 1) * dataPerLine + viewPoint + dataPerLine - 1;
                if (start < dataPerLine)
                {
                    start = 0;
                }
                else if (start > viewPoint)
                {
                    start -= dataPerLine;
                }
            }
            else
            {
                start = vx0 / -dataPerLine + viewPoint;
                end = vx1 / -dataPerLine + viewPoint + 1;
            }
        }

        /// <summary>
        /// This is the inverse of GetVX. A negative pixel is clamped to 0 before the conversion.
        /// </summary>
        public override long GetDataNo(long vx)
        {
            long viewPoint = GetOriginNo();
            if (vx < 0)
            {
                vx = 0;
            }
            long index;
            if (dataPerLine > 0)
            {
                index = ((int)(vx * dataPerLine / Zoom)) + viewPoint;
            }
            else
            {
                // Subtracting dataPerLine / 2 (a negative number) adds half a datum's width, so
                // the pixel rounds to the nearest datum. Example: dataPerLine -4 and vx 6 give (6
                // + 2) / 4 = 2.
                index = ((int)((vx - (dataPerLine / 2)) / -dataPerLine / Zoom)) + viewPoint;
            }
            return index;
        }


        /// <summary>
        /// Computes the visible time range. A missing scroll counts as position 0.
        /// </summary>
        public override void CalcParameter()
        {
            Scroll scroll = ((TrendGraph)parent).scroll;
            long vx = 0;
            if (scroll != null)
            {
                vx = scroll.viewPointX;
            }
            //実単位時間で軸の最小値を保持する
            if (dataPerLine > 0)
            {
                // (dataPerLine - 1) / 2 moves axisMin to the middle datum of the first column.
                // Example: dataPerLine 4, vx 10 and interval 0.5 give 0.5 × 41.5 = 20.75.
                axisMin = interval * (vx * dataPerLine + (dataPerLine - 1) / (double)2);
                axisMax = axisMin + interval * (Width - 1) * dataPerLine;
            }
            else
            {
                axisMin = interval * (vx / (double)(-dataPerLine));
                // In the magnified case each pixel is interval / -dataPerLine seconds wide.
                axisMax = axisMin + interval * (Width - 1) / -dataPerLine;
            }
            // Absolute mode adds seconds since midnight, so values become times of day. Relative
            // mode leaves them measured from the origin datum.
            if (dispMode == TimeMode.Absolute)
            {
                axisMin += origin;
                axisMax += origin;
            }
        }

        public override void SetSize(int width, int height)
        {
            Width = width;
            Height = height;
            // axisMax depends on Width, so the range is recomputed after every resize.
            CalcParameter();
        }

        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            base.MouseDown(button, point, gesture);

            // Only tap gestures toggle the time mode; other presses get only the base handling.
            if (gesture != null && gesture is TapGesture)
            {
                ChangeTimeMode();
            }
        }

        /// <summary>1ラインあたりの時間オフセット長を設定する</summary>
        /// <param name="dataPerLine">データ運指定</param>
        public void SetDataPerLine(int dataPerLine)
        {
            // The grid step depends on dataPerLine, so it is recomputed, with the print table used
            // in print mode. axisMin and axisMax are not refreshed until the next CalcParameter.
            this.dataPerLine = dataPerLine;
            if (!isPrint)
            {
                CalcGrid();
            }
            else
            {
                CalcPrintGrid();
            }
        }

        /// <summary>1データの時間間隔を設定する</summary>
        /// <param name="interval">時間感覚（単位時間あたりのデータ数）</param>
        public void SetInterval(double interval)
        {
            // The same recomputation as SetDataPerLine applies, because the grid step scales with
            // interval.
            this.interval = interval;
            if (!isPrint)
            {
                CalcGrid();
            }
            else
            {
                CalcPrintGrid();
            }
        }

        /// <summary>
        /// オリジン時刻を設定する
        /// </summary>
        /// <param name="time">オリジン時刻</param>
        public void SetOrigin(DateTime time)
        {
            // The hours, minutes and seconds are removed to get the day base. origin keeps the
            // full time of day in seconds, with milliseconds. Example: 13:05:07.250 gives
            // 47107.25.
            TimeSpan elapsedTime = new TimeSpan(time.Hour, time.Minute, time.Second);
            //当日零時を基準日時として保存
            originDate = time - elapsedTime;
            //当日零時からの経過秒数を保存
            origin = 3600 * time.Hour + 60 * time.Minute + time.Second + time.Millisecond / 1000.0;
        }

        /// <summary>
        /// オリジンとして使用するデータ番号を設定する
        /// </summary>
        /// <param name="no">データ番号</param>
        public void SetOriginNo(long no)
        {
            // Nothing is recomputed here; the new value takes effect through GetOriginNo on the
            // next conversion.
            originDataNo = no;
        }

        /// <summary>
        /// オリジンとして使用するデータ番号を取得する
        /// </summary>
        /// <returns>データ番号</returns>
        public virtual long GetOriginNo()
        {
            long no;
            if (dataPerLine > 0)
            {
                // Rounds up to a whole column group so columns line up with group boundaries.
                // Example: originDataNo 10 and dataPerLine 4 give 12.
                no = ((originDataNo + dataPerLine - 1) / dataPerLine) * dataPerLine;
            }
            else
            {
                no = originDataNo;
            }
            return no;
        }

        /// <summary>
        /// オリジン座標を取得する
        /// </summary>
        /// <returns>オリジン座標</returns>
        public virtual long GetOriginPos()
        {
            long no = 0;
            long pos = GetOriginNo();
            if (dataPerLine > 0)
            {
                // Converts the origin number to pixels. Examples: 12 / 4 = 3 when compressed, and
                // 5 × 3 = 15 when dataPerLine is -3.
                no = pos / dataPerLine;
            }
            else
            {
                no = pos * -dataPerLine;
            }
            return no;
        }

        /// <summary>
        /// 時間表示モードを設定する
        /// </summary>
        /// <param name="dispMode">時間表示モード</param>
        public void SetDispMode(TimeMode dispMode)
        {
            // Both the label and the unit text depend on the mode. Redrawing is left to the
            // caller.
            this.dispMode = dispMode;
            SetupLabel();
            SetupUnit();
        }

        public TimeMode GetDispMode()
        {
            return this.dispMode;
        }

        /// <summary>
        /// 開始位置を取得する。
        /// </summary>
        /// <param name="start">変更前開始位置</param>
        /// <returns>変更後開始位置</returns>
        public virtual long GetStartNo(long start)
        {
            // Negative starts are clamped to 0. When compressed, the start is rounded down to a
            // group and stepped back one more group. Example: dataPerLine 4 turns 10 into 8 and
            // then 4, and 3 becomes 0.
            if (start < 0)
            {
                start = 0L;
            }
            if (dataPerLine > 0)
            {
                start = (start / dataPerLine) * dataPerLine;
                if (start < dataPerLine)
                {
                    start = 0;
                }
                else
                {
                    start -= dataPerLine;
                }
            }
            return start;
        }

        public virtual int GetVX(long no, ref DataStatus status)
        {
            int vx;
            long originNo = GetOriginNo();
            if (dataPerLine > 0)
            {
                // Math.Round rounds halves to even. Example: no 50, origin 12, dataPerLine 4 and
                // Zoom 1 give 9.5, which rounds to 10.
                vx = (int)Math.Round((no - originNo) * Zoom / dataPerLine);
            }
            else
            {
                vx = (int)Math.Round((no - originNo) * -dataPerLine * Zoom);
            }
            return vx;
        }

        private void CalcGrid()
        {
            double minimum = grids[0];
            if (dataPerLine > 0)
            {
                // The raw step is the time spanned by XS(120) pixels, floored to a multiple of the
                // smallest step. Example: interval 1, dataPerLine 1 and XS(120) = 120 give 120.
                axisGrid = Math.Floor(XS(120) * interval * dataPerLine / minimum) * minimum;
            }
            else
            {
                axisGrid = Math.Floor(XS(120) * interval / -dataPerLine / minimum) * minimum;
            }
            // The clamp guarantees the search below finds an entry, so index never goes below 0.
            if (axisGrid < minimum)
            {
                axisGrid = minimum;
            }

            int index;
            for (index = grids.Length - 1; index >= 0; index--)
            {
                if (axisGrid >= grids[index])
                {
                    break;
                }
            }
            // Example: 120 picks the entry 60 and stays 120, while 7 picks 5 and becomes 5.
            axisGrid = Math.Floor(axisGrid / grids[index]) * grids[index];
            SetupUnit();
        }

        private void CalcPrintGrid()
        {
            double minimum = printGrids[0];
            if (dataPerLine > 0)
            {
                // Printing uses a 100-pixel span in place of 120.
                axisGrid = Math.Floor(XS(100) * interval * dataPerLine / minimum) * minimum;
            }
            else
            {
                axisGrid = Math.Floor(XS(100) * interval / -dataPerLine / minimum) * minimum;
            }
            if (axisGrid < minimum)
            {
                axisGrid = minimum;
            }

            int index;
            for (index = printGrids.Length - 1; index >= 0; index--)
            {
                if (axisGrid >= printGrids[index])
                {
                    break;
                }
            }
            axisGrid = Math.Floor(axisGrid / printGrids[index]) * printGrids[index];
            SetupUnit();
        }

        /// <summary>
        /// Picks a time format from the step size, using the same thresholds as the label helpers
        /// in DrawPrivate. Relative mode uses one elapsed-time format for any step of 10 ms or
        /// more.
        /// </summary>
        protected virtual void SetupUnit()
        {
            if (dispMode == TimeMode.Absolute)
            {
                if (axisGrid < 1.0 / 1000.0)
                {
                    SetUnit("mmm.uuu");
                }
                else if (axisGrid < 1.0 / 100.0)
                {
                    SetUnit("SS.mmm");
                }
                else if (axisGrid < 3600.0)
                {
                    SetUnit("HH:MM:SS");
                }
                else if (axisGrid < 86400.0)
                {
                    SetUnit("MM/DD HH:MM");
                }
                else
                {
                    SetUnit("YYYY/MM/DD");
                }
            }
            else
            {
                if (axisGrid < 1.0 / 1000.0)
                {
                    SetUnit("mmm.uuu");
                }
                else if (axisGrid < 1.0 / 100.0)
                {
                    SetUnit("SS.mmm");
                }
                else
                {
                    SetUnit("DD HH:MM:SS.mmm");
                }
            }
            // The step text is appended after SetUnit, for example "HH:MM:SS(2min/div)".
            unit += MakeDivString();
        }

        /// <summary>
        /// Builds the per-division text from the step in seconds. The int casts truncate: 0.0005
        /// gives "500usec/div", 5400 gives "1h/div", and 172800 gives "2days/div".
        /// </summary>
        private string MakeDivString()
        {
            string label = "(";
            double val = axisGrid;
            if (val < 1.0 / 1000.0)
            {
                label += ((int)(val * 1000000)).ToString() + "usec/div";
            }
            else if (val < 1.0)
            {
                label += ((int)(val * 1000)).ToString() + "msec/div";
            }
            else if (val < 60.0)
            {
                label += ((int)(val)).ToString() + "sec/div";
            }
            else if (val < 3600.0)
            {
                label += ((int)(val / 60)).ToString() + "min/div";
            }
            else if (val < 60.0 * 60.0 * 24.0)
            {
                label += ((int)(val / (60.0 * 60.0))).ToString() + "h/div";
            }
            else if (val < 60.0 * 60.0 * 24.0 * 2)
            {
                label += ((int)(val / (60.0 * 60.0 * 24.0))).ToString() + "day/div";
            }
            else
            {
                label += ((int)(val / (60.0 * 60.0 * 24.0))).ToString() + "days/div";
            }
            label += ")";
            return label;
        }

        private void SetupLabel()
        {
            // Looks up both strings by name from the assembly's resources and picks one by mode.
            ResourceManager rm = new ResourceManager("MelviRix.Graph.Trend.Resource", typeof(Resource).Assembly);
            string abs = rm.GetString("IDS_AbsoluteTime");
            string rel = rm.GetString("IDS_RelativeTime");

            string label = dispMode == TimeMode.Absolute ? abs : rel;
            SetLabel(label);
        }

        private void DrawScaleText(object dc, int x, int y, int dataPerLine)
        {
            PColor backColor = GetBackground();
            string str;
            // Compression shows as a fraction, so dataPerLine 4 gives "x 1/4". Otherwise the
            // magnitude is shown, so 1 gives "x 1" and -3 gives "x 3".
            if (dataPerLine >= 2)
            {
                str = string.Format("x 1/{0}", dataPerLine);
            }
            else
            {
                str = string.Format("x {0}", Math.Abs(dataPerLine));
            }
            Size size = DrawIF.MeasureString(dc, str, FontSize, MelviRix.Platform.FontStyle.Regular);
            // The badge is right-aligned so that it ends at x, with padding of 4 px in width and 2
            // px in height.
            Rectangle rect = new Rectangle(x - size.Width - 4, y, size.Width + 4, size.Height + 2);
            DrawIF.FillShadowedRect(dc, rect, 1, backColor, ForeColor, ForeColor);
            DrawIF.DrawText(dc, rect, FontSize, str, ForeColor, Alignment.Center);
        }

        private void ChangeTimeMode()
        {
            // Flips the mode, then asks the parent TrendGraph to redisplay, because SetDispMode
            // alone does not redraw.
            if (dispMode == TimeMode.Absolute)
            {
                SetDispMode(TimeMode.Relative);
            }
            else
            {
                SetDispMode(TimeMode.Absolute);
            }
            ((TrendGraph)parent).Display();
        }
    }
}
