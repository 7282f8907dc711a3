/*
 * Draws trend-graph cursors that carry value balloons. For a cursor inside the x-axis draw area it
 * draws a vertical line, and for each visible wave with a drawable point it draws a small circle
 * at that point and a translucent box with the wave's caption and formatted value. When showValue
 * is false, drawing, flushing and erasing all pass through to the base TrendCursor. On screen each
 * balloon sits at its wave's own y, and the active wave is drawn last. In print mode the balloon
 * width is recomputed from the label mode, balloons are sorted by y and spread apart, and lines
 * join them to their points.
 */
namespace MelviRix.Graph.Trend
{
	using MelviRix.Data.Core;

	using MelviRix.Graph.Core;
	using MelviRix.Platform;
	using MelviRix.Platform.Drawer;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using FontStyle = MelviRix.Platform.FontStyle;

	internal class TrendBalloonCursor : TrendCursor
	{
		/// <summary>
		/// Unscaled balloon width, set by the constructor. PrintCursorBalloon overwrites it, and
		/// the new value stays in use for every later flush, erase and screen drawing.
		/// </summary>
		private int balloonWidth;
		/// <summary>
		/// Selects balloon drawing. It starts true and changes only through ShowValue.
		/// </summary>
		private bool showValue;
		/// <summary>
		/// One record per wave for the print layout. waveY is the point's y and is never moved.
		/// balloonY starts one text height above waveY and may be shifted so that balloons do not
		/// overlap.
		/// </summary>
		private class DrawCursorContext
		{
			public Wave wave;
			public int waveY;
			public int balloonY;
		}
		public TrendBalloonCursor(GraphObj parent, int x, int y, int width, int height, TrendAxis xAxis, int balloonWidth) : base(parent, x, y, width, height, xAxis)
		{
			this.balloonWidth = balloonWidth;
			this.showValue = true;
		}
		/// <summary>
		/// In print mode PrintCursorBalloon is used instead of DrawCursorBalloon.
		/// </summary>
		protected override void DrawCursor(object dc, long cursor)
		{
			if (this.showValue)
			{
				if (!this.isPrint)
				{
					this.DrawCursorBalloon(dc, cursor);
					return;
				}
				this.PrintCursorBalloon(dc, cursor);
			}
			else
			{
				base.DrawCursor(dc, cursor);
			}
		}
		/// <summary>
		/// Nothing is flushed for a negative cursor. With balloons on, the flushed strip extends
		/// from the cursor toward the side the balloon is drawn on. For example, with balloonWidth
		/// 100 and the cursor in the right half, left moves back by XS(103) and the width is
		/// XS(107).
		/// </summary>
		protected override void FlushCursor(object dc, object backDC, long cursor)
		{
			if (cursor >= 0)
			{
				if (this.showValue)
				{
					TrendScreen trendScreen = this.parent as TrendScreen;
					TrendGraph trendGraph = this.parent.parent as TrendGraph;
					TrendAxis xAxis = trendGraph.XAxis;
					DataStatus dataStatus = DataStatus.Normal;
					Point point = Point.Empty;
					trendScreen.GetOrigin(ref point);
					int left = xAxis.GetX(cursor, ref dataStatus);
					// This uses the same midpoint test as DrawCursorBalloon, so the flushed strip
					// matches the side the balloon was drawn on.
					if (left > (trendScreen.Rect.Left + trendScreen.Rect.Right) / 2)
					{
						left += point.X - this.XS(this.balloonWidth + 3);
					}
					else
					{
						left += point.X - this.XS(2);
					}
					int y = trendScreen.Rect.Top + point.Y;
					int width = this.XS(this.balloonWidth + 7);
					int height = trendScreen.Height;
					this.Flush(new Rectangle(left, y, width, height));
					return;
				}
				base.FlushCursor(dc, backDC, cursor);
			}
		}
		/// <summary>
		/// Each erased strip starts XS(balloonWidth + 4) left of the cursor and is XS(balloonWidth
		/// * 2 + 8) wide, so it covers a balloon on either side. Its x is measured from
		/// xAxis.Rect.Left. Cursors outside the draw area are skipped.
		/// </summary>
		public override void Erase(object dc)
		{
			if (this.showValue)
			{
				XAxis xAxis = (this.parent.parent as TrendGraph).XAxis;
				DataStatus dataStatus = DataStatus.Normal;
				long from;
				long to;
				xAxis.GetDrawArea(out from, out to);
				if (this.cursorA >= 0 || this.cursorB >= 0)
				{
                    // State is saved so that the clip set by Clip is undone by RestoreState once
                    // the areas are repainted.
                    DrawIF.SaveState(dc);
					this.Clip(dc);
					if (this.cursorA != this.cursorB)
					{
						if (this.cursorA >= 0 && this.cursorA >= from && this.cursorA <= to)
						{
							int left = xAxis.GetX(this.cursorA, ref dataStatus) - xAxis.Rect.Left - this.XS(this.balloonWidth + 4);
							int width = this.XS(this.balloonWidth * 2 + 8);
							// The strip is clamped at 0 while its right edge stays fixed. For
							// example, left -20 with width W becomes left 0 with width W - 20.
							if (left < 0)
							{
								width += left;
								left = 0;
							}
							(this.parent as TrendScreen).DrawArea(dc, left, width);
						}
						if (this.cursorB >= 0 && this.cursorB >= from && this.cursorB <= to)
						{
							int left = xAxis.GetX(this.cursorB, ref dataStatus) - xAxis.Rect.Left - this.XS(this.balloonWidth + 4);
							int width = this.XS(this.balloonWidth * 2 + 8);
							if (left < 0)
							{
								width += left;
								left = 0;
							}
							(this.parent as TrendScreen).DrawArea(dc, left, width);
						}
					}
					else if (this.cursorA >= 0 && this.cursorA >= from && this.cursorA <= to)
					{
						int left = xAxis.GetX(this.cursorA, ref dataStatus) - xAxis.Rect.Left - this.XS(this.balloonWidth + 4);
						int width = this.XS(this.balloonWidth * 2 + 8);
						if (left < 0)
						{
							width += left;
							left = 0;
						}
						(this.parent as TrendScreen).DrawArea(dc, left, width);
					}
					(this.parent as TrendScreen).DrawRange(dc);
					DrawIF.RestoreState(dc);
				}
			}
			else
			{
				base.Erase(dc);
			}
		}
		public override PColor GetBackground()
		{
			return this.parent.GetBackground();
		}
		/// <summary>
		/// The order matters. Erase runs while the old mode is still set, so it clears what was
		/// actually drawn. Only after that is the flag switched and the cursor redrawn into the
		/// back DC, with each step flushed to the screen. Without flush, only the flag changes and
		/// nothing is repainted.
		/// </summary>
		public override void ShowValue(bool show, bool flush)
		{
			if (flush)
			{
				object backDC = this.BackDC();
				object dc = this.DC();
                DrawIF.SaveState(dc);
                DrawIF.SaveState(backDC);
				this.Erase(backDC);
				this.Flush(dc, backDC);
				this.showValue = show;
				this.DrawPrivate(backDC);
				this.Flush(dc, backDC);
                DrawIF.RestoreState(backDC);
                DrawIF.RestoreState(dc);
			}
			else
			{
				this.showValue = show;
			}
		}
		public bool IsShownValue()
		{
			return this.showValue;
		}
		/// <summary>
		/// The side is chosen from the axis x before rectangle.Left is added: balloons go left when
		/// the cursor lies right of the screen's midpoint. The active wave is skipped in the loop
		/// and drawn afterwards, so its balloon is painted over the others.
		/// </summary>
		private void DrawCursorBalloon(object dc, long cursor)
		{
			TrendGraph trendGraph = this.parent.parent as TrendGraph;
			XAxis xAxis = trendGraph.XAxis;
			long from;
			long to;
			xAxis.GetDrawArea(out from, out to);
			Rectangle rectangle = default(Rectangle);
			if (cursor >= 0 && cursor >= from && cursor <= to)
			{
				this.Clip(dc);
				trendGraph.GetLocation(ref rectangle);
				DataStatus dataStatus = DataStatus.Normal;
				int top = this.parent.Rect.Top + rectangle.Top;
				int bottom = top + this.parent.Height;
				int cursorX = xAxis.GetX(cursor, ref dataStatus);
				TrendScreen trendScreen = trendGraph.scroll as TrendScreen;
				bool balloonLeft = cursorX > (trendScreen.Rect.Left + trendScreen.Rect.Right) / 2;
				cursorX += rectangle.Left;
				DrawIF.DrawLine(dc, new Point(cursorX, top), new Point(cursorX, bottom), this.ForeColor);
				PColor background = this.GetBackground();
				Wave activeWave = trendScreen.GetActiveWave();
				foreach (GraphObj graphObj in this.parent.children)
				{
					if (graphObj != this && graphObj is Wave && graphObj.Visible && graphObj != activeWave)
					{
						Wave wave = (Wave)graphObj;
						this.DrawCircleBalloon(dc, cursor, cursorX, rectangle.Top, balloonLeft, background, wave);
					}
				}
				if (activeWave != null && activeWave.Visible)
				{
					this.DrawCircleBalloon(dc, cursor, cursorX, rectangle.Top, balloonLeft, background, activeWave);
				}
			}
		}
		/// <summary>
		/// Only Normal and over-range data are shown. The y from GetY must lie strictly inside the
		/// short range, and GetY must not report Hold. offsetY shifts y from graph coordinates to
		/// the drawing surface. The circle is drawn after the balloon, so it stays visible.
		/// </summary>
		private void DrawCircleBalloon(object dc, long cursor, int x, int offsetY, bool direction, PColor background, Wave wave)
		{
			DataStatus status;
			double value;
			byte alarm;
			wave.GetData(cursor, out value, out status, out alarm);
			if (status == DataStatus.Normal || status == DataStatus.OverPlus || status == DataStatus.OverMinus)
			{
				DataStatus dataStatus = status;
				int y = wave.GetY(value, ref dataStatus);
				if (y > short.MinValue && y < short.MaxValue && dataStatus != DataStatus.Hold)
				{
					y += offsetY;
					IChannel channel = wave.GetChannel();
					this.DrawBalloon(dc, x, y, direction, wave.ForeColor, background, DigitFormat.Fixed, channel.GetTagInfo().decimalPoint, status, value, channel.GetUnit(), wave);
					DrawIF.DrawEllipse(dc, new Rectangle(x - this.XS(2), y - this.XS(2), this.XS(4), this.XS(4)), this.ForeColor, 1);
				}
			}
		}
		/// <summary>
		/// Draws a two-line box: the caption, shortened to fit XS(balloonWidth - 2), above the
		/// value string. The box height is the two measured text heights plus 2.
		/// </summary>
		private void DrawBalloon(object dc, int x, int y, bool direction, PColor foreground, PColor background, DigitFormat formatType, int deciPos, DataStatus status, double value, string unit, Wave wave)
		{
			string str;
			this.MakeValueStr(formatType, deciPos, status, value, unit, out str);
			string text = this.MakeCaptionStr(wave);
			int width = this.XS(this.balloonWidth - 2);
			text = this.MakeOmitString(dc, text, width);
			Size size = DrawIF.MeasureString(dc, text, this.FontSize, FontStyle.Regular, null);
			Size valueSize = DrawIF.MeasureString(dc, str, this.FontSize, FontStyle.Regular, null);
			// If either line is too wide, a font size is estimated from the longer string. Integer
			// division happens before the factor is applied: a width of 98 with 14 characters
			// gives 98 / 14 = 7, then 7 * 1.5 = 10.5, truncated to 10. FontSize is only ever
			// lowered here. Both strings were measured at the old size.
			if (width < size.Width || width < valueSize.Width)
			{
				int length = str.Length;
				if (length < text.Length)
				{
					length = text.Length;
				}
				int fontSize = (int)(width / length * 1.5);
				if (fontSize < this.FontSize)
				{
					this.FontSize = fontSize;
				}
			}
			string balloonText = text + "\n" + str;
			// The background keeps its colour but gets 70% of its alpha, for example 255 becomes
			// 178.
			PColor balloonBackground = new PColor((int)(background.A * 0.7), background.R, background.G, background.B);
			// A right balloon starts XS(4) right of x. A left balloon starts XS(3 + balloonWidth)
			// left of x.
			if (!direction)
			{
				Trip.DrawRightTrip(dc, x + this.XS(4), y, this.XS(this.balloonWidth), size.Height + valueSize.Height + 2, this.FontSize, foreground, balloonBackground, balloonText, this.isPrint, this.xScale, this.yScale);
				return;
			}
			Trip.DrawLeftTrip(dc, x - this.XS(3 + this.balloonWidth), y, this.XS(this.balloonWidth), size.Height + valueSize.Height + 2, this.FontSize, foreground, balloonBackground, balloonText, this.isPrint, this.xScale, this.yScale);
		}
		private void PrintCursorBalloon(object dc, long cursor)
		{
			// labelCount is the number of bits 1, 2 and 4 set in labelMode. The width is 100 with
			// PrintDetail or 80 without, plus 30 for each label beyond the first. Two labels with
			// PrintDetail give 130. No labels give 70 or 50.
			int labelCount = 0;
			if ((1 & (int)this.labelMode) == 1)
			{
				labelCount++;
			}
			if ((2 & (int)this.labelMode) == 2)
			{
				labelCount++;
			}
			if ((4 & (int)this.labelMode) == 4)
			{
				labelCount++;
			}
			if (TrendCursor.PrintDetail)
			{
				this.balloonWidth = 100 + (labelCount - 1) * 30;
			}
			else
			{
				this.balloonWidth = 80 + (labelCount - 1) * 30;
			}
			TrendGraph trendGraph = this.parent.parent as TrendGraph;
			XAxis xAxis = trendGraph.XAxis;
			long from;
			long to;
			xAxis.GetDrawArea(out from, out to);
			Rectangle rectangle = default(Rectangle);
			if (cursor >= 0 && cursor >= from && cursor <= to)
			{
				this.Clip(dc);
				trendGraph.GetLocation(ref rectangle);
				DataStatus dataStatus = DataStatus.Normal;
				int top = this.parent.Rect.Top + rectangle.Top;
				int bottom = top + this.parent.Height;
				int cursorX = xAxis.GetX(cursor, ref dataStatus);
				TrendScreen trendScreen = trendGraph.scroll as TrendScreen;
				bool balloonLeft = cursorX > (trendScreen.Rect.Left + trendScreen.Rect.Right) / 2;
				// minCursor and maxCursor order cursorA and cursorB. The rules below apply only
				// when the cursor being drawn equals one of them.
				long minCursor = (this.cursorA >= this.cursorB) ? this.cursorB : this.cursorA;
				long maxCursor = (this.cursorA >= this.cursorB) ? this.cursorA : this.cursorB;
				int minX = xAxis.GetX(minCursor, ref dataStatus);
				int maxX = xAxis.GetX(maxCursor, ref dataStatus);
				bool minRight = minX > (trendScreen.Rect.Left + trendScreen.Rect.Right) / 2;
				bool maxRight = maxX > (trendScreen.Rect.Left + trendScreen.Rect.Right) / 2;
				// Both cursors are in the right half and closer than one balloon width: the later
				// cursor's balloon goes right, away from the earlier one.
				if (minRight && maxRight && maxX - minX < this.XS(this.balloonWidth) && cursor == maxCursor)
				{
					balloonLeft = false;
				}
				// Both cursors are in the left half and close together: the earlier cursor's
				// balloon goes left.
				if (!minRight && !maxRight && maxX - minX < this.XS(this.balloonWidth) && cursor == minCursor)
				{
					balloonLeft = true;
				}
				// The cursors straddle the midpoint and are within two balloon widths: the earlier
				// one goes left and the later one goes right.
				if (!minRight && maxRight && maxX - minX < this.XS(this.balloonWidth) * 2)
				{
					if (cursor == minCursor)
					{
						balloonLeft = true;
					}
					else
					{
						balloonLeft = false;
					}
				}
				// These two checks run last and override the rules above. A balloon that would
				// cross the screen's left or right edge is flipped back to the other side.
				if (balloonLeft && minX - this.XS(this.balloonWidth) < trendScreen.Rect.Left && cursor == minCursor)
				{
					balloonLeft = false;
				}
				if (!balloonLeft && maxX + this.XS(this.balloonWidth) > trendScreen.Rect.Right && cursor == maxCursor)
				{
					balloonLeft = true;
				}
				cursorX += rectangle.Left;
				if (!this.isPrint)
				{
					DrawIF.DrawLine(dc, new Point(cursorX, top), new Point(cursorX, bottom), this.ForeColor);
				}
				else
				{
					DrawIF.DrawDotLine(dc, new Point(cursorX, top), new Point(cursorX, bottom), this.ForeColor);
				}
				PColor background = this.GetBackground();
				// The spacing is one text height, measured on "WWW", plus a YS(6) margin.
				Size size = DrawIF.MeasureString(dc, "WWW", this.FontSize, FontStyle.Regular, null);
				int margin = this.YS(6);
				int lineHeight = size.Height + margin;
				List<DrawCursorContext> list = new List<DrawCursorContext>();
				foreach (GraphObj graphObj in this.parent.children)
				{
					if (graphObj != this && graphObj is Wave && graphObj.Visible)
					{
						Wave wave = (Wave)graphObj;
						int waveY = 0;
						// Only waves whose y can be drawn enter the layout. PrintCircleBalloon
						// still checks the data status itself.
						if (this.GetWaveCursorY(wave, cursor, out waveY))
						{
							list.Add(new DrawCursorContext
							{
								wave = wave,
								waveY = rectangle.Top + waveY,
								balloonY = rectangle.Top + waveY - size.Height
							});
						}
					}
				}
				// The list is sorted by the point's y, ascending, so neighbours in the list are
				// neighbours on screen.
				list.Sort(delegate(DrawCursorContext dw1, DrawCursorContext dw2)
				{
					return dw1.waveY.CompareTo(dw2.waveY);
				});
				if (list.Count > 0)
				{
					// The middle balloon keeps its place. Those after it are pushed down to at
					// least lineHeight apart, and those before it are pushed up. Example with
					// lineHeight 20 and balloonY 100, 110, 115: 110 stays, 115 becomes 130, and
					// 100 becomes 90.
					int middle = list.Count / 2;
					this.PrintCircleBalloon(dc, cursor, cursorX, list[middle].balloonY, list[middle].waveY, balloonLeft, background, list[middle].wave);
					for (int i = middle + 1; i < list.Count; i++)
					{
						if (list[i].balloonY - list[i - 1].balloonY < lineHeight)
						{
							list[i].balloonY = list[i - 1].balloonY + lineHeight;
						}
						this.PrintCircleBalloon(dc, cursor, cursorX, list[i].balloonY, list[i].waveY, balloonLeft, background, list[i].wave);
					}
					for (int j = middle - 1; j >= 0; j--)
					{
						if (list[j + 1].balloonY - list[j].balloonY < lineHeight)
						{
							list[j].balloonY = list[j + 1].balloonY - lineHeight;
						}
						this.PrintCircleBalloon(dc, cursor, cursorX, list[j].balloonY, list[j].waveY, balloonLeft, background, list[j].wave);
					}
				}
			}
		}
		/// <summary>
		/// The balloon anchor is XS(5) off the cursor line toward the balloon side. A line in the
		/// wave's colour joins the point at (x, cursorY) to an end XS(4) further out, at balloonY.
		/// That balloonY may differ from cursorY after the spreading step.
		/// </summary>
		private void PrintCircleBalloon(object dc, long cursor, int x, int balloonY, int cursorY, bool direction, PColor background, Wave wave)
		{
			DataStatus status;
			double value;
			byte alarm;
			wave.GetData(cursor, out value, out status, out alarm);
			if (status == DataStatus.Normal || status == DataStatus.OverPlus || status == DataStatus.OverMinus)
			{
				int balloonX = x;
				if (direction)
				{
					balloonX -= this.XS(5);
				}
				else
				{
					balloonX += this.XS(5);
				}
				if (cursorY > short.MinValue && cursorY < short.MaxValue && status != DataStatus.Hold)
				{
					IChannel channel = wave.GetChannel();
					this.PrintBalloon(dc, balloonX, balloonY, direction, wave.ForeColor, background, DigitFormat.Fixed, channel.GetTagInfo().decimalPoint, status, value, channel.GetUnit(), wave);
					DrawIF.DrawEllipse(dc, new Rectangle(x - this.XS(2), cursorY - this.XS(2), this.XS(4), this.XS(4)), this.ForeColor, 1);
					if (direction)
					{
						DrawIF.DrawLine(dc, new Point(x, cursorY), new Point(balloonX - this.XS(4), balloonY), wave.ForeColor);
						return;
					}
					DrawIF.DrawLine(dc, new Point(x, cursorY), new Point(balloonX + this.XS(4), balloonY), wave.ForeColor);
				}
			}
		}
		/// <summary>
		/// Draws a one-line box. With PrintDetail the text is "caption: value", and only the
		/// caption is shortened so the whole line fits. Without it, the text is the shortened
		/// caption alone. The font is reduced from the text length in the same way as in
		/// DrawBalloon.
		/// </summary>
		private void PrintBalloon(object dc, int x, int y, bool direction, PColor foreground, PColor background, DigitFormat formatType, int deciPos, DataStatus status, double value, string unit, Wave wave)
		{
			string str;
			this.MakeValueStr(formatType, deciPos, status, value, unit, out str);
			string text = "";
			string caption = this.MakeCaptionStr(wave);
			int width = this.XS(this.balloonWidth - 2);
			if (TrendCursor.PrintDetail)
			{
				caption = this.MakeOmitString(dc, caption, ": " + str, width);
				text = caption + ": " + str;
			}
			else
			{
				text = this.MakeOmitString(dc, caption, width);
			}
			Size size = DrawIF.MeasureString(dc, text, this.FontSize, FontStyle.Regular, null);
			if (width < size.Width)
			{
				int length = text.Length;
				int fontSize = (int)(width / length * 1.5);
				if (fontSize < this.FontSize)
				{
					this.FontSize = fontSize;
				}
			}
			PColor balloonBackground = new PColor((int)(background.A * 0.7), background.R, background.G, background.B);
			if (!direction)
			{
				Trip.DrawRightTrip(dc, x + this.XS(4), y, this.XS(this.balloonWidth), size.Height + 2, this.FontSize, foreground, balloonBackground, text, this.isPrint, this.xScale, this.yScale);
				return;
			}
			Trip.DrawLeftTrip(dc, x - this.XS(3 + this.balloonWidth), y, this.XS(this.balloonWidth), size.Height + 2, this.FontSize, foreground, balloonBackground, text, this.isPrint, this.xScale, this.yScale);
		}
		/// <summary>
		/// Removes one character at a time from the end of str01 and appends "...", remeasuring
		/// together with str02. It stops when the text fits or all of str01 is gone, so the worst
		/// case is "...". str02 is never shortened and is not part of the result. Text that already
		/// fits is returned unchanged, without "...".
		/// </summary>
		private string MakeOmitString(object dc, string str01, string str02, float width)
		{
			string text = str01;
			Size size = DrawIF.MeasureString(dc, str01 + str02, this.FontSize, FontStyle.Regular, null);
			int omitted = 0;
			while (size.Width > width && omitted < str01.Length)
			{
				omitted++;
				text = str01.Substring(0, str01.Length - omitted) + "...";
				size = DrawIF.MeasureString(dc, text + str02, this.FontSize, FontStyle.Regular, null);
			}
			return text;
		}
		/// <summary>
		/// This uses the same y test as DrawCircleBalloon. The returned y is in graph coordinates,
		/// without the location offset.
		/// </summary>
		private bool GetWaveCursorY(Wave wave, long cursor, out int y)
		{
			DataStatus dataStatus;
			double value;
			byte alarm;
			wave.GetData(cursor, out value, out dataStatus, out alarm);
			y = wave.GetY(value, ref dataStatus);
			return y > short.MinValue && y < short.MaxValue && dataStatus != DataStatus.Hold;
		}
		/// <summary>
		/// Normal values use fixed-point format, or a unit-aware conversion when
		/// DimensionAutoConvert is set. Any other value uses exponent format with a shortened
		/// exponent. OverMinus gives "-OVER". OverPlus and every other status fall through to
		/// "+OVER".
		/// </summary>
		private void MakeValueStr(DigitFormat type, int deciPos, DataStatus status, double value, string unit, out string str)
		{
			switch (status)
			{
			case DataStatus.Normal:
				if (type == DigitFormat.Fixed)
				{
					if (this.DimensionAutoConvert)
					{
						str = DataHelper.ConvertValueToString(value, status, deciPos, unit, 1);
					}
					else
					{
						str = value.ToString(GraphObj.MakeFFormatStr(deciPos));
					}
					GraphObj.ChangeDecimalPoint(ref str);
					return;
				}
				string format = GraphObj.MakeEFormatStr(deciPos);
				str = value.ToString(format);
				GraphObj.ChangeDecimalPoint(ref str);
				GraphObj.ShortenExponentString(ref str);
				return;
			case DataStatus.OverPlus:
				str = "+OVER";
				return;
			case DataStatus.OverMinus:
				str = "-OVER";
				return;
			}
			str = "+OVER";
		}
		/// <summary>
		/// The caption depends on labelMode, which is the same mode PrintCursorBalloon uses to size
		/// the balloons.
		/// </summary>
		private string MakeCaptionStr(Wave wave)
		{
			TagInfo tagInfo = wave.GetChannel().GetTagInfo();
			return TagInfoUtility.GetTagDisplayTitle(tagInfo, this.labelMode);
		}
		/// <summary>
		/// Uses the same trimming loop as the two-string overload, measuring only str.
		/// </summary>
		private string MakeOmitString(object dc, string str, float width)
		{
			string text = str;
			Size size = DrawIF.MeasureString(dc, str, this.FontSize, FontStyle.Regular, null);
			int omitted = 0;
			while (size.Width > width && omitted < str.Length)
			{
				omitted++;
				text = str.Substring(0, str.Length - omitted) + "...";
				size = DrawIF.MeasureString(dc, text, this.FontSize, FontStyle.Regular, null);
			}
			return text;
		}
	}
}
