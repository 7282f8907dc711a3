/*
 * Keeps MarkLVRT marks as children of a graph group, creating them with the data provider given to
 * Setup and relaying their Activated, ValueChanged and ContextActivated events to its own. Drawing
 * skips marks outside the x-axis draw area, and hit testing stores the first matching mark in
 * SelectedMark.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Core;
using MelviRix.Data.Core;

namespace MelviRix.Graph.Trend
{
	public class MarkLVRTManager : GraphGroup
	{
		protected IDataProvider provider;
		public MarkLVRT SelectedMark { get; private set; }

		public MarkLVRTManager(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0)
			: base(parent, x, y, width, height, 0, FillMode.None)
		{
			this.provider = null;
			this.SelectedMark = null;
		}

		public void Setup(IDataProvider provider)
		{
			this.provider = provider;
		}

		public virtual void AppendMark(int markNo, long group, long no, string note)
		{
			// Marks created before Setup is called receive a null provider.
			MarkLVRT mark = new MarkLVRT(this, markNo, group, no, note, this.provider);
			mark.Activated += OnActivated;
			mark.ValueChanged += OnValueChanged;
			mark.ContextActivated = (sender, args) =>
			{
				if (this.ContextActivated != null)
				{
					this.ContextActivated(sender, args);
				}
			};
			mark.SetScale(isPrint, this.xScale, this.yScale);
		}

		public void AppendMark(MarkData mkdata)
		{
			this.AppendMark(mkdata.MarkNo, mkdata.Group, mkdata.DataNo, mkdata.Label);
		}
		public void DeleteAll()
		{
			if (children != null)
			{
				children.Clear();
			}
		}
		/// <summary>
		/// Matching marks are gathered first and removed afterwards so children is not changed
		/// while it is enumerated; both ends of the range are inclusive, and every child is cast to
		/// MarkLVRT.
		/// </summary>
		public void DeleteMark(long start, long end)
		{
			List<GraphObj> list = new List<GraphObj>();
			if (children != null)
			{
				foreach (MarkLVRT mark in children)
				{
					if (mark.DataNo >= start && mark.DataNo <= end)
					{
						list.Add(mark);
					}
				}

				foreach (MarkLVRT mark in list)
				{
					this.DeleteMark(mark);
				}
			}
		}
		public void DeleteMark(MarkLVRT mark)
		{
			if (mark != null)
			{
				this.RemoveGraph(mark);
			}
		}

		/// <summary>
		/// The range comes from the grandparent's x axis, so this group expects to sit two levels
		/// below a TrendGraph.
		/// </summary>
		public void GetDrawArea(out long start, out long end)
		{
			(this.parent.parent as TrendGraph).XAxis.GetDrawArea(out start, out end);
		}

		public MarkLVRT GetMark(int no)
		{
			return this.GetChild(no, typeof(MarkLVRT)) as MarkLVRT;
		}

		public override void Draw(object dc)
		{
			this.DrawPrivate(dc);

			// MarkLVRTは描画範囲外を描画すると例外スローの可能性があるのでチェックします。
			if (children != null)
			{
				long startNo, endNo;
				this.GetDrawArea(out startNo, out endNo);
				foreach (MarkLVRT lvrt in children)
				{
					if (lvrt.Visible && lvrt.IsDataNoRangeOverlapped(startNo, endNo))
					{
						lvrt.Draw(dc);
					}
				}
			}
		}

		public override void DrawPrivate(object dc)
		{
		}

		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			bool ret = false;
			if (children != null)
			{
				// Only the first hit in child order is kept; a miss leaves SelectedMark at its
				// previous value.
				foreach (MarkLVRT mark in children)
				{
					if (mark.IsSelected(point, visible, enable))
					{
						SelectedMark = mark;
						ret = true;
						break;
					}
				}
			}

			return ret;
		}

		// マーク変更イベントの発生
		protected void OnActivated(object sender, EventArgs args)
		{
			if (Activated != null)
			{
				Activated(sender, args);
			}
		}

		// マーク値変更イベントの発生
		protected void OnValueChanged(object sender, EventArgs args)
		{
			if (ValueChanged != null)
			{
				ValueChanged(sender, args);
			}
		}
	}
}
