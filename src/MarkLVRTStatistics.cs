/*
 * Draws a two-cursor statistics mark on a trend graph and lets the user drag it. Cursor A sits at
 * the mark's data number, and cursor B is offset from it by a stored timespan. A double-arrow line
 * joins A and B, with a note box above it, and param.type chooses what else is drawn: a dot at B
 * showing its value, or a line across a delta-t window around B labelled with avg, min, max, rms
 * or change rate and response time. ParseParam loads the parameters and fills the statistic
 * buffers, and dragging cursor B refills them; DrawPrivate only reads the buffers. The mouse
 * handlers pick the part under the pointer, move it, redraw, and on release write the parameters
 * back through SetMark. Each draw also records the data-number range the drawing covers, which
 * IsDataNoRangeOverlapped tests against.
 */
using System;
using System.Drawing;
using LibChannelMath;
using MelviRix.Data.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using FontStyle = MelviRix.Platform.FontStyle;

namespace MelviRix.Graph.Trend
{
	public class MarkLVRTStatistics : MarkBase
	{
		protected const int rectLeftPad = 2;
		protected const int rectTopPad = 2;

		/// <summary>
		/// Static, so every instance shares one last mouse position; each constructor resets it,
		/// and MouseDown sets it only when a part was hit.
		/// </summary>
		private static Point preMousePos = Point.Empty;

		/// <summary>
		/// Note box in drawing coordinates, set during DrawPrivate; IsPtInNote tests against it,
		/// while IsCursorSelected uses only its width and height.
		/// </summary>
		protected Rectangle rcNote;
		/// <summary>
		/// Set only for InstantValue, as a 6x6 box centred on cursor B's value.
		/// </summary>
		protected Rectangle rcValueMark; // value mark position
		/// <summary>
		/// Two points at the delta-t window's x positions, rewritten on each draw of the
		/// window-based types.
		/// </summary>
		protected Point[] valueMarkLine; // value mark line for average value and change rate
		protected Rectangle rcValueLabel; // value mark label position
		/// <summary>
		/// Part grabbed at MouseDown and cleared at MouseUp; it selects which drag behaviour
		/// MouseMove applies.
		/// </summary>
		private MarkPartType moveType;
		/// <summary>
		/// Set when a drag caused a redraw, so that MouseUp persists the parameters.
		/// </summary>
		protected bool positionChanged;
		/// <summary>
		/// Index of the Wave child of the trend screen that this mark reads its channel from.
		/// </summary>
		private int waveNo;
		private int LVRTStatisticsMarkNo;
		private MarkLVRTStatisticsParam param;
		// buffered param calc result
		private double bufferAvgValue;
		private double bufferMaxValue;
		private double bufferMinValue;
		private double bufferRMSValue;
		private bool isChangeRateValid; // avoid calc again if channel calc failed
		private double bufferChangeRate;
		private double bufferResponseTime;
		private double bufferDeltaT1Value;
		private double bufferDeltaT2Value;
		/// <summary>
		/// Data-number span the drawn mark covers, labels included; seeded from the two cursors by
		/// ParseParam and widened after each draw by UpdateRangePadDataNo.
		/// </summary>
		protected long leftPadDataNo;
		protected long rightPadDataNo;

		public long CursorA => dataNo;

		public long CursorB
		{
			// Timespan divided by the provider interval gives a sample count, e.g. 0.5 / 0.01 =
			// 50, so B = dataNo + 50; a negative timespan puts B left of A.
			get { return dataNo + (long)Math.Round(param.timespan / provider.Interval); }
			// Stores the sample difference back as a timespan, so reading CursorB returns the
			// value that was set.
			set
			{
				// B可以掉到A左边，这样A就变成原来的right pad了。
				param.timespan = (value - dataNo) * provider.Interval;
			}
		}

		/// <summary>
		/// Fraction of the wave zone height, measured from its top, at which the horizontal arrow
		/// line is drawn; dragging keeps it within 0.01 to 0.95.
		/// </summary>
		public double OffsetY
		{
			get { return param.offsetY; }
			set { param.offsetY = value; }
		}

		public LVRTStatisticsMarkType MarkType
		{
			// Maps param.type 1 to 6 onto the enum; any other value gives None, for which no
			// statistic is buffered and the value label text is empty.
			get
			{
				LVRTStatisticsMarkType markType = LVRTStatisticsMarkType.None;
				if (param.type == 1)
				{
					markType = LVRTStatisticsMarkType.InstantValue;
				}
				else if (param.type == 2)
				{
					markType = LVRTStatisticsMarkType.AverageValue;
				}
				else if (param.type == 3)
				{
					markType = LVRTStatisticsMarkType.ChangeRate;
				}
				else if (param.type == 4)
				{
					markType = LVRTStatisticsMarkType.MinValue;
				}
				else if (param.type == 5)
				{
					markType = LVRTStatisticsMarkType.MaxValue;
				}
				else if (param.type == 6)
				{
					markType = LVRTStatisticsMarkType.RMS;
				}
				return markType;
			}
		}

		/// <summary>
		/// Only resets the drawing rectangles and drag state; param and the buffers are filled
		/// later by ParseParam.
		/// </summary>
		public MarkLVRTStatistics(Graph.Core.GraphObj parent, int markNo, long group, long dataNo, string note,
			IDataProvider provider)
			: base(parent, markNo, group, dataNo, note, provider)
		{
			rcNote = Rectangle.Empty;
			preMousePos = Point.Empty;
			moveType = MarkPartType.None;
			positionChanged = false;
			valueMarkLine = new Point[2];
			rcValueMark = Rectangle.Empty;
			rcValueLabel = Rectangle.Empty;
		}

		public bool IsPtInNote(Point point)
		{
			return rcNote.Contains(point);
		}

		/// <summary>
		/// True when the point hits any part of the mark, not only the note.
		/// </summary>
		public bool IsPtInNoteLine(Point point)
		{
			return IsCursorSelected(point) != MarkPartType.None;
		}

		public override string MakeTimeString()
		{
			return FormatTimeSpan(param.timespan);
		}

		/// <summary>
		/// On a failed parse, the wave number, mark number and param are reset. The cursor-based
		/// pads must be seeded after param is set, because CursorB reads param.timespan. The
		/// buffers are then filled so that the first draw already has values.
		/// </summary>
		public override void ParseParam(string param)
		{
			if (!DataMarkHelper.TryParseMarkLVRTStatisticsParam(param, ref waveNo, ref LVRTStatisticsMarkNo, ref this.param))
			{
				waveNo = 0;
				LVRTStatisticsMarkNo = 0;
				this.param = new MarkLVRTStatisticsParam();
			}

			leftPadDataNo = CursorA;
			rightPadDataNo = CursorB;
			UpdateBufferResult();
		}

		/// <summary>
		/// X positions come from the axis plus the screen origin, and Y positions from the wave
		/// zone plus the graph top. Drawing order: the dashed B line, the arrow line, the note, the
		/// type-specific marker and label, then the pad update.
		/// </summary>
		public override void DrawPrivate(object dc)
		{
			Wave wave = GetWave();
			if ((wave == null) || !wave.Visible)
			{
				return;
			}

			// Saves the drawing state before clipping; the matching RestoreState is the last step
			// of this method.
			DrawIF.SaveState(dc);
			Clip(dc);

			PColor color = ConvertToPColor(param.color);

			TrendGraph tg = (GetParent(typeof(TrendGraph)) as TrendGraph);
			TrendScreen graph = (tg.scroll as TrendScreen);
			XAxis axis = tg.XAxis;

			DataStatus status = DataStatus.Normal;
			Point origin = Point.Empty;
			graph.GetOrigin(ref origin);
			int xa = axis.GetX(CursorA, ref status) + origin.X;
			int xb = axis.GetX(CursorB, ref status) + origin.X;
			Rectangle rect = new Rectangle(); // graph rectangle
			parent.GetLocation(ref rect);
			// Tracks the horizontal extent of everything drawn, so it can be turned into padding
			// data numbers at the end.
			int xLeftMostPos = Math.Min(xa, xb);
			int xRightMostPos = Math.Max(xa, xb);

			int yt, yb;
			GetYZonePosition(out yt, out yb);
			yt += rect.Top; // graph展示区域（TOP）
			yb += rect.Top; // graph展示区域（BOTTOM）

			// Only cursor B gets a vertical dashed line here, spanning the wave zone.
			DrawIF.DrawLines(dc,
				new []
				{
					new Point(xb, yt), new Point(xb, yb)
				},
				DashStyle.Dash, color);

			// horizon mark line
			int yh = rect.Top + CalcHorizonalLineYPosition();
			DrawIF.DrawArrowLine(dc, new Point(xa, yh), new Point(xb, yh),
				color, LineTypes.Normal, LineArrow.Both);

			// draw note
			int labelSize = FontSize - 4;
			string note = GetLabel();
			// This local shadows the field, and UpdateNoteRect copies it into the field. The
			// drawing below uses the field, so an override of UpdateNoteRect decides where the box
			// is drawn.
			Rectangle rcNote = CalcNoteRect(dc, note);
			UpdateNoteRect(rcNote);
			xLeftMostPos = Math.Min(xLeftMostPos, rcNote.Left);
			xRightMostPos = Math.Max(xRightMostPos, rcNote.Right);

			DrawIF.FillRectangle(dc, GetBackground(), this.rcNote);
			DrawIF.DrawRectangle(dc, color, this.rcNote, 1);
			DrawIF.DrawText(dc, this.rcNote.X, this.rcNote.Y, labelSize, note, color, Alignment.Default);

			string sValue;
			// The instant value is read at B on every draw rather than taken from a buffer.
			if (MarkType == LVRTStatisticsMarkType.InstantValue)
			{
				double value = 0.0;
				status = DataStatus.UNKNOWN;
				GetData(CursorB, out value, out status);
				int yvalue = GetYPosition(value);

				// draw value point
				this.rcValueMark = new Rectangle(xb - 3, yvalue - 3, 6, 6);
				DrawIF.DrawEllipse(dc, this.rcValueMark, color, 1);
				DrawIF.FillEllipse(dc, this.rcValueMark, color);

				// draw value label
				sValue = MakeInstantDataValueString();
				Size sizeValue = CalcValueLabelSize(dc, sValue);
				// The label is placed below the dot, to its right or to its left depending on
				// displayNoteLeft.
				this.rcValueLabel = CalcValueLabelPosition(this.rcValueMark, sizeValue);
				// update left most and right most pos
				xLeftMostPos = Math.Min(xLeftMostPos, this.rcValueLabel.Left);
				xRightMostPos = Math.Max(xRightMostPos, this.rcValueLabel.Right);
			}
			else if (MarkType == LVRTStatisticsMarkType.AverageValue
			         || MarkType == LVRTStatisticsMarkType.ChangeRate
			         || MarkType == LVRTStatisticsMarkType.MinValue
			         || MarkType == LVRTStatisticsMarkType.MaxValue
			         || MarkType == LVRTStatisticsMarkType.RMS)
			{
				// Window around B, e.g. interval 0.01, deltaT1 0.1, deltaT2 0.2 and B = 500 give
				// 490 to 520.
				long no1 = GetDeltaT1DataNo();
				long no2 = GetDeltaT2DataNo();
				int xDt1 = axis.GetX(no1, ref status) + origin.X;
				int xDt2 = axis.GetX(no2, ref status) + origin.X;
				xLeftMostPos = Math.Min(xLeftMostPos, xDt1);
				xRightMostPos = Math.Max(xRightMostPos, xDt2);

				if (MarkType == LVRTStatisticsMarkType.AverageValue
				    || MarkType == LVRTStatisticsMarkType.MinValue
				    || MarkType == LVRTStatisticsMarkType.MaxValue
				    || MarkType == LVRTStatisticsMarkType.RMS)
				{
					// draw horizonal line between 2 delta-t cursor
					double value = GetBufferStatValue();
					// Takes the buffered statistic; drawing never recomputes it.
					int yvalue = GetYPosition(value);
					this.valueMarkLine[0] = new Point(xDt1, yvalue);
					this.valueMarkLine[1] = new Point(xDt2, yvalue);
					sValue = MakeStatDataValueString(GetStatLabelPrefix(), value);
				}
				else if (MarkType == LVRTStatisticsMarkType.ChangeRate)
				{
					// draw straight-line
					double changeRate, responseTime;
					int tmpY1, tmpY2;
					double deltaT1Value, deltaT2Value;
					// When the fit succeeded, the line joins the fitted values at the window ends;
					// otherwise it is flat at the buffered average.
					if (GetChangeRate(out changeRate, out responseTime, out deltaT1Value, out deltaT2Value))
					{
						tmpY1 = GetYPosition(deltaT1Value);
						tmpY2 = GetYPosition(deltaT2Value);
					}
					else
					{
						// draw average line only
						double avgValue = this.bufferAvgValue;
						tmpY1 = tmpY2 = GetYPosition(avgValue);
					}

					this.valueMarkLine[0] = new Point(xDt1, tmpY1);
					this.valueMarkLine[1] = new Point(xDt2, tmpY2);
					// The label uses the buffered rate and response time in both branches.
					sValue = MakeChangeRateAndResponseTimeString(changeRate, responseTime);
				}
				else
				{
					sValue = "";
				}

				// draw marker line & value-label
				Size sizeValue = CalcValueLabelSize(dc, sValue);
				// The label sits beside the line's midpoint, on the side away from the slope.
				this.rcValueLabel = CalcValueLabelPosition(this.valueMarkLine, sizeValue);
				DrawIF.DrawLine(dc, this.valueMarkLine[0], this.valueMarkLine[1], color);

				// update left most and right most pos
				xLeftMostPos = Math.Min(xLeftMostPos, this.rcValueLabel.Left);
				xRightMostPos = Math.Max(xRightMostPos, this.rcValueLabel.Right);
			}
			else
			{
				sValue = "";
			}

			DrawIF.FillRectangle(dc, GetBackground(), this.rcValueLabel);
			DrawIF.DrawRectangle(dc, color, this.rcValueLabel, 1);
			DrawIF.DrawText(dc, this.rcValueLabel.X, this.rcValueLabel.Y, labelSize, sValue, color, Alignment.Default);

			// buffbuff pad
			UpdateRangePadDataNo(xLeftMostPos, xRightMostPos);

			DrawIF.RestoreState(dc);
		}

		/// <summary>
		/// Puts extraInfo on its own first line when present, then the timespan, e.g.
		/// "step\n250.00ms".
		/// </summary>
		public override string GetLabel()
		{
			string note = this.param.extraInfo;
			if (!string.IsNullOrEmpty(note))
			{
				note += "\n";
			}
			note += MakeTimeString();
			return note;
		}

		public override void GetClipRect(out Rectangle rect)
		{
			((GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen).GetClipRect(out rect);
		}

		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			return (IsCursorSelected(point) != MarkPartType.None) && CheckMode(visible, enable);
		}

		/// <summary>
		/// Only the left button starts a drag. positionChanged is cleared so that a click without
		/// movement persists nothing.
		/// </summary>
		public override void MouseDown(MouseButtons button, Point point, Graph.Core.Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				moveType = IsCursorSelected(point);
				if (moveType != MarkPartType.None)
				{
					preMousePos = point;
				}
				positionChanged = false;
			}
		}

		public override void MouseMove(MouseButtons button, Point point, Graph.Core.Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				bool update = false;
				// GetDataNo clamps the result into the recorded data range.
				long no = GetDataNo(point.X);
				// Acts only when the data number actually changes, so moving within one sample
				// does not redraw.
				if (moveType == MarkPartType.CursorB && no != CursorB)
				{
					CursorB = no;
					// Moving B moves the delta-t window, so the statistics are recomputed; the
					// pads follow on the next draw.
					UpdateBufferResult();
					// I.e. shift the note
					update = true;
				}
				else if (moveType == MarkPartType.Horizon && point != preMousePos)
				{
					int top, bottom;
					GetYZonePosition(out top, out bottom);
					// The mouse delta is a fraction of the zone height, then held in [0.01,
					// 0.95], so the horizontal line stays inside the wave zone.
					this.OffsetY += (point.Y - preMousePos.Y) * 1.0 / (bottom - top);
					if (OffsetY < 0.01)
					{
						OffsetY = 0.01;
					}
					if (OffsetY > 0.95)
					{
						OffsetY = 0.95;
					}
					// Updated on each step so that the next delta is incremental.
					preMousePos = point;
					update = true;
				}
				else if (moveType == MarkPartType.ValueLabel)
				{
					TrendAxis axis = (GetParent(typeof(TrendGraph)) as TrendGraph).XAxis;
					DataStatus status = DataStatus.Normal;
					// Compares in the same view coordinates that IsCursorSelected uses; the label
					// flips to the side of B the pointer crossed to, and a redraw happens only
					// when it actually flips.
					int px = axis.GetVX(CursorB, ref status);
					if (point.X < px && !param.displayNoteLeft)
					{
						param.displayNoteLeft = true;
						update = true;
					}
					else if (point.X > px && param.displayNoteLeft)
					{
						param.displayNoteLeft = false;
						update = true;
					}

				}
				// Redraws the whole graph and marks the change for MouseUp.
				if (update)
				{
					TrendGraph graph = (GetParent(typeof(TrendGraph))) as TrendGraph;
					graph.Draw();
					graph.Flush();
					positionChanged = true;
				}
			}
		}

		/// <summary>
		/// Hover-only version: a split cursor over B or the horizontal line, an arrow elsewhere.
		/// </summary>
		public override void MouseMove(Point point, Graph.Core.Gesture gesture = null)
		{
			MarkPartType type = IsCursorSelected(point);
			Graph.Core.GraphPane pane = GetPane();
			if (pane != null)
			{
				if (type == MarkPartType.CursorB)
				{
					pane.SetCursor(CursorType.HSplit);
				}
				else if (type == MarkPartType.Horizon)
				{
					pane.SetCursor(CursorType.VSplit);
				}
				else
				{
					pane.SetCursor(CursorType.Arrow);
				}
			}
		}

		/// <summary>
		/// Any button ends the drag. After a real move, the parameters are serialised and stored at
		/// dataNo, the graph redraws, and the method returns early, so that release does not also
		/// raise the context event.
		/// </summary>
		public override void MouseUp(MouseButtons button, Point point, Graph.Core.Gesture gesture = null)
		{
			moveType = MarkPartType.None;
			if (positionChanged)
			{
				positionChanged = false;
				SetMark(dataNo, DataMarkHelper.MakeMarkLVRTStatisticsParam(waveNo, LVRTStatisticsMarkNo, param));
				Graph.Core.GraphObj g = (GetParent(typeof(TrendGraph)) as TrendGraph) as Graph.Core.GraphObj;
				g.Draw();
				g.Flush();
				return;
			}
			if (button == MouseButtons.Right)
			{
				ContextActivated?.Invoke(this, null);
			}
		}

		#region others

		/// <summary>
		/// Inclusive overlap test, e.g. pads 480 to 530 overlap the range 530 to 600.
		/// </summary>
		public bool IsDataNoRangeOverlapped(long startNo, long endNo)
		{
			return (endNo >= leftPadDataNo) && (startNo <= rightPadDataNo);
		}

		#endregion

		/// <summary>
		/// Centres the note between A and B, with its bottom 2 px (8 when printing) above the
		/// horizontal line and 2 px added to the measured width.
		/// </summary>
		protected virtual Rectangle CalcNoteRect(object dc, string label)
		{
			int labelSize = FontSize - 4;
			// Label
			FontStyle style = FontStyle.Regular;
			Size size = DrawIF.MeasureString(dc, label, labelSize, style);

			// 2-cursor mid pos
			int x0 = GetPosition(CursorA);
			int x1 = GetPosition(CursorB);
			int left = (x0 + x1) / 2 - size.Width / 2;
			Point offset = Point.Empty;
			GetOrigin(ref offset);
			int top = offset.Y + CalcHorizonalLineYPosition() - (this.isPrint ? 8 : 2) - size.Height;
			return new Rectangle(left, top, size.Width + 2, size.Height);
		}

		private Size CalcValueLabelSize(object dc, string label)
		{
			int labelSize = FontSize - 4;
			// Label
			FontStyle style = FontStyle.Regular;
			Size size = DrawIF.MeasureString(dc, label, labelSize, style);
			return new Size(size.Width + 2, size.Height);
		}

		/// <summary>
		/// Top-aligned with the dot's bottom, with a 2 px gap to its right or to its left.
		/// </summary>
		private Rectangle CalcValueLabelPosition(Rectangle rcValueMark, Size labelSize)
		{
			Rectangle value;
			if (param.displayNoteLeft)
			{
				value = new Rectangle(new Point(rcValueMark.Left - labelSize.Width - 2, rcValueMark.Bottom), labelSize);
			}
			else
			{
				value = new Rectangle(new Point(rcValueMark.Right + 2, rcValueMark.Bottom), labelSize);
			}
			return value;
		}

		private Rectangle CalcValueLabelPosition(Point[] valueMarkLine, Size labelSize)
		{
			Point mid = new Point((valueMarkLine[0].X + valueMarkLine[1].X)/2, (valueMarkLine[0].Y + valueMarkLine[1].Y)/2);
			// Screen Y grows downward, so left y >= right y means the line climbs to the right or
			// is flat. XOR-like matching with the side puts the label above the midpoint when the
			// line climbs and the label is left, and below it when the label is right; a falling
			// line reverses this.
			bool isValueRising = (valueMarkLine[0].Y >= valueMarkLine[1].Y) == param.displayNoteLeft;
			int top = mid.Y - (isValueRising ? labelSize.Height + 2 : -2);
			Rectangle value;
			if (param.displayNoteLeft)
			{
				value = new Rectangle(new Point(mid.X - labelSize.Width - 2, top), labelSize);
			}
			else
			{
				value = new Rectangle(new Point(mid.X + 2, top), labelSize);
			}
			return value;
		}

		/// <summary>
		/// Override hook for where the note rectangle is stored.
		/// </summary>
		protected virtual void UpdateNoteRect(Rectangle rc)
		{
			rcNote = rc;
		}

		private void UpdateRangePadDataNo(int xLeftMostPos, int xRightMostPos)
		{
			TrendGraph tg = (GetParent(typeof(TrendGraph)) as TrendGraph);
			TrendAxis taxis = tg.XAxis;
			int xa = GetPosition(this.CursorA);

			// Pixel offsets from cursor A's x are converted to sample counts and added to the
			// anchor data number.
			this.leftPadDataNo = this.dataNo + ConvertDistanceToDataNum(xLeftMostPos - xa, taxis.DataPerLine);
			this.rightPadDataNo = this.dataNo + ConvertDistanceToDataNum(xRightMostPos - xa, taxis.DataPerLine);
		}

		/// <summary>
		/// For dataPerLine 4 and distance 10 this gives 40 - 4 + 1 = 37, and distance 0 gives -3.
		/// For dataPerLine -5 and distance 10 it gives 9 / 5 + 1 = 2, with integer division
		/// truncating toward zero.
		/// </summary>
		private static int ConvertDistanceToDataNum(int distance, int dataPerLine)
		{
			int value = 0;
			if (dataPerLine > 0)
			{
				value = distance * dataPerLine - dataPerLine + 1;
			}
			else
			{
				value = (distance - 1) / (-dataPerLine) + 1;
			}
			return value;
		}

		/// <summary>
		/// Maps an axis result of -1 to 0, and clamps anything at or past NextNo to the last
		/// sample.
		/// </summary>
		protected long GetDataNo(int x)
		{
			long no = (GetParent(typeof(TrendGraph)) as TrendGraph).XAxis.GetDataNo(x);
			if (no == -1)
			{
				no = 0;
			}
			if (provider != null && no >= provider.NextNo)
			{
				no = provider.NextNo - 1;
			}
			return no;
		}

		/// <summary>
		/// Same x computation as DrawPrivate: axis position plus screen origin.
		/// </summary>
		private int GetPosition(long cursor)
		{
			DataStatus status = DataStatus.Normal;
			TrendGraph graph = (GetParent(typeof(TrendGraph)) as TrendGraph);
			TrendAxis axis = graph.XAxis;
			Point offset = Point.Empty;
			(graph.scroll as TrendScreen).GetOrigin(ref offset);

			return (axis.GetX(cursor, ref status) + offset.X);
		}

		/// <summary>
		/// Reads the channel at B directly and formats the value with its unit; the result is empty
		/// when there is no channel.
		/// </summary>
		private string MakeInstantDataValueString()
		{
			string sValue = "";
			IChannel channel = GetChannel();
			if (channel != null)
			{
				double value = 0;
				DataStatus status = DataStatus.Normal;
				byte el = 0;
				channel.GetData(this.CursorB, ref value, ref status, ref el);
				string unit = channel.GetUnit();
				sValue = DataHelper.ConvertValueToString(value, status, 4, unit, 2);
			}
			return sValue;
		}

		/// <summary>
		/// Produces e.g. "avg: " followed by the formatted value, always formatted with Normal
		/// status.
		/// </summary>
		private string MakeStatDataValueString(string prefix, double value)
		{
			string sValue = "";
			IChannel channel = GetChannel();
			if (channel != null)
			{
				string unit = channel.GetUnit();
				sValue = DataHelper.ConvertValueToString(value, DataStatus.Normal, 4, unit, 2);
				sValue = prefix + ": " + sValue;
			}
			return sValue;
		}

		/// <summary>
		/// Two lines: the rate, with a unit taken from StraightLineFit, then the response time.
		/// </summary>
		private string MakeChangeRateAndResponseTimeString(double changeRate, double responseTime)
		{
			string sValue = "";
			IChannel channel = GetChannel();
			if (channel != null)
			{
				string unit = LibChannelMath.StraightLineFit.GetChangeRateUnit(channel);
				sValue = DataHelper.ConvertValueToString(changeRate, DataStatus.Normal, 4, unit, 2);
				string sTime = FormatTimeSpan(responseTime);
				sValue = (sValue + "\r\n") + sTime;
			}
			return sValue;
		}

		/// <summary>
		/// Chooses the unit by magnitude, with strict comparisons, so 60 gives "60.00s" and 3600
		/// gives "60.00min". A magnitude at or below 0.000001, zero included, gives an empty
		/// string, or "-" when negative. Example: -0.0025 gives "-2.50ms".
		/// </summary>
		private string FormatTimeSpan(double time)
		{
			string sValue = "";
			bool isNegative = (time < 0.0);
			double tAbs = Math.Abs(time);
			if (tAbs > 3600.0)
			{
				sValue = (tAbs / 3600.0).ToString("0.00") + "h";
			}
			else if (tAbs > 60.0)
			{
				sValue = (tAbs / 60.0).ToString("0.00") + "min";
			}
			else if (tAbs > 1.0)
			{
				sValue = tAbs.ToString("0.00") + "s";
			}
			else if (tAbs > 0.001)
			{
				sValue = (tAbs * 1000.0).ToString("0.00") + "ms";
			}
			else if (tAbs > 0.000001)
			{
				sValue = (tAbs * 1000.0 * 1000.0).ToString("0.00") + "us";
			}
			if (isNegative)
			{
				sValue = "-" + sValue;
			}
			return sValue;
		}

		/// <summary>
		/// Returns 0 with UNKNOWN status when there is no wave or channel.
		/// </summary>
		private void GetData(long no, out double value, out DataStatus status)
		{
			value = 0;
			status = DataStatus.UNKNOWN;

			Wave wave = GetWave();
			if (wave != null)
			{
				IChannel channel = wave.GetChannel();
				if (channel != null)
				{
					byte el = 0;
					channel.GetData(no, ref value, ref status, ref el);
				}
			}
		}

		/// <summary>
		/// Both window ends are measured from cursor B using the channel interval, not the provider
		/// interval that CursorB itself uses.
		/// </summary>
		private long GetDeltaT1DataNo()
		{
			return this.CursorB - (long)Math.Round(this.param.deltaT1 / GetInterval());
		}

		private long GetDeltaT2DataNo()
		{
			return this.CursorB + (long)Math.Round(this.param.deltaT2 / GetInterval());
		}

		/// <summary>
		/// Returns 0 for types that have no single buffered statistic.
		/// </summary>
		private double GetBufferStatValue()
		{
			double value = 0;
			if (MarkType == LVRTStatisticsMarkType.AverageValue)
			{
				value = bufferAvgValue;
			}
			else if (MarkType == LVRTStatisticsMarkType.MinValue)
			{
				value = bufferMinValue;
			}
			else if (MarkType == LVRTStatisticsMarkType.MaxValue)
			{
				value = bufferMaxValue;
			}
			else if (MarkType == LVRTStatisticsMarkType.RMS)
			{
				value = bufferRMSValue;
			}
			return value;
		}

		private string GetStatLabelPrefix()
		{
			string prefix = "";
			if (MarkType == LVRTStatisticsMarkType.AverageValue)
			{
				prefix = "avg";
			}
			else if (MarkType == LVRTStatisticsMarkType.MinValue)
			{
				prefix = "min";
			}
			else if (MarkType == LVRTStatisticsMarkType.MaxValue)
			{
				prefix = "max";
			}
			else if (MarkType == LVRTStatisticsMarkType.RMS)
			{
				prefix = "rms";
			}
			return prefix;
		}

		/// <summary>
		/// Callers reach this only through UpdateBufferResult, which has already checked that a
		/// channel exists.
		/// </summary>
		private double CalcAverageValue()
		{
			long no1 = GetDeltaT1DataNo();
			long no2 = GetDeltaT2DataNo();
			int err;
			double value = GetChannel().GetAverage(no1, no2, out err);
			return value;
		}

		/// <summary>
		/// Min and max each query the same range; only the active type's result is kept.
		/// </summary>
		private double CalcMinValue()
		{
			long no1 = GetDeltaT1DataNo();
			long no2 = GetDeltaT2DataNo();
			double min = 0, max = 0;
			DataStatus status = DataStatus.Normal;
			byte el = 0;
			GetChannel().GetNormalMinMax(no1, no2, ref min, ref max, ref status, ref el);
			return min;
		}

		private double CalcMaxValue()
		{
			long no1 = GetDeltaT1DataNo();
			long no2 = GetDeltaT2DataNo();
			double min = 0, max = 0;
			DataStatus status = DataStatus.Normal;
			byte el = 0;
			GetChannel().GetNormalMinMax(no1, no2, ref min, ref max, ref status, ref el);
			return max;
		}

		private double CalcRMSValue()
		{
			RMSCalculator calculator = new RMSCalculator();
			long no1 = GetDeltaT1DataNo();
			long no2 = GetDeltaT2DataNo();
			IChannel channel = GetChannel();
			double value = calculator.CalcRMS(channel, no1, no2);
			return value;
		}

		/// <summary>
		/// Draw-time accessor only; the result reflects the last UpdateBufferResult.
		/// </summary>
		private bool GetChangeRate(out double changeRate, out double responseTime, out double deltaT1Value, out double deltaT2Value)
		{
			changeRate = bufferChangeRate;
			responseTime = bufferResponseTime;
			deltaT1Value = bufferDeltaT1Value;
			deltaT2Value = bufferDeltaT2Value;
			return isChangeRateValid;
		}

		/// <summary>
		/// Fits a straight line over the window. Success requires a finite slope and intercept, and
		/// the fitted values at both ends are used to draw the line.
		/// </summary>
		private bool CalcChangeRate(out double changeRate, out double responseTime, out double deltaT1Value, out double deltaT2Value)
		{
			long no1 = GetDeltaT1DataNo();
			long no2 = GetDeltaT2DataNo();
			IChannel channel = GetChannel();
			StraightLineFit sl = new StraightLineFit(channel, no1, no2);

			double startValue;
			sl.GetLineFitParam(out changeRate, out startValue);
			deltaT1Value = sl.GetFitValue(no1);
			deltaT2Value = sl.GetFitValue(no2);
			bool success = !double.IsInfinity(changeRate) && !double.IsNaN(changeRate) && !double.IsInfinity(startValue) && !double.IsNaN(startValue);

			double dt1Value = 0;
			double dt2Value = 0;
			byte el = 0;
			DataStatus status = DataStatus.Normal;
			channel.GetData(no1, ref dt1Value, ref status, ref el);
			channel.GetData(no2, ref dt2Value, ref status, ref el);
			// Raw end values, not fitted ones: e.g. a rise of 10, limits 0.9 and 0.1, and a rate
			// of 40 give 10 × 0.8 / 40 = 0.2. A zero rate gives 0.
			responseTime = (changeRate != 0.0) ? ((dt2Value - dt1Value)*(this.param.upperLimit - this.param.lowerLimit)/changeRate) : 0;
			return success;
		}

		/// <summary>
		/// Computes only the active type's statistic, and nothing without a channel. Called from
		/// ParseParam and when B is dragged.
		/// </summary>
		private void UpdateBufferResult()
		{
			if (GetChannel() != null)
			{
				if (MarkType == LVRTStatisticsMarkType.AverageValue)
				{
					bufferAvgValue = CalcAverageValue();
				}
				else if (MarkType == LVRTStatisticsMarkType.MinValue)
				{
					bufferMinValue = CalcMinValue();
				}
				else if (MarkType == LVRTStatisticsMarkType.MaxValue)
				{
					bufferMaxValue = CalcMaxValue();
				}
				else if (MarkType == LVRTStatisticsMarkType.RMS)
				{
					bufferRMSValue = CalcRMSValue();
				}
				else if (MarkType == LVRTStatisticsMarkType.ChangeRate)
				{
					isChangeRateValid = CalcChangeRate(out bufferChangeRate, out bufferResponseTime, out bufferDeltaT1Value, out bufferDeltaT2Value);
					if (!isChangeRateValid)
					{
						// fall back to avg change rate
						bufferAvgValue = CalcAverageValue();
					}
				}
			}
		}

		/// <summary>
		/// Uses view x and zone-relative y, and shifts the value rectangles by the screen
		/// transformation to match. Hit priority is note, cursor B, horizontal line, value dot,
		/// then label.
		/// </summary>
		private MarkPartType IsCursorSelected(Point point)
		{
			MarkPartType selected = MarkPartType.None;
			if (GetWave() == null)
			{
				return selected;
			}

			TrendGraph tg = (GetParent(typeof(TrendGraph)) as TrendGraph);
			TrendScreen clip = (tg.scroll as TrendScreen);
			TrendAxis axis = tg.XAxis;
			DataStatus status = DataStatus.Normal;
			int x1 = axis.GetVX(CursorA, ref status);
			int x2 = axis.GetVX(CursorB, ref status);
			Rectangle rect = new Rectangle(); // graph rectangle
			parent.GetLocation(ref rect);
			int xh = CalcHorizonalLineYPosition();

			// point selection bound
			int yt, yb;
			GetYZonePosition(out yt, out yb);
			// Cursor B is hit within a 5 px band around its x, across the whole wave zone.
			Rectangle cursorBRect = new Rectangle(x2 - 2, yt, 5, yb - yt + 1);
			Rectangle horizonRect = new Rectangle(Math.Min(x1, x2), xh - 2, Math.Abs(x2 - x1), 5);
			// Rebuilds the note box in these coordinates from the stored size, centred the same
			// way as CalcNoteRect.
			Rectangle noteRect = new Rectangle((x1 + x2) / 2 - rcNote.Width / 2, xh - 2 - rcNote.Height, rcNote.Width, rcNote.Height);

			Rectangle rcTrans = rcValueMark;
			rcTrans.Offset(clip.Transformation());
			Rectangle rcTrans2 = rcValueLabel;
			rcTrans2.Offset(clip.Transformation());

			// check
			if (noteRect.Contains(point))
			{
				selected = MarkPartType.Note;
			}
			else if (cursorBRect.Contains(point))
			{
				selected = MarkPartType.CursorB;
			}
			else if (horizonRect.Contains(point))
			{
				selected = MarkPartType.Horizon;
			}
			else if (rcTrans.Contains(point))
			{
				selected = MarkPartType.ValueMark;
			}
			else if (rcTrans2.Contains(point))
			{
				selected = MarkPartType.ValueLabel;
			}
			else
			{
				selected = MarkPartType.None;
			}

			return selected;
		}

		private void GetYZonePosition(out int top, out int bottom)
		{
			YAxis axis = GetWave().GetYAxis();
			TrendScreen clip = (GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen;
			// Zone fractions times screen height, e.g. height 400 with zone 0.25 to 0.75 gives 100
			// to 300.
			top = (int)Math.Round(clip.Height*axis.ZoneTop);
			bottom = (int)Math.Round(clip.Height*axis.ZoneBottom);
		}

		private int CalcHorizonalLineYPosition()
		{
			int top, bottom;
			GetYZonePosition(out top, out bottom);
			// Despite its name, xh is a y value, e.g. zone 100 to 300 with OffsetY 0.5 gives 200.
			int xh = (int)((bottom - top)*OffsetY) + top;
			return xh;
		}

		private int GetYPosition(double value)
		{
			Wave wave = GetWave();
			TrendGraph tg = (GetParent(typeof(TrendGraph)) as TrendGraph);
			DataStatus status = DataStatus.Normal;
			int y = 0;
			// A NaN value leaves y at 0, so the position becomes the graph top.
			if (!double.IsNaN(value))
			{
				y = wave.GetY(value, ref status);
			}
			Rectangle graphRect = new Rectangle();
			tg.GetLocation(ref graphRect);
			y += graphRect.Top;
			return y;
		}

		private Wave GetWave()
		{
			return (((GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen).GetChild(waveNo, typeof(Wave)) as Wave);
		}

		private IChannel GetChannel()
		{
			IChannel channel = null;
			Wave wave = GetWave();
			if (wave != null)
			{
				channel = wave.GetChannel();
			}
			return channel;
		}

		/// <summary>
		/// Falls back to 1.0 without a channel, so delta-t values then count directly as samples.
		/// </summary>
		private double GetInterval()
		{
			double interval = 1.0;
			IChannel channel = GetChannel();
			if (channel != null)
			{
				interval = channel.GetInterval();
			}
			return interval;
		}

		private PColor ConvertToPColor(ColorValue color)
		{
			return new PColor(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// Parts a hit test can report; cursor A is not among them, so it cannot be dragged here.
		/// </summary>
		private enum MarkPartType
		{
			None = 0, CursorB, Horizon, Note, ValueMark, ValueLabel
		}
	}
}
