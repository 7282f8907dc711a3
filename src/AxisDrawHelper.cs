/*
 * Static routines that draw tick labels along a horizontal time axis and format dates and relative
 * times. Each axis routine steps through values in seconds, starting from the multiple of grid at
 * or below min. It maps each value to a pixel with DrawHelper.GetPositionFromMin, skips ticks
 * outside the axis span and draws the text centred on the tick. The absolute variants add the
 * value, truncated to whole seconds, to origin; DrawRelativeTimes formats the value itself. Date
 * text follows the date and month formats in DrawSetting.
 */
using System;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Trend {
	/// <summary>
	/// 軸描画ヘルパークラス
	/// </summary>
	public class AxisDrawHelper {
		private const string SLASH = "/";
		private const string DOT = ".";

		/// <summary>
		/// 詳細時刻軸描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="width">長さ</param>
		/// <param name="origin">開始時刻</param>
		/// <param name="min">開始秒数</param>
		/// <param name="max">終了秒数</param>
		/// <param name="grid">分割数</param>
		/// <param name="color">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		public static void DrawDetailTimes(Object dc, int x, int y, int width, DateTime origin, double min, double max, double grid, PColor color, int fontSize) {
			int sx = x;
			int ex = x + width - 1;
			// Label count example: min 3.2, max 7.9 and grid 1 give ceil(4.7) + 1 = 6 and a start
			// of 3.0. The loop then runs i from 0 to 6, covering values 3 to 9, and the tick check
			// drops those outside the span.
			int itemCount = (int)Math.Ceiling((max - min) / grid) + 1;
			double startValue = Math.Floor(min / grid) * grid;
			// Width is reduced by one before mapping, matching ex = x + width - 1.
			width--;
			for (int i = 0; i <= itemCount; i++) {
				double value = grid * i + startValue;
				int tx = x + (int)DrawHelper.GetPositionFromMin(width, min, max, value);
				// Ticks that map outside sx..ex are skipped rather than clamped, so partial steps
				// at either end show no label.
				if (tx < sx || tx > ex) {
					continue;
				}
				TimeSpan t;
				// GetTimeSpan drops the fraction, so pt holds whole seconds and the fraction is
				// added back into dSec below. For value 12.4, pt gets 12 s and dSec gets the extra
				// 0.4.
				GetTimeSpan(value, out t);
				DateTime pt = origin + t;
				if (pt.Ticks < 0) {
					continue;
				}
				double dSec = pt.Second + value - Math.Floor(value);
				// Shows hours:minutes:seconds with one decimal; for example, dSec 7.4 prints as
				// 07.4.
				string str = string.Format("{0:00}:{1:00}:{2:00.0}", pt.Hour, pt.Minute, dSec);
				DrawIF.DrawText(dc, tx, y, fontSize, str, color, Alignment.Center, null);
			}
		}

		/// <summary>
		/// ミリ秒単位時刻軸描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="width">長さ</param>
		/// <param name="origin">開始時刻</param>
		/// <param name="min">開始秒数</param>
		/// <param name="max">終了秒数</param>
		/// <param name="grid">分割数</param>
		/// <param name="color">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		public static void DrawMillTimes(Object dc, int x, int y, int width, DateTime origin, double min, double max, double grid, PColor color, int fontSize) {
			int sx = x;
			int ex = x + width - 1;
			int itemCount = (int)Math.Ceiling((max - min) / grid) + 1;
			double startValue = Math.Floor(min / grid) * grid;
			width--;
			for (int i = 0; i <= itemCount; i++) {
				double value = grid * i + startValue;
				int tx = x + (int)DrawHelper.GetPositionFromMin(width, min, max, value);
				if (tx < sx || tx > ex) {
					continue;
				}
				TimeSpan t;
				GetTimeSpan(value, out t);
				DateTime pt = origin + t;
				if (pt.Ticks < 0) {
					continue;
				}
				// Only the sub-second part is shown, in milliseconds: value 12.5 prints 500.000.
				// pt is used only for the range check.
				double dSec = (value - Math.Floor(value)) * 1000.0;
				string str = string.Format("{0:0.000}", dSec);
				DrawIF.DrawText(dc, tx, y, fontSize, str, color, Alignment.Center, null);
			}
		}

		/// <summary>
		/// 時'秒'ミリ秒単位時刻軸描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="width">長さ</param>
		/// <param name="origin">開始時刻</param>
		/// <param name="min">開始秒数</param>
		/// <param name="max">終了秒数</param>
		/// <param name="grid">分割数</param>
		/// <param name="color">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		public static void DrawSecondMillTimes(Object dc, int x, int y, int width, DateTime origin, double min, double max, double grid, PColor color, int fontSize) {
			int sx = x;
			int ex = x + width - 1;
			int itemCount = (int)Math.Ceiling((max - min) / grid) + 1;
			double startValue = Math.Floor(min / grid) * grid;
			width--;
			for (int i = 0; i <= itemCount; i++) {
				double value = grid * i + startValue;
				int tx = x + (int)DrawHelper.GetPositionFromMin(width, min, max, value);
				if (tx < sx || tx > ex) {
					continue;
				}
				TimeSpan t;
				GetTimeSpan(value, out t);
				DateTime pt = origin + t;
				if (pt.Ticks < 0) {
					continue;
				}
				double dSec = pt.Second + value - Math.Floor(value);
				// Seconds of the minute with milliseconds, such as 07.250; hours and minutes are
				// not shown.
				string str = string.Format("{0:00.000}", dSec);
				DrawIF.DrawText(dc, tx, y, fontSize, str, color, Alignment.Center, null);
			}
		}

		/// <summary>
		/// 時刻軸描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="width">長さ</param>
		/// <param name="origin">開始時刻</param>
		/// <param name="min">開始秒数</param>
		/// <param name="max">終了秒数</param>
		/// <param name="grid">分割数</param>
		/// <param name="color">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		public static void DrawTimes(Object dc, int x, int y, int width, DateTime origin, double min, double max, double grid, PColor color, int fontSize) {
			int sx = x;
			int ex = x + width - 1;
			int itemCount = (int)Math.Ceiling((max - min) / grid) + 1;
			double startValue = Math.Floor(min / grid) * grid;
			// Pixels per label gap. A label narrower than this is drawn plainly; a wider one is
			// fitted by DrawSuitableText into a box this wide, centred on the tick. If max equals
			// min and width is positive, itemCount is 1 and the division gives infinity, so labels
			// always take the plain path.
			double itemWidth = (double)width / (double)(itemCount - 1);
			width--;
			for (int i = 0; i <= itemCount; i++) {
				double value = grid * i + startValue;
				int tx = x + (int)DrawHelper.GetPositionFromMin(width, min, max, value);
				if (tx < sx || tx > ex) {
					continue;
				}
				TimeSpan t;
				GetTimeSpan(value, out t);
				DateTime pt = origin + t;
				if (pt.Ticks < 0) {
					continue;
				}
				// Whole seconds only; the fraction of value is lost in GetTimeSpan.
				string str = string.Format("{0:00}:{1:00}:{2:00}", pt.Hour, pt.Minute, pt.Second);
				System.Drawing.Size size = DrawIF.MeasureString(dc, str, fontSize, FontStyle.Regular, null);
				if (size.Width < itemWidth) {
					DrawIF.DrawText(dc, tx, y, fontSize, str, color, Alignment.Center, null);
				} else {
					// (int)itemWidth is cast before halving, so 75.6 puts the box's left edge 37
					// pixels left of the tick.
					DrawIF.DrawSuitableText(dc, new System.Drawing.Rectangle(tx - (int)itemWidth / 2, y, (int)itemWidth, size.Height), str, color, Alignment.Center, FontStyle.Regular, null);
				}
			}
		}

		// 日時軸描画
		/// <summary>
		/// 日時軸軸描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="width">長さ</param>
		/// <param name="origin">開始時刻</param>
		/// <param name="min">開始秒数</param>
		/// <param name="max">終了秒数</param>
		/// <param name="grid">分割数</param>
		/// <param name="color">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		public static void DrawDateTimes(Object dc, int x, int y, int width, DateTime origin, double min, double max, double grid, PColor color, int fontSize) {
			int sx = x;
			int ex = x + width - 1;
			int itemCount = (int)Math.Ceiling((max - min) / grid) + 1;
			double startValue = Math.Floor(min / grid) * grid;
			// Same fit rule as DrawTimes, applied to the longer date-and-time string.
			double itemWidth = (double)width / (double)(itemCount - 1);
			width--;
			for (int i = 0; i <= itemCount; i++) {
				double value = grid * i + startValue;
				int tx = x + (int)DrawHelper.GetPositionFromMin(width, min, max, value);
				if (tx < sx || tx > ex) {
					continue;
				}
				TimeSpan t;
				GetTimeSpan(value, out t);
				DateTime pt = origin + t;
				if (pt.Ticks < 0) {
					continue;
				}
				string dateStr;
				// Month and day in the DrawSetting order, followed by hours and minutes.
				MakeDateString(DateDispType.MONTHDAY, pt, out dateStr);

				string timeStr = string.Format("{0:00}:{1:00}", pt.Hour, pt.Minute);

				string valueStr = dateStr + " " + timeStr;
				System.Drawing.Size size = DrawIF.MeasureString(dc, valueStr, fontSize, FontStyle.Regular, null);
				if (size.Width < itemWidth) {
					DrawIF.DrawText(dc, tx, y, fontSize, valueStr, color, Alignment.Center, null);
				} else {
					DrawIF.DrawSuitableText(dc, new System.Drawing.Rectangle(tx - (int)itemWidth / 2, y, (int)itemWidth, size.Height), valueStr, color, Alignment.Center, FontStyle.Regular, null);
				}
			}
		}

		/// <summary>
		/// 日軸描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="width">長さ</param>
		/// <param name="origin">開始時刻</param>
		/// <param name="min">開始秒数</param>
		/// <param name="max">終了秒数</param>
		/// <param name="grid">分割数</param>
		/// <param name="color">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		public static void DrawDates(Object dc, int x, int y, int width, DateTime origin, double min, double max, double grid, PColor color, int fontSize) {
			int sx = x;
			int ex = x + width - 1;
			int itemCount = (int)Math.Ceiling((max - min) / grid) + 1;
			double startValue = Math.Floor(min / grid) * grid;
			width--;
			for (int i = 0; i <= itemCount; i++) {
				double value = grid * i + startValue;
				// Day index from the value: 200000 seconds gives day 2. Each label therefore shows
				// origin plus whole days, and the time of day within value is ignored.
				int day = (int)Math.Floor(value / 86400.0);
				int tx = x + (int)DrawHelper.GetPositionFromMin(width, min, max, value);
				if (tx < sx || tx > ex) {
					continue;
				}
				TimeSpan t = new TimeSpan(day, 0, 0, 0);
				DateTime pt = origin + t;
				if (pt.Ticks < 0) {
					continue;
				}
				string str;
				MakeDateString(DateDispType.YEARMONTHDAY, pt, out str);
				DrawIF.DrawText(dc, tx, y, fontSize, str, color, Alignment.Center, null);
			}
		}

		/// <summary>
		/// 日付部分描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="fore">色オブジェクト</param>
		/// <param name="back">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		/// <param name="time">日時</param>
		public static void DrawDate(Object dc, int x, int y, PColor fore, PColor back, int fontSize, DateTime time) {
			// Draws a date label in a framed box whose top-left corner is at x, y.
			if (time.Ticks < 0) {
				return;
			}
			string timeStr;
			MakeDateString(DateDispType.YEARMONTHDAY, time, out timeStr);
			System.Drawing.Size timeSize = DrawIF.MeasureString(dc, timeStr, fontSize, FontStyle.Regular, null);
			int tx = x;
			int ty = y;
			var eSize = new System.Drawing.Size();
			// The box is 4 pixels wider and 2 taller than the text. It is filled first, then given
			// a 1-pixel border, then the text is drawn centred horizontally at the box top.
			eSize.Width = timeSize.Width + 4;
			eSize.Height = timeSize.Height + 2;
			var timeRect = new System.Drawing.Rectangle(tx, ty, eSize.Width, eSize.Height);
			DrawIF.FillRectangle(dc, back, timeRect);
			DrawIF.DrawRectangle(dc, fore, timeRect, 1);
			DrawIF.DrawText(dc, timeRect.Left + timeRect.Width / 2, timeRect.Top, fontSize, timeStr, fore, Alignment.Center, null);
		}

		/// <summary>
		/// 相対時軸描画
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="x">座標</param>
		/// <param name="y">座標</param>
		/// <param name="width">長さ</param>
		/// <param name="min">開始秒数</param>
		/// <param name="max">終了秒数</param>
		/// <param name="grid">分割数</param>
		/// <param name="color">色オブジェクト</param>
		/// <param name="fontSize">フォントサイズ</param>
		public static void DrawRelativeTimes(Object dc, int x, int y, int width, double min, double max, double grid, PColor color, int fontSize) {
			int sx = x;
			int ex = x + width - 1;
			int itemCount = (int)Math.Ceiling((max - min) / grid) + 1;
			double startValue = Math.Floor(min / grid) * grid;
			// Needs no origin, because labels come from the value itself; it uses the same
			// fit-or-shrink rule as DrawTimes.
			double itemWidth = (double)width / (double)(itemCount - 1);
			width--;
			for (int i = 0; i <= itemCount; i++) {
				double value = grid * i + startValue;
				int tx = x + (int)DrawHelper.GetPositionFromMin(width, min, max, value);
				if (tx < sx || tx > ex) {
					continue;
				}
				string str;
				// The text's precision is chosen from grid, not from value, and negative values
				// get a leading minus.
				PrintMeasurementTime(grid, value, out str);
				System.Drawing.Size size = DrawIF.MeasureString(dc, str, fontSize, FontStyle.Regular, null);
				if (size.Width < itemWidth) {
					DrawIF.DrawText(dc, tx, y, fontSize, str, color, Alignment.Center, null);
				} else {
					DrawIF.DrawSuitableText(dc, new System.Drawing.Rectangle(tx - (int)itemWidth / 2, y, (int)itemWidth, size.Height), str, color, Alignment.Center, FontStyle.Regular, null);
				}
			}
		}

		/// <summary>
		/// 時刻を秒で取得する
		/// </summary>
		/// <param name="sec">秒</param>
		/// <param name="timeSpan">間隔</param>
		public static void GetTimeSpan(double sec, out TimeSpan timeSpan) {
			// The cast truncates toward zero: 12.9 gives 12 s and -1.5 gives -1 s.
			timeSpan = new TimeSpan(0, 0, (int)sec);
		}

		/// <summary>
		/// 時刻文字を作る
		/// </summary>
		/// <param name="dateType">日付タイプ</param>
		/// <param name="date">日時</param>
		/// <param name="str">出力先</param>
		private static void MakeDateString(DateDispType dateType, System.DateTime date, out string str) {
			// Uses the global date and month formats from DrawSetting.
			MakeDateString(dateType, DrawSetting.DateFormat, DrawSetting.MonthFormat, date, out str);
		}

		/// <summary>
		/// 時刻文字を作る
		/// </summary>
		/// <param name="dateType">日付タイプ</param>
		/// <param name="dateFormat">日付フォーマット</param>
		/// <param name="monthFormat">月フォーマット</param>
		/// <param name="date">日時</param>
		/// <param name="str">出力先</param>
		private static void MakeDateString(DateDispType dateType, DateFormat dateFormat, MonthFormat monthFormat, System.DateTime date, out string str) {
			str = "";

			string year = date.Year.ToString();
			string month = date.Month.ToString();
			string day = date.Day.ToString();
			// ALFA replaces the month number with the abbreviated month name in upper case, as
			// DateTime gives it for the current culture. Otherwise numbers are not zero-padded.
			if (monthFormat == MonthFormat.ALFA) {
				month = date.ToString("MMM").ToUpper();
			}

			// A date type with no matching case leaves str empty.
			switch (dateType) {
				case DateDispType.YEARMONTHDAY:
					MakeYMDString(dateFormat, year, month, day, out str);
					break;
				case DateDispType.YEARMONTH:
					MakeYMString(dateFormat, year, month, out str);
					break;
				case DateDispType.MONTHDAY:
					MakeMDString(dateFormat, month, day, out str);
					break;
			}
			return;
		}

		/// <summary>
		/// 年月日の時刻文字を作る
		/// </summary>
		/// <param name="dateFormat">日付フォーマット</param>
		/// <param name="year">年テキスト</param>
		/// <param name="month">月テキスト</param>
		/// <param name="day">日テキスト</param>
		/// <param name="str">出力先</param>
		private static void MakeYMDString(DateFormat dateFormat, string year, string month, string day, out string str) {
			str = "";
			switch (dateFormat) {
				// YMD gives year/month/day, MDY gives month/day/year, DMY gives day/month/year and
				// CE gives day.month.year. A format with no matching case leaves str empty.
				case DateFormat.YMD:
					str = year + "/" + month + "/" + day;
					break;
				case DateFormat.MDY:
					str = month + "/" + day + "/" + year;
					break;
				case DateFormat.DMY:
					str = day + "/" + month + "/" + year;
					break;
				case DateFormat.CE:
					str = day + "." + month + "." + year;
					break;
			}
		}

		/// <summary>
		/// 年月の時刻文字を作る
		/// </summary>
		/// <param name="dateFormat">日付フォーマット</param>
		/// <param name="year">年テキスト</param>
		/// <param name="month">月テキスト</param>
		/// <param name="str">出力先</param>
		private static void MakeYMString(DateFormat dateFormat, string year, string month, out string str) {
			str = "";
			switch (dateFormat) {
				case DateFormat.YMD:
					str = year + "/" + month;
					break;
				// With only year and month, MDY and DMY give the same month/year.
				case DateFormat.MDY:
				case DateFormat.DMY:
					str = month + "/" + year;
					break;
				case DateFormat.CE:
					str = month + "." + year;
					break;
			}
		}

		/// <summary>
		/// 日月の時刻文字を作る
		/// </summary>
		/// <param name="dateFormat">日付フォーマット</param>
		/// <param name="month">月テキスト</param>
		/// <param name="day">日テキスト</param>
		/// <param name="str">出力先</param>
		private static void MakeMDString(DateFormat dateFormat, string month, string day, out string str) {
			str = "";
			switch (dateFormat) {
				// Without a year, YMD and MDY give the same month/day.
				case DateFormat.YMD:
				case DateFormat.MDY:
					str = month + "/" + day;
					break;
				case DateFormat.DMY:
					str = day + "/" + month;
					break;
				case DateFormat.CE:
					str = day + "." + month;
					break;
			}
		}

		/// <summary>
		/// 相対時刻文字を作る
		/// </summary>
		/// <param name="grid">分割数</param>
		/// <param name="value">分割数</param>
		/// <param name="str">出力先</param>
		private static void PrintMeasurementTime(double grid, double value, out string str) {
			// The sign is taken before Math.Abs, so zero counts as positive and a negative value
			// is formatted from its magnitude with a leading minus.
			bool flag = (value >= 0);
			value = Math.Abs(value);
			GetRelativeTimeStr(flag, grid, value, out str);
		}

		/// <summary>
		/// 相対時刻文字を作る
		/// </summary>
		/// <param name="flag"></param>
		/// <param name="grid">分割数</param>
		/// <param name="value">分割数</param>
		/// <param name="str">出力先</param>
		private static void GetRelativeTimeStr(bool flag, double grid, double value, out string str) {
			// Splits the seconds into days, hours, minutes and seconds. For example, 93784.5 gives
			// day 1; the remaining 7384.5 gives hour 2; the remaining 184.5 gives minute 3 and sec
			// 4.5.
			int day = (int)Math.Floor(value / 86400.0);

			value -= day * 86400;
			int hour = (int)Math.Floor(value / 3600.0);

			value -= hour * 3600;
			int min = (int)Math.Floor(value / 60.0);

			value -= min * 60;
			// sec keeps the fraction; each branch below decides how much of it to show.
			double sec = value;

			// 0.001sec単位以下、0.001sec（基本的には33ms）
			if (grid < 0.001) {
				if (flag) {
					str = string.Format("{0:0.000}", sec * 1000);
				} else {
					str = string.Format("-{0:0.000}", sec * 1000);
				}
			}
				// 0.01sec単位以下、0.01sec
			else if (grid < 0.01) {
				if (flag) {
					str = string.Format("{0:00.000}", sec);
				} else {
					str = string.Format("-{0:00.000}", sec);
				}
			}
				// 0.1sec単位以下、0.1sec
			else if (grid < 0.1) {
				if (flag) {
					if (day > 0) {
						str = string.Format("{0} {1:00}:{2:00}:{3:00.000}", day, hour, min, sec);
					} else if (hour > 0) {
						str = string.Format("{0:00}:{1:00}:{2:00.000}", hour, min, sec);
					} else {
						str = string.Format("{0:00}:{1:00.000}", min, sec);
					}
				} else {
					if (day > 0) {
						str = string.Format("-{0} {1:00}:{2:00}:{3:00.000}", day, hour, min, sec);
					} else if (hour > 0) {
						str = string.Format("-{0:00}:{1:00}:{2:00.000}", hour, min, sec);
					} else {
						str = string.Format("-{0:00}:{1:00.000}", min, sec);
					}
				}
			}
				// 1sec単位以下
			else if (grid < 1.0) {
				if (flag) {
					if (day > 0) {
						str = string.Format("{0} {1:00}:{2:00}:{3:00.0}", day, hour, min, sec);
					} else if (hour > 0) {
						str = string.Format("{0:00}:{1:00}:{2:00.0}", hour, min, sec);
					} else {
						str = string.Format("{0:00}:{1:00.0}", min, sec);
					}
				} else {
					if (day > 0) {
						str = string.Format("-{0} {1:00}:{2:00}:{3:00.0}", day, hour, min, sec);
					} else if (hour > 0) {
						str = string.Format("-{0:00}:{1:00}:{2:00.0}", hour, min, sec);
					} else {
						str = string.Format("-{0:00}:{1:00.0}", min, sec);
					}
				}
			}
				// 1sec単位以上
			else {
				if (flag) {
					if (day > 0) {
						str = string.Format("{0} {1:00}:{2:00}:{3:00}", day, hour, min, sec);
					} else if (hour > 0) {
						str = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
					} else {
						str = string.Format("{0:00}:{1:00}", min, sec);
					}
				} else {
					if (day > 0) {
						str = string.Format("-{0} {1:00}:{2:00}:{3:00}", day, hour, min, sec);
					} else if (hour > 0) {
						str = string.Format("-{0:00}:{1:00}:{2:00}", hour, min, sec);
					} else {
						str = string.Format("-{0:00}:{1:00}", min, sec);
					}
				}
			}
		}
	}
}
