/*
 * Restyles the standard wave form after the base has built it. The stock horizontal scrollbars of
 * the trend graph and the Y-axis graph are swapped for SimpleHScrollbar instances, and one
 * background color is applied across the panels. base.Create must run first, because every field
 * used here is set up there.
 */
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// SKトレンドグラフのクラス。
    /// </summary>
    public class SkWaveForm : WaveForm
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SkWaveForm(Core.GraphObj parent = null) : base(parent)
        {
        }

        public override void Create()
        {
            base.Create();
            Core.GraphObj child = trendGraph.GetChild(typeof(Core.UI.HScrollbar));
            // The old scrollbar is removed before its replacement is attached to the same parent.
            trendGraph.RemoveGraph(child);
            trendGraph.SetButtonSize(8);
            SimpleHScrollbar trendScroll = new SimpleHScrollbar(trendGraph, 0, 0, 0, 0, 10);
            trendScroll.Create(1);
            // Only the trend scrollbar drives OnTrendScrolled; the Y-axis scrollbar gets no
            // handler here.
            trendScroll.ValueChanged += OnTrendScrolled;

            child = yAxisGraph.GetChild(typeof(Core.UI.HScrollbar));
            yAxisGraph.RemoveGraph(child);
            yAxisGraph.SetButtonSize(8);
            SimpleHScrollbar yAxisScroll = new SimpleHScrollbar(yAxisGraph, 0, 0, 0, 0, 10);
            yAxisScroll.Create(1);

            BackColor = new PColor(34, 34, 34);
            trendScroll.BackColor = new PColor(34, 34, 34);
            yAxisScroll.BackColor = new PColor(34, 34, 34);

            xAxis.BackColor = new PColor(34, 34, 34);
            xAxis.ForeColor = PColor.White;
            yAxisScreen.BackColor = new PColor(34, 34, 34);
            splitter.BackColor = new PColor(0, 127, 255);
            trendGraph.BackColor = new PColor(34, 34, 34);
            trendScreen.BackColor = new PColor(34, 34, 34);
            trendScreen.ForeColor = new PColor(160, 160, 160);
            indicatorGroup.BackColor = new PColor(34, 34, 34);
            alarmScreen.BackColor = new PColor(34, 34, 34);
            tripManager.BackColor = new PColor(34, 34, 34);
            markManager.BackColor = new PColor(34, 34, 34);

            // Assumes the trend screen holds a TrendCursor child, because the result of GetChild
            // is used without a null check.
            trendScreen.GetChild(typeof(TrendCursor)).FontSize = 14;
            yAxisGraph.SetBorderWidth(0);
        }
    }
}
