/*
 * Hosts a scrolling trend view whose children are a trend screen, time axis, indicator column,
 * trip manager, mark strip and horizontal scrollbar, and keeps them in step with an IDataProvider.
 * Setup binds the provider and resets the axis and screen. UpdateData and UpdateDataFlush then
 * compare the provider's NextNo with nextDataNo and act only when new data has arrived;
 * UpdateDataFlush also redraws into the back buffer and flushes. The dataPerLine setting drives
 * every conversion between data numbers and horizontal scroll positions. Cursor and view-start
 * requests are clamped to the scrollbar range before ScrollX, and mark calls are forwarded to
 * MarkManager or TrendScreen.
 */
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System;
using System.Drawing;

namespace MelviRix.Graph.Trend
{
    public class TrendGraph : ScrollManager
    {
        /// <summary>
        /// Stays null until Setup runs. UpdateData checks it for null, but UpdateDataFlush reads it
        /// directly, so Setup must be called before UpdateDataFlush.
        /// </summary>
        protected IDataProvider dataProvider;
        /// <summary>
        /// Holds the provider's NextNo as of the last processed update, so an update is drawn only
        /// when the provider's NextNo is greater. Setup resets it to 0, which makes the next update
        /// treat all provider data as new.
        /// </summary>
        protected long nextDataNo = 0;

        /// <summary>
        /// Looks the child up by type on every access and returns null when there is no TrendAxis
        /// child.
        /// </summary>
        public TrendAxis XAxis { get { return GetChild(typeof(TrendAxis)) as TrendAxis; } }

        /// <summary>
        /// UpdateCursor raises this with null event args, and only when it actually changed the
        /// scroll position.
        /// </summary>
        public EventHandler scrollChanged;
        /// <summary>
        /// A positive value means that many data share one scroll unit. A negative value means each
        /// datum spans -dataPerLine scroll units. A value of 0 would divide by zero in the
        /// positive-branch conversions below.
        /// </summary>
        int dataPerLine = 1;
        /// <summary>
        /// UpdateDataFlush raises this on every update that brings new data while the virtual width
        /// exceeds the screen width, not just the first time that happens.
        /// </summary>
        public EventHandler dataOutOfView;

        public TrendGraph(GraphObj parent) : base(parent, 0, 0, 0, 0, 1, 16) // THEME
        {
        }
        /// <summary>
        /// Fills this object's whole rectangle with BackColor, then frames the scroll area with a
        /// shadowed rectangle in shade colours derived from the background.
        /// </summary>
        public override void DrawPrivate(object dc)
        {
            Rectangle rect = Rectangle.Empty;
            GetLocation(ref rect);
            DrawIF.FillRectangle(dc, BackColor, rect);

            if (IsValid(scroll))
            {
                scroll.GetLocation(ref rect);
                // Growing the rectangle by one pixel on each side puts the frame around the scroll
                // area instead of on its edge pixels.
                rect.Inflate(1, 1);
                PColor col1 = default(PColor), col2 = default(PColor);
                GetShadeColor(GetBackground(), out col1, out col2);
                DrawIF.DrawShadowedRect(dc, rect, borderWidth, col2, col1);
            }
        }
        /// <summary>
        /// The base arrangement runs first so the scrollbar height is known. The plot rectangle
        /// then gets a cursorW column on the left only when the trip manager is visible, an
        /// indicatorW column on the right always, a markH strip at the top only when marks are
        /// visible, and axisH at the bottom. Example, assuming XS and YS return their argument:
        /// Width 800, Height 400, scrollbar 20, FontSize 12, both optional parts visible gives X
        /// 50, width 740, Y 30, axisH 45, height 305.
        /// </summary>
        public override void ArrangePrivate()
        {
            int borderW = XS(5), indicatorW = XS(10), cursorW = XS(50), markH = YS(30);
            base.ArrangePrivate();

            // This is the height left for the plot, axis and marks once the horizontal scrollbar
            // is taken off.
            int scrollH = Height;
            if (hScrollbar != null)
            {
                scrollH -= hScrollbar.Height;
            }

            TrendAxis axis = GetChild(typeof(TrendAxis)) as TrendAxis;
            IndicatorGroup indication = GetChild(typeof(IndicatorGroup)) as IndicatorGroup;
            TripManager tripManager = GetChild(typeof(TripManager)) as TripManager;
            MarkManager markManager = GetChild(typeof(MarkManager)) as MarkManager;
            // calculate size for all components
            if (scroll != null && axis != null)
            {
                // Provides two text heights plus padding and the border width, enough for the axis
                // labels.
                int axisH = borderW + XS((FontSize * 2) + 16);

                Rectangle scrollTrendRect = Rectangle.Empty;
                // This branch checks only scroll and axis for null. The TripManager, MarkManager
                // and IndicatorGroup children must also exist, because they are dereferenced
                // without a check.
                if(tripManager.Visible)
                {
                    scrollTrendRect.X = cursorW;
                    scrollTrendRect.Width = Width - cursorW - indicatorW;
                }
                else
                {
                    scrollTrendRect.X = 0;
                    scrollTrendRect.Width = Width - indicatorW;
                }
                if(markManager.Visible)
                {
                    scrollTrendRect.Y = markH;
                    scrollTrendRect.Height = scrollH - markH - axisH;
                }
                else
                {
                    scrollTrendRect.Y = 0;
                    scrollTrendRect.Height = scrollH - axisH;
                }

                axis.X = scrollTrendRect.Left;
                // The axis sits directly on top of the scrollbar whatever the mark strip's
                // visibility, so the plot ends exactly where the axis begins.
                axis.Y = scrollH - axisH;
                axis.SetSize(scrollTrendRect.Width, axisH);
                indication.X = Width - indicatorW;
                indication.Y = scrollTrendRect.Top;
                indication.Width = indicatorW;
                indication.Height = scrollTrendRect.Height;
                // The mark strip is sized to markH even when hidden. Only the plot's top edge
                // depends on its visibility.
                markManager.X = scrollTrendRect.Left;
                markManager.Y = 0;
                markManager.Width = scrollTrendRect.Width;
                markManager.Height = markH;
                scroll.X = scrollTrendRect.Left;
                scroll.Y = scrollTrendRect.Top + 1;
                scroll.SetSize(scrollTrendRect.Width, scrollTrendRect.Height - 1);
                tripManager.X = 0;
                // The trip manager extends XS(5) above and below the plot, so it is XS(10) taller
                // than the plot.
                tripManager.Y = scrollTrendRect.Top - XS(5);
                tripManager.Width = cursorW;
                tripManager.Height = scrollTrendRect.Height + XS(10);
            }
            // Runs even when the layout branch was skipped, so scroll ranges always match the
            // current sizes.
            SetupScroll();
        }
        /// <summary>
        /// Scrolls the inner area to vx and moves the scrollbar to match. When visible, it then
        /// redraws the axis and mark strip in the back buffer, each under its own clip, and finally
        /// draws the scrollbar and flushes the back buffer to the screen within this object's clip.
        /// Each SaveState is paired with a RestoreState so no clip leaks into later drawing.
        /// </summary>
        public override void ScrollX(long vx)
        {
            TrendAxis axis = GetChild(typeof(TrendAxis)) as TrendAxis;
            MarkManager markManager = GetChild(typeof(MarkManager)) as MarkManager;
            // This local hides the inherited scrollbar field and is used without a null check, so
            // an HScrollbar child must exist whenever scroll is set or the graph is visible.
            HScrollbar hScrollbar = GetChild(typeof(HScrollbar)) as HScrollbar;

            if (scroll != null)
            {
                scroll.ScrollX(vx);
                hScrollbar.SetValue(vx); // required in case the ScrollX value has been modified and push-back occurs
            }
            if (Visible)
            {
                object dc = DC(), backdc = BackDC();

                if (axis != null)
                {
                    DrawIF.SaveState(backdc);
                    axis.Clip(backdc);
                    axis.Erase(backdc);
                    axis.Draw(backdc);
                    DrawIF.RestoreState(backdc);
                }
                if(markManager != null)
                {
                    DrawIF.SaveState(backdc);
                    markManager.Clip(backdc);
                    markManager.Erase(backdc);
                    markManager.Draw(backdc);
                    DrawIF.RestoreState(backdc);
                }
                // Both contexts are clipped to this object before Flush copies from the back
                // buffer, and both are restored afterwards.
                DrawIF.SaveState(dc);
                DrawIF.SaveState(backdc);
                Clip(dc);
                Clip(backdc);
                hScrollbar.Draw(backdc);
                Flush(dc, backdc);
                DrawIF.RestoreState(backdc);
                DrawIF.RestoreState(dc);
            }
        }
        /// <summary>
        /// Hit-tests children using a point shifted by this object's transformation. The mark
        /// manager is tested first, with its own extra offset, so it wins over any child it
        /// overlaps. The remaining children are tried in list order and the first hit is returned.
        /// The result is null when there are no children or nothing is hit.
        /// </summary>
        public override GraphObj GetSelectedChild(Point point, bool visible, bool enable)
        {
            GraphObj dest = null;

            if (children != null && children.Count > 0)
            {
                Point point2 = Transformation(); point.Offset(point2);
                MarkManager markManager = GetChild(typeof(MarkManager)) as MarkManager;
                // Point is a struct, so point3 is a copy. The other children are tested with the
                // point that lacks the mark manager's offset.
                Point point3 = point; point3.Offset(markManager.Transformation());
                if (markManager.IsSelected(point3, visible, enable))    // markManager first
                {
                    dest = markManager;
                }
                if (dest == null)
                {
                    foreach (GraphObj child in children)
                    {
                        if (child != markManager && child.IsSelected(point, visible, enable))
                        {
                            dest = child;
                            break;
                        }
                    }
                }
            }
            return dest;
        }
        /// <summary>
        /// Copies the provider's origin number, interval and origin time into the axis and switches
        /// the axis to absolute time. It then empties the trend screen, resets its virtual size and
        /// position, and clears both cursors to -1, the value the cursor checks elsewhere treat as
        /// unset.
        /// </summary>
        public void Setup(IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            TrendAxis axis = GetChild(typeof(TrendAxis)) as TrendAxis;
            axis.SetOriginNo(dataProvider.OriginNo);
            axis.SetInterval(dataProvider.Interval);
            axis.SetOrigin(dataProvider.OriginTime);
            axis.SetDispMode(TimeMode.Absolute);
            nextDataNo = 0;
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            trendScreen.DataNum = 0;
            trendScreen.SetVSize();
            trendScreen.SetVPosition(0, 0);
            (trendScreen.GetChild(typeof(TrendCursor)) as TrendCursor).SetCursorPos(-1, -1);
        }
        /// <summary>
        /// Changes the zoom while keeping the visible centre, or the centre between the cursors
        /// when both are set, in the middle of the screen. The edge data numbers are read before
        /// the axis changes scale. Arrange then recomputes the virtual size so the new scroll
        /// position falls within range.
        /// </summary>
        public void SetDataPerLine(int dataPerLine, bool scroll = true)
        {
            if (XAxis != null)
            {
                TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
                long startNo = XAxis.GetDataNo(trendScreen.viewPointX);
                long endNo = XAxis.GetDataNo(trendScreen.viewPointX + trendScreen.Width);
                XAxis.SetDataPerLine(dataPerLine);
                Arrange(); // required to recalculate VSize and VPosition
                long cursorA, cursorB;
                (trendScreen.GetChild(typeof(TrendCursor)) as TrendCursor).GetCursorPos(out cursorA, out cursorB);
                if (cursorA >= 0 && cursorB >= 0)
                {
                    startNo = cursorA; endNo = cursorB;
                }
                long origin = XAxis.GetOriginNo();
                // Converts the centre to an offset from the axis origin in data units, truncated
                // through int. Example: start 1000, end 1400, origin 200 gives middle 1000. A
                // dataPerLine of 4 then gives pos 250, and -2 gives pos 2000. With a width of 600,
                // subtracting 300 yields 0 (after flooring -50) or 1700.
                long middle = (int)(((startNo + endNo) / 2) - origin);
                long pos;
                if (dataPerLine > 0)
                {
                    pos = middle / dataPerLine;
                }
                else
                {
                    pos = middle * (-dataPerLine);
                }
                pos -= trendScreen.Width / 2;
                if (pos < 0)
                {
                    pos = 0;
                }
                // While printing, or when the caller passes scroll false, the position is left
                // unchanged. The field is still stored and UpdateData still runs.
                if (!isPrint && scroll)
                {
                    trendScreen.ScrollX((int)pos);
                }
                this.dataPerLine = dataPerLine;
                UpdateData();  // dataPerLine affects axis.screenTable
            }
        }
        public int GetDataPerLine()
        {
            return dataPerLine;
        }
        /// <summary>
        /// Refreshes data state without drawing. It does nothing when there is no provider or
        /// NextNo has not passed nextDataNo. Otherwise it copies the data count and origin,
        /// recomputes the virtual size, passes the new next number to the cursor and range, and
        /// records it. It requires TrendCursor and TrendRange children under the TrendScreen.
        /// </summary>
        public void UpdateData()
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            TrendAxis axis = GetChild(typeof(TrendAxis)) as TrendAxis;
            TrendCursor trendCursor = trendScreen.GetChild(typeof(TrendCursor)) as TrendCursor;
            TrendRange trendRange = trendScreen.GetChild(typeof(TrendRange)) as TrendRange;
            if (dataProvider != null)
            {
                long currentNo = dataProvider.NextNo;
                if (currentNo > nextDataNo)
                {
                    trendScreen.DataNum = dataProvider.DataNum;
                    axis.SetOriginNo(dataProvider.OriginNo);
                    axis.SetOrigin(dataProvider.OriginTime);
                    trendScreen.SetVSize();
                    trendCursor.SetNextNo(currentNo);
                    trendRange.SetNextNo(currentNo);
                    nextDataNo = currentNo;
                }
            }
        }
        /// <summary>
        /// Performs the same state update as UpdateData and then redraws. The view position in
        /// absolute coordinates (screen view plus the axis origin position) is captured before the
        /// origin changes. Afterwards the view either jumps to the right end when autoScroll is
        /// set, or is shifted by the origin's movement so the same data stays in view. The amount
        /// of redrawing then depends on whether that absolute position moved.
        /// </summary>
        public virtual void UpdateDataFlush(bool autoScroll = true)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            IndicatorGroup indication = GetChild(typeof(IndicatorGroup)) as IndicatorGroup;
            TrendAxis axis = GetChild(typeof(TrendAxis)) as TrendAxis;
            TrendCursor trendCursor = trendScreen.GetChild(typeof(TrendCursor)) as TrendCursor;
            TrendRange trendRange = trendScreen.GetChild(typeof(TrendRange)) as TrendRange;
            HScrollbar hScrollbar = GetChild(typeof(HScrollbar)) as HScrollbar;
            MarkManager markManager = GetChild(typeof(MarkManager)) as MarkManager;
            long currentNo = dataProvider.NextNo;
            if (currentNo > nextDataNo)
            {
                trendScreen.DataNum = dataProvider.DataNum;
                long oldOriginPosition = axis.GetOriginPos();       // BOUNDLESS T
                long oldViewX = trendScreen.viewPointX + oldOriginPosition;
                long oldViewXOnScreen = trendScreen.viewPointX;

                axis.SetOriginNo(dataProvider.OriginNo);
                axis.SetOrigin(dataProvider.OriginTime);    // this changes vsizeX
                long originPosition = axis.GetOriginPos();          // BOUNDLESS T

                trendScreen.SetVSize();
                trendCursor.SetNextNo(currentNo);
                trendRange.SetNextNo(currentNo);

                if (dataOutOfView != null && trendScreen.vsizeX > trendScreen.Width)
                {
                    dataOutOfView(this, null);
                }

                if (autoScroll)
                {
                    // Example: vsizeX 1500 and Width 600 put the view at 900, showing the newest
                    // data. A vsizeX of 400 would give -200, which is floored to 0.
                    trendScreen.viewPointX = trendScreen.vsizeX - trendScreen.Width;
                    if (trendScreen.viewPointX < 0)
                    {
                        trendScreen.viewPointX = 0;
                    }
                }
                else if (originPosition != oldOriginPosition)
                {
                    // Example: the origin position moving from 100 to 160 with viewPointX 500
                    // gives 440, so the absolute position stays at 600 and nothing appears to
                    // move.
                    trendScreen.viewPointX = oldViewXOnScreen - (originPosition - oldOriginPosition);
                    if (trendScreen.viewPointX < 0)
                    {
                        trendScreen.viewPointX = 0;
                    }
                }

                long newViewX = trendScreen.viewPointX + originPosition;

                object backdc = BackDC();
                if (backdc != null)
                {
                    // If the view did not move in absolute terms, only the strip covering newly
                    // arrived data is redrawn. The data range starts two before the previous next
                    // number, floored at 0, and ends at the last new datum.
                    if (newViewX == oldViewX)
                    {
                        // just draw near the new data area
                        // -1, +1 are specified in case the item is adjacent to cursor A or cursor B.
                        // previousRightDataNo is considered as partial overlap
                        // currentNo is considered as partial overlap
                        long fromDataNo = nextDataNo < 2 ? 0 : nextDataNo - 1 - 1;
                        long toDataNo = currentNo == 0 ? 0 : currentNo - 1;
                        fromDataNo = axis.GetStartNo(fromDataNo);
                        DataStatus st = DataStatus.Normal;
                        // Pixel columns are measured relative to the axis's left edge. The clip
                        // runs from the last previously drawn datum to the last new one,
                        // inclusive, hence the +1 in the width.
                        int left = axis.GetX(nextDataNo - 1, ref st) - axis.X;
                        int right = axis.GetX(currentNo - 1, ref st) - axis.X;
                        DrawIF.SaveState(backdc);
                        trendScreen.ClipArea(backdc, left, right - left + 1);
                        trendScreen.DrawAlarmAndData(backdc, fromDataNo, toDataNo);
                        DrawIF.RestoreState(backdc);
                    }
                    else
                    {
                        // This is the pixel shift between the old and new absolute view positions,
                        // and it is copied rather than redrawn when it is small enough.
                        int scroll = (int)(newViewX - oldViewX);
                        if (oldViewX >= 0 && hScrollbar.Visible)
                        {
                            // A copy-scroll is used only when the scrollbar is visible, the old
                            // position is non-negative, and the shift is under three quarters of
                            // the width. In addition, either the view was not at 0 before, or
                            // exactly one datum arrived in data-per-unit mode. Example: Width 600
                            // gives a limit of 450. Every other case redraws the whole screen.
                            if (scroll < trendScreen.Width / 4 * 3 && (oldViewX != 0 || (currentNo == (nextDataNo + 1) && axis.DataPerLine > 0)))
                            {
                                trendScreen.ScrollCopyX(backdc, scroll);
                                // Widening the redraw by one column repaints the previous
                                // rightmost datum, which the copy leaves partially drawn.
                                scroll += 1;  // previousRightDataNo is overlapped
                                trendScreen.DrawArea(backdc, trendScreen.Width - scroll, scroll); // send-back off-screen
                            }
                            else
                            {
                                trendScreen.Draw(backdc);
                            }
                        }
                        else
                        {
                            trendScreen.Draw(backdc);   // BOUNDLESS T
                        }
                        // The axis and mark strip are redrawn only when the view moved. In the
                        // strip case their content is unchanged.
                        if (axis != null)
                        {
                            axis.Erase(backdc);
                            axis.Draw(backdc);
                        }
                        if (markManager != null)
                        {
                            markManager.Erase(backdc);
                            markManager.Draw(backdc);
                        }
                    }
                    // The indicator column and scrollbar are redrawn in both cases before the back
                    // buffer is flushed.
                    if (indication != null)
                    {
                        indication.Draw(backdc);
                    }
                    if (hScrollbar != null)
                    {
                        hScrollbar.Draw(backdc);
                    }
                    Flush();
                }
                // This is advanced even when there is no back buffer, so data that arrived while
                // undrawable is not redrawn later as new.
                nextDataNo = currentNo;
            }
        }
        /// <summary>
        /// Recomputes scroll ranges from the current sizes and then redisplays the scrollbar. An
        /// HScrollbar child must exist.
        /// </summary>
        public void UpdateScroll()
        {
            SetupScroll();
            (GetChild(typeof(HScrollbar)) as HScrollbar).DisplayBar();
        }
        /// <summary>
        /// Both outputs default to -1, meaning no cursor, when the TrendCursor child is missing. A
        /// TrendScreen child must exist.
        /// </summary>
        public void GetCursor(out long cursorA, out long cursorB)
        {
            cursorA = -1; cursorB = -1;
            TrendCursor trendCursor = ((GetChild(typeof(TrendScreen)) as TrendScreen).GetChild(typeof(TrendCursor)) as TrendCursor);
            if (trendCursor != null)
            {
                trendCursor.GetCursorPos(out cursorA, out cursorB);
            }
        }
        /// <summary>
        /// Moves the cursors and, when cursor B is set, centres the view on it. The data number is
        /// converted to a scroll position using the same dataPerLine rules as SetDataPerLine,
        /// offset by half the width and clamped to the scrollbar range. It scrolls and raises
        /// scrollChanged only if the position actually differs.
        /// </summary>
        public virtual void UpdateCursor(long cursorA, long cursorB)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            TrendCursor trendCursor = trendScreen.GetChild(typeof(TrendCursor)) as TrendCursor;
            HScrollbar hScrollbar = GetChild(typeof(HScrollbar)) as HScrollbar;
            if (trendCursor != null)
            {
                trendCursor.UpdateCursorPos(cursorA, cursorB);
                if (cursorB >= 0 && XAxis != null)  // scroll to the cursor
                {
                    long pos;
                    long origin = XAxis.GetOriginNo();
                    if (dataPerLine > 0)
                    {
                        pos = (cursorB - origin) / dataPerLine;
                    }
                    else
                    {
                        pos = (cursorB - origin) * (-dataPerLine);
                    }
                    pos -= trendScreen.Width / 2;
                    bool scrollX = true;
                    long old = hScrollbar.value;
                    // Example: max 5000 and view 600 cap the position at 4400, so the last page is
                    // never scrolled past.
                    if (pos > hScrollbar.max - hScrollbar.view)
                    {
                        pos = hScrollbar.max - hScrollbar.view;
                    }
                    // The minimum is applied after the maximum, so it wins when max minus view is
                    // below min.
                    if (pos < hScrollbar.min)
                    {
                        pos = hScrollbar.min;
                    }
                    if (old == pos)
                    {
                        scrollX = false;
                    }
                    if (scrollX)
                    {
                        ScrollX(pos);
                        if (scrollChanged != null)
                            scrollChanged(this, null);
                    }
                }
            }
        }
        /// <summary>
        /// Setting both positions to -1 clears the cursors without scrolling.
        /// </summary>
        public void ClearCursor()
        {
            TrendCursor trendCursor = ((GetChild(typeof(TrendScreen)) as TrendScreen).GetChild(typeof(TrendCursor)) as TrendCursor);
            if (trendCursor != null)
            {
                trendCursor.UpdateCursorPos(-1, -1);
            }
        }
        public void ShowIndicator(bool visible)
        {
            IndicatorGroup indication = GetChild(typeof(IndicatorGroup)) as IndicatorGroup;
            if (indication != null)
            {
                indication.Show(visible);
            }
        }
        /// <summary>
        /// Each mark call looks up its target child by type and does nothing when that child is
        /// absent. Range marks go to MarkManager, and the note, cursor, vertical, channel, LVRT and
        /// statistics kinds go to TrendScreen.
        /// </summary>
        public void AppendMark(MarkData mark)
        {
            MarkManager markManager = GetChild(typeof(MarkManager)) as MarkManager;
            if (markManager != null)
                markManager.AppendMark(mark);
        }
        public void DeleteMark(long start, long end)
        {
            MarkManager markManager = GetChild(typeof(MarkManager)) as MarkManager;
            if (markManager != null)
                markManager.DeleteMark(start, end);
        }
        public void AppendMarkNote(MarkData mark)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.AppendMarkNote(mark);
        }
        public void DeleteMarkNote(long start, long end)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.DeleteMarkNote(start, end);
        }
        public void AppendMarkCursor(MarkData mark)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.AppendMarkCursor(mark);
        }
        public void DeleteMarkCursor(long start, long end)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.DeleteMarkCursor(start, end);
        }
        public void AppendMarkVertical(MarkData mark)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.AppendMarkVertical(mark);
        }
        public void DeleteMarkVertical(long start, long end)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.DeleteMarkVertical(start, end);
        }
        public void AppendMarkChannel(MarkData mark)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.AppendMarkChannel(mark);
        }
        public void DeleteMarkChannel(long start, long end)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.DeleteMarkChannel(start, end);
        }
        public void AppendMarkLVRT(MarkData mark)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.AppendMarkLVRT(mark);
        }
        public void DeleteMarkLVRT(long start, long end)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.DeleteMarkLVRT(start, end);
        }
        public void AppendMarkLVRTStatistics(MarkData mark)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.AppendMarkLVRTStatistics(mark);
        }
        public void DeleteMarkLVRTStatistics(long start, long end)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.DeleteMarkLVRTStatistics(start, end);
        }
        /// <summary>
        /// Mark instances are owned by MarkManager, and every other MarkBase, including null, is
        /// passed to TrendScreen.
        /// </summary>
        public void DeleteMark(MarkBase mark)
        {
            if (mark is Mark)
            {
                (GetChild(typeof(MarkManager)) as MarkManager)?.DeleteMark(mark as Mark);
            }
            else
            {
                (GetChild(typeof(TrendScreen)) as TrendScreen)?.DeleteMark(mark);
            }
        }
        public void SetActiveNo(int waveNo)
        {
            TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
            if (trendScreen != null)
                trendScreen.SetActiveNo(waveNo);
        }
        /// <summary>
        /// Restores one datum per unit on both the field and the axis, but neither rearranges nor
        /// scrolls.
        /// </summary>
        public virtual void Reset()
        {
            dataPerLine = 1;
            if (XAxis != null)
                XAxis.SetDataPerLine(1);
        }
        /// <summary>
        /// Converts the current horizontal scroll position back to a data number, the reverse of
        /// the conversion in SetViewStartDataNo. Example: vx 250, dataPerLine 4 and origin 200 give
        /// 1200. vx 300 with dataPerLine -3 gives 300 / 3 + 1 + 200 = 301.
        /// </summary>
        public virtual long GetViewStartDataNo()
        {
            long startNo = 0;
            long vx, vy;
            GetVPosition(out vx, out vy);
            long origin = XAxis.GetOriginNo();
            if (dataPerLine > 0)
            {
                startNo = ((int)vx * dataPerLine) + origin;
            }
            else
            {
                startNo = ((int)vx / (-dataPerLine)) + 1 + origin;
            }
            return startNo;
        }
        /// <summary>
        /// Converts the data number to a scroll position, clamps it to the scrollbar range and
        /// scrolls only when it changed. Unlike UpdateCursor it raises no scrollChanged, and it
        /// does nothing without a scrollbar. The axis must exist.
        /// </summary>
        public virtual void SetViewStartDataNo(long dataNo)
        {
            long pos;
            long origin = XAxis.GetOriginNo();
            if (dataPerLine > 0)
            {
                pos = ((dataNo - origin) / dataPerLine);
            }
            else
            {
                pos = ((dataNo - origin) * (-dataPerLine));
            }
            HScrollbar hScrollbar = GetChild(typeof(HScrollbar)) as HScrollbar;
            if(hScrollbar != null)
            {
                long old = hScrollbar.value;
                if (pos > hScrollbar.max - hScrollbar.view)
                {
                    pos = hScrollbar.max - hScrollbar.view;
                }
                if (pos < hScrollbar.min)
                {
                    pos = hScrollbar.min;
                }
                if(old != pos)
                {
                    ScrollX(pos);
                }
            }
        }
        /// <summary>
        /// Gives how many data fit in the width reported by GetRSize at the current zoom, capped at
        /// the provider's data count. Example: rx 600 with dataPerLine -4 gives 151. With
        /// dataPerLine 2 it gives 1200, reduced to DataNum if that is smaller.
        /// </summary>
        public virtual long GetViewDataNum()
        {
            long dataNum = 0;
            long rx, ry;
            GetRSize(out rx, out ry);
            if (dataPerLine > 0)
            {
                dataNum = (int)rx * dataPerLine;
            }
            else
            {
                dataNum = ((int)rx / (-dataPerLine)) + 1;
            }
            if (dataProvider != null && dataNum > dataProvider.DataNum)
            {
                dataNum = dataProvider.DataNum;
            }
            return dataNum;
        }
        /// <summary>
        /// Uses the same formula as GetViewDataNum but for a candidate dataPerLine, and without the
        /// data-count cap, so the result is pure capacity.
        /// </summary>
        public int GetViewDataNumCapacity(int dataPerLine)
        {
            int dataNum = 0;
            long rx, ry;
            GetRSize(out rx, out ry);
            if (dataPerLine > 0)
            {
                dataNum = (int)rx * dataPerLine;
            }
            else
            {
                dataNum = ((int)rx / (-dataPerLine)) + 1;
            }
            return dataNum;
        }
        /// <summary>
        /// Redraws data numbers startNo to endNo in the back buffer, clipped from one datum before
        /// to one after, and then flushes. It does nothing when there is no back buffer.
        /// </summary>
        public void DrawAlarmAndData(long startNo, long endNo)
        {
            object backdc = BackDC();
            if (backdc != null)
            {
                TrendScreen trendScreen = GetChild(typeof(TrendScreen)) as TrendScreen;
                TrendAxis axis = GetChild(typeof(TrendAxis)) as TrendAxis;
                DataStatus st = DataStatus.Normal;
                int left = axis.GetX(startNo - 1, ref st) - axis.X;
                int right = axis.GetX(endNo + 1, ref st) - axis.X;
                DrawIF.SaveState(backdc);
                trendScreen.ClipArea(backdc, left, right - left + 1);
                trendScreen.DrawRangeData(backdc, startNo, endNo);
                DrawIF.RestoreState(backdc);
                Flush();
            }
        }
    }
}
