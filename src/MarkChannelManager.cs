/*
 * Holds the channel marks of a trend graph as child graph objects, creating them from mark data
 * and passing on their Activated, ValueChanged and ContextActivated events as its own. Drawing
 * asks the trend graph's X axis for the visible data range and draws only the marks whose line or
 * label span reaches it. Hit testing picks the first mark under the point and stores it in
 * SelectedMark, which each MarkChannel's IsSelected compares with itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Trend
{
	public class MarkChannelManager : GraphGroup
	{
		/// <summary>
		/// Passed to every mark created after Setup; marks created earlier keep the provider they
		/// received.
		/// </summary>
		protected IDataProvider provider;
		public MarkChannel SelectedMark { get; private set; }

		public MarkChannelManager(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0)
			:base(parent, x, y, width, height, 0, FillMode.None)
		{
			provider = null;
			SelectedMark = null;
		}
		
		public void Setup(IDataProvider provider)
		{
			this.provider = provider;
		}
		
		public virtual void AppendMark(int markNo, long group, long no, string note)
		{
			// The new mark gets this manager as parent and the manager's current print flag and
			// scale.
			var mark = new MarkChannel(this, markNo, group, no, note, this.provider);
			mark.Activated += OnActivated;
			mark.ValueChanged += OnValueChanged;
			mark.ContextActivated = new EventHandler(delegate(Object sender, EventArgs args) {
                if (ContextActivated != null) {
                    ContextActivated(sender, args);
                }
			});
			mark.SetScale(isPrint, xScale, yScale);
		}
		
		public void AppendMark(MarkData mkdata)
		{
			this.AppendMark(mkdata.MarkNo, mkdata.Group, mkdata.DataNo, mkdata.Label);
		}
		
		public void DeleteAll()
		{
			if (children != null) {
				children.Clear();
			}
		}
		
		/// <summary>
		/// The range is inclusive. Matches are collected first and removed afterwards, so children
		/// isn't changed while it is being enumerated.
		/// </summary>
		public void DeleteMark(long start, long end)
		{
			List<GraphObj> removedList = new List<GraphObj>();
			if (children != null) {
				foreach(MarkChannel mark in children){
					if( mark.DataNo >= start && mark.DataNo <= end ){
						removedList.Add(mark);
					}
				}
				foreach(MarkChannel mark in removedList){
					DeleteMark(mark);
				}
			}
		}
		
		public void DeleteMark(MarkChannel mark)
		{
			if (mark != null) {
				RemoveGraph(mark);
			}
		}
		
		public void GetDrawArea(out long start, out long end)
		{
			(base.parent.parent as TrendGraph).XAxis.GetDrawArea(out start, out end);
		}
		
		public MarkChannel GetMark(int no)
		{
			var obj = GetChild(no, typeof(MarkChannel)) as MarkChannel;
			return obj;
		}

		#region Draw
		
		public override void Draw(object dc)
		{
			DrawPrivate(dc);
			if (children != null) {
				long start, end;
				GetDrawArea(out start, out end);
				foreach (MarkChannel mark in children) {
					if (mark.Visible) {
						// A mark is drawn when its label span was never widened, when
						// [LeftPadDataNo, RightPadDataNo] overlaps [start, end], or when its line
						// lies inside the range.
						if (mark.RightPadDataNo == mark.LeftPadDataNo || 
						    ((mark.RightPadDataNo >= start && mark.LeftPadDataNo <= end) || 
						     (mark.DataNo >= start && mark.DataNo <= end))) {
							mark.Draw(dc);
						}
					}
				}
			}
		}
		
		public override void DrawPrivate(object dc)
		{
		}
		
		#endregion
		
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			bool ret = false;
			var offset = new Point(0, 0);
			// The point is shifted by the group's origin before the marks test it.
			this.GetOrigin(ref offset);
			point.Offset(offset);
			if (children != null) {
				foreach (MarkChannel mark in children) {
					if (mark.CheckMode(visible, enable) && mark.IsPtInMark(point)) {
						// SelectedMark is replaced only on a hit; a miss leaves the previous
						// selection in place.
						SelectedMark = mark;
						ret = true;
						break;
					}
				}
			}
			return ret;
		}

		protected void OnActivated(object sender, EventArgs args)
		{
			if (Activated != null) {
				Activated(sender, args);
			}
		}

		protected void OnValueChanged(object sender, EventArgs args)
		{
			if (ValueChanged != null) {
				ValueChanged(sender, args);
			}
		}
	}
}
