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
		/// This is static, so all instances share the last drag X. It is kept in content
		/// coordinates for the timer.
		/// </summary>
		protected static int mouseX;
		protected long rangeA;
		protected long rangeB;
		private long nextNo;
		private TrendAxis xAxis;
		private TrendRange.MoveRangeType moveRange;
		private bool startDragging;
		public TrendRange(GraphObj parent, int x, int y, int width, int height, TrendAxis xAxis) : base(parent, x, y, width, height)
		{
			// A value of -1 means the edge is unset, and neither drawing nor hit testing uses it.
			this.rangeA = -1L;
			this.rangeB = -1L;
			this.nextNo = 0L;
			this.xAxis = xAxis;
			base.ForeColor = PColor.White;
			this.moveRange = TrendRange.MoveRangeType.None;
			this.startDragging = false;
		}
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
		protected virtual void DrawRange(object dc, long rangeA, long rangeB)
		{
			long num;
			long num2;
			((TrendAxis)this.xAxis).GetDrawArea(out num, out num2);
			// The box is drawn only when both edges are set (non-negative) and it overlaps the
			// axis draw area.
			if (rangeA >= 0L && rangeB >= 0L && rangeA <= num2 && rangeB >= num)
			{
				DataStatus dataStatus = DataStatus.Normal;
				DrawIF.SaveState(dc);
				this.Clip(dc);
				Rectangle rect = default(Rectangle);
				((GraphObj)this.parent).GetLocation(ref rect);
				int num3 = rect.Top;
				int num4 = num3 + this.parent.Height - 1;
				Point empty = Point.Empty;
				((GraphObj)this.parent).GetOrigin(ref empty);
				int left = ((TrendAxis)this.xAxis).GetX(rangeA, ref dataStatus) + empty.X;
				int num5 = ((TrendAxis)this.xAxis).GetX(rangeB, ref dataStatus) + empty.X;
				Rectangle rectangle = new Rectangle(left, num3, num5 - left, num4 - num3);
				DrawIF.DrawRectangle(dc, this.ForeColor, rectangle, 1);
				// The second rectangle sits 1 pixel inside the first, which gives the double
				// outline.
				rectangle.Inflate(-1, -1);
				DrawIF.DrawRectangle(dc, this.ForeColor, rectangle, 1);
				DrawIF.RestoreState(dc);
			}
		}
		public override void Erase(object dc)
		{
			XAxis xAxis = ((TrendGraph)((GraphObj)this.parent).parent).XAxis;
			if (this.rangeA >= 0L || this.rangeB >= 0L)
			{
				DrawIF.SaveState(dc);
				this.Clip(dc);
				if (this.rangeA >= 0L && this.rangeB >= 0L)
				{
					DataStatus dataStatus = DataStatus.Normal;
					// The area is widened by 2 pixels on each side so the outer outline is fully
					// repainted, and the cursor is redrawn on top.
					int num = xAxis.GetX(this.rangeA, ref dataStatus) - ((GraphObj)xAxis).Rect.Left - 2;
					int num2 = xAxis.GetX(this.rangeB, ref dataStatus) - ((GraphObj)xAxis).Rect.Left + 2;
					((TrendScreen)this.parent).DrawArea(dc, num, num2 - num);
				}
				((TrendScreen)this.parent).DrawCursor(dc);
				DrawIF.RestoreState(dc);
			}
		}
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			return this.IsRangeSelected(this.rangeA, point) || this.IsRangeSelected(this.rangeB, point);
		}
		public override void MouseDoubleClick(MouseButtons button, Point point)
		{
			this.MouseDown(button, point, null);
		}
		public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				// The right edge is tested first, so when both edges fall in the same band the
				// right edge is the one dragged.
				if (this.IsRangeSelected(this.rangeB, point))
				{
					this.moveRange = TrendRange.MoveRangeType.RangeB;
					this.startDragging = true;
					return;
				}
				if (this.IsRangeSelected(this.rangeA, point))
				{
					this.moveRange = TrendRange.MoveRangeType.RangeA;
					this.startDragging = true;
					return;
				}
			}
		}
		public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				base.KillTimer(TimerType.DragScroll);
				object obj = this.BackDC();
				object obj2 = this.DC();
				DrawIF.SaveState(obj2);
				DrawIF.SaveState(obj);
				if (this.moveRange == TrendRange.MoveRangeType.RangeA)
				{
					this.DrawRange(obj2, this.rangeA, this.rangeB);
					long newRange = this.GetDataNo(point.X);
					this.UpdateRangeA(ref this.rangeA, ref this.rangeB, newRange);
				}
				else if (this.moveRange == TrendRange.MoveRangeType.RangeB)
				{
					this.DrawRange(obj2, this.rangeA, this.rangeB);
					long newRange2 = this.GetDataNo(point.X);
					this.UpdateRangeB(ref this.rangeA, ref this.rangeB, newRange2);
				}
				this.moveRange = TrendRange.MoveRangeType.None;
				this.DrawPrivate(obj);
				this.Flush(obj2, obj);
				DrawIF.RestoreState(obj);
				DrawIF.RestoreState(obj2);
			}
		}
		public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				Scroll scroll = this.parent as Scroll;
				TrendRange.mouseX = point.X;
				if (point.X >= scroll.viewPointX - 3L && point.X < scroll.viewPointX + this.parent.Width + 3L)
				{
					base.KillTimer(TimerType.DragScroll);
				}
				else
				{
					base.SetTimer(TimerType.DragScroll, 50);
				}
				// The 3-pixel margin lets the pointer sit slightly past either visible edge
				// without starting the auto-scroll timer; beyond it the timer fires every 50 ms
				// until the pointer returns.
				long dataNo = this.GetDataNo(point.X);
				if (this.moveRange == TrendRange.MoveRangeType.RangeA && dataNo != this.rangeA)
				{
					object obj = this.BackDC();
					object obj2 = this.DC();
					DrawIF.SaveState(obj2);
					DrawIF.SaveState(obj);
					// On the first move of a drag the whole box is erased once. Later moves only
					// refresh the old box area.
					if (this.startDragging)
					{
						this.Erase(obj);
						this.Flush(obj2, obj);
						this.startDragging = false;
					}
					this.Clip(obj2);
					this.Clip(obj);
					// The old box area is restored from the back buffer before the edges change,
					// so no outline is left behind.
					this.FlushRange(obj2, obj, this.rangeA, this.rangeB);
					this.UpdateRangeA(ref this.rangeA, ref this.rangeB, dataNo);
					this.DrawRange(obj2, this.rangeA, this.rangeB);
					DrawIF.RestoreState(obj);
					DrawIF.RestoreState(obj2);
					if (this.ValueChanged != null)
					{
						this.ValueChanged(this, null);
					}
				}
				if (this.moveRange == TrendRange.MoveRangeType.RangeB && dataNo != this.rangeB)
				{
					object obj3 = this.BackDC();
					object obj4 = this.DC();
					DrawIF.SaveState(obj4);
					DrawIF.SaveState(obj3);
					if (this.startDragging)
					{
						this.Erase(obj3);
						this.Flush(obj4, obj3);
						this.startDragging = false;
					}
					this.Clip(obj4);
					this.Clip(obj3);
					this.FlushRange(obj4, obj3, this.rangeA, this.rangeB);
					this.UpdateRangeB(ref this.rangeA, ref this.rangeB, dataNo);
					this.DrawRange(obj4, this.rangeA, this.rangeB);
					DrawIF.RestoreState(obj3);
					DrawIF.RestoreState(obj4);
					if (this.ValueChanged != null)
					{
						this.ValueChanged(this, null);
					}
				}
			}
		}
		public override void MouseMove(Point point, Gesture gesture = null)
		{
			bool flag = this.IsRangeSelected(this.rangeA, point) || this.IsRangeSelected(this.rangeB, point);
			GraphPane pane = base.GetPane();
			if (pane != null)
			{
				if (flag)
				{
					pane.SetCursor(CursorType.Hand);
					return;
				}
				pane.SetCursor(CursorType.Arrow);
			}
		}
		public override void OnTimer(TimerType type)
		{
			int num = 0;
			if (type == TimerType.DragScroll)
			{
				Scroll scroll = this.parent as Scroll;
				int width = this.parent.Width;
				if ((long)TrendRange.mouseX > scroll.viewPointX + (long)width + 3L)
				{
					// The step equals how far the pointer is past the right margin. For example,
					// with viewPointX 100, width 400 and mouseX 520, the step is 520 - 100 - 400 -
					// 3 = 17.
					num = (int)((long)TrendRange.mouseX - scroll.viewPointX - (long)width - 3L);
					// There is no scrolling once the view already reaches the right end, and a
					// zero step stops the timer below.
					if (scroll.viewPointX >= scroll.vsizeX - (long)width)
					{
						num = 0;
					}
				}
				else if ((long)TrendRange.mouseX < scroll.viewPointX - 3L)
				{
					num = (int)((long)TrendRange.mouseX - scroll.viewPointX + 3L);
					if (scroll.viewPointX <= 0L)
					{
						num = 0;
					}
				}
				if (num != 0)
				{
					// The new view position is clamped to the range 0 to vsizeX - width, so a
					// large step never scrolls past either end.
					int num2 = (int)(scroll.viewPointX + (long)num);
					if (num2 < 0)
					{
						num2 = 0;
					}
					else if ((long)num2 > scroll.vsizeX - (long)width)
					{
						num2 = (int)(scroll.vsizeX - (long)width);
					}
					// While ScrollX runs, the dragged edge is held at -1 so any repaint triggered
					// by the scroll skips the box, because DrawRange and Erase need both edges to
					// be non-negative. The edge value is put back right after.
					long num3 = -1L;
					if (this.moveRange == TrendRange.MoveRangeType.RangeA)
					{
						num3 = this.rangeA;
						this.rangeA = -1L;
					}
					else if (this.moveRange == TrendRange.MoveRangeType.RangeB)
					{
						num3 = this.rangeB;
						this.rangeB = -1L;
					}
					this.ScrollX(num2);
					if (this.moveRange == TrendRange.MoveRangeType.RangeA)
					{
						this.rangeA = num3;
					}
					else if (this.moveRange == TrendRange.MoveRangeType.RangeB)
					{
						this.rangeB = num3;
					}
					// The pointer stays still on screen while the content moves under it, so its
					// content-space X advances by the scroll step. The next tick then scrolls
					// again if it is still outside.
					TrendRange.mouseX += num;
				}
				else
				{
					base.KillTimer(TimerType.DragScroll);
				}
				object obj = this.DC();
				object obj2 = this.BackDC();
				long dataNo = this.GetDataNo(TrendRange.mouseX);
				bool flag = false;
				DrawIF.SaveState(obj);
				DrawIF.SaveState(obj2);
				this.Clip(obj);
				this.Clip(obj2);
				if (this.moveRange == TrendRange.MoveRangeType.RangeA)
				{
					if (dataNo != this.rangeA)
					{
						flag = true;
					}
					this.FlushRange(obj, obj2, this.rangeA, this.rangeB);
					this.UpdateRangeA(ref this.rangeA, ref this.rangeB, dataNo);
					if (obj != null)
					{
						this.DrawRange(obj, this.rangeA, this.rangeB);
					}
				}
				else if (this.moveRange == TrendRange.MoveRangeType.RangeB)
				{
					if (dataNo != this.rangeB)
					{
						flag = true;
					}
					this.FlushRange(obj, obj2, this.rangeA, this.rangeB);
					this.UpdateRangeB(ref this.rangeA, ref this.rangeB, dataNo);
					if (obj != null)
					{
						this.DrawRange(obj, this.rangeA, this.rangeB);
					}
				}
				DrawIF.RestoreState(obj2);
				DrawIF.RestoreState(obj);
				if (flag && this.ValueChanged != null)
				{
					this.ValueChanged(this, null);
				}
			}
		}
		protected virtual void FlushRange(object dc, object backDC, long rangeA, long rangeB)
		{
			TrendScreen trendScreen = (TrendScreen)this.parent;
			TrendAxis xAxis = ((TrendGraph)trendScreen.parent).XAxis;
			DataStatus dataStatus = DataStatus.Normal;
			Point point = default(Point);
			((GraphObj)trendScreen).GetOrigin(ref point);
			// The 2-pixel widening on each side covers the double outline and matches the hit
			// band.
			int x = xAxis.GetX(rangeA, ref dataStatus) + (int)point.X - 2;
			int x2 = xAxis.GetX(rangeB, ref dataStatus) + (int)point.X + 2;
			int y = ((GraphObj)trendScreen).Rect.Top + (int)point.Y;
			int height = ((GraphObj)trendScreen).Height;
			this.Flush(new Rectangle(x, y, x2 - x, height));
		}
		public override void Flush(object dc, object backDC)
		{
			DrawIF.SaveState(dc);
			DrawIF.SaveState(backDC);
			// When both edges are equal there is nothing to restore from the back buffer.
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
			object obj = this.BackDC();
			object obj2 = this.DC();
			DrawIF.SaveState(obj2);
			DrawIF.SaveState(obj);
			// The old box is erased and flushed before the edges change, then the new box is drawn
			// to the back buffer and flushed.
			this.Erase(obj);
			this.Flush(obj2, obj);
			this.rangeA = newRangeA;
			this.rangeB = newRangeB;
			this.DrawPrivate(obj);
			this.Flush(obj2, obj);
			DrawIF.RestoreState(obj);
			DrawIF.RestoreState(obj2);
		}
		/// <summary>
		/// nextNo is one past the last recorded data number and is the upper bound for both edges.
		/// </summary>
		public void SetNextNo(long no)
		{
			this.nextNo = no;
		}
		/// <summary>
		/// Maps a content X to a data number within 0..nextNo-1. An axis result of -1 becomes 0.
		/// When nextNo is 0 the result is -1.
		/// </summary>
		protected long GetDataNo(int x)
		{
			long dataNo = ((TrendAxis)this.xAxis).GetDataNo(x);
			if (dataNo == -1L)
			{
				dataNo = 0L;
			}
			if (dataNo >= this.nextNo)
			{
				dataNo = this.nextNo - 1L;
			}
			return dataNo;
		}
		protected void ScrollX(int value)
		{
			TrendGraph trendGraph = (TrendGraph)base.GetParent(typeof(TrendGraph));
			if (trendGraph != null)
			{
				trendGraph.ScrollX((long)value);
			}
		}
		/// <summary>
		/// The hit band is 5 pixels wide and centred on the edge (x-2 .. x+2) and covers the full
		/// screen height. A negative edge is never hit.
		/// </summary>
		protected bool IsRangeSelected(long range, Point point)
		{
			bool result = false;
			if (range >= 0L)
			{
				TrendScreen trendScreen = (TrendScreen)this.parent;
				TrendAxis xAxis = ((TrendGraph)trendScreen.parent).XAxis;
				DataStatus dataStatus = DataStatus.Normal;
				Point point2 = default(Point);
				((GraphObj)trendScreen).GetOrigin(ref point2);
				int x = ((TrendAxis)xAxis).GetVX(range, ref dataStatus) + (int)point2.X - 2;
				int y = ((GraphObj)trendScreen).Rect.Top + (int)point2.Y;
				int height = ((GraphObj)trendScreen).Height;
				int width = 5;
				Rectangle rectangle = new Rectangle(x, y, width, height);
				result = rectangle.Contains(point);
			}
			return result;
		}
		/// <summary>
		/// Moves the left edge and keeps the span width. For example, with nextNo 100 and width 10,
		/// a request of 95 is clamped to 89, which gives 89..99. A negative request becomes 0.
		/// </summary>
		protected void UpdateRangeA(ref long rangeA, ref long rangeB, long newRange)
		{
			long num = rangeB - rangeA;
			if (newRange < 0L)
			{
				newRange = 0L;
			}
			if (newRange > this.nextNo - num - 1L)
			{
				newRange = this.nextNo - num - 1L;
			}
			rangeA = newRange;
			rangeB = rangeA + num;
			// This only applies when the width already exceeds the recorded data. In that case the
			// right edge is pinned to the last data number and the span shrinks.
			if (rangeB > this.nextNo - 1L)
			{
				rangeB = this.nextNo - 1L;
			}
		}
		/// <summary>
		/// Moves the right edge and keeps the span width. For example, with width 10, a request of
		/// 4 becomes 10, which gives 0..10. The upper limit is nextNo - 1.
		/// </summary>
		protected void UpdateRangeB(ref long rangeA, ref long rangeB, long newRange)
		{
			long num = rangeB - rangeA;
			if (newRange < num)
			{
				newRange = num;
			}
			if (newRange > this.nextNo - 1L)
			{
				newRange = this.nextNo - 1L;
			}
			rangeB = newRange;
			rangeA = rangeB - num;
			// This is reached only when the right edge was capped below the width. The left edge
			// then stops at 0 and the span shrinks.
			if (rangeA < 0L)
			{
				rangeA = 0L;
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
