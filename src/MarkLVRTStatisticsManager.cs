/*
 * Keeps MarkLVRTStatistics marks as children of a graph group. New marks are created with the
 * provider given to Setup, and their Activated, ValueChanged and context events are forwarded to
 * the group's own handlers. Drawing skips children that are hidden or whose covered range lies
 * outside the X axis draw area. Selection stores the first child hit as SelectedMark.
 */
namespace MelviRix.Graph.Trend 
{
  using System;
  using System.Drawing;
  using System.Collections.Generic;
  using MelviRix.Data.Core;
  using MelviRix.Graph.Core;
  using MelviRix.Platform.Drawer;

  public class MarkLVRTStatisticsManager : GraphGroup
  {
    protected IDataProvider provider;
    
    public MarkLVRTStatistics SelectedMark { get; private set; }

    public MarkLVRTStatisticsManager(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0) : base(parent, x, y, width, height)
    {
      provider = null;
      SelectedMark = null;
    }

    /// <summary>
    /// Call this before AppendMark, since each new mark receives the provider held when it is
    /// created.
    /// </summary>
    public void Setup(IDataProvider provider)
    {
      this.provider = provider;
    }

    public virtual void AppendMark(int markNo, long group, long no, string note)
    {
      // The lambda reads the group's ContextActivated each time it fires, so handlers attached to
      // the group later still receive context events.
      MarkLVRTStatistics mark = new MarkLVRTStatistics(this, markNo, group, no, note, provider);
      mark.Activated += new EventHandler(this.OnActivated);
      mark.ValueChanged += new EventHandler(this.OnValueChanged);
      mark.ContextActivated = (object sender, EventArgs args) =>
      {
        this.ContextActivated?.Invoke(sender, args);
      };
      mark.SetScale(isPrint, xScale, yScale);
    }

    public void AppendMark(MarkData mkdata) 
    { 
      this.AppendMark(mkdata.MarkNo, mkdata.Group, mkdata.DataNo, mkdata.Label);
    }

    public void DeleteAll()
    {
      if (this.children != null)
      {
        this.children.Clear();
      }
    }

    /// <summary>
    /// Removes marks whose CursorA lies within the inclusive range. Matches are collected first so
    /// the child list is not changed while it is being enumerated.
    /// </summary>
    public void DeleteMark(long start, long end)
    {
      List<GraphObj> matches = new List<GraphObj>();
      if (this.children != null)
      {
        foreach (MarkLVRTStatistics t in this.children)
        {
          if (t.CursorA >= start && t.CursorA <= end)
          {
            matches.Add(t);
          }
        }
        foreach (MarkLVRTStatistics child in matches)
        {
          this.DeleteMark(child);
        }
      }
    }

    public void DeleteMark(MarkLVRTStatistics mark)
    {
      if (mark != null)
      {
        base.RemoveGraph(mark);
      }
    }

    /// <summary>
    /// The draw area comes from the X axis of the grandparent TrendGraph.
    /// </summary>
    public void GetDrawArea(out long start, out long end)
    {
      (this.parent.parent as TrendGraph).XAxis.GetDrawArea(out start, out end);
    }

    public MarkLVRTStatistics GetMark(int no)
    {
      return base.GetChild(no, typeof(MarkLVRTStatistics)) as MarkLVRTStatistics;
    }

    /// <summary>
    /// Each child is asked to overlap the axis draw range before it is drawn.
    /// </summary>
    public override void Draw(object dc)
    {
      this.DrawPrivate(dc);
      if (this.children != null)
      {
        long start;
        long end;
        this.GetDrawArea(out start, out end);
        foreach (MarkLVRTStatistics child in this.children)
        {
          if (!child.Visible || !child.IsDataNoRangeOverlapped(start, end))
          {
            continue;
          }
          child.Draw(dc);
        }
      }
    }

    public override void DrawPrivate(object dc)
    {
    }

    /// <summary>
    /// The first child hit wins. When nothing is hit, SelectedMark keeps its earlier value.
    /// </summary>
    public override bool IsSelected(Point point, bool visible, bool enable)
    {
      bool selected = false;
      if (this.children != null)
      {
        foreach (MarkLVRTStatistics child in this.children)
        {
          if (!child.IsSelected(point, visible, enable))
          {
            continue;
          }
          this.SelectedMark = child;
          selected = true;
          break;
        }
      }
      return selected;
    }

    protected void OnActivated(object sender, EventArgs args)
    {
      if (this.Activated != null)
      {
        this.Activated(sender, args);
      }
    }

    protected void OnValueChanged(object sender, EventArgs args)
    {
      if (this.ValueChanged != null)
      {
        this.ValueChanged(sender, args);
      }
    }
  }
}
