// Stand-in for the maker's framework (MelviRix.Platform): the display settings that src/ reads.
namespace MelviRix.Platform
{
    public static class DrawSetting
    {
        public static DateFormat DateFormat = DateFormat.YMD;
        public static MonthFormat MonthFormat = MonthFormat.ALFA;
        /// <summary>Font size for large labels, in points.</summary>
        public static int fontBigSize = 16;
    }
}
