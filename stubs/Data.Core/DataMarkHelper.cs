// Stand-in for the maker's framework (MelviRix.Data.Core): the parameter labels of the marks,
// written from the calls that src/ makes. A label is the mark kind followed by ";key=value"
// pairs; text is escaped, numbers are invariant, and every Make has a TryParse that reads back
// each field it wrote.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace MelviRix.Data.Core
{
    public static class DataMarkHelper
    {
        #region Format

        private static string Make(string kind, params object[] keysAndValues)
        {
            StringBuilder label = new StringBuilder(kind);
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                label.Append(';').Append(keysAndValues[i]).Append('=').Append(Encode(keysAndValues[i + 1]));
            }
            return label.ToString();
        }

        private static string MakeWithFields(string kind, string key1, object value1, string key2, object value2, object param)
        {
            List<object> pairs = new List<object> { key1, value1, key2, value2 };
            foreach (FieldInfo field in param.GetType().GetFields())
            {
                pairs.Add(field.Name);
                pairs.Add(field.GetValue(param));
            }
            return Make(kind, pairs.ToArray());
        }

        private static string Encode(object value)
        {
            switch (value)
            {
                case bool b: return b ? "1" : "0";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case string s: return Uri.EscapeDataString(s);
                case List<int> list: return string.Join(",", list);
                case ColorValue c: return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The pairs of a label of the kind, or null for any other text.</summary>
        private static Dictionary<string, string> Parse(string label, string kind)
        {
            string[] parts = (label ?? "").Split(';');
            if (parts[0] != kind)
            {
                return null;
            }
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            foreach (string part in parts.Skip(1))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                {
                    return null;
                }
                pairs[part.Substring(0, eq)] = part.Substring(eq + 1);
            }
            return pairs;
        }

        private static object Decode(string text, Type type)
        {
            if (type == typeof(bool))
            {
                return text == "1" ? true : text == "0" ? false : throw new FormatException(text);
            }
            if (type == typeof(double))
            {
                return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (type == typeof(string))
            {
                return Uri.UnescapeDataString(text);
            }
            if (type == typeof(List<int>))
            {
                return text.Length == 0 ? new List<int>() : text.Split(',').Select(int.Parse).ToList();
            }
            if (type == typeof(ColorValue))
            {
                uint argb = uint.Parse(text, NumberStyles.HexNumber);
                return new ColorValue { A = (byte)(argb >> 24), R = (byte)(argb >> 16), G = (byte)(argb >> 8), B = (byte)argb };
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static T Get<T>(Dictionary<string, string> pairs, string key)
        {
            return (T)Decode(pairs[key], typeof(T));
        }

        private static T GetFields<T>(Dictionary<string, string> pairs) where T : new()
        {
            T param = new T();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                field.SetValue(param, Decode(pairs[field.Name], field.FieldType));
            }
            return param;
        }

        /// <summary>A missing key or a value that does not read as its type.</summary>
        private static bool IsBadValue(Exception e)
        {
            return e is KeyNotFoundException || e is FormatException || e is OverflowException;
        }

        #endregion

        #region Line mark

        public static bool TryParseMarkParam(string label, out string text, out bool showTime, out bool lockMark)
        {
            text = null;
            showTime = false;
            lockMark = false;
            Dictionary<string, string> pairs = Parse(label, "Mark");
            try
            {
                if (pairs == null) return false;
                text = Get<string>(pairs, "text");
                showTime = Get<bool>(pairs, "time");
                lockMark = Get<bool>(pairs, "lock");
                return true;
            }
            catch (Exception e) when (IsBadValue(e))
            {
                return false;
            }
        }

        /// <summary>Only a line mark can be locked.</summary>
        public static bool IsMarkLocked(string label)
        {
            return TryParseMarkParam(label, out string text, out bool showTime, out bool lockMark) && lockMark;
        }

        #endregion

        #region Note, cursor and vertical marks

        public static string MakeMarkNoteParam(int waveNo, int xPad, int yPad, string text, bool showChNo, bool showChName, bool showValue, bool showTime)
        {
            return Make("Note", "wave", waveNo, "x", xPad, "y", yPad, "text", text ?? "", "chNo", showChNo, "chName", showChName, "value", showValue, "time", showTime);
        }

        public static bool TryParseMarkNoteParam(string label, ref int waveNo, ref int xPad, ref int yPad, ref string text, ref bool showChNo, ref bool showChName, ref bool showValue, ref bool showTime)
        {
            Dictionary<string, string> pairs = Parse(label, "Note");
            try
            {
                if (pairs == null) return false;
                waveNo = Get<int>(pairs, "wave");
                xPad = Get<int>(pairs, "x");
                yPad = Get<int>(pairs, "y");
                text = Get<string>(pairs, "text");
                showChNo = Get<bool>(pairs, "chNo");
                showChName = Get<bool>(pairs, "chName");
                showValue = Get<bool>(pairs, "value");
                showTime = Get<bool>(pairs, "time");
                return true;
            }
            catch (Exception e) when (IsBadValue(e))
            {
                return false;
            }
        }

        public static string MakeMarkCursorParam(long cursorB, string text, double offsetY, bool showDiffInfo, bool showDiffTime)
        {
            return Make("Cursor", "b", cursorB, "text", text ?? "", "offsetY", offsetY, "diffInfo", showDiffInfo, "diffTime", showDiffTime);
        }

        public static bool TryParseMarkCursorParam(string label, ref long cursorB, ref string text, ref double offsetY, ref bool showDiffInfo, ref bool showDiffTime)
        {
            Dictionary<string, string> pairs = Parse(label, "Cursor");
            try
            {
                if (pairs == null) return false;
                cursorB = Get<long>(pairs, "b");
                text = Get<string>(pairs, "text");
                offsetY = Get<double>(pairs, "offsetY");
                showDiffInfo = Get<bool>(pairs, "diffInfo");
                showDiffTime = Get<bool>(pairs, "diffTime");
                return true;
            }
            catch (Exception e) when (IsBadValue(e))
            {
                return false;
            }
        }

        public static string MakeMarkVerticalParam(int waveNo, double yMin, double yMax, string text, bool showDiff)
        {
            return Make("Vertical", "wave", waveNo, "min", yMin, "max", yMax, "text", text ?? "", "diff", showDiff);
        }

        public static bool TryParseMarkVerticalParam(string label, ref int waveNo, ref double yMin, ref double yMax, ref string text, ref bool showDiff)
        {
            Dictionary<string, string> pairs = Parse(label, "Vertical");
            try
            {
                if (pairs == null) return false;
                waveNo = Get<int>(pairs, "wave");
                yMin = Get<double>(pairs, "min");
                yMax = Get<double>(pairs, "max");
                text = Get<string>(pairs, "text");
                showDiff = Get<bool>(pairs, "diff");
                return true;
            }
            catch (Exception e) when (IsBadValue(e))
            {
                return false;
            }
        }

        #endregion

        #region Channel, LVRT and LVRT statistics marks

        public static string MakeMarkChannelParam(List<int> xPads, List<int> yPads, bool showChNo, bool showChName, bool showValue)
        {
            return Make("Channel", "x", xPads, "y", yPads, "chNo", showChNo, "chName", showChName, "value", showValue);
        }

        public static bool TryParseMarkChannelParam(string label, out List<int> xPads, out List<int> yPads, out bool showChNo, out bool showChName, out bool showValue)
        {
            xPads = null;
            yPads = null;
            showChNo = showChName = showValue = false;
            Dictionary<string, string> pairs = Parse(label, "Channel");
            try
            {
                if (pairs == null) return false;
                xPads = Get<List<int>>(pairs, "x");
                yPads = Get<List<int>>(pairs, "y");
                showChNo = Get<bool>(pairs, "chNo");
                showChName = Get<bool>(pairs, "chName");
                showValue = Get<bool>(pairs, "value");
                return true;
            }
            catch (Exception e) when (IsBadValue(e))
            {
                return false;
            }
        }

        public static string MakeMarkLVRTParam(int waveNo, double ratedValue, MarkLVRTParam param)
        {
            return MakeWithFields("LVRT", "wave", waveNo, "rated", ratedValue, param);
        }

        public static bool TryParseMarkLVRTParam(string label, out int waveNo, out double ratedValue, out MarkLVRTParam param)
        {
            waveNo = 0;
            ratedValue = 0;
            param = null;
            Dictionary<string, string> pairs = Parse(label, "LVRT");
            try
            {
                if (pairs == null) return false;
                waveNo = Get<int>(pairs, "wave");
                ratedValue = Get<double>(pairs, "rated");
                param = GetFields<MarkLVRTParam>(pairs);
                return true;
            }
            catch (Exception e) when (IsBadValue(e))
            {
                return false;
            }
        }

        public static string MakeMarkLVRTStatisticsParam(int waveNo, int markNo, MarkLVRTStatisticsParam param)
        {
            return MakeWithFields("LVRTStatistics", "wave", waveNo, "mark", markNo, param);
        }

        public static bool TryParseMarkLVRTStatisticsParam(string label, ref int waveNo, ref int markNo, ref MarkLVRTStatisticsParam param)
        {
            Dictionary<string, string> pairs = Parse(label, "LVRTStatistics");
            try
            {
                if (pairs == null) return false;
                waveNo = Get<int>(pairs, "wave");
                markNo = Get<int>(pairs, "mark");
                param = GetFields<MarkLVRTStatisticsParam>(pairs);
                return true;
            }
            catch (Exception e) when (IsBadValue(e))
            {
                return false;
            }
        }

        #endregion
    }
}
