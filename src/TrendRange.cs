/*
 * Shows a pair of vertical edges (rangeA and rangeB, data numbers on the trend X axis) as a
 * double-lined rectangle over a trend screen, and lets the user drag either edge with the left
 * mouse button. Dragging one edge moves the whole window and keeps its width, clamped to data
 * numbers 0 through nextNo - 1. While dragging, the range is drawn on the front DC and the old
 * area is restored from the back buffer. When the pointer leaves the visible band, a DragScroll
 * timer scrolls the graph and keeps moving the range. The owner sets the edges through SetRangePos
 * or UpdateRangePos and learns of drag changes through ValueChanged.
 */
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System;
using System.Drawing;

namespace MelviRix.Graph.Trend
{
	public class TrendRange : GraphObj
	{
		/// <summary>
		/// Last pointer X during a drag, read by OnTimer. Being static, it is shared by every
		/// TrendRange instance.
		/// </summary>
		protected static int mouseX;
		/// <summary>
		/// Edge data numbers; -1 means unset, and DrawRange draws nothing unless both are zero or
		/// more.
		/// </summary>
		protected long rangeA;
		protected long rangeB;
		/// <summary>
		/// One past the highest selectable data number; GetDataNo and the UpdateRange methods clamp
		/// edges to nextNo - 1.
		/// </summary>
		private long nextNo;
		private TrendAxis xAxis;
		private TrendRange.MoveRangeType moveRange;
		/// <summary>
		/// Set on mouse down so the first actual move erases the range from the back buffer once
		/// before live drawing starts.
		/// </summary>
		private bool startDragging;
		public TrendRange(GraphObj parent, int x, int y, int width, int height, TrendAxis xAxis) : base(parent, x, y, width, height)
		{
			this.rangeA = -1;
			this.rangeB = -1;
			this.nextNo = 0;
			this.xAxis = xAxis;
			this.ForeColor = PColor.White;
			this.moveRange = MoveRangeType.None;
			this.startDragging = false;
		}
		/// <summary>
		/// Sizes this object to the scroll's virtual size, so it spans the whole scrollable content
		/// and not only the visible part.
		/// </summary>
		public override void ArrangePrivate()
		{
			if (this.parent is Scroll)
			{
				this.Width = (int)((Scroll)this.parent).vsizeX;
				this.Height = (int)((Scroll)this.parent).vsizeY;
			}
		}
		public override void DrawPrivate(object dc)
		{
			this.DrawRange(dc, this.rangeA, this.rangeB);
		}
		public override void GetClipRect(out Rectangle rect)
		{
			this.parent.GetClipRect(out rect);
		}
		/// <summary>
		/// Draws only when both edges are set and the range overlaps the axis draw area [start,
		/// end]. Two rectangles, the second inset by one pixel, give a border two pixels thick.
		/// </summary>
		protected virtual void DrawRange(object dc, long rangeA, long rangeB)
		{
			long start;
			long end;
			this.xAxis.GetDrawArea(out start, out end);
			if (rangeA >= 0 && rangeB >= 0 && rangeA <= end && rangeB >= start)
			{
				DataStatus dataStatus = DataStatus.Normal;
				DrawIF.SaveState(dc);
				this.Clip(dc);
				Rectangle rect = default(Rectangle);
				this.parent.GetLocation(ref rect);
				int top = rect.Top;
				int bottom = top + this.parent.Height - 1;
				Point origin = Point.Empty;
				this.parent.GetOrigin(ref origin);
				int left = this.xAxis.GetX(rangeA, ref dataStatus) + origin.X;
				int right = this.xAxis.GetX(rangeB, ref dataStatus) + origin.X;
				Rectangle rectangle = new Rectangle(left, top, right - left, bottom - top);
				DrawIF.DrawRectangle(dc, this.ForeColor, rectangle, 1);
				rectangle.Inflate(-1, -1);
				DrawIF.DrawRectangle(dc, this.ForeColor, rectangle, 1);
				DrawIF.RestoreState(dc);
			}
		}
		/// <summary>
		/// Repaints the parent's area between the edges, widened by 2 pixels on each side to cover
		/// the border, then redraws the parent's cursor. X values are made relative to the axis
		/// rectangle's left side.
		/// </summary>
		public override void Erase(object dc)
		{
			XAxis xAxis = ((TrendGraph)this.parent.parent).XAxis;
			if (this.rangeA >= 0 || this.rangeB >= 0)
			{
				DrawIF.SaveState(dc);
				this.Clip(dc);
				if (this.rangeA >= 0 && this.rangeB >= 0)
				{
					DataStatus dataStatus = DataStatus.Normal;
					int left = xAxis.GetX(this.rangeA, ref dataStatus) - xAxis.Rect.Left - 2;
					int right = xAxis.GetX(this.rangeB, ref dataStatus) - xAxis.Rect.Left + 2;
					((TrendScreen)this.parent).DrawArea(dc, left, right - left);
				}
				((TrendScreen)this.parent).DrawCursor(dc);
				DrawIF.RestoreState(dc);
			}
		}
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			return this.IsRangeSelected(this.rangeA, point) || this.IsRangeSelected(this.rangeB, point);
		}
		/// <summary>
		/// A double click starts a drag in the same way as a single press.
		/// </summary>
		public override void MouseDoubleClick(MouseButtons button, Point point)
		{
			this.MouseDown(button, point, null);
		}
		/// <summary>
		/// Edge B is tested first, so when both hit strips overlap (for example equal edges), the
		/// press drags B.
		/// </summary>
		public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				if (this.IsRangeSelected(this.rangeB, point))
				{
					this.moveRange = MoveRangeType.RangeB;
					this.startDragging = true;
					return;
				}
				if (this.IsRangeSelected(this.rangeA, point))
				{
					this.moveRange = MoveRangeType.RangeA;
					this.startDragging = true;
					return;
				}
			}
		}
		/// <summary>
		/// Ends a drag by stopping auto-scroll, moving the dragged edge to the release position,
		/// and drawing the result into the back buffer so it persists after the live front-DC
		/// drawing.
		/// </summary>
		public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				this.KillTimer(TimerType.DragScroll);
				object backDC = this.BackDC();
				object dc = this.DC();
				DrawIF.SaveState(dc);
				DrawIF.SaveState(backDC);
				if (this.moveRange == MoveRangeType.RangeA)
				{
					this.DrawRange(dc, this.rangeA, this.rangeB);
					long newRange = this.GetDataNo(point.X);
					this.UpdateRangeA(ref this.rangeA, ref this.rangeB, newRange);
				}
				else if (this.moveRange == MoveRangeType.RangeB)
				{
					this.DrawRange(dc, this.rangeA, this.rangeB);
					long newRange = this.GetDataNo(point.X);
					this.UpdateRangeB(ref this.rangeA, ref this.rangeB, newRange);
				}
				this.moveRange = MoveRangeType.None;
				this.DrawPrivate(backDC);
				this.Flush(dc, backDC);
				DrawIF.RestoreState(backDC);
				DrawIF.RestoreState(dc);
			}
		}
		/// <summary>
		/// Within 3 pixels of the visible band the auto-scroll timer is stopped; beyond that it
		/// fires every 50 ms. The range is moved only when the data number under the pointer
		/// differs from the dragged edge.
		/// </summary>
		public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				Scroll scroll = this.parent as Scroll;
				mouseX = point.X;
				if (point.X >= scroll.viewPointX - 3 && point.X < scroll.viewPointX + this.parent.Width + 3)
				{
					this.KillTimer(TimerType.DragScroll);
				}
				else
				{
					this.SetTimer(TimerType.DragScroll, 50);
				}
				long dataNo = this.GetDataNo(point.X);
				if (this.moveRange == MoveRangeType.RangeA && dataNo != this.rangeA)
				{
					object backDC = this.BackDC();
					object dc = this.DC();
					DrawIF.SaveState(dc);
					DrawIF.SaveState(backDC);
					if (this.startDragging)
					{
						this.Erase(backDC);
						this.Flush(dc, backDC);
						this.startDragging = false;
					}
					this.Clip(dc);
					this.Clip(backDC);
					// Restores the old range area from the back buffer before the edge moves, then
					// draws the new range on the front DC only.
					this.FlushRange(dc, backDC, this.rangeA, this.rangeB);
					this.UpdateRangeA(ref this.rangeA, ref this.rangeB, dataNo);
					this.DrawRange(dc, this.rangeA, this.rangeB);
					DrawIF.RestoreState(backDC);
					DrawIF.RestoreState(dc);
					if (this.ValueChanged != null)
					{
						this.ValueChanged(this, null);
					}
				}
				if (this.moveRange == MoveRangeType.RangeB && dataNo != this.rangeB)
				{
					object backDC = this.BackDC();
					object dc = this.DC();
					DrawIF.SaveState(dc);
					DrawIF.SaveState(backDC);
					if (this.startDragging)
					{
						this.Erase(backDC);
						this.Flush(dc, backDC);
						this.startDragging = false;
					}
					this.Clip(dc);
					this.Clip(backDC);
					this.FlushRange(dc, backDC, this.rangeA, this.rangeB);
					this.UpdateRangeB(ref this.rangeA, ref this.rangeB, dataNo);
					this.DrawRange(dc, this.rangeA, this.rangeB);
					DrawIF.RestoreState(backDC);
					DrawIF.RestoreState(dc);
					if (this.ValueChanged != null)
					{
						this.ValueChanged(this, null);
					}
				}
			}
		}
		/// <summary>
		/// Hover handler with no button: shows a hand cursor over either edge's hit strip and an
		/// arrow elsewhere.
		/// </summary>
		public override void MouseMove(Point point, Gesture gesture = null)
		{
			bool selected = this.IsRangeSelected(this.rangeA, point) || this.IsRangeSelected(this.rangeB, point);
			GraphPane pane = this.GetPane();
			if (pane != null)
			{
				if (selected)
				{
					pane.SetCursor(CursorType.Hand);
					return;
				}
				pane.SetCursor(CursorType.Arrow);
			}
		}
		/// <summary>
		/// Each tick scrolls by the pointer's distance past the 3-pixel margin. Example: viewPointX
		/// 100, width 400, mouseX 520 gives step 520-100-400-3 = 17; mouseX 90 gives 90-100+3 = -7.
		/// No step is taken at the end the view already reaches, and the timer then stops.
		/// </summary>
		public override void OnTimer(TimerType type)
		{
			int step = 0;
			if (type == TimerType.DragScroll)
			{
				Scroll scroll = this.parent as Scroll;
				int width = this.parent.Width;
				if (mouseX > scroll.viewPointX + width + 3)
				{
					step = (int)(mouseX - scroll.viewPointX - width - 3);
					if (scroll.viewPointX >= scroll.vsizeX - width)
					{
						step = 0;
					}
				}
				else if (mouseX < scroll.viewPointX - 3)
				{
					step = (int)(mouseX - scroll.viewPointX + 3);
					if (scroll.viewPointX <= 0)
					{
						step = 0;
					}
				}
				if (step != 0)
				{
					int viewX = (int)(scroll.viewPointX + step);
					if (viewX < 0)
					{
						viewX = 0;
					}
					else if (viewX > scroll.vsizeX - width)
					{
						viewX = (int)(scroll.vsizeX - width);
					}
					// The dragged edge is set to -1 during ScrollX, so any drawing of this range
					// that the scroll causes sees an unset edge and skips it; the edge is restored
					// afterward.
					long heldEdge = -1;
					if (this.moveRange == MoveRangeType.RangeA)
					{
						heldEdge = this.rangeA;
						this.rangeA = -1;
					}
					else if (this.moveRange == MoveRangeType.RangeB)
					{
						heldEdge = this.rangeB;
						this.rangeB = -1;
					}
					this.ScrollX(viewX);
					if (this.moveRange == MoveRangeType.RangeA)
					{
						this.rangeA = heldEdge;
					}
					else if (this.moveRange == MoveRangeType.RangeB)
					{
						this.rangeB = heldEdge;
					}
					// Shifts the stored pointer with the view, so the next tick measures from the
					// same content position.
					mouseX += step;
				}
				else
				{
					this.KillTimer(TimerType.DragScroll);
				}
				object dc = this.DC();
				object backDC = this.BackDC();
				long dataNo = this.GetDataNo(mouseX);
				bool changed = false;
				DrawIF.SaveState(dc);
				DrawIF.SaveState(backDC);
				this.Clip(dc);
				this.Clip(backDC);
				if (this.moveRange == MoveRangeType.RangeA)
				{
					if (dataNo != this.rangeA)
					{
						changed = true;
					}
					this.FlushRange(dc, backDC, this.rangeA, this.rangeB);
					this.UpdateRangeA(ref this.rangeA, ref this.rangeB, dataNo);
					if (dc != null)
					{
						this.DrawRange(dc, this.rangeA, this.rangeB);
					}
				}
				else if (this.moveRange == MoveRangeType.RangeB)
				{
					if (dataNo != this.rangeB)
					{
						changed = true;
					}
					this.FlushRange(dc, backDC, this.rangeA, this.rangeB);
					this.UpdateRangeB(ref this.rangeA, ref this.rangeB, dataNo);
					if (dc != null)
					{
						this.DrawRange(dc, this.rangeA, this.rangeB);
					}
				}
				DrawIF.RestoreState(backDC);
				DrawIF.RestoreState(dc);
				if (changed && this.ValueChanged != null)
				{
					this.ValueChanged(this, null);
				}
			}
		}
		/// <summary>
		/// Flushes the screen-height rectangle from 2 pixels left of edge A to 2 pixels right of
		/// edge B, matching the area Erase repaints.
		/// </summary>
		protected virtual void FlushRange(object dc, object backDC, long rangeA, long rangeB)
		{
			TrendScreen trendScreen = (TrendScreen)this.parent;
			TrendAxis xAxis = ((TrendGraph)trendScreen.parent).XAxis;
			DataStatus dataStatus = DataStatus.Normal;
			Point point = default(Point);
			trendScreen.GetOrigin(ref point);
			int x = xAxis.GetX(rangeA, ref dataStatus) + point.X - 2;
			int x2 = xAxis.GetX(rangeB, ref dataStatus) + point.X + 2;
			int y = trendScreen.Rect.Top + point.Y;
			int height = trendScreen.Height;
			this.Flush(new Rectangle(x, y, x2 - x, height));
		}
		public override void Flush(object dc, object backDC)
		{
			DrawIF.SaveState(dc);
			DrawIF.SaveState(backDC);
			// Nothing is flushed when both edges are equal, including when both are unset.
			if (this.rangeA != this.rangeB)
			{
				this.Clip(dc);
				this.Clip(backDC);
				this.FlushRange(dc, backDC, this.rangeA, this.rangeB);
			}
			DrawIF.RestoreState(backDC);
			DrawIF.RestoreState(dc);
		}
		public override PColor GetBackground()
		{
			return this.parent.GetBackground();
		}
		/// <summary>
		/// Only stores the edges and does not redraw; UpdateRangePos erases, stores and redraws.
		/// </summary>
		public void SetRangePos(long rangeA, long rangeB)
		{
			this.rangeA = rangeA;
			this.rangeB = rangeB;
		}
		public void GetRangePos(out long rangeA, out long rangeB)
		{
			rangeA = this.rangeA;
			rangeB = this.rangeB;
		}
		public void UpdateRangePos(long newRangeA, long newRangeB)
		{
			object backDC = this.BackDC();
			object dc = this.DC();
			DrawIF.SaveState(dc);
			DrawIF.SaveState(backDC);
			this.Erase(backDC);
			this.Flush(dc, backDC);
			this.rangeA = newRangeA;
			this.rangeB = newRangeB;
			this.DrawPrivate(backDC);
			this.Flush(dc, backDC);
			DrawIF.RestoreState(backDC);
			DrawIF.RestoreState(dc);
		}
		public void SetNextNo(long no)
		{
			this.nextNo = no;
		}
		/// <summary>
		/// Converts a pixel X to a data number. An axis result of -1 becomes 0, and values at or
		/// past nextNo become nextNo - 1; with nextNo 100, an axis value of 150 gives 99.
		/// </summary>
		protected long GetDataNo(int x)
		{
			long dataNo = this.xAxis.GetDataNo(x);
			if (dataNo == -1)
			{
				dataNo = 0;
			}
			if (dataNo >= this.nextNo)
			{
				dataNo = this.nextNo - 1;
			}
			return dataNo;
		}
		protected void ScrollX(int value)
		{
			TrendGraph trendGraph = (TrendGraph)this.GetParent(typeof(TrendGraph));
			if (trendGraph != null)
			{
				trendGraph.ScrollX(value);
			}
		}
		/// <summary>
		/// Hit strip is 5 pixels wide, from 2 pixels left of the edge's X to 2 right, over the full
		/// screen height.
		/// </summary>
		protected bool IsRangeSelected(long range, Point point)
		{
			bool result = false;
			if (range >= 0)
			{
				TrendScreen trendScreen = (TrendScreen)this.parent;
				TrendAxis xAxis = ((TrendGraph)trendScreen.parent).XAxis;
				DataStatus dataStatus = DataStatus.Normal;
				Point origin = default(Point);
				trendScreen.GetOrigin(ref origin);
				int x = xAxis.GetVX(range, ref dataStatus) + origin.X - 2;
				int y = trendScreen.Rect.Top + origin.Y;
				int height = trendScreen.Height;
				int width = 5;
				Rectangle rectangle = new Rectangle(x, y, width, height);
				result = rectangle.Contains(point);
			}
			return result;
		}
		/// <summary>
		/// Moves edge A and carries B along to keep the width. Example: A=10, B=20, nextNo=50;
		/// newRange 45 clamps to 50-10-1 = 39, giving A=39, B=49; newRange -3 gives A=0, B=10.
		/// </summary>
		protected void UpdateRangeA(ref long rangeA, ref long rangeB, long newRange)
		{
			long width = rangeB - rangeA;
			if (newRange < 0)
			{
				newRange = 0;
			}
			if (newRange > this.nextNo - width - 1)
			{
				newRange = this.nextNo - width - 1;
			}
			rangeA = newRange;
			rangeB = rangeA + width;
			if (rangeB > this.nextNo - 1)
			{
				rangeB = this.nextNo - 1;
			}
		}
		/// <summary>
		/// Moves edge B and carries A along to keep the width. Example: A=10, B=20, nextNo=50;
		/// newRange 5 clamps up to the width 10, giving B=10, A=0; newRange 70 gives B=49, A=39.
		/// </summary>
		protected void UpdateRangeB(ref long rangeA, ref long rangeB, long newRange)
		{
			long width = rangeB - rangeA;
			if (newRange < width)
			{
				newRange = width;
			}
			if (newRange > this.nextNo - 1)
			{
				newRange = this.nextNo - 1;
			}
			rangeB = newRange;
			rangeA = rangeB - width;
			if (rangeA < 0)
			{
				rangeA = 0;
			}
		}
		private enum MoveRangeType
		{
			None,
			RangeA,
			RangeB
		}
	}
}
