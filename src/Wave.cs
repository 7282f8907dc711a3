/*
 * Draws one channel's sampled data over a trend graph, mapping sample numbers through the
 * horizontal TrendAxis and values through the Y axis. DrawPrivate takes the visible sample range
 * from the horizontal axis, cuts it to the samples the channel holds, and passes it to a thin-line
 * or a thick-band routine depending on the line width. Each routine plots sample by sample when
 * DataPerLine times Zoom is below 10, collecting points in a shared buffer and drawing them in
 * batches. Otherwise it draws one vertical min-to-max stroke per pixel column. A sample without a
 * usable value ends the current batch, so gaps in the data appear as gaps in the line.
 */
using System;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using System.Collections.Generic;
using MelviRix.Platform.Drawer;

/// <summary>
/// <para>Version：1.00.0202</para>
/// <para>Date：2017/07/13</para>
/// <para>波形採取データ描画クラス・</para>
/// </summary>
namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// 波形採取データ描画クラス
    /// </summary>
    public class Wave : GraphObj
    {
        /// <summary>
        /// 波形採取データ
        /// </summary>
        private IChannel channel;

        /// <summary>
        /// 横軸情報
        /// </summary>
        private TrendAxis xAxis;

        /// <summary>
        /// 縦軸情報
        /// </summary>
        private YAxis yAxis;

        /// <summary>
        /// 波形描画線幅
        /// </summary>
        protected int lineWidth = 1;

        /// <summary>
        /// 一度に描画するポイントの最大数
        /// </summary>
        private const int drawPointMaxNum = 256;
        /// <summary>
        /// 一度に描画するポイントの配列
        /// </summary>
        private List<System.Drawing.Point> drawPoints = new List<System.Drawing.Point>();

        /// <summary>
        /// 波形採取データ描画オブジェクト初期化
        /// </summary>
        /// <param name="parent">親グラフィックオブジェクト</param>
        /// <param name="xAxis">X軸情報</param>
        /// <param name="yAxis">Y軸情報</param>
        public Wave(GraphObj parent, TrendAxis xAxis, YAxis yAxis) :
            base(parent, 0, 0, 0, 0)
        {
            this.xAxis = xAxis;
            this.yAxis = yAxis;
        }

        /// <summary>
        /// 波形採取データ設定
        /// </summary>
        /// <param name="channel">波形採取データ</param>
        public void SetChannel(IChannel channel)
        {
            this.channel = channel;
        }

        /// <summary>
        /// 波形採取データ取得
        /// </summary>
        /// <returns>波形採取データ</returns>
        public IChannel GetChannel()
        {
            return this.channel;
        }

        /// <summary>
        /// Y軸を設定
        /// </summary>
        /// <param name="axis">Y軸情報</param>
        public void SetYAxis(YAxis axis)
        {
            this.yAxis = axis;
        }

        /// <summary>
        /// Y軸を取得
        /// </summary>
        /// <returns>Y軸情報</returns>
        public YAxis GetYAxis()
        {
            return this.yAxis;
        }

        /// <summary>
        /// 波形データ取得
        /// </summary>
        /// <param name="no">データ番号</param>
        /// <param name="data">波形データ</param>
        /// <param name="status">データステータス</param>
        /// <param name="alarm">警報レベル</param>
        public void GetData(long no, out double data, out DataStatus status, out byte alarm)
        {
            // These defaults are returned when no channel is set: value 0, status NoData and alarm
            // 0.
            data = 0;
            status = DataStatus.NoData;
            alarm = 0;
            if (null != this.channel)
            {
                this.channel.GetData(no, ref data, ref status, ref alarm);
            }
        }

        /// <summary>
        /// 与えられた値のY座標を返す
        /// </summary>
        /// <param name="data">波形データ</param>
        /// <param name="status">データステータス</param>
        /// <returns>座標</returns>
        public int GetY(double data, ref DataStatus status)
        {
            return yAxis.GetY(data, ref status);
        }

        /// <summary>
        /// 波形描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        public override void DrawPrivate(object dc)
        {
            if (null == xAxis)
            {
                return;
            }
            long start, end;
            // The horizontal axis gives the sample range to draw, and the overload below cuts it
            // to the stored data.
            xAxis.GetDrawArea(out start, out end);
            DrawPrivate(dc, start, end);
        }

        /// <summary>
        /// クリップ領域
        /// </summary>
        /// <param name="rect">クリップ領域</param>
        public override void GetClipRect(out System.Drawing.Rectangle rect)
        {
            // Clipping is the parent's, so the parent must be set.
            this.parent.GetClipRect(out rect);
        }

        /// <summary>
        /// 波形描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        /// <param name="start">開始データ位置</param>
        /// <param name="end">終了データ位置</param>
        public virtual void DrawPrivate(object dc, long start, long end)
        {
            if (null == channel)
            {
                return;
            }

            // 波形データが存在しないなら抜ける
            long dataNum = channel.GetNextNo();
            // GetNextNo serves as the sample count, so samples 0 to dataNum−1 exist. With 100
            // samples, a range of 90 to 150 is cut to 90 to 99, and a range starting at 100 draws
            // nothing.
            if (start >= dataNum)
            {
                return;
            }

            // Rangeエラー防止
            if (end >= dataNum)
            {
                end = dataNum - 1;
            }
            if (start > end)
            {
                return;
            }

            // 横軸と縦軸が無いなら抜ける
            if (xAxis == null || yAxis == null)
            {
                return;
            }

            // A width of 1 draws plain polylines and single pixels. Any other width draws a filled
            // band through DrawLine.
            if (1 == lineWidth)
            {
                this.DrawNormalLine(dc, start, end);
            }
            else
            {
                this.DrawLine(dc, start, end, lineWidth);
            }
        }

        /// <summary>
        /// 波形描画線幅設定
        /// </summary>
        /// <param name="lineWidth">波形描画線幅</param>
        public void SetLineWidth(int lineWidth)
        {
            this.lineWidth = lineWidth;
        }

        /// <summary>
        /// 波形描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        /// <param name="start">開始データ位置</param>
        /// <param name="end">終了データ位置</param>
        private void DrawNormalLine(object dc, long start, long end)
        {
            if (null == channel)
            {
                return;
            }

            // 現在表示している波形が横方向1ドット以下しか表示してないなら、
            // 5点以上のまとめ描きを行う。
            long dataPerLine = xAxis.DataPerLine;
            System.Drawing.Point offset;
            offset = new System.Drawing.Point();
            // The parent's origin is added to every axis coordinate below.
            this.parent.GetOrigin(ref offset);
            var zoom = this.xAxis.Zoom;
            // Below the threshold every sample is plotted. Above it, each pixel column covers
            // enough samples that a single min-to-max stroke per column replaces them.
            if (dataPerLine * zoom < 10)
            {
                // drawPoints is a field reused across calls, so it is emptied before each pass.
                drawPoints.Clear();
                System.Drawing.Point before;
                before = new System.Drawing.Point();
                for (long i = start; i <= end; i++)
                {
                    DataStatus status;
                    double data = 0;
                    byte alarm = 0;
                    status = DataStatus.Normal;
                    before.X = xAxis.GetX(i, ref status) + offset.X;
                    channel.GetData(i, ref data, ref status, ref alarm);

                    // 無データと書換禁止データ以外には値を入れる。
                    if (DataStatus.Normal == status
                        || DataStatus.NoRecord == status
                        || DataStatus.NoConnect == status)
                    {
                        // A point is added only when the status is Normal after GetY. Any other
                        // status leaves the buffer as it is and triggers the flush below, which
                        // breaks the line.
                        before.Y = yAxis.GetY(data, ref status) + offset.Y;
                        if (DataStatus.Normal == status)
                        {
                            // とんちを効かせて、画面外にも表示可能に
                            if (before.Y <= short.MinValue)
                            {
                                // Y is clamped just inside the 16-bit range, so −40000 becomes
                                // −32767 and 40000 becomes 32766. The sign of an off-screen point
                                // is kept.
                                before.Y = short.MinValue + 1;
                            }
                            if (before.Y >= short.MaxValue)
                            {
                                before.Y = short.MaxValue - 1;
                            }

                            // Consecutive samples that land on the same pixel are added only once,
                            // which keeps dense data from filling the batch with duplicates.
                            if (drawPoints.Count == 0
                                || before != drawPoints[drawPoints.Count - 1])
                            {
                                drawPoints.Add(before);
                            }
                        }
                    }

                    // 異常データ、最大点数到達、最終データでまとめて描画
                    if (DataStatus.Normal != status
                        || drawPoints.Count >= drawPointMaxNum
                        || i == end)
                    {
                        // Two or more points form a polyline. A lone point is drawn as a 1×1
                        // rectangle so that an isolated sample stays visible.
                        if (drawPoints.Count > 1)
                        {
                            DrawIF.DrawLines(dc, drawPoints.ToArray(), this.ForeColor);
                        }
                        else if (drawPoints.Count == 1)
                        {
                            var point = drawPoints[drawPoints.Count - 1];
                            DrawIF.FillRectangle(dc, this.ForeColor, new System.Drawing.Rectangle(point.X, point.Y, 1, 1));
                        }

                        // 線をつなげるため最後の点を残す
                        if (drawPoints.Count >= drawPointMaxNum)
                        {
                            before = drawPoints[drawPoints.Count - 1];
                            drawPoints.Clear();
                            drawPoints.Add(before);
                        }
                        else
                        {
                            // A flush caused by a bad status or by the final sample empties the
                            // buffer, so the next run starts unconnected.
                            drawPoints.Clear();
                        }
                    }
                }
            }
            else
            {
                int down = offset.Y;
                // up moves the max end of each stroke by one pixel, in a direction set by whether
                // axisMin is below axisMax. A column whose minimum equals its maximum therefore
                // still gets a segment of nonzero length.
                int up = offset.Y + ((this.yAxis.axisMin < this.yAxis.axisMax) ? -1 : 1);
                DataStatus status = DataStatus.Normal;
                int swidth = this.xAxis.GetVX(start, ref status);
                int ewidth = this.xAxis.GetVX(end, ref status);
                for (int offsetWidth = swidth; offsetWidth <= ewidth; ++offsetWidth)
                {
                    // Each column covers the samples from its own first sample to the next
                    // column's first sample. The first and last columns come from the start and
                    // end samples.
                    var startDataNo = this.xAxis.GetDataNo(offsetWidth);
                    var endDataNo = this.xAxis.GetDataNo(offsetWidth + 1);
                    double min, max;
                    byte alarm;
                    channel.GetMinMax(startDataNo, endDataNo, out min, out max, out status, out alarm);
                    if (status != DataStatus.Normal)
                    {
                        // A column whose min/max, X or Y lookup is not Normal is skipped, leaving
                        // a one-column gap.
                        continue;
                    }
                    int x = this.xAxis.GetX(startDataNo, ref status) + offset.X;
                    if (status != DataStatus.Normal)
                    {
                        continue;
                    }
                    int y1;
                    int y2;
                    this.yAxis.GetY(min, DataStatus.Normal, max, DataStatus.Normal, out y1, out y2, ref status);
                    if (status != DataStatus.Normal)
                    {
                        continue;
                    }
                    y2 = y2 + up;
                    y1 = y1 + down;
                    // The same 16-bit clamp as the per-sample path.
                    if (y1 <= short.MinValue) y1 = short.MinValue + 1;
                    if (y2 <= short.MinValue) y2 = short.MinValue + 1;
                    if (y1 >= short.MaxValue) y1 = short.MaxValue - 1;
                    if (y2 >= short.MaxValue) y2 = short.MaxValue - 1;
                    DrawIF.DrawLine(dc, new System.Drawing.Point(x, y1), new System.Drawing.Point(x, y2), this.ForeColor);
                }
            }
        }

        /// <summary>
        /// 波形描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        /// <param name="start">開始データ位置</param>
        /// <param name="end">終了データ位置</param>
        /// <param name="lineWidth">加算する線幅</param>
        private void DrawLine(object dc, long start, long end, int lineWidth)
        {
            if (null == channel)
            {
                return;
            }

            // The total width becomes a half-width added on each side of the centre: 5 gives 2, a
            // band 5 pixels tall, and 4 gives 1, so an even width draws like the next lower odd
            // width.
            lineWidth = (lineWidth - 1) / 2;

            // 現在表示している波形が横方向1ドット以下しか表示してないなら、
            // 5点以上のまとめ描きを行う。
            long dataPerLine = xAxis.DataPerLine;
            System.Drawing.Point offset;
            offset = new System.Drawing.Point();
            this.parent.GetOrigin(ref offset);
            var zoom = this.xAxis.Zoom;
            if (dataPerLine * zoom < 10)
            {
                drawPoints.Clear();
                System.Drawing.Point before, now;
                before = new System.Drawing.Point();
                now = new System.Drawing.Point();
                for (long i = start; i <= end; i++)
                {
                    DataStatus status;
                    double data = 0;
                    byte alarm = 0;
                    status = DataStatus.Normal;
                    // before and now share the sample's X and become the top and bottom edges of
                    // the band at that sample.
                    before.X = now.X = xAxis.GetX(i, ref status) + offset.X;
                    channel.GetData(i, ref data, ref status, ref alarm);

                    // 無データと書換禁止データ以外には値を入れる。
                    if (DataStatus.Normal == status
                        || DataStatus.NoRecord == status
                        || DataStatus.NoConnect == status)
                    {
                        int yPos = yAxis.GetY(data, ref status);
                        if (DataStatus.Normal == status)
                        {
                            before.Y = yPos + offset.Y - lineWidth;
                            now.Y = yPos + offset.Y + lineWidth;

                            // とんちを効かせて、画面外にも表示可能に
                            if (before.Y < -8192)
                            {
                                before.Y = -8192;
                            }
                            if (now.Y < -8192)
                            {
                                now.Y = -8192;
                            }
                            if (before.Y > 8191)
                            {
                                before.Y = 8191;
                            }
                            if (now.Y > 8191)
                            {
                                now.Y = 8191;
                            }

                            // Top points are inserted at the front and bottom points appended. The
                            // list then runs along the top edge from newest to oldest and back
                            // along the bottom edge, a closed outline: two samples give [top2,
                            // top1, bottom1, bottom2]. A pair equal to the newest pair is skipped.
                            if (drawPoints.Count == 0
                                || before != drawPoints[0]
                                || now != drawPoints[drawPoints.Count - 1])
                            {
                                drawPoints.Insert(0, before);
                                drawPoints.Add(now);
                            }
                        }
                    }

                    // 異常データ、最大点数到達、最終データでまとめて描画
                    if (DataStatus.Normal != status
                        || drawPoints.Count >= 128
                        || i == end)
                    {
                        // The band is filled and then outlined in the same colour. A flush at 128
                        // points covers 64 samples.
                        if (drawPoints.Count > 1)
                        {
                            DrawIF.FillPolygon(dc, this.ForeColor, drawPoints.ToArray());
                            DrawIF.DrawPolygon(dc, this.ForeColor, drawPoints.ToArray(), 1);
                        }
                        else if (drawPoints.Count == 1)
                        {
                            var point = drawPoints[drawPoints.Count / 2];
                            drawPoints[drawPoints.Count / 2] = new System.Drawing.Point(point.X, point.Y + 1);
                            DrawIF.DrawLine(dc, drawPoints[drawPoints.Count / 2 - 1],
                                drawPoints[drawPoints.Count / 2], this.ForeColor);
                        }

                        // 線をつなげるため両端の点を残す
                        if (drawPoints.Count >= 128)
                        {
                            // The two ends of the list are the newest top and bottom points, so
                            // the next band starts where this one ends.
                            var first = drawPoints[0];
                            var last = drawPoints[drawPoints.Count - 1];
                            drawPoints.Clear();
                            drawPoints.Add(first);
                            drawPoints.Add(last);
                        }
                        else
                        {
                            drawPoints.Clear();
                        }
                    }
                }
            }
            else
            {
                // In column mode the min end moves by the half-width and the max end by the
                // half-width plus one, in directions set by the axis orientation. With a
                // half-width of 2 and axisMin below axisMax, y1 gains 2 and y2 loses 3.
                int down = offset.Y + ((this.yAxis.axisMin < this.yAxis.axisMax) ? lineWidth : -lineWidth);
                int up = offset.Y + ((this.yAxis.axisMin < this.yAxis.axisMax) ? -(lineWidth + 1) : lineWidth + 1);
                DataStatus status = DataStatus.Normal;
                int swidth = this.xAxis.GetVX(start, ref status);
                int ewidth = this.xAxis.GetVX(end, ref status);
                for (int offsetWidth = swidth; offsetWidth <= ewidth; ++offsetWidth)
                {
                    var startDataNo = this.xAxis.GetDataNo(offsetWidth);
                    var endDataNo = this.xAxis.GetDataNo(offsetWidth + 1);
                    double min, max;
                    byte alarm;
                    channel.GetMinMax(startDataNo, endDataNo, out min, out max, out status, out alarm);
                    if (status != DataStatus.Normal)
                    {
                        continue;
                    }
                    int x = this.xAxis.GetX(startDataNo, ref status) + offset.X;
                    if (status != DataStatus.Normal)
                    {
                        continue;
                    }
                    int y1;
                    int y2;
                    this.yAxis.GetY(min, DataStatus.Normal, max, DataStatus.Normal, out y1, out y2, ref status);
                    if (status != DataStatus.Normal)
                    {
                        continue;
                    }
                    y2 = y2 + up;
                    y1 = y1 + down;
                    // The same −8192..8191 clamp as the per-sample band.
                    if (y1 < -8192) y1 = -8192;
                    if (y2 < -8192) y2 = -8192;
                    if (y1 > 8191) y1 = 8191;
                    if (y2 > 8191) y2 = 8191;
                    DrawIF.DrawLine(dc, new System.Drawing.Point(x, y1), new System.Drawing.Point(x, y2), this.ForeColor);
                }
            }
        }
    }
}
