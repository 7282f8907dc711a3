// Stand-in for the maker's framework (MelviRix.Platform): drawing arithmetic, written from the
// calls that src/ makes.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MelviRix.Platform
{
    public static class DrawHelper
    {
        /// <summary>Distance of value from the min end of a length that spans min..max.</summary>
        public static double GetPositionFromMin(int length, double min, double max, double value)
        {
            return (value - min) / (max - min) * length;
        }

        /// <summary>Distance of value from the max end, as for a vertical axis drawn top down.</summary>
        public static double GetPositionFromMax(int length, double min, double max, double value)
        {
            return (max - value) / (max - min) * length;
        }

        /// <summary>Numbers are shown with a point, whatever separator the culture formatted them with.</summary>
        public static void ChangeDecimalPoint(ref string s)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (separator != ".")
            {
                s = s.Replace(separator, ".");
            }
        }

        /// <summary>Drops the plus sign and leading zeros of an exponent: "1.5E+003" becomes "1.5E3".</summary>
        public static void ShortenExponentStringA(ref string s)
        {
            s = Regex.Replace(s, @"E\+?(-?)0*(?=\d)", "E$1");
        }

        /// <summary>The darker and the lighter shade of a colour, for sunken and raised edges.</summary>
        public static void GetShadeColor(PColor color, out PColor inColor, out PColor outColor)
        {
            inColor = new PColor(color.A, color.R / 2, color.G / 2, color.B / 2);
            outColor = new PColor(color.A, (color.R + 255) / 2, (color.G + 255) / 2, (color.B + 255) / 2);
        }
    }
}
