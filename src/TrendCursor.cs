using System;
using MelviRix.Platform;
using MelviRix.Graph.Core;
using MelviRix.Data.Core;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Core.UI;
using System.Drawing;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// Graph layer that keeps two data-number cursors, A and B, over a trend pane. It draws each
    /// cursor as a vertical line with dots where visible waves cross it, and moves the cursors with
    /// mouse clicks and drags. While a drag goes past the pane's edge, a timer scrolls the pane.
    /// </summary>
    public class TrendCursor : GraphObj
    {
        /// <summary>
        /// Data numbers of the two cursors; -1 means no cursor, and DrawCursor, Erase and
        /// IsCursorSelected skip any negative value. When A equals B only one line is shown.
        /// </summary>
        protected long cursorA = -1;
        protected long cursorB = -1;
        /// <summary>
        /// Exclusive upper bound for data numbers, applied in GetDataNo. While it stays 0, every
        /// clamped result becomes -1.
        /// </summary>
        private long nextNo = 0;
        protected TrendAxis xAxis;
        protected MelviRix.Data.Core.LabelMode labelMode;

        /// <summary>
        /// Which cursor mouse moves and timer ticks reposition; set in MouseDown and never reset to
        /// None after construction.
        /// </summary>
        private MoveCursorType moveCursor;
        /// <summary>
        /// Set when a left press lands on an existing cursor. The first move that changes its data
        /// number clears it after redrawing the other cursor.
        /// </summary>
        private bool startDragging;

        /// <summary>
        /// Set by a right press on a data number already held by a cursor; MouseUp raises
        /// ContextActivated and clears it.
        /// </summary>
        private bool showContextMenu;
        public bool DimensionAutoConvert;

        public static bool PrintDetail = true;

        private enum MoveCursorType
        {
            None,
            CursorA,
            CursorB
        }

        public TrendCursor(GraphObj parent, int x, int y, int width, int height, TrendAxis xAxis)
            : base(parent, x, y, width, height)
        {
            this.xAxis = xAxis;
            ForeColor = PColor.Yellow;
            moveCursor = MoveCursorType.None;
            startDragging = false;
            showContextMenu = false;
        }
		
        /// <summary>
        /// Sizes the layer to the scroll parent's virtual size, so it spans the whole scrollable
        /// content and not just the visible part.
        /// </summary>
        public override void ArrangePrivate()
        {
            if (parent is Scroll)
            {
                Width = (int)((Scroll)parent).vsizeX;
                Height = (int)((Scroll)parent).vsizeY;
            }
        }

        public override void DrawPrivate(Object dc)
        {
            DrawStatusA(dc);
        }

        public override void GetClipRect(out Rectangle rect)
        {
            parent.GetClipRect(out rect);
        }

        /// <summary>
        /// Last pointer X during a left drag, read by OnTimer and advanced by each scroll step. It
        /// is static, so all TrendCursor instances share it.
        /// </summary>
        protected static int mouseX = 0;

        /// <summary>
        /// Draws one cursor only if it is non-negative and inside the axis draw range [first, end].
        /// The line runs from the parent's top over the parent's height: solid on screen, dotted
        /// when printing. Each visible sibling Wave then gets a 4x4 circle at its value for that
        /// data number.
        /// </summary>
        protected virtual void DrawCursor(object dc, long cursor)
        {
            long first;
            long end;
            xAxis.GetDrawArea(out first, out end);

            DataStatus status;
            if ((cursor >= 0) && (cursor >= first) && (cursor <= end))
            {
                status = DataStatus.CursorX;
                DrawIF.SaveState(dc);
                Clip(dc);
                Rectangle paneRect = Rectangle.Empty;
                parent.GetLocation(ref paneRect);
                int cy = paneRect.Top;
                int cy2 = cy + parent.Height;
                int x;
                Point dp = Point.Empty;
                parent.GetOrigin(ref dp);
                x = xAxis.GetX(cursor, ref status) + dp.X;
                if (!isPrint)
                    DrawIF.DrawLine(dc, new Point(x, cy), new Point(x, cy2), ForeColor);
                else
                    DrawIF.DrawDotLine(dc, new Point(x, cy), new Point(x, cy2), ForeColor);

                // paneRect is reused here, so dot heights below are offset by the graph's top, not
                // the pane's.
                TrendGraph graph = parent.parent as TrendGraph;
                graph.GetLocation(ref paneRect);

                foreach (GraphObj obj in parent.children)
                {
                    if ((obj == this) || !(obj is Wave) || !obj.Visible)
                        continue;
                    Wave wave = (Wave)obj;
                    double data;
                    byte mark;
                    wave.GetData(cursor, out data, out status, out mark);
                    // Only these statuses get a dot; other statuses from GetData draw nothing for
                    // that wave.
                    switch (status)
                    {
                        case DataStatus.OVER_RANGE_HIGH:
                        case DataStatus.OVER_RANGE_LOW:
                        case DataStatus.OVER_UPPER_LIMIT:
                        case DataStatus.OVER_LOWER_LIMIT:
                        case DataStatus.Normal:
                        case DataStatus.NG:
                            int cy1 = wave.GetY(data, ref status);
                            // A Y value outside the short range, or a value GetY marks NG, is left
                            // undrawn.
                            if ((cy1 > short.MinValue) && (cy1 < short.MaxValue)
                                && (status != DataStatus.NG)
                                )
                            {
                                cy1 += paneRect.Top;

                                DrawIF.DrawEllipse(dc, new Rectangle(x - 2, cy1 - 2, 4, 4), ForeColor, 1);
                            }
                            break;
                    }
                }
                DrawIF.RestoreState(dc);
            }
        }

        /// <summary>
        /// Repaints a strip of the screen underneath each cursor, XS(2) left of its X and XS(5)
        /// wide, then redraws the range. When A equals B only one strip is repainted. If both
        /// cursors are negative, nothing happens.
        /// </summary>
        public override void Erase(object dc)
        {
            // This local shadows the xAxis field and is read from the grandparent TrendGraph.
            XAxis xAxis = ((TrendGraph)parent.parent).XAxis;
            int x;
            DataStatus status = DataStatus.Normal;
            if ((cursorA >= 0) || (cursorB >= 0))
            {
                DrawIF.SaveState(dc);
                Clip(dc);
                if (cursorA != cursorB)
                {
                    if (cursorA >= 0)
                    {
                        x = xAxis.GetX(cursorA, ref status) - xAxis.Rect.Left;
                        ((TrendScreen)parent).DrawArea(dc, x - XS(2), XS(5));
                    }
                    if (cursorB >= 0)
                    {
                        x = xAxis.GetX(cursorB, ref status) - xAxis.Rect.Left;
                        ((TrendScreen)parent).DrawArea(dc, x - XS(2), XS(5));
                    }
                }
                else
                {
                    x = xAxis.GetX(cursorA, ref status) - xAxis.Rect.Left;
                    ((TrendScreen)parent).DrawArea(dc, x - XS(2), XS(5));
                }
                ((TrendScreen)parent).DrawRange(dc);
                DrawIF.RestoreState(dc);
            }
        }

        public override bool IsSelected(Point point, bool visible, bool enable)
        {
            return CheckMode(visible, enable);
        }

        /// <summary>
        /// A double click acts as a single press, so it can reset or grab cursors the same way.
        /// </summary>
        public override void MouseDoubleClick(MouseButtons button, Point point)
        {
            MouseDown(button, point, null);
        }

        /// <summary>
        /// Left press: it grabs B first, then A, if the point is inside its hit box. A press on
        /// empty space erases both cursors and places both on the clicked data number, with B as
        /// the one to move. Right press: it moves B to the clicked data number, or flags a context
        /// menu if a cursor already sits there.
        /// </summary>
        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            showContextMenu = false;
            if (button == MouseButtons.Left)
            {
                // B is tested before A, so when the two overlap a drag moves B.
                if (IsCursorSelected(cursorB, point))
                {
                    moveCursor = MoveCursorType.CursorB;
                    startDragging = true;
                }
                else if (IsCursorSelected(cursorA, point))
                {
                    moveCursor = MoveCursorType.CursorA;
                    startDragging = true;
                }
                else
                {
                    Object dc = BackDC(), backDC = DC();
                    DrawIF.SaveState(backDC);
                    DrawIF.SaveState(dc);
                    Erase(dc);
                    Flush(backDC, dc);

                    long no = GetDataNo(point.X);
                    cursorA = no;
                    cursorB = no;
                    // startDragging is not set here, so the first move after a fresh click redraws
                    // only B. A stays anchored where the click placed both.
                    moveCursor = MoveCursorType.CursorB;
                    DrawStatusA(dc);
                    Flush(backDC, dc);
                    DrawIF.RestoreState(dc);
                    DrawIF.RestoreState(backDC);
                    // ValueChanged is raised after both new positions are on screen.
                    if (ValueChanged != null)
                        ValueChanged(this, null);
                }
            }
            else if (button == MouseButtons.Right)
            {
                long no = GetDataNo(point.X);
                if ((no != cursorA) && (no != cursorB))
                {
                    Object dc = BackDC(), backDC = DC();
                    DrawIF.SaveState(backDC);
                    DrawIF.SaveState(dc);
                    Erase(dc);
                    Flush(backDC, dc);

                    cursorB = no;
                    DrawStatusA(dc);
                    Flush(backDC, dc);
                    DrawIF.RestoreState(dc);
                    DrawIF.RestoreState(backDC);
                    if (ValueChanged != null)
                        ValueChanged(this, null);
                }
                else
                {
                    showContextMenu = true;
                }
            }
        }

        /// <summary>
        /// Only when startDragging is false, either cleared by a move or never set: it stops
        /// auto-scroll and snaps the moving cursor to the release point. A press that grabbed a
        /// cursor and released without moving changes nothing.
        /// </summary>
        public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (button == MelviRix.Platform.MouseButtons.Left)
            {
                if (!startDragging)
                {
                    // Timer for Auto Scroll
                    KillTimer(MelviRix.Platform.TimerType.TimerCursor);

                    Object dc = BackDC(), backDC = DC();
                    DrawIF.SaveState(backDC);
                    DrawIF.SaveState(dc);
                    if (moveCursor == MoveCursorType.CursorA)
                    {
                        // The moving cursor is drawn once at its old data number, and then its
                        // value is updated. DrawPrivate then draws both cursors at their current
                        // values.
                        DrawStatusC(backDC);
                        cursorA = GetDataNo(point.X);
                    }
                    else if (moveCursor == MoveCursorType.CursorB)
                    {
                        DrawStatusB(backDC);
                        cursorB = GetDataNo(point.X);
                    }
                    DrawPrivate(dc);
                    Flush(backDC, dc);
                    DrawIF.RestoreState(dc);
                    DrawIF.RestoreState(backDC);
                }
            }
            // The context menu fires on release, after a right press on an existing cursor
            // position.
            if (showContextMenu)
            {
                showContextMenu = false;
                if (ContextActivated != null)
                 {
                     ContextActivated(this, null);
                 }
            }
        }

        /// <summary>
        /// Left-button drag. Within 3 pixels of the visible span, auto-scroll is stopped; beyond
        /// it, a 50 ms cursor timer is started. The moving cursor is redrawn only when the
        /// pointer's data number changes.
        /// </summary>
        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (button == MelviRix.Platform.MouseButtons.Left)
            {
                Scroll pane = parent as Scroll;

                // OnTimer reads this to decide how far to scroll.
                mouseX = point.X;
                // Timer for Auto Scroll
                if (point.X >= pane.viewPointX - 3 && point.X < pane.viewPointX + parent.Width + 3)
                {
                    KillTimer(MelviRix.Platform.TimerType.TimerCursor);
                }
                else
                {
                    SetTimer(MelviRix.Platform.TimerType.TimerCursor, 50);
                }

                long no = GetDataNo(point.X);
                if ((moveCursor == MoveCursorType.CursorA) && (no != cursorA))
                {
                    Object frontDC = BackDC();
                    Object backDC = DC();
                    DrawIF.SaveState(backDC);
                    DrawIF.SaveState(frontDC);
                    // On the first effective move, both cursors are erased and only the cursor
                    // that is not moving is redrawn. Later frames then touch only the moving
                    // cursor's strip.
                    if (startDragging)
                    {
                        Erase(frontDC);
                        DrawStatusB(frontDC);
                        Flush(backDC, frontDC);
                        startDragging = false;
                    }
                    Clip(backDC);
                    Clip(frontDC);
                    // The old strip is refreshed before the value changes, so the old line is
                    // cleared before the new one is drawn.
                    FlushCursor(backDC, frontDC, cursorA);
                    cursorA = no;
                    DrawStatusC(backDC);
                    DrawIF.RestoreState(frontDC);
                    DrawIF.RestoreState(backDC);

                    if (ValueChanged != null)
                            ValueChanged(this, null);
                }
                if ((moveCursor == MoveCursorType.CursorB) && (no != cursorB))
                {
                    Object frontDC = BackDC();
                    Object backDC = DC();
                    DrawIF.SaveState(backDC);
                    DrawIF.SaveState(frontDC);
                    if (startDragging)
                    {
                        Erase(frontDC);
                        DrawStatusC(frontDC);
                        Flush(backDC, frontDC);
                        startDragging = false;
                    }
                    Clip(backDC);
                    Clip(frontDC);
                    FlushCursor(backDC, frontDC, cursorB);
                    cursorB = no;
                    DrawStatusB(backDC);
                    DrawIF.RestoreState(frontDC);
                    DrawIF.RestoreState(backDC);

                    if (ValueChanged != null)
                        ValueChanged(this, null);
                }

            }
        }

        /// <summary>
        /// Hover without a button: shows a left-right pointer while over either cursor's hit box.
        /// </summary>
        public override void MouseMove(Point point, Gesture gesture = null)
        {
            bool isSelect = IsCursorSelected(cursorA, point) || IsCursorSelected(cursorB, point);

            GraphPane pane = GetPane();
            if (pane != null)
            {
                if (isSelect)
                    pane.SetCursor(CursorType.LeftRight);
                else
                    pane.SetCursor(CursorType.Default);
            }
        }

        /// <summary>
        /// Hit box is XS(5) wide, starting XS(2) left of the cursor's X (taken from GetVX plus the
        /// parent origin), and the screen's full height. It always returns false for a negative
        /// cursor.
        /// </summary>
        protected bool IsCursorSelected(long cursor, Point point)
        {
            bool isSelect = false;
            if (cursor >= 0)
            {
                TrendScreen screen = (TrendScreen)parent;
                TrendAxis axis = ((TrendGraph)parent.parent).XAxis;

                int x, y, height;
                DataStatus status = DataStatus.Normal;
                Point dp = Point.Empty;
                parent.GetOrigin(ref dp);
                x = axis.GetVX(cursor, ref status) + dp.X - XS(2);
                y = dp.Y;
                height = screen.Height;

                Rectangle rect = new Rectangle(x, y, XS(5), height);
                isSelect = rect.Contains(point);
            }

            return isSelect;
        }

        /// <summary>
        /// Auto-scroll step for a drag past the pane edge. For example, with Width 400, viewPointX
        /// 1000 and mouseX 1450, offset = 1450 - 1000 - 400 - 3 = 47. With mouseX 990, offset = 990
        /// - 1000 + 3 = -7. The offset is zeroed when the view already touches that end.
        /// </summary>
        public override void OnTimer(MelviRix.Platform.TimerType type)
        {
            int offset = 0;

            if (type == MelviRix.Platform.TimerType.TimerCursor)
            {
                Scroll pane = parent as Scroll;

                int sx = parent.Width;
                if (mouseX > pane.viewPointX + sx + 3)
                {
                    offset = (int)(mouseX - pane.viewPointX - sx - 3);
                    if ((pane.viewPointX >= pane.vsizeX - sx))
                    {
                        offset = 0;
                    }
                }
                else if (mouseX < pane.viewPointX - 3)
                {
                    offset = (int)(mouseX - pane.viewPointX + 3);
                    if ((pane.viewPointX <= 0))
                    {
                        offset = 0;
                    }
                }
                if (offset != 0)
                {
                    // The target is clamped to [0, vsizeX - Width]. For example, with vsizeX 2000
                    // and Width 400, a value of 1700 becomes 1600.
                    int value = (int)(pane.viewPointX + offset);
                    if (value < 0) value = 0;
                    else if (value > pane.vsizeX - sx) value = (int)(pane.vsizeX - sx);

                    // The moving cursor reads as -1 during ScrollX, so a redraw from the scroll
                    // skips it; its value is then restored.
                    long saveOldCursor = -1;
                    if (moveCursor == MoveCursorType.CursorA)
                    {
                        saveOldCursor = cursorA;
                        cursorA = -1;
                    }
                    else if (moveCursor == MoveCursorType.CursorB)
                    {
                        saveOldCursor = cursorB;
                        cursorB = -1;
                    }

                    ScrollX(value);

                    if (moveCursor == MoveCursorType.CursorA)
                    {
                        cursorA = saveOldCursor;
                    }
                    else if (moveCursor == MoveCursorType.CursorB)
                    {
                        cursorB = saveOldCursor;
                    }
                    // mouseX moves with the view, so the pointer keeps the same on-screen offset
                    // and the next tick scrolls again.
                    mouseX += offset;
                }
                else
                {
                    // No scroll is needed, so the timer stops; the cursor is still placed at
                    // mouseX below.
                    KillTimer(MelviRix.Platform.TimerType.TimerCursor);
                }
                // Set cursor position

                Object dc = DC();
                Object backDC = BackDC();
                long pos = GetDataNo(mouseX);
                bool isChanged = false;
                DrawIF.SaveState(dc);
                DrawIF.SaveState(backDC);
                
                Clip(dc);
                Clip(backDC);
                
                if (moveCursor == MoveCursorType.CursorA)
                {
                    if (pos != cursorA)
                    {
                        isChanged = true;
                    }
                    FlushCursor(dc, backDC, cursorA);
                    cursorA = pos;
                    if (dc != null)
                        DrawStatusC(dc);
                }
                else if (moveCursor == MoveCursorType.CursorB)
                {
                    if (pos != cursorB)
                    {
                        isChanged = true;
                    }
                    FlushCursor(dc, backDC, cursorB);
                    cursorB = pos;
                    if (dc != null)
                        DrawStatusB(dc);
                }
                DrawIF.RestoreState(backDC);
                DrawIF.RestoreState(dc);

                // ValueChanged is raised only when the tick changed the moving cursor's data
                // number.
                if (isChanged && ValueChanged != null)
                    ValueChanged(this, null);
            }
        }

        /// <summary>
        /// Refreshes a strip XS(5) wide around the cursor's X and the screen's full height through
        /// the base Flush(Rectangle). The dc arguments are not used in the body.
        /// </summary>
        protected virtual void FlushCursor(object dc, object backDC, long cursor)
        {
            TrendScreen screen = (TrendScreen)parent;
            TrendAxis axis = ((TrendGraph)parent.parent).XAxis;
            int x, y, width, height;
            DataStatus status = DataStatus.Normal;
            
            Point dp;
            dp = new Point();
            parent.GetOrigin(ref dp);

            x = axis.GetX(cursor, ref status) + dp.X - 2;
            y = screen.Rect.Top + dp.Y;
            width = XS(5);
            height = screen.Height;
            Flush(new Rectangle(x, y, width, height));
        }
		
        /// <summary>
        /// Refreshes the strip of each cursor, and only one strip when both share a data number.
        /// </summary>
        public override void Flush(Object dc, Object backDC)
        {
            DrawIF.SaveState(dc);
            DrawIF.SaveState(backDC);
            if (cursorA != cursorB)
            {
                Clip(dc);
                Clip(backDC);
                FlushCursor(dc, backDC, cursorA);
                FlushCursor(dc, backDC, cursorB);
            }
            else
            {
                Clip(dc);
                Clip(backDC);
                FlushCursor(dc, backDC, cursorA);
            }
            
            DrawIF.RestoreState(backDC);
            DrawIF.RestoreState(dc);
        }

        /// <summary>
        /// B is drawn before A, so where the lines overlap, A's drawing comes last.
        /// </summary>
        protected virtual void DrawStatusA(Object dc)
        {
            DrawCursor(dc, cursorB);
            DrawCursor(dc, cursorA);
        }

        protected virtual void DrawStatusB(Object dc)
        {
            DrawCursor(dc, cursorB);
        }

        protected virtual void DrawStatusC(Object dc)
        {
            DrawCursor(dc, cursorA);
        }

        public override PColor GetBackground()
        {
            return parent.GetBackground();
        }

        public virtual void ShowValue(bool show, bool flush)
        {
        }
        /// <summary>
        /// Scrolls the nearest TrendGraph ancestor, then raises its scrollChanged. With no such
        /// ancestor it does nothing.
        /// </summary>
        private void ScrollX(int value)
        {
            TrendGraph graph = GetParent(typeof(TrendGraph)) as TrendGraph;
            if (graph != null)
            {
                graph.ScrollX(value);
                if (graph.scrollChanged != null)
                    graph.scrollChanged(this, null);
            }
        }

        public void SetLabelMode(LabelMode labelMode)
        {
            this.labelMode = labelMode;
        }

        /// <summary>
        /// Erases and refreshes both old cursors, stores the new values, then draws and refreshes
        /// again, so callers see the move on screen.
        /// </summary>
        public void UpdateCursorPos(long newCursorA, long newCursorB)
        {

            Object backDC = BackDC();
            Object dc = DC();
            DrawIF.SaveState(dc);
            DrawIF.SaveState(backDC);
            Erase(backDC);
            Flush(dc, backDC);

            cursorA = newCursorA;
            cursorB = newCursorB;
            DrawPrivate(backDC);
            Flush(dc, backDC);
            DrawIF.RestoreState(backDC);
            DrawIF.RestoreState(dc);

        }

        /// <summary>
        /// Only stores the values; nothing is redrawn until the next paint.
        /// </summary>
        public void SetCursorPos(long cursorA, long cursorB)
        {
            this.cursorA = cursorA;
            this.cursorB = cursorB;
        }

        public void GetCursorPos(out long cursorA, out long cursorB)
        {
            cursorA = this.cursorA;
            cursorB = this.cursorB;
        }
        public void SetNextNo(long no)
        {
            this.nextNo = no;
        }
        /// <summary>
        /// Maps a pixel X to a data number. An axis result of -1 becomes 0, and anything at or
        /// above nextNo becomes nextNo - 1. For example, with nextNo 100, an axis value of 150
        /// becomes 99.
        /// </summary>
        protected virtual long GetDataNo(int x)
        {
            long no = xAxis.GetDataNo(x);
            if (no == -1)
                no = 0;
            if (no >= nextNo)
                no = nextNo - 1;
            return no;
         }
        
    }
}
