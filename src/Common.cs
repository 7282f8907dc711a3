namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// Section of an axis: top end, middle body or bottom end.
    /// </summary>
    public enum AxisAreaType
    {
        None,
        Top,            // 상단 구간
        Body,           // 중간 구간
        Bottom,         // 하단 구간
    }

    public enum AxisType
    {
        Linear,
        Log,
    }

    // 업데이트 모드 (모드에 따라 색상, 운영 방식 변경)
    public enum UpdateMode
    {
        Playback,
        Realtime,
    }

    public enum LVRTStatisticsMarkType
    {
        None,
        InstantValue,   // X
        AverageValue,    // A
        ChangeRate,     // C
        MinValue,
        MaxValue,
        RMS,
    }


    // Grid Density (for Time Axis)

    public enum GridDensity
    {
        Normal = 0,
        Middle,
        High,

        /// <summary>
        /// Count of density levels, not a density itself. It equals 3 while it stays last.
        /// </summary>
        NUM_GridDensity,
    }
}
