// Stand-in for the maker's framework (MelviRix.Platform): the enums that src/ uses, with the
// values it calls.
namespace MelviRix.Platform
{
    public enum MouseButtons
    {
        Left,
        Right,
    }

    public enum TimerType
    {
        TimerCursor,
        DragScroll,
    }

    public enum FontStyle
    {
        Regular,
    }

    /// <summary>Where a text goes against its x (or inside its rectangle).</summary>
    public enum Alignment
    {
        Default,
        Left,
        Near,
        Center,
        MiddleCenter,
        Right,
    }

    public enum DashStyle
    {
        Solid,
        Dash,
    }

    /// <summary>The pointer shape an object asks the host for.</summary>
    public enum CursorType
    {
        Default,
        Normal,
        Arrow,
        Pointer,
        Hand,
        HResize,
        HSplit,
        VSplit,
        SizeAll,
        LeftRight,
        UD,
        CROSS_V,
    }

    public enum LineTypes
    {
        Solid,
        Normal,
    }

    public enum LineArrow
    {
        Both,
    }

    public enum DateFormat
    {
        YMD,
        MDY,
        DMY,
        CE,
    }

    public enum MonthFormat
    {
        ALFA,
    }

    public enum DateDispType
    {
        YEARMONTHDAY,
        YEARMONTH,
        MONTHDAY,
    }

    /// <summary>Time labels as the time of day or as the time since the origin sample.</summary>
    public enum TimeMode
    {
        Absolute,
        Relative,
    }
}
