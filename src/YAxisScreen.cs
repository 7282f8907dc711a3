/*
 * Lays out a set of right-hand Y axes as child objects of a scrollable strip beside the wave area,
 * and draws the strip's background and active-axis markers. A zone mode gives each visible axis a
 * vertical share of the wave as fractions, where 0 is the top and 1 the bottom. ArrangeYAxis turns
 * those fractions into pixel rectangles using the wave span from SetWaveLocation. Axes whose spans
 * overlap are pushed into separate side-by-side columns, with earlier axes claiming lower columns
 * first. Setters and actions address axes by their index among RightYAxis children, while ZoomIn,
 * ZoomOut and the drawn markers act on the axis chosen by SetActiveNo.
 */
using System;
using System.Drawing;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Core.UI;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// Chooses how SetYAxisZone spreads visible axes over the wave height; None stores the type but
    /// leaves every zone as it was.
    /// </summary>
    public enum ZoneType
    {
        None,
        /// <summary>
        /// Every visible axis covers the whole height, so each visible axis ends up in its own
        /// column.
        /// </summary>
        Full,
        Slide,  // 사용 눈금 겹침.
        Auto,   // 사용 눈금 분할. 
        /// <summary>
        /// Free copies each axis's user zone set through SetUserZone. It is the only mode that
        /// leaves axes editable and draws the focus frame.
        /// </summary>
        Free,   // 원하는 구간 표시함.
    }

    public class YAxisScreen : Scroll
    {
        /// <summary>
        /// Index of the axis that ZoomIn, ZoomOut and the markers act on; it is -1 from the
        /// constructor until SetActiveNo is called.
        /// </summary>
        int activeNo;
        /// <summary>
        /// Raised by a tap gesture with null event args; the tap is not passed on to the base
        /// class.
        /// </summary>
        public EventHandler ZoneTypeChanged;

        /// <summary>
        /// These three sizes are re-derived from 1, 4 and 20 through XS whenever SetScale runs.
        /// </summary>
        int MARGIN_Graph = 1; // 그래프 간격
        int MARGIN_YAxis = 4; // 축 간격

        int SIZE_Axis = 20;             // 축 길이

        /// <summary>
        /// Top and height in pixels of the wave area; zone fractions are multiplied into this span,
        /// and MoveAxis divides pixel moves by the height.
        /// </summary>
        int waveStartY;
        int waveHeight = 50;

        /// <summary>
        /// Free mode with editing on is the starting state, the same edit state SetYAxisZone gives
        /// Free.
        /// </summary>
        ZoneType zoneType = ZoneType.Free;
        /// <summary>
        /// Kept so SetVisible can give the current edit state to an axis being shown, because
        /// SetEditMode only touches axes that are visible at that time.
        /// </summary>
        bool editable = true;

        public YAxisScreen(GraphObj parent = null)
            : base(parent)
        {
            activeNo = -1;
        }

        #region Draw

        /// <summary>
        /// Paints nothing when printing. On screen it fills the background, then draws a left
        /// border in the outer shade and a bottom border in the inner shade, each borderWidth
        /// thick. The focus frame is drawn before the mark so the triangle lands on top of it.
        /// </summary>
        public override void DrawPrivate(object dc)
        {
            Rectangle rc = new Rectangle();
            if (isPrint == false)
            {
                // Y축 그래프 배경 표시

                GetLocation(ref rc);
                PColor backColor = GetBackground();

                PColor inLineColor;
                PColor outLineColor;
                GetShadeColor(backColor, out inLineColor, out outLineColor);

                DrawIF.FillRectangle(dc, backColor, rc);

                // left edge
                Rectangle leftRect = rc;
                leftRect.Width = borderWidth;
                DrawIF.FillRectangle(dc, outLineColor, leftRect);

                // bottom edge
                Rectangle bottomRect = rc;
                bottomRect.Y = bottomRect.Bottom - borderWidth;
                bottomRect.Height = borderWidth;
                DrawIF.FillRectangle(dc, inLineColor, bottomRect);

                // The focus frame appears only in Free mode, the one mode where axes are editable.
                if (zoneType == ZoneType.Free)
                {
                    DrawActiveYAxisFocus(dc);
                }

                DrawActiveYAxisMark(dc);
            }
        }

        #endregion

        #region Arrangement

        /// <summary>
        /// Takes no size of its own; the scroll extent is recomputed by running Arrange.
        /// </summary>
        public override void SetVSize()
        {
            // 스크롤바 표시 영역을 설정합니다.
            Arrange();
        }

        /// <summary>
        /// Skipped until there are children and the strip has a nonzero size.
        /// </summary>
        public override void ArrangePrivate()
        {
            if (children != null && Width > 0 && Height > 0)
            {
                // ArrangeYAxis runs twice because CheckYAxisPos compares the Y and Height of
                // earlier axes, and SetYAxisX only writes those later in the same pass. The second
                // run assigns columns from the geometry that the first run produced.
                ArrangeYAxis();
                ArrangeYAxis();

                int axisSize = 0;

                foreach (GraphObj axis in children)
                {
                    if (axis is YAxis)
                    {
                        YAxis rightYAxis = axis as YAxis;

                        if (rightYAxis.Visible && axisSize < rightYAxis.X + rightYAxis.Width)
                        {
                            axisSize = rightYAxis.X + rightYAxis.Width;
                        }
                    }
                }

                // The virtual width is the rightmost edge of any visible axis plus margins and 2
                // extra pixels: a rightmost edge of 157 with unscaled margins gives 157 + 4 + 1 +
                // 2 = 164.
                axisSize += MARGIN_YAxis + MARGIN_Graph + 2;

                SetVSize(axisSize, Height);

                // The current view point is applied again after the virtual size changes.
                SetVPosition(viewPointX, viewPointY);
            }
        }

        #endregion

        #region Mouse

        /// <summary>
        /// A tap only raises ZoneTypeChanged; any other press goes to the base class.
        /// </summary>
        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (gesture != null && gesture is TapGesture)
            {
                if (ZoneTypeChanged != null)
                {
                    ZoneTypeChanged(this, null);
                }
            }
            else
            {
                base.MouseDown(button, point, gesture);
            }
        }

        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (gesture != null)
            {
                // Pinches, and pans that move more than 1 pixel vertically, go to target with the
                // point shifted by the Transformation offset. Horizontal pans and plain mouse
                // moves fall through to base.MouseMove.
                if (gesture is PinchGesture || (gesture is PanGesture && Math.Abs((gesture as PanGesture).Translation.Y) > 1))
                {
                    Point offset = Transformation();
                    point.Offset(offset);
                    if (target != null)
                    {
                        target.MouseMove(button, point, gesture);
                    }
                }
                else
                {
                    base.MouseMove(button, point, gesture);
                }
            }
            else
            {
                base.MouseMove(button, point, gesture);
            }
        }

        #endregion

        #region Yaxis

        /// <summary>
        /// No range check is made here; the methods that use the index skip their work when no axis
        /// is found.
        /// </summary>
        public void SetActiveNo(int no)
        {
            this.activeNo = no;
        }

        public int GetActiveNo()
        {
            return this.activeNo;
        }

        public ZoneType GetZoneType()
        {
            return zoneType;
        }

        /// <summary>
        /// Only stores the span; the axes move on the next arrangement, while MoveAxis uses the new
        /// height at once.
        /// </summary>
        public void SetWaveLocation(int startY, int height)
        {
            this.waveStartY = startY;
            this.waveHeight = height;
        }

        public void SetColor(int no, PColor color)
        {
            // Each setter looks up the axis by its index among RightYAxis children and does
            // nothing if none is found.
            RightYAxis axis = (RightYAxis)GetChild(no, typeof(RightYAxis));
            if (axis != null)
            {
                axis.ForeColor = color;
            }
        }

        public void SetMinMax(int no, double min, double max)
        {
            RightYAxis axis = (RightYAxis)GetChild(no, typeof(RightYAxis));
            if (axis != null)
            {
                axis.SetMinMax(min, max);
            }
        }

        /// <summary>
        /// min and max are percentages counted up from the bottom, and they are stored as fractions
        /// from the top. For example, max 80 and min 20 give ZoneUserTop 0.2 and ZoneUserBottom
        /// 0.8. They take effect only when ArrangeFree runs.
        /// </summary>
        public void SetUserZone(int no, double min, double max)
        {
            RightYAxis axis = (RightYAxis)GetChild(no, typeof(RightYAxis));
            if (axis != null)
            {
                axis.ZoneUserTop = 1 - max / 100.0;
                axis.ZoneUserBottom = 1 - min / 100.0;
            }
        }

        public void SetVisible(int no, bool visible)
        {
            RightYAxis axis = (RightYAxis)GetChild(no, typeof(RightYAxis));
            if (axis != null)
            {
                axis.Visible = visible;
                // The edit state is pushed only when the axis becomes visible, so a newly shown
                // axis follows the current zone mode.
                if (axis.Visible)
                {
                    axis.Editable = editable;
                }
            }
        }

        public void SetLabel(int no, string label)
        {
            RightYAxis axis = (RightYAxis)GetChild(no, typeof(RightYAxis));
            if (axis != null)
            {
                axis.SetLabel(label);
            }
        }

        public void SetTitle(int no, string title)
        {
            RightYAxis axis = (RightYAxis)GetChild(no, typeof(RightYAxis));
            if (axis != null)
            {
                axis.Title = title;
            }
        }

        public void SetUnit(int no, string unit)
        {
            RightYAxis axis = (RightYAxis)GetChild(no, typeof(RightYAxis));
            if (axis != null)
            {
                axis.SetUnit(unit);
            }
        }

        public int GetYAxisNum()
        {
            return GetChildNum(typeof(RightYAxis));
        }

        public YAxis GetYAxis(int no)
        {
            return GetChild(no, typeof(RightYAxis)) as YAxis;
        }

        /// <summary>
        /// Stores the mode and rewrites the zone fractions of visible axes. Pixel positions change
        /// only on the next ArrangeYAxis. Only Free turns editing on.
        /// </summary>
        public void SetYAxisZone(ZoneType type)
        {
            zoneType = type;

            switch (zoneType)
            {
                case ZoneType.Full:
                    ArrangeFull();
                    SetEditMode(false);
                    break;

                case ZoneType.Slide:
                    ArrangeSlide();
                    SetEditMode(false);
                    break;

                case ZoneType.Auto:
                    ArrangeAuto();
                    SetEditMode(false);
                    break;

                case ZoneType.Free:
                    ArrangeFree();
                    SetEditMode(true);   // free mode에서만 기능 설정하고자 함.
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Hidden axes keep their old zones in this mode and in the other arrange modes.
        /// </summary>
        public void ArrangeFull()
        {
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.Visible)
                    {
                        axis.ZoneTop = 0;
                        axis.ZoneBottom = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Visible axes get zones of equal height, each shifted down by slide from the one before.
        /// With 5 visible, slide is 0.025 and rate is 0.9, so axis k spans 0.025k to 0.9 + 0.025k
        /// and the last one ends at 1.0.
        /// </summary>
        public void ArrangeSlide()
        {
            int visibleChildNum = GetVisbileChildNum(typeof(YAxis));
            double slide = 0.025;   // 슬라이드 되는 비율.
            // Above 12 visible axes, the total shift is held at 0.3: with 16 visible, slide is
            // 0.02 and each zone is 0.7 high.
            if (visibleChildNum > 12)
            {
                // 표시 영역을 30%까지만 사용. (1+ visiblieChildNum*slide = 1/0.7)
                slide = 0.3 / (visibleChildNum - 1);
            }

            int childNum = GetChildNum(typeof(YAxis));
            // rate is the height of every zone, which makes the last visible zone end at exactly
            // 1.
            double rate = visibleChildNum > 0 ? (1 - slide * (visibleChildNum - 1)) : 1;

            int no = 0;
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.Visible)
                    {
                        axis.ZoneTop = slide * no;
                        axis.ZoneBottom = rate + slide * no;
                        no++;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the height into equal bands in child order: 4 visible axes get 0–0.25, 0.25–0.5,
        /// 0.5–0.75 and 0.75–1. With no visible axis the division gives infinity, but no axis is
        /// written.
        /// </summary>
        public void ArrangeAuto()
        {
            int childNum = GetChildNum();
            int visibleChildNum = GetVisbileChildNum(typeof(YAxis));
            double rate = 1.0 / visibleChildNum;

            int no = 0;
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.Visible)
                    {
                        axis.ZoneTop = rate * no;
                        axis.ZoneBottom = rate * (no + 1);
                        no++;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the zones last set through SetUserZone.
        /// </summary>
        public void ArrangeFree()
        {
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.Visible)
                    {
                        axis.ZoneTop = axis.ZoneUserTop;
                        axis.ZoneBottom = axis.ZoneUserBottom;
                    }
                }
            }
        }

        /// <summary>
        /// Acts on the axis given by index, unlike ZoomIn and ZoomOut.
        /// </summary>
        public void ZoomAxis(int axisNo, double scale)
        {
            YAxis axis = GetYAxis(axisNo);
            if (axis != null)
            {
                axis.ZoomAxis(scale);
            }
        }

        public void MoveAxis(int axisNo, int move)
        {
            YAxis axis = GetYAxis(axisNo);
            if (axis != null)
            {
                // A pixel move becomes a fraction of the wave height: 10 pixels over a 50-pixel
                // wave gives 0.2.
                double dy = move * 1.0 / waveHeight;
                axis.MoveAxis(dy);
            }
        }

        public void SetGrid(int axisNo, double grid)
        {
            YAxis axis = GetYAxis(axisNo);
            if (axis != null)
            {
                axis.SetGrid(grid);
            }
        }

        public void SetUserGridOn(int axisNo, bool used)
        {
            YAxis axis = GetYAxis(axisNo);
            if (axis != null)
            {
                axis.SetUserGridOn(used);
            }
        }

        public void PaneAxis(int axisNo, double value)
        {
            YAxis axis = GetYAxis(axisNo);
            if (axis != null)
            {
                axis.PaneAxis(value);
            }
        }

        public void ResetZone(int axisNo)
        {
            YAxis axis = GetYAxis(axisNo);
            if (axis != null)
            {
                axis.ResetZone();
            }
        }

        /// <summary>
        /// Acts on the active axis and does nothing when none is found.
        /// </summary>
        public void ZoomIn()
        {
            YAxis axis = GetActiveAxis();
            if (axis != null)
            {
                axis.ZoomIn();
            }
        }

        public void ZoomOut()
        {
            YAxis axis = GetActiveAxis();
            if (axis != null)
            {
                axis.ZoomOut();
            }
        }

        /// <summary>
        /// Applied to every Y axis, hidden or not.
        /// </summary>
        public void SetLimit(bool limit)
        {
            foreach(GraphObj obj in children)
            {
                if(obj is YAxis)
                {
                    (obj as YAxis).SetLimit(limit);
                }
            }
        }

        /// <summary>
        /// Returns 0 when no axis is active, the same value as the first column.
        /// </summary>
        public int GetActiveAxisPosition()
        {
            int pos = 0;

            YAxis axis = GetActiveAxis();
            if (axis != null)
            {
                pos = axis.position;
            }

            return pos;
        }

        /// <summary>
        /// Base scaling runs first, then the margins and axis length are re-derived from their
        /// unscaled values through XS.
        /// </summary>
        public override void SetScale(bool print, double xScale, double yScale)
        {
            base.SetScale(print, xScale, yScale);

            MARGIN_Graph = (int)XS(1);
            MARGIN_YAxis = (int)XS(4);
            SIZE_Axis = (int)XS(20);
        }

        /// <summary>
        /// Returns the width of the widest visible axis in the active axis's column plus one axis
        /// margin. With no active axis, column 0 is measured.
        /// </summary>
        public int GetActiveAxisWidth()
        {
            int activePosition = GetActiveAxisPosition();   // 지정된 축위치 (회전 정보)

            int children = GetYAxisNum();
            int width = 0;
            for(int no = 0; no < children; no++)
            {
                YAxis axis = GetYAxis(no);
                if (axis.Visible && axis.position == activePosition)
                {
                    if (axis.Width > width)
                    {
                        width = axis.Width;
                    }
                }
            }

            return width + MARGIN_YAxis;
        }

        /// <summary>
        /// Assigns columns, gives every axis in a column the same digit count, and places the
        /// columns left to right, each one after the previous column's width and margins.
        /// </summary>
        void ArrangeYAxis()
        {
            SetupYAxisPos();

            int fontWidth = FontSize / 2;

            int beginX = 0;

            SetupYAxisFormat();

            int maxPos = GetYAxisMaxPos();

            // Invisible axes sit at position -1, so when none is visible maxPos is -1 and nothing
            // is placed.
            for (int pos = 0; pos <= maxPos; pos++) // 최대 pos를 기준으로 순회함.
            {
                YAxis axis = GetYAxisFromPos(pos);
                int maxColumnNum = GetYAxisMaxColumnNum(pos);
                // Every axis in a column gets the largest digit count found there, so the whole
                // column shares one width.
                int columnNum = maxColumnNum;

                SetYAxisColumnNum(pos, columnNum);

                // Unscaled, the first column starts at 4 + 1 = 5. If that column is 74 wide, the
                // next one starts at 5 + 74 + 4 + 4 + 1 = 88.
                beginX = beginX + MARGIN_YAxis + MARGIN_Graph;
                // With FontSize 12, fontWidth is 6, and 5 digit columns give 6 × 7 + 12 = 54 as
                // the argument to XS, with SIZE_Axis then added.
                int yAxisWidth = (int)XS(fontWidth * (columnNum + 2) + fontWidth * 2) + SIZE_Axis;
                SetYAxisX(pos, beginX);
                SetYAxisWidth(pos, yAxisWidth);
                beginX = beginX + yAxisWidth + MARGIN_YAxis;
            }
        }

        /// <summary>
        /// Runs each axis's SetupFormat before ColumnNum is read for the widths.
        /// </summary>
        void SetupYAxisFormat()
        {
            foreach(GraphObj child in children)
            {
                if(child is YAxis)
                {
                    (child as YAxis).SetupFormat();
                }
            }
        }

        /// <summary>
        /// Visible axes are placed in index order, so each one only has to avoid the columns taken
        /// by earlier axes.
        /// </summary>
        void SetupYAxisPos()
        {
            int yaxisNum = GetYAxisNum();

            for (int no = 0; no < yaxisNum; no++)
            {
                YAxis axis = GetYAxis(no);

                if (axis.Visible)
                {
                    axis.position = GetYAxisPos(no);    // 위치 설정
                }
                else
                {
                    axis.position = -1;     // invisible
                }
            }
        }

        /// <summary>
        /// Tries columns 0 up to no - 1 and takes the first free one; if all are taken, the loop
        /// ends at no, which opens a new column. Axis 0 therefore always lands in column 0. In Full
        /// mode visible axes fill columns 0, 1, 2 in order.
        /// </summary>
        int GetYAxisPos(int no)              // 해당 축이 설정될 위치.
        {
            int pos = 0;
            for (; pos < no; pos++)      // 순서대로 레이블 위치 설정.
            {
                if (CheckYAxisPos(no, pos))  // 설정될 수 있으면.
                {
                    break;
                }
            }

            return pos;
        }

        /// <summary>
        /// Two spans clash only if each starts above the other's end. Axes that merely touch, where
        /// one's bottom equals the other's Y, can share a column.
        /// </summary>
        bool CheckYAxisPos(int no, int pos)  // 해당 위치로  AXIS가 설정될 수있는지 검사(y좌표 겹침 확인)
        {
            bool valid = true;
            Rectangle rect = GetYAxis(no).Rect;
            for (int i = 0; i < no; i++) // 자기 순번보다 낮은것만 검사.
            {
                YAxis refAxis = GetYAxis(i);
                if (refAxis.position == pos && refAxis.Visible && refAxis.Y < rect.Bottom && refAxis.Y + refAxis.Height > rect.Top)   // 가시성을 검사하지 않으면 항상 invisible인 것 때문에 마지막 위치에 놓이게 됨.
                {
                    valid = false;
                    break;
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns the highest column in use, or -1 when every axis is hidden.
        /// </summary>
        int GetYAxisMaxPos()
        {
            int maxPos = -1;
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.position > maxPos)
                    {
                        maxPos = axis.position;
                    }
                }
            }

            return maxPos;
        }

        /// <summary>
        /// Returns the last axis in child order at that column, or null for a negative or empty
        /// column.
        /// </summary>
        public YAxis GetYAxisFromPos(int pos)
        {
            YAxis findAxis = null;
            if (pos >= 0)
            {
                foreach (GraphObj child in children)
                {
                    if (child is YAxis)
                    {
                        YAxis axis = child as YAxis;
                        if (axis.position == pos)
                        {
                            findAxis = axis;
                        }
                    }
                }
            }
            return findAxis;
        }

        /// <summary>
        /// Sets X for the visible axes in the column and derives Y and Height from the zone. With
        /// waveStartY 10, waveHeight 50 and zone 0.25 to 0.75, Y rounds 22.5 up to 23 and Height is
        /// 25.
        /// </summary>
        void SetYAxisX(int pos, int x)
        {
            if (pos >= 0)
            {
                foreach (GraphObj child in children)
                {
                    if (child is YAxis)
                    {
                        YAxis axis = child as YAxis;
                        if(axis.Visible)
                        {
                            if (axis.position == pos)
                            {
                                int y = (int)Math.Floor(waveStartY + waveHeight * axis.ZoneTop + 0.5);
                                int height = (int)Math.Floor(waveHeight * (axis.ZoneBottom - axis.ZoneTop));
                                // A zone thinner than 2 pixels is clamped to a height of 2.
                                if(height < 2)
                                {
                                    height = 2;
                                }

                                axis.X = x;
                                axis.Y = y;
                                axis.Height = height;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only visible axes in the column are resized; hidden ones keep their last width.
        /// </summary>
        void SetYAxisWidth(int pos, int width)
        {
            if (pos >= 0)
            {
                foreach (GraphObj child in children)
                {
                    if (child is YAxis)
                    {
                        YAxis axis = child as YAxis;
                        if (axis.Visible && axis.position == pos)
                        {
                            axis.Width = width;
                        }
                    }
                }
            }
        }

        int GetYAxisMaxColumnNum()
        {
            int maxNum = 0;
            foreach (GraphObj child in children)
            {
                if(child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if(axis.ColumnNum > maxNum)
                    {
                        maxNum = axis.ColumnNum;
                    }
                }
            }

            return maxNum;
        }

        /// <summary>
        /// Hidden axes sit at -1, so any column from 0 up counts only visible axes.
        /// </summary>
        int GetYAxisMaxColumnNum(int pos)
        {
            int maxNum = 0;
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.position == pos)
                    {
                        if (axis.ColumnNum > maxNum)
                        {
                            maxNum = axis.ColumnNum;
                        }
                    }
                }
            }

            return maxNum;
        }


        void SetYAxisColumnNum(int columnNum)
        {
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    (child as YAxis).ColumnNum = columnNum;
                }
            }
        }

        void SetYAxisColumnNum(int pos, int columnNum)       // Y축의 표시숫자 개수 설정.
        {
            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.position == pos)
                    {
                        axis.ColumnNum = columnNum;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the axis numbered activeNo among the RightYAxis children.
        /// </summary>
        YAxis GetActiveAxis()
        {
            return GetYAxis(activeNo);
        }


        /// <summary>
        /// Hidden axes keep their previous Editable flag; SetVisible gives them the stored one when
        /// they are shown.
        /// </summary>
        void SetEditMode(bool editable)
        {
            this.editable = editable;

            foreach (GraphObj child in children)
            {
                if (child is YAxis)
                {
                    YAxis axis = child as YAxis;
                    if (axis.Visible)
                    {
                        axis.Editable = editable;
                    }
                }
            }
        }

        #endregion

        #region Draw


        /// <summary>
        /// Draws a small cyan triangle pointing up, with its tip 3 pixels in from the axis's left
        /// edge at its bottom, reaching 6 pixels below the axis.
        /// </summary>
        void DrawActiveYAxisMark(object dc)
        {
            YAxis axis = GetActiveAxis();
            Rectangle axisRect = new Rectangle();
            if (axis != null && axis.Visible)
            {
                axis.GetLocation(ref axisRect);

                int size = 6;
                Point[] points = new Point[3];

                points[0].X = axisRect.Left + 3;
                points[0].Y = axisRect.Bottom;

                points[1].X = points[0].X - size / 2;
                points[1].Y = points[0].Y + size;

                points[2].X = points[0].X + size / 2;
                points[2].Y = points[0].Y + size;

                DrawIF.FillPolygon(dc, PColor.Cyan, points);
                DrawIF.DrawPolygon(dc, PColor.Black, points, 1);
            }
        }

        void DrawActiveYAxisFocus(object dc)
        {
            YAxis axis = GetActiveAxis();
            Rectangle axisRect = new Rectangle();
            if (axis != null && axis.Visible)
            {
                axis.GetLocation(ref axisRect);

                // The frame reaches 4 pixels beyond the axis on the left, top and right, and 20
                // pixels below it, which holds the 6-pixel triangle from DrawActiveYAxisMark.
                int w = 4;  // frame overlap
                Rectangle focusRect = new Rectangle(axisRect.Left - w, axisRect.Top - w, axisRect.Width + w * 2, axisRect.Height + w * 6);

                PColor inColor;
                PColor outColor;
                DrawHelper.GetShadeColor(axis.BackColor, out inColor, out outColor);

                DrawIF.FillShadowedRect(dc, focusRect, 1, BackColor, inColor, outColor);
            }
        }

        #endregion
    }
}
