/*
 * Base class for a vertical value axis. It keeps the value range and three grid steps, maps values
 * to pixel rows and back, draws grid lines and tick numbers, and turns mouse and gesture input
 * into handler calls such as AxisZoomed, AxisMoved, AxisPaned and AxisReseted. SetMinMax
 * recomputes the grid steps from the span unless a user grid is on. SetupFormat builds the number
 * format from the range and grids, and GetEColumnNum and DrawFNumbers use it afterwards.
 * MouseDown, MouseMove and MouseUp share flags, so a press and release without movement raises
 * AxisZoomIn or AxisZoomOut, while a drag raises AxisChanged on release.
 */
using System;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// Base class to show Y axis.
    /// Also it keeps the minimum and maximum value by it.
    /// </summary>
    public abstract class YAxis : Axis
    {
        #region Axis handler

        /// <summary>
        /// Public delegate fields. AxisZoomed, AxisMoved, AxisPaned and AxisReseted receive this
        /// axis's index among its YAxis siblings; the EventHandler ones are raised with null
        /// arguments.
        /// </summary>
        public ZoomAxisHandler AxisZoomed;
        public MoveAxisHandler AxisMoved;
        public ResetAxisHandler AxisReseted;
        public PaneAxisHandler AxisPaned;
        public EventHandler AxisZoomIn;
        public EventHandler AxisZoomOut;
        public EventHandler AxisChanged;
        public EventHandler AxisWheeling;
        #endregion

        #region Data

        /// <summary>
        /// Compared with the WaveForm's active axis position in Draw, to choose which axis prints.
        /// </summary>
        public int position;
        /// <summary>
        /// Three grid steps indexed by GridDensity cast to int; SetMinMax stores them largest
        /// first, and SetupFormat reads index 0 for the decimal count.
        /// </summary>
        protected double[] grids;
        /// <summary>
        /// While true, SetMinMax changes the range but keeps the grid steps already set.
        /// </summary>
        protected bool userGridOn = false;
        public double axisMin;
        public double axisMax;
        /// <summary>
        /// Width of the number column: set by SetupFormat, and for non-Fixed formats replaced by
        /// the measured widest label.
        /// </summary>
        protected int columnNum;
        public int ColumnNum { get { return columnNum; } set { columnNum = value; } }
        AxisType type = AxisType.Linear;
        GridDensity gridDensity = GridDensity.Normal;
        /// <summary>
        /// When set, GetY clamps results to the axis band from Y - 1 to Y + Height.
        /// </summary>
        bool limit = false;

        /// <summary>
        /// isAxisMovedX is set when MouseDown hits a non-active axis; isAxisMovedY is set by any
        /// MouseMove or a double-click reset. MouseUp reads both and clears them.
        /// </summary>
        private bool isAxisMovedX = false;
        private bool isAxisMovedY = false;

        /// <summary>
        /// Pinch thresholds, with index 3 at 1.0; AxisZoomed fires each time the pinch scale passes
        /// the next threshold above or below the current index.
        /// </summary>
        private float[] pinchScales = new float[] { 0.4f, 0.6f, 0.8f, 1f, 1.2f, 1.4f, 1.6f, 1.8f };
        private int pinchScaleIndex = 3; //This is for saving the index of pinchScales.

        private double axisOriginMin = -100;//Only used when user clicked axis. Use to revert the axis to the origin.
        private double axisOriginMax = 100;//Only used when user clicked axis. Use to revert the axis to the origin.

        /// <summary>
        /// SetMinMax resets this to 4, where yScales holds 1.0; ZoomIn and ZoomOut save their
        /// stepped index and restore it after calling SetMinMax.
        /// </summary>
        private int axisScale = 4;//different from grids, fixed number matched to axisScales array.

        /// <summary>
        /// Fractions of the height from 0 (top) to 1 (bottom). The ZoneUser pair is what ZoomAxis
        /// and MoveAxis edit, and each change is copied into ZoneTop and ZoneBottom.
        /// </summary>
        public double ZoneTop { get; set; }
        public double ZoneBottom { get; set; }
        public double ZoneUserTop { get; set; } //to remember user's move info
        public double ZoneUserBottom { get; set; } //to remember user's move info

        public bool ShowNo { get; set; }
        public bool Editable { get; set; }
        public string Title { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Defaults: a linear axis over -100..100, grid steps 100, 50 and 20, six columns, the full
        /// zone, editable, and numbered labels.
        /// </summary>
        public YAxis(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0)
            : base(parent, x, y, width, height)
        {
            this.position = 0;
            this.type = AxisType.Linear;
            this.gridDensity = GridDensity.Normal;
            this.limit = false;
            this.axisMin = -100;
            this.axisMax = 100;

            this.grids = new double[3];
            this.grids[0] = 100;
            this.grids[1] = 50;
            this.grids[2] = 20;

            this.columnNum = 6;
            this.ShowNo = true;
            this.ZoneTop = 0.0;
            this.ZoneBottom = 1.0;
            this.ZoneUserTop = 0.0;
            this.ZoneUserBottom = 1.0;
            this.Editable = true;
            axisOriginMin = -100;
            axisOriginMax = 100;
            this.Title = "";
        }
        #endregion

        #region Paint related

        /// <summary>
        /// On screen every axis draws itself; when printing, only the axis whose position matches
        /// the WaveForm's active axis is drawn. A WaveForm ancestor is required.
        /// </summary>
        public override void Draw(object dc)
        {
            Rectangle rect = Rectangle.Empty;

            GetLocation(ref rect);

            WaveForm wf = GetParent(typeof(WaveForm)) as WaveForm;
            var activeAxisNo = wf.GetActiveYAxisPosition();

            if (!isPrint || (isPrint && position == activeAxisNo))
            {
                DrawYAxis(dc, rect, ForeColor);
            }
        }

        /// <summary>
        /// The step comes from the current gridDensity. In the Auto zone it becomes double.MaxValue
        /// with dashed lines, and the bottom row gets its own line unless axisMin is 0.
        /// </summary>
        public override void DrawGrid(object dc, int pos00, int pos01, PColor color)
        {
            Rectangle rect = Rectangle.Empty;

            if (Height > 0)
            {
                GetLocation(ref rect);

                double grid = grids[(int)gridDensity];
                var parent = GetParent(typeof(YAxisScreen)) as YAxisScreen;
                var zoneType = parent.GetZoneType();
                DashStyle ds = DashStyle.Solid;

                if (zoneType == ZoneType.Auto)
                {
                    grid = Double.MaxValue;

                    //prohibit 0 line to draw
                    if (axisMin != 0)
                        DrawIF.DrawLine(dc, new Point(pos00, rect.Top + Height - 1), new Point(pos01, rect.Top + Height - 1), color);

                    ds = DashStyle.Dash;
                }

                // For an inverted axis (axisMin above axisMax) the step is passed negated, so its
                // sign follows axisMax - axisMin.
                if (axisMin < axisMax)
                    DrawIF.DrawHorizontalLines(dc, pos00, rect.Top, pos01, rect.Top + Height - 1, axisMin, axisMax, grid, ds, color);
                else
                    DrawIF.DrawHorizontalLines(dc, pos00, rect.Top, pos01, rect.Top + Height - 1, axisMin, axisMax, -grid, ds, color);

            }
        }

        /// <summary>
        /// Same as the other overload, but with the density given by the caller, always solid
        /// lines, and no zone-type check.
        /// </summary>
        public override void DrawGrid(object dc, GridDensity density, int pos00, int pos01, PColor color)
        {
            Rectangle rect = Rectangle.Empty;

            if (Height > 0)
            {
                GetLocation(ref rect);

                if (axisMin < axisMax)
                    DrawIF.DrawHorizontalLines(dc, pos00, rect.Top, pos01, rect.Top + Height - 1, axisMin, axisMax, grids[(int)density], DashStyle.Solid, color);
                else
                    DrawIF.DrawHorizontalLines(dc, pos00, rect.Top, pos01, rect.Top + Height - 1, axisMin, axisMax, -grids[(int)density], DashStyle.Solid, color);
            }
        }

        /// <summary>
        /// Empty hook that Draw calls with the axis rectangle and ForeColor.
        /// </summary>
        protected virtual void DrawYAxis(object dc, Rectangle rect, PColor color) { }
        #endregion

        #region Label, Unit, Min, Max and Format

        /// <summary>
        /// A non-empty Title is used as it stands. Otherwise the text is an optional two-digit,
        /// one-based "Wnn:" prefix, then the label, then the unit in brackets; the third axis with
        /// label Temp and unit C gives "W03:Temp [C]".
        /// </summary>
        public override string GetDisplayLabel()
        {
            string str = "";

            if (Title.Length > 0)
            {
                str = Title;
            }
            
            else
            {
                if (ShowNo)
                {
                    var no = GetChildNo(typeof(YAxis));
                    str = string.Format("W{0:00}:", no + 1);
                }

                if (unit.Length > 0)
                    str = str + label + " [" + unit + "]";
                else
                    str += label;
            }

            return str;
        }
        #endregion

        #region UI event
        /// <summary>
        /// The base handler runs only for plain mouse input. A pinch start resets the threshold
        /// index to 1.0. Pressing an axis other than the active one raises Activated and sets
        /// isAxisMovedX, so the release will not zoom.
        /// </summary>
        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (gesture == null)
                base.MouseDown(button, point, gesture);

            if (gesture != null && gesture is PinchGesture)
                pinchScaleIndex = 3;

            WaveForm wf = GetParent(typeof(WaveForm)) as WaveForm;
            var activeAxisPos = wf.GetActiveYAxisNo(); //Actual Y Axsis position
            var pos = GetChildNo(typeof(YAxis));

            if (pos != activeAxisPos)
            {
                Activated?.Invoke(this, null);
                isAxisMovedX = true;
            }
            else
            {
                isAxisMovedX = false;
            }

            // Stored as the starting point for the drag deltas that MouseMove computes.
            preMousePos = point;
        }

        /// <summary>
        /// Static, so every YAxis instance shares the last pointer position.
        /// </summary>
        static private Point preMousePos = Point.Empty;

        /// <summary>
        /// Branches are tried in order: pinch, then editable pan, then editable mouse drag, then
        /// non-editable pan, and finally the base handler. Every path marks isAxisMovedY.
        /// </summary>
        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (Editable && gesture != null && gesture is PinchGesture)
            {
                PinchGesture pg = gesture as PinchGesture;
                // Zooming up: the scale must pass the threshold above the current index.
                // AxisZoomed gets the raw scale, not the threshold.
                if (pinchScaleIndex < pinchScales.Length - 1 && pg.Scale > pinchScales[pinchScaleIndex + 1])
                {
                    if (AxisZoomed != null)
                    {
                        var pos = GetChildNo(typeof(YAxis));
                        AxisZoomed.Invoke(this, pos, pg.Scale);

                        // Advances to the first threshold not below the scale. From index 3, scale
                        // 1.45 moves the index to 6 (1.6), so the next zoom needs a scale above
                        // 1.8.
                        while (pinchScaleIndex < pinchScales.Length - 1 && pg.Scale > pinchScales[pinchScaleIndex])
                        {
                            pinchScaleIndex++;
                        }
                    }
                }

                // Zooming down mirrors this: from index 3, scale 0.7 is below 0.8, AxisZoomed
                // fires, and the loop stops at index 1 (0.6).
                if (pinchScaleIndex > 0 && pg.Scale < pinchScales[pinchScaleIndex - 1])
                {
                    if (AxisZoomed != null)
                    {
                        var pos = GetChildNo(typeof(YAxis));
                        AxisZoomed.Invoke(this, pos, pg.Scale);

                        while (pinchScaleIndex > 0 && pg.Scale < pinchScales[pinchScaleIndex])
                        {
                            pinchScaleIndex--;
                        }
                    }
                }
            }
            else if (Editable && gesture != null && gesture is PanGesture && AxisMoved != null)
            {
                var pos = GetChildNo(typeof(YAxis));
                var pg = gesture as PanGesture;
                AxisMoved.Invoke(this, pos, pg.Translation.Y);
            }
            else if (Editable && AxisMoved != null)
            {
                // Mouse drags report the vertical pixel change since the last event, and only when
                // it is not zero.
                Point diff = new Point(point.X - preMousePos.X, point.Y - preMousePos.Y);

                if (diff.Y != 0)
                {
                    var pos = GetChildNo(typeof(YAxis));
                    AxisMoved.Invoke(this, pos, diff.Y);
                }

                preMousePos = point;
            }
            else if (!Editable && gesture != null && gesture is PanGesture && AxisPaned != null)
            {
                var pg = gesture as PanGesture;

                if (pg.Translation.Y != 0)
                {
                    var pos = GetChildNo(typeof(YAxis));
                    // Converts the pan distance to data units and rounds away from zero to a whole
                    // number. With Height 200 and span 10, a 5-pixel pan gives 0.25, which becomes
                    // 1.
                    var value = (pg.Translation.Y * 1.0) / (this.Height) * (axisMax - axisMin);
                    double incrementValue = 0;
                    if (value > 0)
                        incrementValue = Math.Ceiling(value);
                    else
                        incrementValue = Math.Floor(value);

                    AxisPaned.Invoke(this, pos, incrementValue);
                }
            }
            else
            {
                base.MouseMove(button, point, gesture);
            }

            // Set even when the base handler ran, so any movement makes MouseUp raise AxisChanged
            // instead of a zoom.
            isAxisMovedY = true;
        }

        /// <summary>
        /// A reset also sets isAxisMovedY, so a following MouseUp raises AxisChanged rather than a
        /// zoom.
        /// </summary>
        public override void MouseDoubleClick(MouseButtons button, Point point)
        {
            if (Editable && AxisReseted != null)
            {
                var pos = GetChildNo(typeof(YAxis));

                AxisReseted.Invoke(this, pos);
                isAxisMovedY = true;
            }
            else
                base.MouseDoubleClick(button, point);
        }

        /// <summary>
        /// Pans by the current grid step times the pinch velocity; step 50 at velocity 0.2 pans by
        /// 10. AxisWheeling is raised after that.
        /// </summary>
        public override void MouseMove(Point point, Gesture gesture = null)
        {
            if (AxisPaned != null && gesture != null && gesture is PinchGesture)
            {
                PinchGesture pg = gesture as PinchGesture;
                var pos = GetChildNo(typeof(YAxis));
                var grid = grids[(int)gridDensity];
                var value = grid * pg.Velocity;

                AxisPaned.Invoke(this, pos, value);

                AxisWheeling?.Invoke(this, null);
            }
            else
            {
                base.MouseMove(point, gesture);
            }
        }

        /// <summary>
        /// No movement: a left button raises AxisZoomIn and a right button raises AxisZoomOut.
        /// Vertical movement raises AxisChanged. Only activating another axis raises nothing.
        /// </summary>
        public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
        {
            base.MouseUp(button, point, gesture);

            if (!isAxisMovedX && !isAxisMovedY)
            {
                if (button == MouseButtons.Left)
                {
                    AxisZoomIn?.Invoke(this, null);
                }
                else if (button == MouseButtons.Right)
                {
                    AxisZoomOut?.Invoke(this, null);
                }
            }
            else if (isAxisMovedY)
            {
                AxisChanged?.Invoke(this, null);
            }

            isAxisMovedX = false;
            isAxisMovedY = false;
        }
        #endregion

        #region Scale and Position

        public override void SetScale(bool print, double xScale, double yScale)
        {
            base.SetScale(print, xScale, yScale);

            // Ticks on a vertical axis are horizontal, so their lengths are scaled with XS.
            majorGridLength = XS(5);
            minorGridLength = XS(3);
        }
        #endregion

        #region YAxis and Data Area Relationship

        /// <summary>
        /// Maps both ends. The combined status is Normal only when both per-end statuses equal zero
        /// after mapping.
        /// </summary>
        public void GetY(double min, DataStatus statusMin, double max, DataStatus statusMax, out int posMin, out int posMax, ref DataStatus status)
        {
            posMin = GetY(min, ref statusMin);
            posMax = GetY(max, ref statusMax);

            if (statusMin == 0 && statusMax == 0)
            {
                status = DataStatus.Normal;
            }
            else
                status = DataStatus.NG;
        }

        /// <summary>
        /// NG values at or beyond the float range are first reclassified as Big or Small. Normal
        /// values map within Height - 1 pixels and are clamped to the short range. Big and Small go
        /// to short.MinValue or short.MaxValue, depending on axis direction, and are reported as
        /// Normal. Anything else gives 0 with status NG.
        /// </summary>
        public int GetY(double data, ref DataStatus status)
        {
            int pos;

            DataStatus targetStatus = status;
            if (status == DataStatus.NG)
            {
                if (data >= (double)float.MaxValue)
                    targetStatus = DataStatus.Big;
                else if (data <= (double)float.MinValue)
                    targetStatus = DataStatus.Small;
            }

            switch (targetStatus)
            {
                case DataStatus.Normal:
                    {
                        double position = Y + DrawHelper.GetPositionFromMax(Height - 1, axisMin, axisMax, data);

                        const short MIN_CLIP = short.MinValue;
                        const short MAX_CLIP = short.MaxValue;

                        if (position < MIN_CLIP)
                            position = MIN_CLIP;
                        if (position > MAX_CLIP)
                            position = MAX_CLIP;

                        pos = (int)position;
                        break;
                    }
                case DataStatus.Big:
                    // On a normal axis, too-large values go far above the top (smallest y) and
                    // too-small values go far below.
                    pos = axisMin < axisMax ? short.MinValue : short.MaxValue;
                    status = DataStatus.Normal;
                    break;
                case DataStatus.Small:
                    pos = axisMin < axisMax ? short.MaxValue : short.MinValue;
                    status = DataStatus.Normal;
                    break;
                default:
                    pos = 0;
                    status = DataStatus.NG;
                    break;
            }

            // The optional limit pulls off-band results to one pixel above the top or to the
            // bottom edge.
            if (limit)
            {
                if (pos < Y)
                    pos = Y - 1;
                else if (pos > Y + Height)
                    pos = Y + Height;
            }

            return pos;
        }

        #endregion

        #region Zoom and Pan

        /// <summary>
        /// Nine zoom factors with 1.0 at index 4; the ratio between neighbouring entries is the
        /// zoom rate.
        /// </summary>
        private static double[] yScales = new double[] { 0.05, 0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0 };

        /// <summary>
        /// Stores the range as given, which may be inverted, and resets the origin and scale index.
        /// Grid steps are derived from a sorted copy: 0..100 gives a base of 10 and a ratio of 10,
        /// hence steps 20, 10 and 5.
        /// </summary>
        public virtual void SetMinMax(double min, double max)
        {
            this.axisMin = min;
            this.axisMax = max;

            axisOriginMin = min;
            axisOriginMax = max;
            axisScale = 4;

            if (min > max)
            {
                var temp = min;
                min = max;
                max = temp;
            }

            double dataRange = max - min;
            double minGridGap = dataRange / 4.0;

            double tenEngPower = Math.Floor(Math.Log10(minGridGap));
            double graphGridGap = Math.Pow(10, tenEngPower);

            // Span over the power-of-ten base always falls in [4, 40), so each branch covers part
            // of that interval: 15 and up, 5 to 15, below 5.
            double valueRange = (max - min) / graphGridGap;
            double grid, middle, high;
            if (valueRange >= 15)
            {
                grid = graphGridGap;
                middle = graphGridGap * 2.5;
                high = graphGridGap * 5;
            }
            else
            {
                if (valueRange >= 5)
                {
                    grid = graphGridGap / 2;
                    middle = graphGridGap;
                    high = graphGridGap * 2;
                }
                else
                {
                    grid = graphGridGap / 5;
                    middle = graphGridGap / 2;
                    high = graphGridGap;
                }
            }

            if (min >= max)
            {
                high = -high;
                middle = -middle;
                grid = -grid;
            }

            // Arguments go in largest first, so grids[0] holds the coarsest step, for example {20,
            // 10, 5}.
            if (!userGridOn)
                SetGrid(high, middle, grid);
        }

        /// <summary>
        /// Replaces only grids[0], the step SetupFormat reads for decimals.
        /// </summary>
        public void SetGrid(double grid)
        {
            grids[0] = grid;
        }

        public void SetGrid(double grid, double middle, double high)
        {
            grids[0] = grid;
            grids[1] = middle;
            grids[2] = high;
        }

        public void SetUserGridOn(bool used)
        {
            userGridOn = used;
        }

        #region Format related

        /// <summary>
        /// Fixed format: integer digits come from the larger absolute end (at least 1); decimals
        /// are -floor(log10(grids[0])) when the step is below 1, plus a column for the point and
        /// one for a sign. Range -100..100 with step 20 gives "{0,4:F0}"; range 0..1 with step 0.2
        /// gives "{0,3:F1}".
        /// </summary>
        public void SetupFormat()
        {
            int floatPointLength;
            double dataMin, dataMax, dataRange;

            if (formatType == DigitFormat.Fixed)
            {
                dataMin = Math.Abs(axisMin);
                dataMax = Math.Abs(axisMax);
                dataMax = dataMin < dataMax ? dataMax : dataMin;
                double maxSegment = Math.Log10(dataMax);
                columnNum = maxSegment > 0 ? (int)Math.Floor(maxSegment) + 1 : 1;

                double intervalValue = Math.Log10(Math.Abs(grids[0]));//for string display
                floatPointLength = intervalValue < 0 ? (int)-Math.Floor(intervalValue) : 0;

                if (floatPointLength > 0)
                {
                    columnNum += floatPointLength + 1;
                }

                if (axisMin < 0 || axisMax < 0)
                    columnNum++;

                format = string.Format("{{0,{0}:F{1}}}", columnNum, floatPointLength);
                return;
            }

            // Other formats take decimals as the distance between the larger end's exponent and
            // that of a quarter of the span. For -100..100 this is |2 - 1| = 1, so a linear axis
            // gets "{0,8:F1}".
            double maxMinRange = Math.Floor(Math.Log10(Math.Abs(axisMax - axisMin) / 4));
            double minIntegerPart = Math.Floor(Math.Log10(Math.Abs(axisMin)));
            double maxIntegerPart = Math.Floor(Math.Log10(Math.Abs(axisMax)));
            maxIntegerPart = minIntegerPart < maxIntegerPart ? maxIntegerPart : minIntegerPart;
            floatPointLength = (int)Math.Abs(maxIntegerPart - maxMinRange);


            if (type == AxisType.Linear)
            {
                columnNum = floatPointLength +7;
            }
            else
            {
                floatPointLength = 0;
                columnNum = 5;
            }
            format = string.Format("{{0,{0}:F{1}}}", columnNum, floatPointLength);

            // After the format is built, the column count becomes the widest label actually in
            // view.
            columnNum = GetEColumnNum();
        }

        /// <summary>
        /// Requires format to be set first. Labels are formatted exactly as they will appear, and
        /// the longest length is returned; the result is 0 when no grid value falls within the
        /// height.
        /// </summary>
        public int GetEColumnNum()
        {
            int maxColumn = 0;

            int height = Height;
            if (type == AxisType.Linear)
            {
                double gridInterval = grids[(int)GridDensity.Normal];

                //Can be (max - min) / grid + 1 but 2 more lines are made for smooth margin
                int maxGridNum = (int)Math.Ceiling((axisMax - axisMin) / gridInterval) + 2;
                double minGridValue = Math.Floor(axisMin / gridInterval) * gridInterval;

                for (int i = 0; i < maxGridNum; i++)
                {
                    double gridValue = gridInterval * i + minGridValue;
                    int pos = (int)DrawHelper.GetPositionFromMax(height, axisMin, axisMax, gridValue);
                    if (pos < 0 || pos > height)
                        continue;

                    string numStr = string.Format(format, gridValue);
                    DrawHelper.ChangeDecimalPoint(ref numStr);
                    DrawHelper.ShortenExponentStringA(ref numStr);
                    int strLen = numStr.Length;
                    if (strLen > maxColumn)
                        maxColumn = strLen;
                }
            }
            else
            {
                // The log branch maps over height - 1 and tries 1, 2 and 5 times each power of ten
                // from floor(log10 min) to ceil(log10 max), comparing them in log space.
                height--;
                double minValue = Math.Log10(axisMin);
                double maxValue = Math.Log10(axisMax);
                int minValueInt = (int)Math.Floor(minValue);
                int maxValueInt = (int)Math.Ceiling(maxValue);
                for (int i = minValueInt; i <= maxValueInt; i++)
                {
                    double value = Math.Pow(10, i);
                    for (int j = 0; j < 3; j++)
                    {
                        double[] graduationNum = new double[] { 1, 2, 5 };
                        double graduationValue = value * graduationNum[j];
                        double graduationCompareValue = Math.Log10(graduationValue);
                        int position = (int)DrawHelper.GetPositionFromMax(height, minValue, maxValue, graduationCompareValue);

                        if (position < 0 || position > height)
                            continue;

                        string numStr = string.Format(format, graduationValue);
                        DrawHelper.ChangeDecimalPoint(ref numStr);
                        DrawHelper.ShortenExponentStringA(ref numStr);
                        int strLen = numStr.Length;//compare this string length to max string length
                        if (strLen > maxColumn)
                            maxColumn = strLen;
                    }
                }
            }

            return maxColumn;
        }


        #endregion

        #endregion

        #region YAxis scroll
        /// <summary>
        /// Inverse of the linear mapping: row Y gives axisMax and row Y + Height - 1 gives axisMin.
        /// With Y 0, Height 201 and -100..100, row 100 gives 0. The status is always Normal.
        /// </summary>
        public DataStatus GetValue(int pos, ref double value)
        {
            pos = pos - Y;
            value = (double)((axisMin - axisMax) / (Height - 1) * pos + axisMax);
            return DataStatus.Normal;
        }

        /// <summary>
        /// Scales the user zone about its center: 0..1 at scale 0.5 becomes 0.25..0.75. This method
        /// does not clamp the result.
        /// </summary>
        public void ZoomAxis(double scale)
        {
            var centerRatio = (ZoneUserTop + ZoneUserBottom) / 2;

            ZoneUserTop = centerRatio - (centerRatio - ZoneUserTop) * scale;
            ZoneUserBottom = centerRatio + (ZoneUserBottom - centerRatio) * scale;

            ZoneTop = ZoneUserTop;
            ZoneBottom = ZoneUserBottom;
        }

        /// <summary>
        /// Shifts both edges and then clamps each one on its own, so pushing past an edge shrinks
        /// the zone: 0.2..0.8 moved by 0.3 becomes 0.5..1.0.
        /// </summary>
        public void MoveAxis(double moveZone)
        {
            ZoneUserTop += moveZone;
            ZoneUserBottom += moveZone;

            if (ZoneUserTop < 0)
            {
                ZoneUserTop = 0;
            }
            if (ZoneUserTop > 0.99)
            {
                ZoneUserTop = 0.99;
            }
            if (ZoneUserBottom < 0.01)
            {
                ZoneUserBottom = 0.01;
            }
            if (ZoneUserBottom > 1.0)
            {
                ZoneUserBottom = 1.0;
            }

            ZoneTop = ZoneUserTop;
            ZoneBottom = ZoneUserBottom;
        }

        public void ResetZone()
        {
            ZoneUserTop = 0;
            ZoneUserBottom = 1;

            ZoneTop = ZoneUserTop;
            ZoneBottom = ZoneUserBottom;
        }
        #endregion

        #region YAxis pan

        /// <summary>
        /// Shifts the range in data units; the grid steps and the format stay as they were.
        /// </summary>
        public void PaneAxis(double value)
        {
            axisMax += value;
            axisMin += value;
        }
        #endregion

        #region YAxis zoom in and out integer, called from touch keyboad

        /// <summary>
        /// Steps down one factor, with a floor at index 0, and narrows the span about its center by
        /// the ratio. At index 4, -100..100 becomes -50..50. At index 0 the ratio is 1 and only the
        /// grids are recomputed.
        /// </summary>
        public void ZoomIn()
        {
            var prevValue = yScales[axisScale];
            axisScale--;
            if (axisScale < 0)
                axisScale = 0;
            var rate = yScales[axisScale] / prevValue;

            var currentScaleNo = axisScale;
            var center = (axisMin + axisMax) / 2;
            var gap = (axisMax - axisMin) * rate;

            SetMinMax(center - gap / 2, center + gap / 2);
            // SetMinMax resets the index to 4, so the stepped index is restored here.
            axisScale = currentScaleNo;
        }

        /// <summary>
        /// Mirrors ZoomIn upward, capped at the last factor: index 4 to 5 doubles -100..100 to
        /// -200..200, and 5 to 6 widens it by 2.5.
        /// </summary>
        public void ZoomOut()
        {
            var prevValue = yScales[axisScale];
            axisScale++;
            if (axisScale > (yScales.Length - 1))
                axisScale = (yScales.Length - 1);

            var rate = yScales[axisScale] / prevValue;

            var currentScaleNo = axisScale;
            var center = (axisMin + axisMax) / 2;
            var gap = (axisMax - axisMin) * rate;

            SetMinMax(center - gap / 2, center + gap / 2);

            axisScale = currentScaleNo;
        }

        #endregion

        #region Zoom and Pan

        public void SetLimit(bool limit)
        {
            this.limit = limit;
        }
        #endregion

        #region Sub Routine

        /// <summary>
        /// Only the Fixed format draws numbers here; other formats draw nothing in this method.
        /// </summary>
        protected void DrawNumbers(object dc, int x, int y, int height, double min, double max, double grid,
                                        Alignment align, PColor color, int font, string format)
        {
            if (formatType == DigitFormat.Fixed)
                DrawFNumbers(dc, x, y, height, min, max, grid, align, color, font, format);
        }

        /// <summary>
        /// Labels start at floor(min / grid) * grid, with two extra steps for margin; with 0..100
        /// and step 20 the values run 0 to 120, and 120 falls outside the band. Each drawn label is
        /// raised by half the font height.
        /// </summary>
        protected void DrawFNumbers(object dc, int x, int y, int height, double min, double max, double grid, Alignment align, PColor color, int fontSize, string format)
        {
            height--;
            int minPos = y;
            int maxPos = y + height;
            int gridNum = (int)Math.Ceiling((max - min) / grid) + 2;//Can be (max - min) / grid + 1 but 2 more lines are made for smooth margin
            double minGrid = Math.Floor(min / grid) * grid;

            for (int i = 0; i < gridNum; i++)
            {
                double gridValue = grid * i + minGrid;
                // Clamped to the short range before the cast, as in GetY, since a step as large as
                // double.MaxValue puts the next value at an infinite distance.
                int pos = y + (int)Math.Max(short.MinValue, Math.Min(short.MaxValue, DrawHelper.GetPositionFromMax(height, min, max, gridValue)));

                // A label for a value equal to min is lifted by YS(4) before the band check.
                if (gridValue == min)
                {
                    pos -= YS(4);
                }
                if (pos >= minPos && pos <= maxPos)
                {
                    string numStr = string.Format(format, gridValue);
                    DrawHelper.ChangeDecimalPoint(ref numStr);
                    pos -= XS(fontSize / 2);
                    DrawIF.DrawText(dc, x, pos, fontSize, numStr, color);
                }
            }

            //To draw grid line when grid is not on (user setup). top/bottom is to exactly match with axis
            var parent = GetParent(typeof(YAxisScreen)) as YAxisScreen;
            var zoneType = parent.GetZoneType();
            // In the Auto zone, the exact min and max also get labels, plus short ticks that are
            // left out for the value 0; the min label is raised a full font height.
            if (zoneType == ZoneType.Auto)
            {
                int minPosition = y + (int)DrawHelper.GetPositionFromMax(height, min, max, min);
                if (minPosition >= minPos && minPosition <= maxPos)
                {
                    if (min != 0)
                        DrawIF.DrawLine(dc, new Point(x, minPosition), new Point(x - majorGridLength, minPosition), color); //0 is not included

                    string numStr = string.Format(format, min);
                    DrawHelper.ChangeDecimalPoint(ref numStr);
                    minPosition -= XS(fontSize);
                    DrawIF.DrawText(dc, x, minPosition, fontSize, numStr, color);
                }

                int maxPosition = y + (int)DrawHelper.GetPositionFromMax(height, min, max, max);
                if (maxPosition >= minPos && maxPosition <= maxPos)
                {
                    if (max != 0)
                        DrawIF.DrawLine(dc, new Point(x, maxPosition), new Point(x - majorGridLength, maxPosition), color); //0 is not included

                    string numStr = string.Format(format, max);
                    DrawHelper.ChangeDecimalPoint(ref numStr);
                    DrawIF.DrawText(dc, x, maxPosition, fontSize, numStr, color);
                }
            }
        }
        #endregion
    }
}
