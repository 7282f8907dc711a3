using System;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// The trend graph form. Create() builds the parts and joins them: the trend graph on the left,
    /// the splitter, and the Y-axis panel on the right. Each wave slot has its wave, Y axis, alarm
    /// band, indicator and four trips, all under the same slot number.
    /// </summary>
    public class WaveForm : GraphGroup
    {
        #region Parts

        protected TrendGraph trendGraph;
        protected YAxisGraph yAxisGraph;
        protected TrendAxis xAxis;
        protected YAxisScreen yAxisScreen;
        protected GraphGroup splitter;
        protected TrendScreen trendScreen;
        protected IndicatorGroup indicatorGroup;
        protected AlarmScreen alarmScreen;
        protected TripManager tripManager;
        protected MarkManager markManager;
        #endregion

        #region Events

        public UpdateModeChangedHander UpdateModeChanged;
        public CursorChangedHandler CursorChanged;
        public RangeChangedHandler RangeChanged;
        #endregion

        /// <summary>
        /// Time zoom steps for a pinch, from the most samples per pixel to the most pixels per
        /// sample (negative values).
        /// </summary>
        private static readonly int[] dataPerLineSteps = { 512, 256, 128, 64, 32, 16, 8, 4, 2, 1, -2, -4, -8, -16, -32 };

        private UpdateMode updateMode = UpdateMode.Realtime;

        public WaveForm(GraphObj parent = null)
            : base(parent, 0, 0, 0, 0)
        {
        }

        #region Create

        public virtual void Create()
        {
            trendGraph = new TrendGraph(this);
            splitter = new GraphGroup(this, 0, 0, 0, 0, 0);
            yAxisGraph = new YAxisGraph(this);
            yAxisGraph.Width = yAxisGraph.GetMinWidth();
            yAxisScreen = new YAxisScreen(yAxisGraph);
            yAxisScreen.ZoneTypeChanged += OnZoneTypeChanged;

            xAxis = new TrendAxis(trendGraph);
            indicatorGroup = new IndicatorGroup(trendGraph);
            tripManager = new TripManager(trendGraph);
            markManager = new MarkManager(trendGraph);
            trendScreen = new TrendScreen(trendGraph);
            trendGraph.hScrollbar.ValueChanged += OnTrendScrolled;
            trendGraph.scrollChanged += OnTrendScrolled;
            trendScreen.ZoomIn += (sender, args) => ZoomTime(true);
            trendScreen.ZoomOut += (sender, args) => ZoomTime(false);

            for (int no = 0; no < DataHelper.NUM_WavePerGroup; no++)
            {
                RightYAxis yAxis = new RightYAxis(yAxisScreen);
                yAxis.SetFormat(DigitFormat.Fixed);
                JoinYAxis(yAxis, no);
                trendScreen.AddTagItem(xAxis, yAxis);
                new Indicator(indicatorGroup, 0, 0, 0, 0, yAxis);
                // Trips A to D, hidden until SetTripA..D shows them.
                foreach (PColor color in new[] { new PColor(255, 0, 0), new PColor(255, 128, 0), new PColor(255, 255, 0), new PColor(255, 0, 255) })
                {
                    new Trip(tripManager, yAxis, color, 0).Visible = false;
                }
            }

            alarmScreen = new AlarmScreen(trendScreen);
            for (int no = 0; no < DataHelper.NUM_WavePerGroup; no++)
            {
                new AlarmGroup(alarmScreen).AddAlarm(xAxis);
            }

            // The cursor comes before the range and the marks, so the later children, tested first
            // on a press, win over it.
            TrendCursor cursor = new TrendBalloonCursor(trendScreen, 0, 0, 0, 0, xAxis, 100);
            cursor.ValueChanged += (sender, args) =>
            {
                cursor.GetCursorPos(out long cursorA, out long cursorB);
                if (CursorChanged != null)
                {
                    CursorChanged(cursorA, cursorB);
                }
            };
            TrendRange range = new TrendRange(trendScreen, 0, 0, 0, 0, xAxis);
            range.ValueChanged += (sender, args) =>
            {
                range.GetRangePos(out long rangeA, out long rangeB);
                if (RangeChanged != null)
                {
                    RangeChanged(rangeA, rangeB);
                }
            };
            new MarkNoteManager(trendScreen);
            new MarkCursorManager(trendScreen);
            new MarkVerticalManager(trendScreen);
            new MarkChannelManager(trendScreen);
            new MarkLVRTManager(trendScreen);
            new MarkLVRTStatisticsManager(trendScreen);

            // Every slot starts hidden, as its wave does, until the caller shows it.
            for (int no = 0; no < DataHelper.NUM_WavePerGroup; no++)
            {
                SetVisible(no, false);
            }
            SetActiveNo(0);
        }

        /// <summary>
        /// A zoom, move, pan or reset on the axis goes to the Y-axis screen for the axis number it
        /// reports; a press on the axis makes its slot the active one.
        /// </summary>
        private void JoinYAxis(YAxis yAxis, int no)
        {
            yAxis.AxisZoomed = (sender, axisNo, scale) => { yAxisScreen.ZoomAxis(axisNo, scale); Redraw(); };
            yAxis.AxisMoved = (sender, axisNo, move) => { yAxisScreen.MoveAxis(axisNo, move); Redraw(); };
            yAxis.AxisPaned = (sender, axisNo, value) => { yAxisScreen.PaneAxis(axisNo, value); Redraw(); };
            yAxis.AxisReseted = (sender, axisNo) => { yAxisScreen.ResetZone(axisNo); Redraw(); };
            yAxis.AxisZoomIn = (sender, args) => { yAxisScreen.ZoomIn(); Redraw(); };
            yAxis.AxisZoomOut = (sender, args) => { yAxisScreen.ZoomOut(); Redraw(); };
            yAxis.Activated = (sender, args) => { SetActiveNo(no); Redraw(); };
        }
        #endregion

        #region Layout

        public override void ArrangePrivate()
        {
            // The Y-axis panel is laid out first, so its columns are known. It is as wide as the
            // active axis's column, kept between its minimum and the width of all its columns, and
            // scrolled to that column.
            yAxisGraph.Height = Height;
            yAxisGraph.Arrange();
            int panelWidth = Math.Max(yAxisGraph.GetMinWidth(), Math.Min(yAxisGraph.GetActiveAxisWidth(), yAxisGraph.GetMaxWidth()));
            int splitterWidth = XS(4);

            trendGraph.X = 0;
            trendGraph.Y = 0;
            trendGraph.Width = Width - splitterWidth - panelWidth;
            trendGraph.Height = Height;
            splitter.X = trendGraph.Width;
            splitter.Y = 0;
            splitter.Width = splitterWidth;
            splitter.Height = Height;
            yAxisGraph.X = splitter.X + splitterWidth;
            yAxisGraph.Y = 0;
            yAxisGraph.Width = panelWidth;
            yAxisGraph.ScrollToYAxis(GetActiveYAxisNo());

            // Both graphs start at the top, so the trend screen's top and height in the trend graph
            // place the scale zones over the waves.
            trendGraph.Arrange();
            yAxisGraph.SetWaveLocation(trendScreen.Y, trendScreen.Height);
            tripManager.SetActiveYAxisPosition(yAxisScreen.GetActiveAxisPosition());
        }

        private void Redraw()
        {
            Arrange();
            Draw(BackDC());
            Flush();
        }
        #endregion

        #region Data and slots

        /// <summary>
        /// Hands the provider to the trend graph and to every mark manager; marks read it as soon as
        /// they are made.
        /// </summary>
        public void Setup(IDataProvider provider)
        {
            trendGraph.Setup(provider);
            markManager.Setup(provider);
            (trendScreen.GetChild(typeof(MarkNoteManager)) as MarkNoteManager).Setup(provider);
            (trendScreen.GetChild(typeof(MarkCursorManager)) as MarkCursorManager).Setup(provider);
            (trendScreen.GetChild(typeof(MarkVerticalManager)) as MarkVerticalManager).Setup(provider);
            (trendScreen.GetChild(typeof(MarkChannelManager)) as MarkChannelManager).Setup(provider);
            (trendScreen.GetChild(typeof(MarkLVRTManager)) as MarkLVRTManager).Setup(provider);
            (trendScreen.GetChild(typeof(MarkLVRTStatisticsManager)) as MarkLVRTStatisticsManager).Setup(provider);
        }

        /// <summary>
        /// Draws the data that arrived since the last call and sets the scrollbar to it. In Realtime
        /// the newest data is kept in view; in Playback the view stays where it is.
        /// </summary>
        public void UpdateData()
        {
            trendGraph.UpdateDataFlush(updateMode == UpdateMode.Realtime);
            trendGraph.UpdateScroll();
        }

        public void SetChannel(int no, IChannel channel)
        {
            trendScreen.SetChannel(no, channel);
            alarmScreen.SetChannel(no, channel);
            indicatorGroup.SetChannel(no, channel);
        }

        public void SetColor(int no, PColor color)
        {
            trendScreen.SetColor(no, color);
            alarmScreen.SetColor(no, color);
            indicatorGroup.SetColor(no, color);
            yAxisScreen.SetColor(no, color);
        }

        public void SetVisible(int no, bool visible)
        {
            trendScreen.SetVisible(no, visible);
            alarmScreen.SetVisible(no, visible);
            indicatorGroup.SetVisible(no, visible);
            yAxisScreen.SetVisible(no, visible);
        }

        /// <summary>The active slot's wave, alarm band and indicator lie on top, and its axis is shown.</summary>
        public void SetActiveNo(int no)
        {
            trendScreen.SetActiveNo(no);
            alarmScreen.SetActiveNo(no);
            indicatorGroup.SetActiveNo(no);
            yAxisScreen.SetActiveNo(no);
            tripManager.SetActiveYAxisPosition(yAxisScreen.GetActiveAxisPosition());
        }

        public UpdateMode GetUpdateMode()
        {
            return updateMode;
        }

        public void SetUpdateMode(UpdateMode mode)
        {
            if (mode != updateMode)
            {
                updateMode = mode;
                if (UpdateModeChanged != null)
                {
                    UpdateModeChanged(mode);
                }
            }
        }
        #endregion

        #region Y axes

        public ZoneType GetYAxisZone()
        {
            return yAxisScreen.GetZoneType();
        }

        public int GetYAxisNum()
        {
            return yAxisScreen.GetYAxisNum();
        }

        public YAxis GetYAxis(int no)
        {
            return yAxisScreen.GetYAxis(no);
        }

        public int GetActiveYAxisPosition()
        {
            return yAxisScreen.GetActiveAxisPosition();
        }

        public int GetActiveYAxisNo()
        {
            return yAxisScreen.GetActiveNo();
        }
        #endregion

        #region Handlers

        /// <summary>A scroll by the user or to follow a cursor leaves Realtime, so new data no longer moves the view.</summary>
        protected void OnTrendScrolled(object sender, EventArgs args)
        {
            SetUpdateMode(UpdateMode.Playback);
        }

        /// <summary>A tap on the Y-axis panel steps to the next zone type: Full, Slide, Auto, Free.</summary>
        private void OnZoneTypeChanged(object sender, EventArgs args)
        {
            ZoneType zone = yAxisScreen.GetZoneType();
            yAxisScreen.SetYAxisZone(zone == ZoneType.Free ? ZoneType.Full : zone + 1);
            Redraw();
        }

        /// <summary>A pinch steps the time axis to the next finer or coarser zoom.</summary>
        private void ZoomTime(bool zoomIn)
        {
            int current = trendGraph.GetDataPerLine();
            int next = current;
            foreach (int step in dataPerLineSteps)
            {
                if (zoomIn && GetPixelsPerSample(step) > GetPixelsPerSample(current))
                {
                    next = step;
                    break;
                }
                if (!zoomIn && GetPixelsPerSample(step) < GetPixelsPerSample(current))
                {
                    next = step;
                }
            }
            if (next != current)
            {
                trendGraph.SetDataPerLine(next);
                Redraw();
            }
        }

        private static double GetPixelsPerSample(int dataPerLine)
        {
            return dataPerLine > 0 ? 1.0 / dataPerLine : -dataPerLine;
        }
        #endregion
    }
}
