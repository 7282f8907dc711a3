/*
 * Groups a trend graph's trip markers, four per waveform, and applies settings, the active axis
 * side and drawing to them as a set. Marker k (A to D as 0 to 3) of waveform n is fetched as child
 * n*4+k. GetTripWaveInfo turns a marker's position among the Trip children back into that pair.
 * DrawTripLines paints a one-pixel horizontal line across the data area for each marker that
 * passes the same visibility, axis and side filters that Trip itself uses, and IsTripVisible
 * reports whether any marker passes them. The active side set here is pushed into every Trip
 * child.
 */
using MelviRix.Graph.Core;
using MelviRix.Data.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

/// <summary>
/// <para>Version：1.00.0202</para>
/// <para>Date：2017/07/13</para>
/// <para>TRIP線管理クラス・</para>
/// </summary>
namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// Trip線管理クラス
    /// </summary>
    public class TripManager : GraphGroup
    {
        /// <summary>
        /// TRIP線描画幅
        /// </summary>
        private int lineWidth;

        /// <summary>
        /// Y軸の左右位置
        /// </summary>
        private int activeYAxisPosition;

        /// <summary>
        /// TRIP線管理オブジェクト初期化
        /// </summary>
        /// <param name="parent">親グラフィックオブジェクト</param>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="width">描画幅</param>
        /// <param name="height">描画高さ</param>
        /// <param name="lineWidth">TRIP線描画幅</param>
        public TripManager(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0, int lineWidth = 1) :
            base(parent, x, y, width, height, 1, FillMode.MapRatio)
        {
            this.lineWidth = lineWidth;
            this.activeYAxisPosition = 0;
        }

        /// <summary>
        /// オブジェクトの描画を行う
        /// </summary>
        /// <param name="dc">描画コンテキスト</param>
        public override void Draw(object dc)
        {
            // Drawing is skipped while the group's left or top edge is negative.
            if (this.Rect.Left < 0 || this.Rect.Top < 0)
            {
                return;
            }

            base.Draw(dc);
        }

        /// <summary>
        /// 固有描画処理
        /// </summary>
        /// <param name="dc">描画コンテキスト</param>
        public override void DrawPrivate(object dc)
        {
        }

        /// <summary>
        /// 消去描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        public override void Erase(object dc)
        {
            System.Drawing.Rectangle rect = System.Drawing.Rectangle.Empty;
            // An empty rectangle returns before any state is saved, so every SaveState here is
            // matched by a RestoreState. Otherwise the group's location is filled with its
            // background under its own clip.
            if (this.Rect.IsEmpty)
            {
                return;
            }
            DrawIF.SaveState(dc);
            this.Clip(dc);
            this.GetLocation(ref rect);
            DrawIF.FillRectangle(dc, this.GetBackground(), rect);
            DrawIF.RestoreState(dc);
        }

        /// <summary>
        /// 設定を更新する。
        /// </summary>
        public void UpdateSetting(int no, bool[] uses, double[] tripValues, ColorValue[] tripColors)
        {
            // Each array is read at indexes 0 to 3 for markers A to D, so all three need at least
            // four entries. Unlike the SetTrip methods, this does not check for null, so all four
            // markers of waveform no must exist. Digit counts and formats are left unchanged.
            var tripA = GetTripA(no);
            tripA.Visible = uses[0];
            tripA.SetValue(tripValues[0]);
            tripA.BackColor = new PColor(tripColors[0].R, tripColors[0].G, tripColors[0].B);

            var tripB = GetTripB(no);
            tripB.Visible = uses[1];
            tripB.SetValue(tripValues[1]);
            tripB.BackColor = new PColor(tripColors[1].R, tripColors[1].G, tripColors[1].B);

            var tripC = GetTripC(no);
            tripC.Visible = uses[2];
            tripC.SetValue(tripValues[2]);
            tripC.BackColor = new PColor(tripColors[2].R, tripColors[2].G, tripColors[2].B);

            var tripD = GetTripD(no);
            tripD.Visible = uses[3];
            tripD.SetValue(tripValues[3]);
            tripD.BackColor = new PColor(tripColors[3].R, tripColors[3].G, tripColors[3].B);
        }

        /// <summary>
        /// Trip線描画
        /// </summary>
        /// <param name="dc">描画デバイス</param>
        /// <param name="start">波形データ横軸の開始</param>
        /// <param name="end">波形データ横軸の終了</param>
        public void DrawTripLines(object dc, int start, int end)
        {
            if (null == this.children)
            {
                return;
            }
            // The trend graph's scroll object supplies the background colour and the reverse flag
            // for the halftone. The parent must be a TrendGraph and the scroll object a
            // TrendScreen.
            TrendScreen trendScreen = ((TrendGraph)this.parent).scroll as TrendScreen;
            foreach (GraphObj child in this.children)
            {
                if (!(child is Trip))
                {
                    continue;
                }
                var tripLine = child as Trip;
                if (!tripLine.Visible)
                {
                    continue;
                }
                // A hidden axis hides its markers' lines, as it does the markers themselves in
                // Trip.DrawTrip.
                if (null != tripLine.Axis && !tripLine.Axis.Visible)
                {
                    continue;
                }
                // As in IsSelected, a line without an axis is skipped.
                if (null == tripLine.Axis || tripLine.Axis.position != this.activeYAxisPosition)
                {
                    continue;
                }
                System.Drawing.Point pos;
                DataStatus status;
                tripLine.GetPosition(out pos, out status);
                if (DataStatus.Normal != status)
                {
                    continue;
                }
                // The strip is one pixel high and runs from start to end inclusive, so start 10
                // and end 20 give a width of 11. It is filled as a halftone of the marker colour
                // and the screen background.
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(start, pos.Y, end - start + 1, 1);
                var reverse = trendScreen.IsReverse();
                DrawIF.FillHalftoneRectangle(dc, rect, tripLine.BackColor, trendScreen.BackColor, reverse);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripA(int no, bool draw, int decimalPoint, double value)
        {
            // A missing marker is ignored. The value is stored without clamping to the axis range.
            Trip tripLine = this.GetTripA(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripB(int no, bool draw, int decimalPoint, double value)
        {
            // Same as SetTripA, for marker B at child no*4+1.
            Trip tripLine = this.GetTripB(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripC(int no, bool draw, int decimalPoint, double value)
        {
            Trip tripLine = this.GetTripC(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripD(int no, bool draw, int decimalPoint, double value)
        {
            Trip tripLine = this.GetTripD(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="format">表示書式</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripA(int no, bool draw, DigitFormat format, int decimalPoint, double value)
        {
            // The digits are set before the format, and SetFormat rebuilds the label format with
            // them, so the label uses both new settings.
            Trip tripLine = this.GetTripA(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
                tripLine.SetFormat(format);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="format">表示書式</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripB(int no, bool draw, DigitFormat format, int decimalPoint, double value)
        {
            Trip tripLine = this.GetTripB(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
                tripLine.SetFormat(format);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="format">表示書式</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripC(int no, bool draw, DigitFormat format, int decimalPoint, double value)
        {
            Trip tripLine = this.GetTripC(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
                tripLine.SetFormat(format);
            }
        }

        /// <summary>
        /// Trip線設定
        /// </summary>
        /// <param name="no">波形番号</param>
        /// <param name="draw">描画フラグ</param>
        /// <param name="format">表示書式</param>
        /// <param name="decimalPoint">有効桁数</param>
        /// <param name="value">Trip位置</param>
        public void SetTripD(int no, bool draw, DigitFormat format, int decimalPoint, double value)
        {
            Trip tripLine = this.GetTripD(no);
            if (null != tripLine)
            {
                tripLine.Visible = draw;
                tripLine.SetDecimalPoint(decimalPoint);
                tripLine.SetValue(value);
                tripLine.SetFormat(format);
            }
        }

        /// <summary>
        /// Trip線取得
        /// </summary>
        /// <param name="no">波形番号</param>
        public Trip GetTripA(int no)
        {
            // Marker A of waveform no is Trip child no*4: waveform 2 gives 8, and its markers B to
            // D follow at 9, 10 and 11.
            return this.GetChild(no * 4, typeof(Trip)) as Trip;
        }

        /// <summary>
        /// Trip線取得
        /// </summary>
        /// <param name="no">波形番号</param>
        public Trip GetTripB(int no)
        {
            return this.GetChild(no * 4 + 1, typeof(Trip)) as Trip;
        }

        /// <summary>
        /// Trip線取得
        /// </summary>
        /// <param name="no">波形番号</param>
        public Trip GetTripC(int no)
        {
            return this.GetChild(no * 4 + 2, typeof(Trip)) as Trip;
        }

        /// <summary>
        /// Trip線取得
        /// </summary>
        /// <param name="no">波形番号</param>
        public Trip GetTripD(int no)
        {
            return this.GetChild(no * 4 + 3, typeof(Trip)) as Trip;
        }

        /// <summary>
        /// Trip線描画幅設定
        /// </summary>
        /// <param name="lineWidth">描画幅</param>
        public void SetLineWidth(int lineWidth)
        {
            this.lineWidth = lineWidth;
        }

        /// <summary>
        /// Y軸左右位置設定
        /// </summary>
        /// <param name="position">Y軸の左右位置</param>
        public void SetActiveYAxisPosition(int position)
        {
            // Each Trip child gets the same side, so its own draw and hit-test filters agree with
            // DrawTripLines and IsTripVisible. This loop has no null check on children, so the
            // child list must exist when this is called.
            this.activeYAxisPosition = position;
            foreach (var child in children)
            {
                if (child is Trip)
                {
                    (child as Trip).SetActiveYAxisPosition(position);
                }
            }
        }

        /// <summary>
        /// 表示中のTrip線があるか確認
        /// </summary>
        /// <returns>表示中のTrip線がある場合true</returns>
        public bool IsTripVisible()
        {
            bool ret = false;
            if (null == this.children)
            {
                return ret;
            }
            // The loop stops at the first marker that is visible, has a visible axis and is on the
            // active side. A null or empty child list gives false.
            for (int i = 0; i < this.children.Count && false == ret; i++)
            {
                var child = this.children[i];
                if (!(child is Trip))
                {
                    continue;
                }
                var tripLine = child as Trip;
                if (tripLine.Visible
                    && null != tripLine.Axis
                    && tripLine.Axis.Visible
                    && tripLine.Axis.position == this.activeYAxisPosition)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Tripの波形番号とTrip番号を取得する
        /// </summary>
        /// <param name="trip">対象のTrip</param>
        /// <param name="waveNo">波形番号</param>
        /// <param name="tripNo">Trip番号</param>
        public void GetTripWaveInfo(Trip trip,out int waveNo,out int tripNo)
        {
            // Only Trip children before the match are counted, so other child types do not shift
            // the numbering.
            int index = 0;
            for (int i = 0; i < this.children.Count; i++)
            {
                var child = this.children[i];
                if (child is Trip)
                {
                    if (trip == child)
                    {
                        break;
                    }
                    index++;
                }
            }
            // Index 6 gives waveform 1, marker 2 (C). If trip is not a child, index ends at the
            // number of Trip children, so with eight markers the result is waveform 2, marker 0.
            waveNo = index / 4;
            tripNo = index % 4;
        }
    }
}
