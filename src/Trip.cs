/*
 * Draws a draggable marker for one value on a trend graph's Y axis. The marker is a filled box
 * with a small pointer and the formatted value, placed at the height where the axis maps the
 * stored value. Drawing and hit-testing both go through GetPosition, and they act only when the
 * marker and its axis exist and are on the active side, and the position lies inside the axis
 * rectangle. IsSelected writes the marker's X and Y as a side effect, and MouseMove reads that
 * rectangle back, so a drag depends on an earlier hit-test. A drag runs MouseDown, then MouseMove,
 * which clamps the value to the axis range and redraws the parent TripManager through the back
 * buffer, then MouseUp, which redraws the grandparent TrendGraph and raises ValueChanged.
 */
using System;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

/// <summary>
/// <para>Version：1.00.0202</para>
/// <para>Date：2017/07/13</para>
/// <para>Trip線描画クラス・</para>
/// </summary>
namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// Trip線描画クラス
    /// </summary>
    public class Trip : GraphObj
    {
        /// <summary>
        /// Pointer Y recorded at MouseDown. It is static, so every marker shares it, and MouseMove
        /// measures the drag from the latest press on any marker.
        /// </summary>
        private static int clickPos;

        /// <summary>
        /// Trip値
        /// </summary>
        protected double value;

        /// <summary>
        /// 有効桁
        /// </summary>
        protected int deciPos;

        /// <summary>
        /// 表示書式
        /// </summary>
        protected DigitFormat formatType;

        /// <summary>
        /// 表示書式
        /// </summary>
        protected string format;

        /// <summary>
        /// 所属するY軸
        /// </summary>
        protected YAxis axis;

        /// <summary>
        /// Y軸の左右位置
        /// </summary>
        protected int activeYAxisPosition;

        /// <summary>
        /// May be null; a marker with no axis is neither drawn nor selected, while GetPosition
        /// and MouseMove dereference it.
        /// </summary>
        public YAxis Axis
        {
            get
            {
                return axis;
            }
        }

        /// <summary>
        /// Trip線描画オブジェクト初期化
        /// </summary>
        /// <param name="parent">親グラフィックオブジェクト</param>
        /// <param name="axis">Y軸情報</param>
        /// <param name="color">線色</param>
        /// <param name="value">Trip値</param>
        public Trip(GraphObj parent, YAxis axis, PColor color, double value) :
            base(parent, 0, 0, 0, 0)
        {
            // The base object starts at zero size. Width and Height get real values only when
            // DrawTrip runs, so a hit-test before the first draw uses an empty box.
            this.axis = axis;
            this.BackColor = color;
            this.ForeColor = PColor.White;
            this.value = value;
            // SetDecimalPoint first builds a format from whatever formatType holds. SetFormat then
            // rebuilds it as fixed-point with the stored two digits, so every new marker starts
            // with a two-decimal fixed label.
            this.SetDecimalPoint(2);
            this.SetFormat(DigitFormat.Fixed);
            this.activeYAxisPosition = 0;
        }

        /// <summary>
        /// Trip線を描画します。
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        public override void DrawPrivate(object dc)
        {
            DrawTrip(dc, this.ForeColor);
        }

        /// <summary>
        /// ポインタハンドルチェック処理
        /// </summary>
        /// <param name="point">判定座標</param>
        /// <param name="visible">YES/NO</param>
        /// <param name="enable">YES/NO</param>
        /// <returns>選択されている場合true</returns>
        public override bool IsSelected(System.Drawing.Point point, bool visible, bool enable)
        {
            var ret = false;
            // A marker with no axis, or belonging to the axis on the other side, is never
            // selectable, so only markers of the shown axis can be grabbed.
            if (this.axis != null
                && this.axis.position == activeYAxisPosition)
            {
                System.Drawing.Point pos;
                DataStatus dataStatus;
                GetPosition(out pos, out dataStatus);
                if (DataStatus.Normal == dataStatus)
                {
                    System.Drawing.Point p1 = new System.Drawing.Point(0, 0);
                    GetOrigin(ref p1);
                    pos.X -= p1.X;
                    pos.Y -= p1.Y;
                    // The hit-test stores the position as a side effect, and the base check uses
                    // this updated rectangle. Y is the top edge, half the height above the centre
                    // line: a centre of 120 and a height of 20 give 110.
                    this.X = pos.X;
                    this.Y = pos.Y - this.Height / 2;
                    ret = base.IsSelected(point, visible, enable);
                }
            }
            return ret;
        }

        /// <summary>
        /// ポインタキー押下処理
        /// </summary>
        /// <param name="button">ボタン</param>
        /// <param name="point">押下座標</param>
        public override void MouseDown(MouseButtons button, System.Drawing.Point point, Gesture gesture = null)
        {
            clickPos = point.Y;
            object backDC = this.BackDC();
            object dc = this.DC();
            // Both contexts are saved and restored around the redraw. The manager area is erased
            // and redrawn on the back buffer, this marker is drawn over it with a white outline
            // and label, and the result is flushed to the screen under the manager's clip.
            DrawIF.SaveState(dc);
            DrawIF.SaveState(backDC);
            this.parent.Clip(backDC);
            ((TripManager)this.parent).Erase(backDC);
            ((TripManager)this.parent).Draw(backDC);
            this.DrawStatusB(backDC);
            this.parent.Clip(dc);
            this.parent.Flush(dc, backDC);
            DrawIF.RestoreState(backDC);
            DrawIF.RestoreState(dc);
        }

        /// <summary>
        /// ポインタ移動処理
        /// </summary>
        /// <param name="button">ボタン</param>
        /// <param name="point">押下座標</param>
        public override void MouseMove(MouseButtons button, System.Drawing.Point point, Gesture gesture = null)
        {
            // The marker's top plus half its height is its centre line. The pointer's travel since
            // MouseDown and the parent's top are added before the axis turns the pixel back into a
            // value. For example, top 90, height 20, parent top 40 and a 10-pixel drag down give
            // 90 + 10 + 10 + 40 = 150.
            int y = this.Rect.Top + point.Y - clickPos + this.Height / 2 + this.parent.Rect.Top;
            double new_value = 0;
            double min = this.axis.axisMin;
            double max = this.axis.axisMax;
            this.axis.GetValue(y, ref new_value);
            // The axis bounds may be stored in either order, so they are swapped before clamping.
            // With min 100 and max 0, a value of 120 becomes 100 and −5 becomes 0.
            if (min > max)
            {
                double tmp = min;
                min = max;
                max = tmp;
            }
            if (new_value > max)
            {
                new_value = max;
            }
            if (new_value < min)
            {
                new_value = min;
            }
            // The marker repaints only when the clamped value changed, so dragging past an axis
            // end causes no further redraws.
            if (new_value != this.value)
            {
                this.value = new_value;
                object backDC = this.BackDC();
                object dc = this.DC();
                DrawIF.SaveState(dc);
                DrawIF.SaveState(backDC);
                this.parent.Clip(backDC);
                ((TripManager)this.parent).Erase(backDC);
                ((TripManager)this.parent).Draw(backDC);
                this.DrawStatusB(backDC);
                this.parent.Clip(dc);
                this.parent.Flush(dc, backDC);
                DrawIF.RestoreState(backDC);
                DrawIF.RestoreState(dc);
            }
        }

        /// <summary>
        /// ポインタリリース処理
        /// </summary>
        /// <param name="button">ボタン</param>
        /// <param name="point">押下座標</param>
        public override void MouseUp(MouseButtons button, System.Drawing.Point point, Gesture gesture = null)
        {
            object backDC = this.BackDC();
            object dc = this.DC();
            DrawIF.SaveState(dc);
            DrawIF.SaveState(backDC);
            ((TrendGraph)this.parent.parent).Draw(backDC);
            ((TrendGraph)this.parent.parent).Clip(dc);
            ((TrendGraph)this.parent.parent).Clip(backDC);
            ((TrendGraph)this.parent.parent).Flush(dc, backDC);
            DrawIF.RestoreState(backDC);
            DrawIF.RestoreState(dc);
            // The event is raised on every release, with null arguments, whether or not the value
            // moved.
            if (null != this.ValueChanged)
            {
                this.ValueChanged(this, null);
            }
        }

        /// <summary>
        /// クリップ領域
        /// </summary>
        /// <param name="rect">クリップ領域</param>
        public override void GetClipRect(out System.Drawing.Rectangle rect)
        {
            if (null != this.parent)
            {
                this.parent.GetClipRect(out rect);
                return;
            }
            rect = System.Drawing.Rectangle.Empty;
        }

        /// <summary>
        /// TRIP値を設定します。
        /// </summary>
        /// <param name="value">TRIP値</param>
        public override void SetValue(double value)
        {
            // The value is stored without clamping. A value outside the axis makes GetPosition
            // report Invalid, so the marker is then neither drawn nor selectable.
            this.value = value;
        }

        /// <summary>
        /// TRIP文字列を取得します。
        /// </summary>
        /// <returns>TRIP文字列</returns>
        public override string GetLabel()
        {
            string str = this.value.ToString(this.format);
            ChangeDecimalPoint(ref str);
            if (DigitFormat.Exp == this.formatType)
            {
                ShortenExponentString(ref str);
            }
            return str;
        }

        /// <summary>
        /// TRIP線を描画します。
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        /// <param name="color">描画色</param>
        protected virtual void DrawTrip(object dc, PColor color)
        {
            // Y軸表示中でないなら抜ける
            if (!this.Visible || this.axis == null || !this.axis.Visible)
            {
                return;
            }

            // 現在Y軸の表示位置でないなら抜ける
            if (this.axis.position != this.activeYAxisPosition)
            {
                return;
            }

            System.Drawing.Point pos;
            DataStatus dataStatus;
            this.GetPosition(out pos, out dataStatus);

            // 正常データでないなら抜ける
            if (DataStatus.Normal != dataStatus)
            {
                return;
            }

            // Trip値文字列作成
            string valueStr = this.GetLabel();

            // 幅、高さを設定
            TripManager mgr = this.parent as TripManager;
            // The size is refreshed on every draw: the width follows the TripManager parent and
            // the height is the font size plus YS(8). IsSelected uses these for its hit box and
            // its top-edge offset.
            this.Width = mgr.Width;
            this.Height = this.FontSize + this.YS(8);

            // Trip線、Trip値文字列描画
            DrawLeftTrip(dc,
                pos.X,
                pos.Y,
                Width,
                Height,
                FontSize,
                color,
                GetBackground(),
                valueStr,
                isPrint,
                this.xScale,
                this.yScale);
        }

        /// <summary>
        /// Y軸設定
        /// </summary>
        /// <param name="axis">Y軸情報</param>
        public void SetYAxis(YAxis axis)
        {
            this.axis = axis;
        }

        /// <summary>
        /// Y軸左右位置設定
        /// </summary>
        /// <param name="position">Y軸の左右位置</param>
        public void SetActiveYAxisPosition(int position)
        {
            this.activeYAxisPosition = position;
        }

        /// <summary>
        /// Trip値を取得します
        /// </summary>
        /// <param name="value">Trip値</param>
        public void GetValue(out double value)
        {
            value = this.value;
        }

        /// <summary>
        /// Tripの位置を取得
        /// </summary>
        /// <param name="point">Trip位置</param>
        /// <param name="status">データ状態</param>
        public void GetPosition(out System.Drawing.Point point, out DataStatus status)
        {
            status = DataStatus.Normal;
            point = new System.Drawing.Point(0, 0);
            point.Y = this.axis.GetY(this.value, ref status);
            // The returned status depends only on this range check, with the top included and the
            // bottom excluded: with Top 10 and Bottom 210, a Y of 210 is Invalid and 10 is Normal.
            // Any status set by GetY is replaced here.
            if (point.Y < this.axis.Rect.Top || point.Y >= this.axis.Rect.Bottom)
            {
                status = DataStatus.Invalid;
            }
            else
            {
                status = DataStatus.Normal;
            }

            // The axis-relative Y is shifted by the axis origin. X comes from this object's
            // GetOrigin, called while p still holds the axis origin.
            System.Drawing.Point p = new System.Drawing.Point(0, 0);
            this.axis.GetOrigin(ref p);
            point.Y += p.Y;

            this.GetOrigin(ref p);
            point.X = p.X;
        }

        /// <summary>
        /// 有効桁数の設定
        /// </summary>
        /// <param name="deciPos">有効桁数</param>
        public void SetDecimalPoint(int deciPos)
        {
            this.deciPos = deciPos;
            // Any format other than Fixed uses exponent notation.
            if (DigitFormat.Fixed == this.formatType)
            {
                this.format = MakeFFormatStr(deciPos);
            }
            else
            {
                this.format = MakeEFormatStr(deciPos);
            }
        }

        /// <summary>
        /// 表示フォーマットの設定
        /// </summary>
        /// <param name="format">表示フォーマット</param>
        public override void SetFormat(DigitFormat format)
        {
            // Changing the type rebuilds the format string with the stored digit count, so calls
            // to SetDecimalPoint and SetFormat give the same label in either order.
            this.formatType = format;
            this.SetDecimalPoint(this.deciPos);
        }

        /// <summary>
        /// Trip描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        /// <param name="x">左端座標</param>
        /// <param name="y">垂直座標</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="fontSize">フォントサイズ</param>
        /// <param name="foreground">線色</param>
        /// <param name="background">背景色</param>
        /// <param name="str">表示文字列</param>
        /// <param name="isPrint">印刷フラグ</param>
        /// <param name="xScale">X倍率</param>
        /// <param name="yScale">Y倍率</param>
        public static void DrawLeftTrip(object dc, int x, int y, int width, int height,
            int fontSize,
            PColor foreground, PColor background, string str,
            bool isPrint, double xScale, double yScale)
        {
            // Seven points form a box from x to left, plus a pointer whose tip sits at right on
            // the centre line and whose base spans 2*yScale above and below it. Scaled offsets are
            // truncated to int. With x 0, width 60, y 100, height 20 and scales of 1: right is 59,
            // left is 57, the box runs from 90 to 110, and the pointer goes (57,98), (59,100),
            // (57,102).
            int right = x + width - (int)(1 * xScale);
            int left = x + width - (int)(3 * xScale);
            int leftEdge = x;
            int lineTop = y - height / 2;
            int lineJ3top = y - (int)(2 * yScale);
            int lineMiddle = y;
            int lineJ3Bottom = y + (int)(2 * yScale);
            int lineBottom = y + height / 2;

            System.Drawing.Point[] points = new System.Drawing.Point[7];
            points[0].X = left;
            points[0].Y = lineTop;
            points[1].X = left;
            points[1].Y = lineJ3top;
            points[2].X = right;
            points[2].Y = lineMiddle;
            points[3].X = left;
            points[3].Y = lineJ3Bottom;
            points[4].X = left;
            points[4].Y = lineBottom;
            points[5].X = leftEdge;
            points[5].Y = lineBottom;
            points[6].X = leftEdge;
            points[6].Y = lineTop;

            // The shape is filled with the background colour, then outlined and labelled in the
            // foreground colour. The label is right-aligned in a box shifted 2 left and 1 down.
            DrawIF.FillPolygon(dc, background, points);
            if (!isPrint)
            {
                DrawIF.DrawPolygon(dc, foreground, points, 1);
                DrawIF.DrawMinSuitableText(dc, new System.Drawing.Rectangle(x - 2, y - height / 2 + 1, width, height),
                    fontSize, str, foreground, Alignment.Right);
            }
            else
            {
                DrawIF.DrawPolygon(dc, foreground, points, 1);
                DrawIF.DrawMinSuitableText(dc, new System.Drawing.Rectangle(x - 2, y - height / 2 + 1, width, height), fontSize, str, foreground, Alignment.Right);
            }
        }

        /// <summary>
        /// Trip描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        /// <param name="x">左端座標</param>
        /// <param name="y">垂直座標</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="fontSize">フォントサイズ</param>
        /// <param name="foreground">線色</param>
        /// <param name="background">背景色</param>
        /// <param name="str">表示文字列</param>
        /// <param name="isPrint">印刷フラグ</param>
        /// <param name="xScale">X倍率</param>
        /// <param name="yScale">Y倍率</param>
        public static void DrawRightTrip(object dc, int x, int y, int width, int height,
            int fontSize,
            PColor foreground, PColor background, string str,
            bool isPrint, double xScale, double yScale)
        {
            // This mirrors DrawLeftTrip: the pointer tip is at x, the box starts 3*xScale to its
            // right and ends at rightEdge, 1*xScale short of x + width.
            int right = x;
            int left = x + (int)(3 * xScale);
            int rightEdge = x + width - (int)(1 * xScale);
            int lineTop = y - height / 2;
            int lineJ3top = y - (int)(2 * yScale);
            int lineMiddle = y;
            int lineJ3Bottom = y + (int)(2 * yScale);
            int lineBottom = y + height / 2;

            System.Drawing.Point[] points = new System.Drawing.Point[7];
            points[0].X = left;
            points[0].Y = lineTop;
            points[1].X = left;
            points[1].Y = lineJ3top;
            points[2].X = right;
            points[2].Y = lineMiddle;
            points[3].X = left;
            points[3].Y = lineJ3Bottom;
            points[4].X = left;
            points[4].Y = lineBottom;
            points[5].X = rightEdge;
            points[5].Y = lineBottom;
            points[6].X = rightEdge;
            points[6].Y = lineTop;

            DrawIF.FillPolygon(dc, background, points);
            // labelY is the bottom minus the full height. It equals lineTop for even heights and
            // is one pixel higher for odd ones: with y 100 and height 21, lineBottom is 110,
            // labelY is 89 and lineTop is 90.
            int labelY = lineBottom - height;
            if (!isPrint)
            {
                DrawIF.DrawPolygon(dc, foreground, points, 1);
                DrawIF.DrawText(dc, rightEdge - 1, labelY + 1, fontSize, str, foreground, Alignment.Right);
            }
            else
            {
                DrawIF.DrawPolygon(dc, foreground, points, 1);
                DrawIF.DrawText(dc, rightEdge - 1, labelY + 1, fontSize, str, foreground, Alignment.Right);
            }
        }

        /// <summary>
        /// 前景色でTrip線を描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        protected void DrawStatusA(object dc)
        {
            this.DrawTrip(dc, this.ForeColor);
        }

        /// <summary>
        /// 白色でTrip線を描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        protected void DrawStatusB(object dc)
        {
            // The drag handlers call this to paint the marker being moved, with a white outline
            // and label.
            this.DrawTrip(dc, PColor.White);
        }
    }
}
