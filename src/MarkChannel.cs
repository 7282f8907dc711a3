/*
 * Draws a vertical mark at one data number on a trend graph, with a label box for each wave slot
 * that shows the channel number, name or value and points by an arrow to the wave's value at that
 * data number. Each label's offset from its anchor is kept in xPads/yPads. ParseParam loads these
 * offsets from a parameter string, and SetMark writes them back after auto-arrangement or a drag.
 * Hit tests record the part that was hit in selectedWaveNo (1000 for the line, a slot index for a
 * label, -1 for none); MouseMove uses it to move that part and MouseUp resets it. Drawing stores
 * each label rectangle in rcNotes for later hit tests and widens the data-number span the labels
 * cover.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Trend
{
	public class MarkChannel : MarkBase
	{
		/// <summary>
		/// Offset in pixels, before scaling, used for a label that has no stored or arranged
		/// position.
		/// </summary>
		protected const int defaultPad = 20;
		/// <summary>
		/// Last drawn rectangle of each slot's label, written by UpdateNoteRect and read by the
		/// note hit test and the hover cursor.
		/// </summary>
		protected List<Rectangle> rcNotes;
		/// <summary>
		/// Per-slot label offsets from the anchor; an empty list means "not arranged yet" and makes
		/// DrawPrivate run AutoArrangeMarkNote.
		/// </summary>
		protected List<int> xPads;
		protected List<int> yPads;
		protected bool showChNo;
		protected bool showChName;
		protected bool showValue;
		/// <summary>
		/// Smallest and largest data numbers reached by the drawn labels; both start at dataNo and
		/// UpdateNoteRect only ever widens them.
		/// </summary>
		protected long leftPadDataNo;
		protected long rightPadDataNo;
		
		/// <summary>
		/// Static, so one last pointer position for label dragging is shared by every mark
		/// instance.
		/// </summary>
		private static Point preMousePos = new Point();
		private int selectedWaveNo;
		/// <summary>
		/// Set by a drag in MouseMove so that MouseUp saves the new position instead of treating
		/// the release as a click.
		/// </summary>
		protected bool positionChanged;
		
		public long LeftPadDataNo {
			get { return leftPadDataNo; }
		}
		
		public long RightPadDataNo {
			get { return rightPadDataNo; }
		}
		
		public MarkChannel(GraphObj parent, int markNo, long group, long dataNo, string note, IDataProvider provider)
			:base(parent, markNo, group, dataNo, note, provider)
		{
			leftPadDataNo = dataNo;
			rightPadDataNo = dataNo;
			selectedWaveNo = -1;
			positionChanged = false;
			FontSize = DrawSetting.fontBigSize;
		}
		
		/// <summary>
		/// The line is tested first; because IsPtInMarkLine sets selectedWaveNo to -1 on a miss,
		/// the note test can then overwrite it with the slot that was hit.
		/// </summary>
		public bool IsPtInMark(Point point)
		{
			var res = IsPtInMarkLine(point);
			if (!res) {
				res = IsPtInMarkNote(point);
			}
			return res;
		}
		
		public override void ParseParam(string param)
		{
			List<int> xPad, yPad;
			FontSize = DrawSetting.fontBigSize;
			// On a successful parse, offsets are copied in pairs up to the shorter list and the
			// remaining slots get defaultPad; if either list is empty, both stay empty, which
			// leaves placement to AutoArrangeMarkNote at the next draw.
			if (DataMarkHelper.TryParseMarkChannelParam(param, out xPad, out yPad, out showChNo, out showChName, out showValue)) {
				xPads = new List<int>();
				yPads = new List<int>();
				if (xPad.Count > 0 && yPad.Count > 0) {
					int i = 0;
					while (i < xPad.Count && i < yPad.Count) {
						xPads.Add(xPad[i]);
						yPads.Add(yPad[i]);
						++i;
					}
					for (; i < DataHelper.NUM_WavePerGroup; ++i) {
						xPads.Add(defaultPad);
						yPads.Add(defaultPad);
					}
				}
				if(rcNotes == null){
					rcNotes = new List<Rectangle>();
				}
				// rcNotes is padded to one entry per wave slot so that indexing by slot number
				// works before any label is drawn.
				for (int i = rcNotes.Count; i < DataHelper.NUM_WavePerGroup; ++i) {
					rcNotes.Add(Rectangle.Empty);
				}
			} else {
				// For an unparsable parameter, every slot gets the default offsets and the label
				// shows only the channel number.
				rcNotes = new List<Rectangle>();
				xPads = new List<int>();
				yPads = new List<int>();
				for (int i = 0; i < DataHelper.NUM_WavePerGroup; ++i) {
					xPads.Add(defaultPad);
					yPads.Add(defaultPad);
					rcNotes.Add(Rectangle.Empty);
				}
				showChNo = true;
				showChName = false;
				showValue = false;
			}
		}
		
		public override void DrawPrivate(object dc)
		{
			// Empty offsets come from a parameter without positions; the labels are arranged once
			// and the result is saved so that later draws reuse it.
			if (xPads.Count == 0 || yPads.Count == 0) {
				AutoArrangeMarkNote();
				SetMark(dataNo, DataMarkHelper.MakeMarkChannelParam(xPads, yPads, showChNo, showChName, showValue));
			}
			
			// The save/restore pair keeps the clip set by Clip from affecting drawing that follows
			// this mark.
			DrawIF.SaveState(dc);
			Clip(dc);
			var graph = GetParent(typeof(TrendGraph)) as TrendGraph;
			var trendScreen = graph.scroll as TrendScreen;
			
			Rectangle rect = Rectangle.Empty;
			trendScreen.GetLocation(ref rect);
			var yMin = rect.Top;
			var yMax = yMin + trendScreen.Height;
			
			Point origin = Point.Empty;
			trendScreen.GetOrigin(ref origin);
			
			var axis = graph.XAxis;
			DataStatus status = DataStatus.Normal;
			var x = axis.GetX(dataNo, ref status) + origin.X;
			// The line is solid on screen and dotted in printed output.
			if (!isPrint) {
				DrawIF.DrawLine(dc, new Point(x, yMin), new Point(x, yMax), MarkColor);
			} else {
				DrawIF.DrawDotLine(dc, new Point(x, yMin), new Point(x, yMax), MarkColor);
			}
			
			for (int no = 0; no < DataHelper.NUM_WavePerGroup; ++no) {
				DrawMarkNote(dc, no);
			}
			
			DrawIF.RestoreState(dc);
		}

		public override void GetClipRect(out Rectangle rect)
		{
			var graph = GetParent(typeof(TrendGraph)) as TrendGraph;
			var trendScreen = graph.scroll as TrendScreen;
			trendScreen.GetClipRect(out rect);
		}
		
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			// The manager's hit test stores the hit mark in SelectedMark; this only confirms the
			// match and the visible/enable mode.
			var ret = ((parent as MarkChannelManager).SelectedMark == this && CheckMode(visible, enable));
			return ret;
		}

		public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left) {
				// Starting point for the delta-based label drag; positionChanged is cleared so
				// that a press without movement counts as a click in MouseUp.
				preMousePos = point;
				positionChanged = false;
			}
		}

		public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
		{
			if ((button == MouseButtons.Left) && (selectedWaveNo >= 0)) {
				// 1000 marks the line itself: it moves to the data number under the pointer, and
				// the graph is redrawn only when that number changes.
				if (selectedWaveNo == 1000) {
					var curDataNo = GetDataNo(point.X);
					if (curDataNo != dataNo) {
						dataNo = curDataNo;
						var graph = (GraphObj)GetParent(typeof(TrendGraph)) as TrendGraph;
						graph.Draw();
						graph.Flush();
						positionChanged = true;
					}
				} else {
					// A label moves by the pointer's delta since the last event. The offset is
					// then clamped using the label's last drawn size, and the clamped value is
					// stored.
					xPads[selectedWaveNo] += point.X - preMousePos.X;
					yPads[selectedWaveNo] += point.Y - preMousePos.Y;
					preMousePos = point;
					
					Point anchor;
					DataStatus status;
					Rectangle drawArea;
					GetPosition(selectedWaveNo, out anchor, out status, out drawArea);
					var xPad = xPads[selectedWaveNo];
					var yPad = yPads[selectedWaveNo];
					CheckPad(anchor, rcNotes[selectedWaveNo].Size, drawArea, ref xPad, ref yPad);
					xPads[selectedWaveNo] = xPad;
					yPads[selectedWaveNo] = yPad;
					
					var graph = (GraphObj)GetParent(typeof(TrendGraph)) as TrendGraph;
					graph.Draw();
					graph.Flush();
					positionChanged = true;
				}
			}
		}

		/// <summary>
		/// Hover feedback only: the cursor is chosen from the part recorded by the last hit test.
		/// </summary>
		public override void MouseMove(Point point, Gesture gesture = null)
		{
			GraphPane pane = GetPane();
			if (pane != null && selectedWaveNo >= 0) {
				var grid = (GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen;
				if (selectedWaveNo == 1000) {
					pane.SetCursor(CursorType.HSplit);
				} else {
					// The stored rectangle is shifted by the screen's transformation offset before
					// it is compared with the pointer.
					var offset = grid.Transformation();
					var rc = rcNotes[selectedWaveNo];
					rc.Offset(offset);
					if (rc.Contains(point)) {
						pane.SetCursor(CursorType.SizeAll);
					} else {
						pane.SetCursor(CursorType.Default);
					}
				}
			}
		}

		public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
		{
			// A drag saves the new data number and offsets; a right-button release with no drag
			// raises ContextActivated instead.
			if (positionChanged) {
				positionChanged = false;
				SetMark(dataNo, DataMarkHelper.MakeMarkChannelParam(xPads, yPads, showChNo, showChName, showValue));
			} else if (button == MouseButtons.Right) {
				if(ContextActivated != null){
                    ContextActivated(this, null);
                }
			}

			// Cleared on every release so that later moves made without a new hit test drag
			// nothing.
			selectedWaveNo = -1;
		}
		
		bool IsPtInMarkNote(Point point)
		{
			bool ret = false;
			// The first slot whose rectangle contains the point wins.
			for (int i = 0; (i < rcNotes.Count) && !ret; ++i) {
				ret = rcNotes[i].Contains(point);
				if (ret) {
					selectedWaveNo = i;
				}
			}
			return ret;
		}
		
		bool IsPtInMarkLine(Point point)
		{
			var graph = GetParent(typeof(TrendGraph)) as TrendGraph;
			var trendScreen = graph.scroll as TrendScreen;
			
			Rectangle rect = Rectangle.Empty;
			trendScreen.GetLocation(ref rect);
			var yMin = rect.Top;
			var yMax = yMin + trendScreen.Height;
			
			var origin = Point.Empty;
			trendScreen.GetOrigin(ref origin);
			
			var axis = graph.XAxis;
			var status = DataStatus.Normal;
			var x = axis.GetX(dataNo, ref status) + origin.X;
			
			// The hit zone of the line is 5 pixels wide, from x-2 to x+2, over the screen's full
			// height.
			Rectangle rc = new Rectangle(x - 2, yMin, 5, yMax - yMin);
			bool ret = rc.Contains(point);
			if (ret) {
				selectedWaveNo = 1000;
			} else {
				selectedWaveNo = -1;
			}
			return ret;
		}
		
		Wave GetWave(int waveNo)
		{
			var grid = (GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen;
			var obj = grid.GetChild(waveNo, typeof(Wave)) as Wave;
			return obj;
		}
		
		public void DrawMarkNote(object dc, int waveNo)
		{
			Point anchor;
			DataStatus status;
			Rectangle rectArea;
			// status comes from the wave's data at dataNo; the label is skipped for hidden waves
			// and for any status other than Normal.
			GetPosition(waveNo, out anchor, out status, out rectArea);
			
			var wave = GetWave(waveNo);
			if (wave != null && wave.Visible && status == DataStatus.Normal) {
				var xPad = xPads[waveNo];
				var yPad = yPads[waveNo];
				// Labels use a font 4 smaller than the mark's FontSize.
				var fontSize = FontSize-4;
				
				var str = GetMarkNoteLabel(waveNo);
				var p = anchor;
				var size = DrawIF.MeasureString(dc, str, fontSize, MelviRix.Platform.FontStyle.Regular);
				// On screen the stored offsets are used as they are; for print they are scaled by
				// XS/YS first, and the clamped values are not stored back.
				if (!isPrint){
					CheckPad(anchor, size, rectArea, ref xPad, ref yPad);
					p.Offset(xPad, yPad);
				}else{
					int x = XS(xPad);
					int y = YS(yPad);
					CheckPad(anchor, size, rectArea, ref x, ref y);
					p.Offset(x, y);
				}
				// The rectangle is 2 pixels wider than the text and is used both for hit testing
				// and for the label's data-number span.
				UpdateNoteRect(waveNo, new Rectangle(p.X, p.Y, size.Width + 2, size.Height));
				
				var rc = rcNotes[waveNo];
				DrawIF.FillRectangle(dc, GetBackground(), rc);
				DrawIF.DrawRectangle(dc, wave.ForeColor, rc, 1);
				DrawIF.DrawText(dc, rc.X, rc.Y + 1, fontSize, str, wave.ForeColor, Alignment.Left);
				// The arrow runs from the label's top-left corner p to the anchor on the wave.
				DrawIF.DrawSingleArrowLine(dc, p, anchor, wave.ForeColor);
			}
		}
		
		IChannel GetChannel(int waveNo)
		{
			IChannel channel = null;
			var wave = GetWave(waveNo);
			if (wave != null) {
				channel = wave.GetChannel();
			}
			return channel;
		}
		
		string MakeDataValueString(int waveNo)
		{
			var ret = "";
			var wave = GetWave(waveNo);
			if (wave != null) {
				var channel = wave.GetChannel();
				if (channel != null) {
					double value = 0;
					DataStatus stat;
					byte lo_limit;
					wave.GetData(dataNo, out value, out stat, out lo_limit);
					// Data that is not normal shows its status label in place of a number; without
					// a wave or channel the string stays empty.
					if (stat == DataStatus.Normal) {
						ret += DataHelper.ConvertValueToString(value, DataStatus.Normal, 4, channel.GetUnit(), 2);
					} else {
						ret = DataStatusHelper.GetStatusLabel(stat);
					}
				}
			}
			return ret;
		}
		
		void GetPosition(int waveNo, out Point point, out DataStatus status, out Rectangle drawRect)
		{
			// X is the position of the mark line. Y is the position of the wave's value shifted by
			// the graph's top, or the top of the drawing area when the value can't be plotted.
			// With no wave, Y stays 0.
			point = Point.Empty;
			status = DataStatus.Normal;
			
			var graph = GetParent(typeof(TrendGraph)) as TrendGraph;
			var axis = graph.XAxis;
			var grid = graph.scroll as TrendScreen;
			drawRect = Rectangle.Empty;
			grid.GetLocation(ref drawRect);
			Point origin = Point.Empty;
			grid.GetOrigin(ref origin);
			point.X = axis.GetX(dataNo, ref status) + origin.X;
			
			int y = 0;
			var wave = GetWave(waveNo);
			if (wave != null) {
				double value;
				byte lolimit;
				// status is overwritten here by the wave's own status, which is the value
				// DrawMarkNote checks.
				wave.GetData(dataNo, out value, out status, out lolimit);
				if (status == DataStatus.Normal || status == DataStatus.IN_OPERATION || status == DataStatus.DATA_TRIGGER) {
					y = wave.GetY(value, ref status);
					// Pause reported by GetY, or a Y outside the Int16 range, also falls back to
					// the top of the drawing area.
					if (y > Int16.MinValue && y < Int16.MaxValue && status != DataStatus.Pause) {
						Rectangle r = Rectangle.Empty;
						graph.GetLocation(ref r);
						y += r.Top;
					} else {
						y = drawRect.Top;
					}
				} else {
					y = drawRect.Top;
				}
			}
			point.Y = y;
		}
		
		string GetMarkNoteLabel(int waveNo)
		{
			var ret = "";
			var channel = GetChannel(waveNo);
			if (channel != null) {
				if (showChNo) {
					// The channel number text comes from the convertor when one is set; otherwise
					// it is formatted with three digits, so 7 gives "CH007". Each later part is
					// prefixed by a space.
					if (TagInfoUtility.ChannelNoConvertor != null) {
						TagInfo tagInfo = channel.GetTagInfo();
						ret += TagInfoUtility.ChannelNoConvertor(tagInfo);
					} else {
						ret += String.Format("CH{0:000}", channel.GetTagInfo().channelInfo.no);
					}
				}
				if (showChName) {
					ret += String.Format(" {0}", channel.GetTagInfo().tagComment);
				}
				if (showValue) {
					ret += (" " + MakeDataValueString(waveNo));
				}
			}
			return ret;
		}

		#region AutoArrange
		/// <summary>
		/// Stores the label rectangle and widens the data-number span to cover it. Example: with
		/// center x 200 and a rectangle from 210 to 290, min stays 200 and max becomes 290, so only
		/// rightPadDataNo can grow, by ConvertDistanceToDataNum(90, DataPerLine).
		/// </summary>
		protected virtual void UpdateNoteRect(int waveNo, Rectangle rc)
		{
			rcNotes[waveNo] = rc;
			
			var graph = GetParent(typeof(TrendGraph)) as TrendGraph;
			var axis = graph.XAxis;
			Point origin = Point.Empty;
			graph.scroll.GetOrigin(ref origin);
			DataStatus statCenter = DataStatus.Normal;
			var center = axis.GetX(dataNo, ref statCenter) + origin.X;
			var min = center;
			var max = center;
			if (min > rc.Left) {
				min = rc.Left;
			}
			if (max < rc.Right) {
				max = rc.Right;
			}
			var newLeft = dataNo - ConvertDistanceToDataNum(center - min, axis.DataPerLine);
			if (newLeft < leftPadDataNo) {
				leftPadDataNo = newLeft;
			}
			var newRight = dataNo + ConvertDistanceToDataNum(max - center, axis.DataPerLine);
			if (newRight > rightPadDataNo) {
				rightPadDataNo = newRight;
			}
		}
		
		/// <summary>
		/// Turns a pixel distance into a count of data. With a positive dataPerLine, 10 pixels at 3
		/// gives 10*3-3+1 = 28; otherwise -dataPerLine is the divisor, so 10 pixels at -4 gives
		/// (10-1)/4+1 = 3.
		/// </summary>
		static int ConvertDistanceToDataNum(int distance, int dataPerLine)
		{
			int ret = 0;
			if (dataPerLine > 0) {
				ret = distance * dataPerLine - dataPerLine + 1;
			} else {
				ret = (distance - 1) / -dataPerLine + 1;
			}
			return ret;
		}
		
		/// <summary>
		/// x is held within ±YS(250). y is first held so that the label stays inside graphRect and
		/// then within ±YS(250), which wins if the two limits conflict. Example: rect Top 0 and
		/// Bottom 300, anchor Y 280 and label height 20 give yBottom 0, so a yPad of 20 becomes 0.
		/// </summary>
		void CheckPad(Point markAnchor, Size markNoteSize, Rectangle graphRect, ref int xPad, ref int yPad)
		{
			var border = YS(250);
			if (xPad > border) {
				xPad = border;
			}
			if (xPad < -border) {
				xPad = -border;
			}
			
			var yBottom = graphRect.Bottom - markAnchor.Y - markNoteSize.Height;
			var yTop = graphRect.Top - markAnchor.Y;
			if (yPad > yBottom) {
				yPad = yBottom;
			}
			if (yPad < yTop) {
				yPad = yTop;
			}
			
			if (yPad > border) {
				yPad = border;
			}
			if (yPad < -border) {
				yPad = -border;
			}
		}
		
		/// <summary>
		/// A -1 from the axis becomes 0, and the result is capped at NextNo - 1 so the mark can't
		/// pass the last recorded data.
		/// </summary>
		long GetDataNo(int x)
		{
			var graph = GetParent(typeof(TrendGraph)) as TrendGraph;
			var dataNo = graph.XAxis.GetDataNo(x);
			if (dataNo == -1) {
				dataNo = 0;
			}
			if (provider != null && dataNo >= this.provider.NextNo) {
				dataNo = this.provider.NextNo - 1;
			}
			return dataNo;
		}
		
		/// <summary>
		/// Gives visible waves vertically spread offsets and every other slot the default ones.
		/// Because the values are appended to xPads/yPads, both lists must be empty on entry, as
		/// DrawPrivate ensures.
		/// </summary>
		void AutoArrangeMarkNote()
		{
			var grid = (GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen;
			var d = YS(4);
			var markDistance = YS(FontSize);
			
			List<DrawMarkContext> contextList = new List<DrawMarkContext>();
			Rectangle GrphRect = Rectangle.Empty;
			for (int waveNo = 0; waveNo < DataHelper.NUM_WavePerGroup; ++waveNo) {
				Wave wave = grid.GetChild(waveNo, typeof(Wave)) as Wave;
				if (wave.Visible) {
					Point anchor;
					DataStatus status;
					// GrphRect ends up as the drawing area from the last visible wave's call; it
					// is the screen's location and is the same for every wave.
					GetPosition(waveNo, out anchor, out status, out GrphRect);
					DrawMarkContext context = new DrawMarkContext();
					context.wave = wave;
					context.waveY = anchor.Y;
					context.balloonY = anchor.Y + defaultPad;
					context.anchor = anchor;
					contextList.Add(context);
				}
			}
			
			// 名前が入っているラベルと高さが被っているやつを縦に並べる。
			contextList.Sort(delegate (DrawMarkContext dw1, DrawMarkContext dw2) {
			                 	return dw1.waveY.CompareTo(dw2.waveY);
			                 });
			
			// Example with a minimum gap of 20 and balloonY values 100, 105 and 110: the middle
			// one (index 1) stays at 105, index 2 moves to 125 and index 0 moves to 85.
			if (contextList.Count > 0) {
				var middle = contextList.Count / 2;
				// middle より後方
				for (int i = middle + 1; i < contextList.Count; i++) {
					if (contextList[i].balloonY - contextList[i - 1].balloonY < (markDistance + d)) {   // 被っている
						contextList[i].balloonY = contextList[i - 1].balloonY + markDistance + d;
					}
				}
				// middle より前方
				for (int i = middle - 1; i >= 0; i--) {
					if (contextList[i + 1].balloonY - contextList[i].balloonY < (markDistance + d)) {   // 被っている
						contextList[i].balloonY = contextList[i + 1].balloonY - markDistance - d;
					}
				}
				
			}
			// 最後に、各線に対し、ラベルを配置して見る。
			for (int i = 0; i < DataHelper.NUM_WavePerGroup; ++i) {
				// Hidden waves keep these scaled defaults; visible ones get the spread y offset,
				// clamped against a fixed label size of XS(80) by YS(FontSize).
				var xPad = XS(defaultPad);
				var yPad = YS(defaultPad);
				var size = new Size(XS(80), YS(FontSize)); // 固定幅位
				Wave wave = grid.GetChild(i, typeof(Wave)) as Wave;
				DrawMarkContext context = contextList.Where(m => m.wave == wave).FirstOrDefault();
				if (wave.Visible && context != null) {
					yPad = context.balloonY - context.waveY;
					CheckPad(context.anchor, size, GrphRect, ref xPad, ref yPad);
				}
				xPads.Add(xPad);
				yPads.Add(yPad);
			}
		}
		
		/// <summary>
		/// Arrangement state for one wave: its Y on the graph, the label Y being spread, and its
		/// anchor.
		/// </summary>
		class DrawMarkContext
		{
			public Wave wave;
			public int waveY;
			public int balloonY;
			public Point anchor;
		}
	
		#endregion
	}
}
