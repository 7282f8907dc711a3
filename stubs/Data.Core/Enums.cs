// Stand-in for the maker's framework (MelviRix.Data.Core): the enums that src/ uses, with the
// values it calls.
namespace MelviRix.Data.Core
{
    public enum DataStatus
    {
        Normal,
        /// <summary>Not good; YAxis.GetY gives it for what it cannot place.</summary>
        NG,
        Invalid,
        UNKNOWN,
        NoData,
        NoRecord,
        NoConnect,
        NotFound,
        Gap,
        Incomplete,
        OutOfRange,
        OverPlus,
        OverMinus,
        Big,
        Small,
        OVER_RANGE_HIGH,
        OVER_RANGE_LOW,
        OVER_UPPER_LIMIT,
        OVER_LOWER_LIMIT,
        Hold,
        Pause,
        DATA_TRIGGER,
        IN_OPERATION,
        DIFF_GREATER,
        CursorX,
        NO_PICTURE,
        MARK_INVALID,
        BREAK_INVALID,
    }

    public enum DigitFormat
    {
        NONE,
        /// <summary>Fixed-point, F format.</summary>
        Fixed,
        Exp,
    }

    /// <summary>Bits of a tag's title: 1 channel number, 2 tag comment, 4 unit.</summary>
    public enum LabelMode
    {
    }
}
