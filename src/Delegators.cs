/*
 * Declares the callback signatures the trend graph uses to report update-mode, range and cursor
 * changes, and to pass per-axis zoom, move, pane and reset requests by axis number.
 */
namespace MelviRix.Graph.Trend
{
    public delegate void UpdateModeChangedHander(UpdateMode newMode);

    public delegate void RangeChangedHandler(long rangeA, long rangeB);


    public delegate void CursorChangedHandler(long cursorA, long cursorB);


    public delegate void ZoomAxisHandler(object sender, int axisNo, double scale);

    public delegate void MoveAxisHandler(object sender, int axisNo, int move);

    public delegate void PaneAxisHandler(object sender, int axisNo, double value);   // 레이블 pane 위치.

    public delegate void ResetAxisHandler(object sender, int axisNo);   // 눈금 reset
}
