/*
 * Paints the plot area of a trend chart, which sits under a TrendGraph inside a WaveForm, and
 * holds the curves (Wave children), an AlarmScreen, a TrendRange, a TrendCursor and several mark
 * managers. A full Draw paints them in a fixed layer order: background and grids, trip lines,
 * alarm, the other visible waves, the active wave on top, range, cursor, mark lines and marks.
 * Horizontal scrolling moves the pixels already in the back buffer and repaints only the uncovered
 * strip through DrawArea. It falls back to a full Draw when the shift is large. SetVSize turns
 * DataNum and the parent's XAxis.DataPerLine into the virtual width and clamps viewPointX to it.
 * Touch gestures are not handled here but are passed on as the public events, which the owner
 * subscribes to.
 */
using System;
using System.Drawing;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Trend;
using MelviRix.Data.Core;

using MelviRix.Platform.Logger;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// A wave is addressed by its index among the Wave children only, as GetChild(no, typeof(Wave))
    /// and GetChildNo(typeof(Wave)) count it. That index is the number used by SetChannel,
    /// SetColor, SetVisible, GetWave and activeWaveNo.
    /// </summary>
    public class TrendScreen : Scroll
    {
        /// <summary>
        /// Index among Wave children of the wave that is drawn last, so it lies over every other
        /// curve. If no wave has this number, the drawing loops find no match and simply draw every
        /// visible wave in reverse child order.
        /// </summary>
        private int activeWaveNo = 0;

        /// <summary>
        /// ZoomIn and ZoomOut are raised once per pinch move, by the sign of the pinch velocity;
        /// AppendMark is raised on a tap gesture.
        /// </summary>
        public EventHandler ZoomIn = null;
        public EventHandler ZoomOut = null;
        public EventHandler AppendMark = null;
        public EventHandler EnterRealtimeMode = null;
        /// <summary>
        /// Raised after every pinch move in the two-argument MouseMove, whatever the velocity.
        /// </summary>
        public EventHandler AxisWheeling = null;
        /// <summary>
        /// Total number of data points. Setting it does not resize anything; SetVSize reads it the
        /// next time it runs, for example from ArrangePrivate.
        /// </summary>
        public long DataNum
        {
            get;
            set;
        }

        public bool showAlarm = true;

        /// <summary>
        /// Index 3 selects 1.0f in pinchScales; MouseDown puts it back there at the start of each
        /// pinch.
        /// </summary>
        private int pinchScaleIndex = 3;
        private float[] pinchScales = { 0.4f, 0.6f, 0.8f, 1.0f, 1.2f, 1.4f, 1.6f, 1.8f };


        private DateTime lastLeftSwipeTime = DateTime.MinValue;

        public TrendScreen(GraphObj parent = null)
            : base(parent)
        {
            // ^ WaveForm の init だけでは DataNum がセットされないため
            this.DataNum = 0;
        }

        #region 表示処理

        /// <summary>
        /// Full repaint of the screen and all its layers. Nothing is drawn when the screen is
        /// hidden or its clip rectangle is empty.
        /// </summary>
        public override void Draw(object dc)
        {
            if (Visible)
            {
                Rectangle clipRect;
                GetClipRect(out clipRect);
                if (!clipRect.IsEmpty)
                {
                    // Saving the state here undoes the clip before the child layers draw, so the
                    // clip covers only the background and grids from DrawPrivate.
                    DrawIF.SaveState(dc);
                    this.Clip(dc, clipRect);
                    this.DrawPrivate(dc);
                    DrawIF.RestoreState(dc);

                    // The alarm comes before the waves so the curves are painted over the alarm
                    // bands.
                    GraphObj alarm = GetChild(typeof(AlarmScreen));
                    if (alarm != null)
                    {
                        alarm.Draw(dc);
                    }

                    Wave activeWave = null;
                    // Walks the children backwards, so lower-numbered waves end up over
                    // higher-numbered ones, and it holds the active wave back until after the
                    // loop. Example: visible waves 0, 1 and 2 with activeWaveNo 1 are drawn in the
                    // order 2, 0, then 1.
                    for (int i = children.Count - 1; i >= 0; i--)
                    {
                        GraphObj child = children[i];
                        if (child is Wave)
                        {
                            Wave wave = child as Wave;
                            if (wave.Visible)
                            {
                                if (wave.GetChildNo(typeof(Wave)) != activeWaveNo)
                                {
                            
                                    wave.Draw(dc);
                                }
                                else
                                {
                                    activeWave = wave;
                                }
                            }
                        }
                    }

                    if (activeWave != null)
                    {
                        activeWave.Draw(dc);
                    }

                    // Range and cursor are painted after the waves so their overlays stay visible
                    // above the data.
                    GraphObj range = GetChild(typeof(TrendRange));
                    if (range.Visible)
                    {
                        range.Draw(dc);
                    }

                    GraphObj cursor = GetChild(typeof(TrendCursor));
                    if (cursor.Visible)
                    {
                        cursor.Draw(dc);
                    }

                    // Mark lines belong to the parent TrendGraph but are drawn here across the
                    // full height of this screen.
                    MarkManager markManager = (parent as TrendGraph).GetChild(typeof(MarkManager)) as MarkManager;
                    Rectangle rect = new Rectangle();
                    GetLocation(ref rect);

                    if (markManager != null)
                    {
                        markManager.DrawMarkLines(dc, rect.Top, rect.Bottom);
                    }

                    {
                        // マークの表示
                        MarkNoteManager mark = GetChild(typeof(MarkNoteManager)) as MarkNoteManager;
                        MarkCursorManager cursorMark = GetChild(typeof(MarkCursorManager)) as MarkCursorManager;

                        mark.Draw(dc);
                        cursorMark.Draw(dc);

                        // The managers from here on are looked up one by one and skipped when this
                        // screen has none of that type.
                        MarkVerticalManager verticalMark = GetChild(typeof(MarkVerticalManager)) as MarkVerticalManager;
                        if (verticalMark != null)
                        {
                            verticalMark.Draw(dc);
                        }

                        MarkChannelManager channelMark = GetChild(typeof(MarkChannelManager)) as MarkChannelManager;
                        if (channelMark != null)
                        {
                            channelMark.Draw(dc);
                        }

                        MarkLVRTManager lvrtMark = GetChild(typeof(MarkLVRTManager)) as MarkLVRTManager;
                        if (lvrtMark != null)
                        {
                            lvrtMark.Draw(dc);
                        }

                        MarkLVRTStatisticsManager lvrtSMark = GetChild(typeof(MarkLVRTStatisticsManager)) as MarkLVRTStatisticsManager;
                        if (lvrtSMark != null)
                        {
                            lvrtSMark.Draw(dc);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Paints the static backdrop: fill, border, X grid, Y grids and trip lines. Waves and
        /// marks are left to the callers.
        /// </summary>
        public override void DrawPrivate(object dc)
        {
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);
            DrawIF.FillRectangle(dc, this.BackColor, rect);

            Rectangle boarder = rect;
            // Growing the rectangle by one pixel on each side puts the border just outside the
            // filled plot area. The border is left out when printing.
            boarder.Inflate(1, 1);

            if (!isPrint)
            {
                DrawIF.DrawShadowedRect(dc, boarder, borderWidth, PColor.Black, PColor.LightGray);
            }

            TrendGraph parent = (TrendGraph)this.parent;

            if (parent.XAxis != null)
            {
                parent.XAxis.DrawGrid(dc, rect.Top, rect.Bottom, this.ForeColor);
            }

            WaveForm waveForm = GetParent(typeof(WaveForm)) as WaveForm;
            ZoneType zone = waveForm.GetYAxisZone();
            int yAxisMax = waveForm.GetYAxisNum();
            int activePos = waveForm.GetActiveYAxisPosition();

            // Only the grid of the axis at the active position is drawn, unless the zone is Auto,
            // in which case every visible axis draws its grid. Example: three visible axes and a
            // non-Auto zone give one grid; the same axes in Auto give three overlapping grids.
            for (int i = 0; i < yAxisMax; i++)
            {
                YAxis yAxis = waveForm.GetYAxis(i);
                if (yAxis.Visible)
                {
                    if (yAxis.position == activePos || zone == ZoneType.Auto)
                    {
                        yAxis.DrawGrid(dc, rect.Left, rect.Right, this.ForeColor);
                    }
                }
            }

            // Trip lines run horizontally from rect.Left to rect.Right, while mark lines run
            // vertically between top and bottom.
            TripManager tripManager = parent.GetChild(typeof(TripManager)) as TripManager;
            if (tripManager != null)
            {
                tripManager.DrawTripLines(dc, rect.Left, rect.Right);
            }

        }

        /// <summary>
        /// Every Wave child is given exactly this screen's rectangle; other children keep their own
        /// layout.
        /// </summary>
        public override void ArrangePrivate()
        {
            foreach (GraphObj child in children)
            {
                if (child is Wave)
                {
                    child.X = this.X;
                    child.Y = this.Y;
                    child.Width = this.Width;
                    child.Height = this.Height;
                }
            }

            // The size is recomputed because the clamp of viewPointX in SetVSize depends on the
            // Width that may just have changed.
            SetVSize();
        }

        /// <summary>
        /// vx is the new absolute viewpoint and dx the shift from the old one. viewPointX is
        /// updated even while hidden, so the next draw starts from the new position.
        /// </summary>
        public override void ScrollX(long vx)
        {
            long dx = vx - viewPointX;
            if (dx != 0)
            {
                viewPointX += dx;
                if (Visible)
                {
                    Object dc = BackDC();
                    // The threshold uses integer division. Example: with Width 400 it is 400/4*3 =
                    // 300. dx = 50 copies the image 50 pixels and repaints the strip at x = 350,
                    // width 50. dx = -50 repaints x = 0, width 50. dx = 300 or more redraws
                    // everything with Draw.
                    if (Math.Abs((int)dx) < Width / 4 * 3)
                    {
                        ScrollCopyX(dc, (int)dx);
                        if (dx > 0)
                        {
                            DrawArea(dc, (int)(Width - dx), (int)dx);
                        }
                        else
                        {
                            DrawArea(dc, 0, -(int)dx);
                        }

                        // The pixel copy shifted the range and cursor along with the data, so both
                        // are erased and painted again at their own positions.
                        EraseDrawRange(dc);
                        EraseDrawCursor(dc);
                    }
                    else
                    {
                        Draw(dc);
                    }
                }
            }
        }
        #endregion

        #region アクション

        /// <summary>
        /// Only plain mouse input with no gesture goes to the base class. A pinch start resets the
        /// scale index, and a tap raises AppendMark.
        /// </summary>
        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (gesture == null)
            {
                base.MouseDown(button, point, gesture);
            }

            if (gesture != null && gesture is PinchGesture)
            {
                pinchScaleIndex = 3;
            }

            if (gesture != null && gesture is TapGesture)
            {
                if (AppendMark != null)
                {
                    AppendMark(this, null);
                }
            }
        }

        /// <summary>
        /// A pinch with positive velocity zooms in and one with negative velocity zooms out. Zero
        /// velocity does nothing and is not passed to the base class either.
        /// </summary>
        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (gesture != null && gesture is PinchGesture)
            {
                PinchGesture pinch = gesture as PinchGesture;

                if (pinch.Velocity > 0)
                {
                    ZoomIn(this, null); // インフレ度をアップ
                    return;
                }
                else if (pinch.Velocity < 0)
                {
                    ZoomOut(this, null); // インフレ度をダウン
                    return;
                }
            }
            else
            {
                base.MouseMove(button, point, gesture);
            }
        }

        /// <summary>
        /// Same pinch handling as the overload above, but AxisWheeling is also raised after each
        /// pinch move, including moves with zero velocity.
        /// </summary>
        public override void MouseMove(Point point, Gesture gesture = null)
        {
            if (gesture != null && gesture is PinchGesture)
            {
                PinchGesture pinch = gesture as PinchGesture;

                if (pinch.Velocity > 0)
                {
                    ZoomIn(this, null); // インフレ度をアップ
                }
                else if (pinch.Velocity < 0)
                {
                    ZoomOut(this, null); // インフレ度をダウン
                }
                
                AxisWheeling?.Invoke(this, null);

            }
            else
            {
                base.MouseMove(point, gesture);
            }
        }
        #endregion

        #region 描画要素（WAVE）

        public void AddTagItem(TrendAxis xAxis, YAxis yAxis)
        {
            // Nothing is stored here; the wave receives this screen as its parent through its
            // constructor. It stays hidden until SetVisible turns it on.
            Wave wave = new Wave(this, xAxis, yAxis);
            wave.Visible = false;
        }

        public void SetChannel(int no, IChannel channel)
        {
            // SetChannel, SetColor and SetVisible ignore a null result for the given number and
            // never trigger a redraw themselves.
            Wave wave = (Wave)GetChild(no, typeof(Wave));
            if (wave != null)
            {
                wave.SetChannel(channel);
            }
        }

        public void SetColor(int no, PColor color)
        {
            Wave wave = (Wave)GetChild(no, typeof(Wave));
            if (wave != null)
            {
                wave.ForeColor = color;
            }
        }

        public void SetVisible(int no, bool visible)
        {
            Wave wave = (Wave)GetChild(no, typeof(Wave));
            if (wave != null)
            {
                wave.Visible = visible;
            }
        }
        #endregion

        #region 描画要素（トレンド固有）

        /// <summary>
        /// Repaints the vertical strip that starts x pixels from this screen's left edge and is
        /// width pixels wide, clipped so nothing outside the strip changes. This is how ScrollX
        /// fills the area left uncovered by ScrollCopyX.
        /// </summary>
        public void DrawArea(Object dc, int x, int width)
        {
            if (!Rect.IsEmpty)
            {
                WaveForm waveForm = GetParent(typeof(WaveForm)) as WaveForm;
                TrendGraph parent = this.parent as TrendGraph;
                ZoneType zone = waveForm.GetYAxisZone();
                XAxis xAxis = parent.XAxis;

                DrawIF.SaveState(dc);
                ClipArea(dc, x, width);

                Rectangle rect = new Rectangle();
                GetLocation(ref rect);
                // The fill is limited to the strip, while grids and trip lines are drawn at full
                // extent and trimmed by the clip set just before.
                rect.X += x;
                rect.Width = width;

                DrawIF.FillRectangle(dc, this.BackColor, rect);

                if (xAxis != null)
                {
                    xAxis.DrawGrid(dc, rect.Top, rect.Bottom, this.ForeColor);
                }

                int yAxisMax = waveForm.GetYAxisNum();
                int activePos = waveForm.GetActiveYAxisPosition();

                for (int i = 0; i < yAxisMax; i++)
                {
                    YAxis yAxis = waveForm.GetYAxis(i);
                    if (yAxis.Visible)
                    {
                        if (yAxis.position == activePos || zone == ZoneType.Auto)
                        {
                            yAxis.DrawGrid(dc, rect.Left, rect.Right, this.ForeColor);
                        }
                    }
                }

                TripManager tripManager = parent.GetChild(typeof(TripManager)) as TripManager;
                if (tripManager != null)
                {
                    tripManager.DrawTripLines(dc, rect.Left, rect.Right);
                }

                if (children != null)
                {
                    long vstart = 0, vend = 0;
                    long vx, vy;
                    // The strip's left edge is turned into a virtual pixel position, and the X
                    // axis maps the virtual range vx to vx+width-1 onto data numbers. Without an X
                    // axis, both vstart and vend stay 0.
                    RtoV(x, 0, out vx, out vy);

                    if (xAxis != null)
                    {
                        xAxis.GetDrawArea((int)vx, (int)(vx + width - 1), out vstart, out vend);
                    }

                    DrawAlarmAndData(dc, vstart, vend);
                }

                // Mark lines and every mark are redrawn whole; the clip keeps the result inside
                // the strip.
                MarkManager markManager = parent.GetChild(typeof(MarkManager)) as MarkManager;
                if (markManager != null)
                {
                    markManager.DrawMarkLines(dc, rect.Top, rect.Bottom);
                }

                {
                    // マークの表示
                    MarkNoteManager mark = GetChild(typeof(MarkNoteManager)) as MarkNoteManager;
                    if (mark != null)
                    {
                        mark.Draw(dc);
                    }

                    MarkCursorManager cursor = GetChild(typeof(MarkCursorManager)) as MarkCursorManager;
                    if (cursor != null)
                    {
                        cursor.Draw(dc);
                    }

                    MarkVerticalManager verticalMark = GetChild(typeof(MarkVerticalManager)) as MarkVerticalManager;
                    if (verticalMark != null)
                    {
                        verticalMark.Draw(dc);
                    }

                    MarkChannelManager channelMark = GetChild(typeof(MarkChannelManager)) as MarkChannelManager;
                    if (channelMark != null)
                    {
                        channelMark.Draw(dc);
                    }

                    MarkLVRTManager lvrtMark = GetChild(typeof(MarkLVRTManager)) as MarkLVRTManager;
                    if (lvrtMark != null)
                    {
                        lvrtMark.Draw(dc);
                    }

                    MarkLVRTStatisticsManager lvrtStatisticsMark = GetChild(typeof(MarkLVRTStatisticsManager)) as MarkLVRTStatisticsManager;
                    if (lvrtStatisticsMark != null)
                    {
                        lvrtStatisticsMark.Draw(dc);
                    }

                }

                DrawIF.RestoreState(dc);
            }
        }

        /// <summary>
        /// Works only when the parent is a TrendGraph; otherwise the virtual size is left
        /// unchanged.
        /// </summary>
        public override void SetVSize()
        {
            if (this.parent != null && this.parent is TrendGraph)
            {
                int dataPerLine = ((TrendGraph)this.parent).XAxis.DataPerLine;

                if (this.DataNum > 0)
                {
                    // A positive dataPerLine packs that many points into one pixel column, rounded
                    // up. Example: DataNum 1000 with dataPerLine 3 gives (1000+2)/3 = 334.
                    if (dataPerLine > 0)
                    {
                        vsizeX = (this.DataNum + dataPerLine - 1) / dataPerLine;
                    }
                    else
                    {
                        // A zero or negative dataPerLine spreads each gap between points over
                        // -dataPerLine pixels. Example: DataNum 1000 with dataPerLine -4 gives
                        // 999*4+1 = 3997. With dataPerLine 0 the width is always 1.
                        vsizeX = (this.DataNum - 1) * (-dataPerLine) + 1;
                    }
                }
                else
                {
                    vsizeX = 0;
                }

                // The two clamps must run in this order. When the data is narrower than the
                // screen, for example vsizeX 334 and Width 400, the first clamp gives -66 and the
                // second lifts it to 0.
                if (this.viewPointX > vsizeX - this.Width)
                {
                    viewPointX = vsizeX - this.Width;
                }

                if (this.viewPointX < 0)
                {
                    viewPointX = 0;
                }

                // The virtual height equals the visible height, so there is never vertical
                // scrolling.
                vsizeY = this.Height;
            }
        }

        public Wave GetActiveWave()
        {
            return GetChild(activeWaveNo, typeof(Wave)) as Wave;
        }

        /// <summary>
        /// Changes only the stacking order; it takes effect at the next Draw or DrawArea.
        /// </summary>
        public void SetActiveNo(int waveNo)
        {
            this.activeWaveNo = waveNo;
        }

        public int GetActiveNo()
        {
            return activeWaveNo;
        }

        public Wave GetWave(int no)
        {
            return GetChild(no, typeof(Wave)) as Wave;
        }

        /// <summary>
        /// Applies the width to every Wave child, hidden ones included, with no redraw.
        /// </summary>
        public void SetLineWidth(int lineWidth)
        {
            for (int i = 0; i < children.Count; i++)
            {
                GraphObj child = children[i];

                if (child is Wave)
                {
                    ((Wave)child).SetLineWidth(lineWidth);
                }
            }
        }
        #endregion

        #region 描画要素（マーク）

        /// <summary>
        /// Each Append and Delete pair below forwards to the manager of that mark type if this
        /// screen has one. start and end are passed on unchanged, and nothing is redrawn.
        /// </summary>
        public void AppendMarkNote(MarkData mark)
        {
            MarkNoteManager markMng = GetChild(typeof(MarkNoteManager)) as MarkNoteManager;
            if (markMng != null)
            {
                markMng.AppendMark(mark);
            }
        }

        public void DeleteMarkNote(long start, long end)
        {
            MarkNoteManager markMng = GetChild(typeof(MarkNoteManager)) as MarkNoteManager;
            if (markMng != null)
            {
                markMng.DeleteMark(start, end);
            }
        }

        public void AppendMarkCursor(MarkData mark)
        {
            MarkCursorManager markMng = GetChild(typeof(MarkCursorManager)) as MarkCursorManager;
            if (markMng != null)
            {
                markMng.AppendMark(mark);
            }
        }

        public void DeleteMarkCursor(long start, long end)
        {
            MarkCursorManager markMng = GetChild(typeof(MarkCursorManager)) as MarkCursorManager;
            if (markMng != null)
            {
                markMng.DeleteMark(start, end);
            }
        }

        public void AppendMarkVertical(MarkData mark)
        {
            MarkVerticalManager markMng = GetChild(typeof(MarkVerticalManager)) as MarkVerticalManager;
            if (markMng != null)
            {
                markMng.AppendMark(mark);
            }
        }

        public void DeleteMarkVertical(long start, long end)
        {
            MarkVerticalManager markMng = GetChild(typeof(MarkVerticalManager)) as MarkVerticalManager;
            if (markMng != null)
            {
                markMng.DeleteMark(start, end);
            }
        }

        public void AppendMarkChannel(MarkData mark)
        {
            MarkChannelManager markMng = GetChild(typeof(MarkChannelManager)) as MarkChannelManager;
            if (markMng != null)
            {
                markMng.AppendMark(mark);
            }
        }

        public void DeleteMarkChannel(long start, long end)
        {
            MarkChannelManager markMng = GetChild(typeof(MarkChannelManager)) as MarkChannelManager;
            if (markMng != null)
            {
                markMng.DeleteMark(start, end);
            }
        }

        public void AppendMarkLVRT(MarkData mark)
        {
            MarkLVRTManager markMng = GetChild(typeof(MarkLVRTManager)) as MarkLVRTManager;
            if (markMng != null)
            {
                markMng.AppendMark(mark);
            }
        }

        public void DeleteMarkLVRT(long start, long end)
        {
            MarkLVRTManager markMng = GetChild(typeof(MarkLVRTManager)) as MarkLVRTManager;
            if (markMng != null)
            {
                markMng.DeleteMark(start, end);
            }
        }


        public void AppendMarkLVRTStatistics(MarkData mark)
        {
            MarkLVRTStatisticsManager markMng = GetChild(typeof(MarkLVRTStatisticsManager)) as MarkLVRTStatisticsManager;
            if (markMng != null)
            {
                markMng.AppendMark(mark);
            }
        }

        public void DeleteMarkLVRTStatistics(long start, long end)
        {
            MarkLVRTStatisticsManager markMng = GetChild(typeof(MarkLVRTStatisticsManager)) as MarkLVRTStatisticsManager;
            if (markMng != null)
            {
                markMng.DeleteMark(start, end);
            }
        }

        public void DeleteMark(MarkBase mark)
        {
            // Dispatch goes by the runtime type and the first matching branch wins. A null mark,
            // or a mark of none of these types, does nothing.
            if (mark is MarkNote)
            {
                (GetChild(typeof(MarkNoteManager)) as MarkNoteManager)?.DeleteMark(mark as MarkNote);
            }
            else if (mark is MarkCursor)
            {
                (GetChild(typeof(MarkCursorManager)) as MarkCursorManager)?.DeleteMark(mark as MarkCursor);
            }
            else if (mark is MarkVertical)
            {
                (GetChild(typeof(MarkVerticalManager)) as MarkVerticalManager)?.DeleteMark(mark as MarkVertical);
            }
            else if (mark is MarkChannel)
            {
                (GetChild(typeof(MarkChannelManager)) as MarkChannelManager)?.DeleteMark(mark as MarkChannel);
            }
            else if (mark is MarkLVRT)
            {
                (GetChild(typeof(MarkLVRTManager)) as MarkLVRTManager)?.DeleteMark(mark as MarkLVRT);
            }
            else if (mark is MarkLVRTStatistics)
            {
                (GetChild(typeof(MarkLVRTStatisticsManager)) as MarkLVRTStatisticsManager)?.DeleteMark(mark as MarkLVRTStatistics);
            }
        }

        /// <summary>
        /// True when viewPointX plus the axis origin position is odd. Example: 10 + 3 = 13 gives
        /// true. The bit test also gives true for negative odd sums, since -3 &amp; 1 is 1.
        /// </summary>
        public bool IsReverse()
        {
            TrendAxis xAxis = (parent as TrendGraph).XAxis;
            return ((viewPointX + xAxis.GetOriginPos()) & 0x1L) == 1L;
        }
        // 指定範囲のデータを描画する。
        // start,end : データ番号
        public void DrawRangeData(Object dc, long start, long end)
        {
            // No clip or background fill is applied here, so the range is painted over whatever is
            // already on the device. The marks are then redrawn on top.
            DrawAlarmAndData(dc, start, end);

            Rectangle rect = new Rectangle();
            GetLocation(ref rect);
            MarkManager markManager = (parent as TrendGraph).GetChild(typeof(MarkManager)) as MarkManager;
            if (markManager != null)
            {
                markManager.DrawMarkLines(dc, rect.Top, rect.Bottom);
            }

            {
                // マークの表示
                MarkNoteManager mark = GetChild(typeof(MarkNoteManager)) as MarkNoteManager;
                if (mark != null)
                {
                    mark.Draw(dc);
                }

                MarkCursorManager cursor = GetChild(typeof(MarkCursorManager)) as MarkCursorManager;
                if (cursor != null)
                {
                    cursor.Draw(dc);
                }

                MarkVerticalManager verticalMark = GetChild(typeof(MarkVerticalManager)) as MarkVerticalManager;
                if (verticalMark != null)
                {
                    verticalMark.Draw(dc);
                }

                MarkChannelManager channelMark = GetChild(typeof(MarkChannelManager)) as MarkChannelManager;
                if (channelMark != null)
                {
                    channelMark.Draw(dc);
                }

                MarkLVRTManager lvrtMark = GetChild(typeof(MarkLVRTManager)) as MarkLVRTManager;
                if (lvrtMark != null)
                {
                    lvrtMark.Draw(dc);
                }

                MarkLVRTStatisticsManager lvrtStatisticsMark = GetChild(typeof(MarkLVRTStatisticsManager)) as MarkLVRTStatisticsManager;
                if (lvrtStatisticsMark != null)
                {
                    lvrtStatisticsMark.Draw(dc);
                }
            }
        }

        /// <summary>
        /// Draws the same layers as Draw, but through DrawPrivate with the start..end data range.
        /// The alarm comes first and the active wave last, so the stacking order matches a full
        /// repaint.
        /// </summary>
        public void DrawAlarmAndData(Object dc, long start, long end)
        {
            {
                AlarmScreen alarm = (AlarmScreen)GetChild(typeof(AlarmScreen));
                if (alarm.Visible)
                {
                    alarm.DrawPrivate(dc, start, end);
                }
            }

            Wave activeWave = null;
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GraphObj child = children[i];
                if (child is Wave)
                {
                    Wave wave = child as Wave;
                    if (wave.Visible)
                    {
                        if (wave.GetChildNo(typeof(Wave)) != activeWaveNo)
                        {
                            wave.DrawPrivate(dc, start, end);
                        }
                        else
                        {
                            activeWave = wave;
                        }
                    }
                }
            }

            if (activeWave != null)
            {
                activeWave.DrawPrivate(dc, start, end);
            }
        }

        // カーソル等
        public void EraseDrawCursor(Object dc)
        {
            // Erase then Draw refreshes the overlay in place. DrawCursor and DrawRange only paint
            // over what is already there.
            GraphObj child = GetChild(typeof(TrendCursor));
            if (child != null)
            {
                child.Erase(dc);
                child.Draw(dc);
            }
        }

        public void EraseDrawRange(Object dc)
        {
            GraphObj child = GetChild(typeof(TrendRange));
            if (child != null)
            {
                child.Erase(dc);
                child.Draw(dc);
            }
        }

        public void DrawCursor(Object dc)
        {
            GraphObj child = GetChild(typeof(TrendCursor));
            if (child != null)
            {
                child.Draw(dc);
            }
        }

        public void DrawRange(Object dc)
        {
            GraphObj child = GetChild(typeof(TrendRange));
            if (child != null)
            {
                child.Draw(dc);
            }
        }
        #endregion

        #region 描画領域操作

        /// <summary>
        /// Shifts the current image sideways by mx pixels inside the back buffer, leaving a strip
        /// for DrawArea to fill.
        /// </summary>
        public void ScrollCopyX(Object dc, int mx)
        {
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);

            DrawIF.SaveState(dc);
            this.Clip(dc);

            // A negative mx moves the whole image right by -mx pixels, and the clip drops whatever
            // would pass the right edge. Example: mx = -50 places the copy at rect.Left+50.
            if (mx < 0)
            {
                mx = -mx;
                CopyBackDC(rect.Left + mx, rect.Top, rect);
            }
            else
            {
                // A positive mx takes the part from rect.Left+mx onward and places it at
                // rect.Left. Example: with Width 400 and mx 50, the 350 pixels starting at Left+50
                // move to Left.
                CopyBackDC(rect.Left, rect.Top, new Rectangle(rect.Left + mx, rect.Top, this.Width - mx, this.Height));
            }

            DrawIF.RestoreState(dc);
        }

        /// <summary>
        /// Clips drawing to the strip x..x+width, measured from this screen's left edge and clamped
        /// to its rectangle.
        /// </summary>
        public void ClipArea(Object dc, int x, int width)
        {
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);

            int left = rect.Left, right = rect.Right;

            rect.X = rect.X + x;
            rect.Width = width;

            // Example: with the screen at Left 10 and Right 410, x = 380 and width 50 give X 390
            // and Right 440, which is cut to width 20. A strip lying wholly past the right edge
            // collapses to zero width there.
            if (rect.Left < left) rect.X = left;
            if (rect.Left > right) rect.X = right;
            if (rect.Right < left) rect.Width = left - rect.X;
            if (rect.Right > right) rect.Width = right - rect.X;

            Clip(dc, rect);
        }
        #endregion
    }
}
