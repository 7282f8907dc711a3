/*
 * Draws a ride-through envelope mark on a trend graph. The envelope is a ceiling polyline and a
 * floor polyline of six points each. Their X positions are time offsets around the mark's data
 * number, and their Y positions are percentages of a rated value. The envelope can be filled as
 * one polygon and is annotated with boxed value and time labels. ParseParam loads the parameters
 * from a string, and MouseUp writes them back through SetMark after a drag. A left-button drag
 * that starts inside the envelope polygon moves the mark's data number so the envelope follows the
 * cursor. Label boxes count as hit areas only after DrawPrivate has recorded them.
 */
namespace MelviRix.Graph.Trend 
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using MelviRix.Platform;
  using MelviRix.Platform.Drawer;
  using MelviRix.Graph.Core;
  using MelviRix.Data.Core;

  public class MarkLVRT : MarkBase
  {
    /// <summary>
    /// Shared by every instance. When true, levels are drawn and labelled on a 0 to 100 scale
    /// instead of being multiplied out of ratedValue.
    /// </summary>
    public static bool IsPercentageMode = false;
    /// <summary>
    /// Static, so all instances share the last recorded mouse-down point.
    /// </summary>
    private static Point preMousePos;

    /// <summary>
    /// Which part of the mark a point lands on: Region is the envelope polygon and Note is one of
    /// the label boxes.
    /// </summary>
    enum MarkPartType
    {
      None,
      Region,
      Note,
    }
    /// <summary>
    /// Side of the anchor point a label box is placed on horizontally.
    /// </summary>
    enum LabelPositionX
    {
      Left,
      Right,
      Center,
    }
    /// <summary>
    /// Up places the box above the anchor (smaller Y) and Down places it below.
    /// </summary>
    enum LabelPositionY
    {
      Up,
      Down,
      Center,
    }

    /// <summary>
    /// Set when a drag moves the mark. MouseUp persists the position only while this is true.
    /// </summary>
    protected bool positionChanged = false;
    private MarkPartType moveType = MarkPartType.None;
    /// <summary>
    /// Child number of the Wave inside the graph's scroll area that the envelope is drawn against.
    /// </summary>
    protected int waveNo;
    /// <summary>
    /// The value that 100 percent maps to when percentage mode is off.
    /// </summary>
    private double ratedValue;
    private MarkLVRTParam LVRTParam;

    /// <summary>
    /// Keeps the grab point fixed under the cursor during a drag. Example: a mark at 1000 clicked
    /// at data number 1040 stores 40; when the cursor reaches 1100, the new dataNo is 1060.
    /// </summary>
    private long dataNoOffsetWhenClick;
    /// <summary>
    /// Label rectangles from the most recent DrawPrivate, which IsCursorSelected uses for Note
    /// hits.
    /// </summary>
    private List<Rectangle> noteRectList;

    public MarkLVRT(GraphObj parent, int markNo, long group, long dataNo, string note, IDataProvider provider) : base(parent, markNo, group, dataNo, note, provider)
    {
      this.positionChanged = false;
      this.noteRectList = new List<Rectangle>();
    }

    /// <summary>
    /// When the string cannot be parsed, the mark falls back to wave number -1, a rated value of 0
    /// and a default parameter object.
    /// </summary>
    public override void ParseParam(string param)
    {
      if (!DataMarkHelper.TryParseMarkLVRTParam(param, out this.waveNo, out this.ratedValue, out this.LVRTParam))
      {
        this.waveNo = -1;
        this.ratedValue = 0;
        this.LVRTParam = new MarkLVRTParam();
      }
    }

    /// <summary>
    /// Draws nothing unless the wave exists and is visible. The device state is saved before
    /// clipping and restored after all drawing.
    /// </summary>
    public override void DrawPrivate(object dc)
    {
      Wave wave = this.GetWave();
      if (wave != null && wave.Visible)
      {
        // Save DC state
        DrawIF.SaveState(dc);

        // Draw Mark
        this.Clip(dc);
        // Both lines are recomputed on every draw. Index 0 is the start, 1 and 2 are the first
        // step, 3 and 4 are the second step, and 5 is the end.
        Point[] cLine = GetCeilingLine(wave);
        Point[] fLine = GetFloorLine(wave);
        if (this.LVRTParam.fillRegion)
        {
          Point[] region = MakeRegionPolygon(cLine, fLine);
          DrawIF.FillPolygon(dc, ConvertToPColor(this.LVRTParam.regionColor), region);
        }
        DrawIF.DrawLines(dc, cLine, DashStyle.Dash, MarkColor);
        DrawIF.DrawLines(dc, fLine, DashStyle.Dash, MarkColor);

        // Cleared before the labels add their boxes again; otherwise the list would grow on every
        // redraw and boxes from old positions would still register hits.
        noteRectList.Clear();
        // Each level is labelled at the outer X of the two lines' matching corners, ceiling levels
        // above and floor levels below. Before-drop levels sit left of point 1, and dropped and
        // recovered levels sit right of points 2 and 4.
        DrawLabel(dc, Math.Min(fLine[1].X, cLine[1].X), cLine[1].Y, FormatValueLabel(this.LVRTParam.ceilingPercentageBeforeDrop), LabelPositionX.Left, LabelPositionY.Up);
        DrawLabel(dc, Math.Min(fLine[1].X, cLine[1].X), fLine[1].Y, FormatValueLabel(this.LVRTParam.floorPercentageBeforeDrop), LabelPositionX.Left, LabelPositionY.Down);
        DrawLabel(dc, Math.Max(fLine[2].X, cLine[2].X), cLine[2].Y, FormatValueLabel(this.LVRTParam.ceilingPercentageWhenDropped), LabelPositionX.Right, LabelPositionY.Up);
        DrawLabel(dc, Math.Max(fLine[2].X, cLine[2].X), fLine[2].Y, FormatValueLabel(this.LVRTParam.floorPercentageWhenDropped), LabelPositionX.Right, LabelPositionY.Down);
        DrawLabel(dc, Math.Max(fLine[4].X, cLine[4].X), cLine[4].Y, FormatValueLabel(this.LVRTParam.ceilingPercentageAfterRecover), LabelPositionX.Right, LabelPositionY.Up);
        DrawLabel(dc, Math.Max(fLine[4].X, cLine[4].X), fLine[4].Y, FormatValueLabel(this.LVRTParam.floorPercentageAfterRecover), LabelPositionX.Right, LabelPositionY.Down);
        // Time labels go on whichever line steps at that time. In the low case the floor steps at
        // 0 and at dropped plus rising, and the ceiling steps at droppingDuration and
        // droppedDuration; the high case swaps the two lines.
        if (!IsHighVRT())
        {
          DrawLabel(dc, fLine[2].X, fLine[2].Y, FormatTimeLabel(0), LabelPositionX.Left, LabelPositionY.Up);
          DrawLabel(dc, cLine[1].X, cLine[1].Y, FormatTimeLabel(this.LVRTParam.droppingDurationMS), LabelPositionX.Right, LabelPositionY.Down);
          DrawLabel(dc, cLine[4].X, cLine[4].Y, FormatTimeLabel(this.LVRTParam.droppedDurationMS), LabelPositionX.Left, LabelPositionY.Down);
          DrawLabel(dc, fLine[3].X, fLine[3].Y, FormatTimeLabel(this.LVRTParam.droppedDurationMS + this.LVRTParam.risingDurationMS), LabelPositionX.Right, LabelPositionY.Up);
        }
        else
        {
          DrawLabel(dc, cLine[2].X, cLine[2].Y, FormatTimeLabel(0), LabelPositionX.Left, LabelPositionY.Down);
          DrawLabel(dc, fLine[1].X, fLine[1].Y, FormatTimeLabel(this.LVRTParam.droppingDurationMS), LabelPositionX.Right, LabelPositionY.Up);
          DrawLabel(dc, fLine[4].X, fLine[4].Y, FormatTimeLabel(this.LVRTParam.droppedDurationMS), LabelPositionX.Left, LabelPositionY.Up);
          DrawLabel(dc, cLine[3].X, cLine[3].Y, FormatTimeLabel(this.LVRTParam.droppedDurationMS + this.LVRTParam.risingDurationMS), LabelPositionX.Right, LabelPositionY.Down);
        }

        // Restore DC state
        DrawIF.RestoreState(dc);
      }
    }

    public override string GetLabel()
    {
      return "";
    }

    /// <summary>
    /// Uses the TrendScreen clip rectangle, so the envelope is cut off at the scroll area's edges.
    /// </summary>
    public override void GetClipRect(out Rectangle rect)
    {
      ((this.GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen).GetClipRect(out rect);
    }

    /// <summary>
    /// A hit counts only when a part of the mark is under the point and the base mode check for
    /// visible and enable also passes.
    /// </summary>
    public override bool IsSelected(Point point, bool visible, bool enable)
    {
      return IsCursorSelected(point) != MarkPartType.None && base.CheckMode(visible, enable);
    }

    /// <summary>
    /// Only the left button starts a move. Resetting positionChanged means a click without a drag
    /// does not rewrite the mark.
    /// </summary>
    public override void MouseDown(MouseButtons button, Point point, MelviRix.Graph.Core.Gesture gesture = null)
    {
      if (button == MouseButtons.Left)
      {
        this.moveType = IsCursorSelected(point);
        if (this.moveType != MarkPartType.None)
        {
          preMousePos = point;
          if (this.moveType == MarkPartType.Region)
          {
            // The offset is updated only for Region hits. A Note hit keeps whatever offset the
            // previous grab left.
            long dataNoOfTouchedPoint = GetDataNo(point.X);
            this.dataNoOffsetWhenClick = dataNoOfTouchedPoint - dataNo;
          }
        }
        this.positionChanged = false;
      }
    }

    public override void MouseMove(MouseButtons button, Point point, MelviRix.Graph.Core.Gesture gesture = null)
    {
      if (button == MouseButtons.Left)
      {
        bool modified = false;
        // Only a Region grab moves the mark; a Note grab or no grab leaves dataNo unchanged.
        long newDataNo = GetDataNo(point.X) - this.dataNoOffsetWhenClick;
        if (this.moveType == MarkPartType.Region)
        {
          if (newDataNo != dataNo)
          {
            this.dataNo = newDataNo;
            modified = true;
          }
        }

        if (modified)
        {
          // Redraws and flushes right away so the envelope follows the cursor during the drag.
          GraphObj parent = this.GetParent(typeof(TrendGraph)) as TrendGraph;
          parent.Draw();
          parent.Flush();
          this.positionChanged = true;
        }
      }
    }

    /// <summary>
    /// Hover without a button: a cross cursor over the envelope and an arrow everywhere else,
    /// including over the label boxes.
    /// </summary>
    public override void MouseMove(Point point, MelviRix.Graph.Core.Gesture gesture = null)
    {
      MarkPartType type = IsCursorSelected(point);
      GraphPane pane = this.GetPane();
      if (pane != null)
      {
        if (type == MarkPartType.Region)
        {
          pane.SetCursor(CursorType.CROSS_V);
        }
        else
        {
          pane.SetCursor(CursorType.Arrow);
        }
      }
    }

    /// <summary>
    /// After a drag, the current parameters are encoded back into the mark at its new dataNo. The
    /// right button raises the context event only when no drag happened.
    /// </summary>
    public override void MouseUp(MouseButtons button, Point point, MelviRix.Graph.Core.Gesture gesture = null)
    {
      if (this.positionChanged)
      {
        this.positionChanged = false;
        this.SetMark(this.dataNo, DataMarkHelper.MakeMarkLVRTParam(this.waveNo, this.ratedValue, this.LVRTParam));
        this.moveType = MarkPartType.None;
        GraphObj parent = this.GetParent(typeof(TrendGraph)) as TrendGraph;
        parent.Draw();
        parent.Flush();
      }
      else if (button == MouseButtons.Right)
      {
        if (ContextActivated != null)
          ContextActivated(this, null);
      }
    }

    /// <summary>
    /// Inclusive overlap test between [startNo, endNo] and the covered range. Example: a covered
    /// range of 900..1200 overlaps 1200..1500 but not 1201..1500.
    /// </summary>
    public bool IsDataNoRangeOverlapped(long startNo, long endNo)
    {
      Tuple<long, long> coveredArea = GetCoveredDataNoRange();
      return !(endNo < coveredArea.Item1 || startNo > coveredArea.Item2);
    }

    private PColor ConvertToPColor(ColorValue color)
    {
      return new PColor(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Returns null when the scroll area has no Wave child with waveNo.
    /// </summary>
    private Wave GetWave()
    {
      return (this.GetParent(typeof(TrendGraph)) as TrendGraph).scroll.GetChild(this.waveNo, typeof(Wave)) as Wave;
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
    /// Seconds per data number, as the division in GetXPosition shows. Defaults to 1 when there is
    /// no channel.
    /// </summary>
    private double GetInterval()
    {
      double interval = 1;
      IChannel channel = GetChannel();
      if (channel != null)
      {
        interval = channel.GetInterval();
      }

      return interval;
    }

    /// <summary>
    /// In the low case the ceiling holds its before-drop level until droppingDuration, drops, and
    /// then recovers at droppedDuration. In the high case it steps at 0 and at dropped plus rising.
    /// Y is maxValue times percent over 100; for example, rated 220 at 90% gives 198.
    /// </summary>
    private Point[] GetCeilingLine(Wave wave)
    {
      double maxValue = this.ratedValue;
      if (IsPercentageMode)
        maxValue = 100;
      Point startPos = GetPosition(dataNo, -this.LVRTParam.beforeDropDurationMS, wave, maxValue * this.LVRTParam.ceilingPercentageBeforeDrop / 100);
      double offsetX1 = IsHighVRT() ? 0 : this.LVRTParam.droppingDurationMS;
      double offsetX2 = IsHighVRT() ? this.LVRTParam.droppedDurationMS + this.LVRTParam.risingDurationMS : this.LVRTParam.droppedDurationMS;
      Point point1 = GetPosition(dataNo, offsetX1, wave, maxValue * this.LVRTParam.ceilingPercentageBeforeDrop / 100);
      Point point2 = GetPosition(dataNo, offsetX1, wave, maxValue * this.LVRTParam.ceilingPercentageWhenDropped / 100);
      Point point3 = GetPosition(dataNo, offsetX2, wave, maxValue * this.LVRTParam.ceilingPercentageWhenDropped / 100);
      Point point4 = GetPosition(dataNo, offsetX2, wave, maxValue * this.LVRTParam.ceilingPercentageAfterRecover / 100);
      Point endPos = GetPosition(dataNo, this.LVRTParam.droppedDurationMS + this.LVRTParam.risingDurationMS + this.LVRTParam.afterRecoverDurationMS, wave, maxValue * this.LVRTParam.ceilingPercentageAfterRecover / 100);

      return new Point[] { startPos, point1, point2, point3, point4, endPos };
    }

    /// <summary>
    /// Same six-point shape as the ceiling, with the step times swapped between the low and high
    /// cases.
    /// </summary>
    private Point[] GetFloorLine(Wave wave)
    {
      double maxValue = this.ratedValue;
      if (IsPercentageMode)
        maxValue = 100;
      double offsetX1 = IsHighVRT() ? this.LVRTParam.droppingDurationMS : 0;
      double offsetX2 = IsHighVRT() ? this.LVRTParam.droppedDurationMS : this.LVRTParam.droppedDurationMS + this.LVRTParam.risingDurationMS;
      Point startPos = GetPosition(dataNo, -this.LVRTParam.beforeDropDurationMS, wave, maxValue * this.LVRTParam.floorPercentageBeforeDrop / 100);
      Point point1 = GetPosition(dataNo, offsetX1, wave, maxValue * this.LVRTParam.floorPercentageBeforeDrop / 100);
      Point point2 = GetPosition(dataNo, offsetX1, wave, maxValue * this.LVRTParam.floorPercentageWhenDropped / 100);
      Point point3 = GetPosition(dataNo, offsetX2, wave, maxValue * this.LVRTParam.floorPercentageWhenDropped / 100);
      Point point4 = GetPosition(dataNo, offsetX2, wave, maxValue * this.LVRTParam.floorPercentageAfterRecover / 100);
      Point endPos = GetPosition(dataNo, this.LVRTParam.droppedDurationMS + this.LVRTParam.risingDurationMS + this.LVRTParam.afterRecoverDurationMS, wave, maxValue * this.LVRTParam.floorPercentageAfterRecover / 100);

      return new Point[] { startPos, point1, point2, point3, point4, endPos };
    }

    /// <summary>
    /// Treated as a high-voltage event when the floor during the event is above the pre-event
    /// floor. This flips which line steps at which time and where the time labels go.
    /// </summary>
    private bool IsHighVRT()
    {
      return this.LVRTParam.floorPercentageWhenDropped > this.LVRTParam.floorPercentageBeforeDrop;
    }

    /// <summary>
    /// The floor points are appended in reverse, so the 12 points trace the ceiling forward and the
    /// floor back, giving one closed outline.
    /// </summary>
    private Point[] MakeRegionPolygon(Point[] ceilingLine, Point[] floorLine)
    {
      Point[] polygon = new Point[ceilingLine.Length + floorLine.Length];
      for (int i = 0; i < ceilingLine.Length; i++)
      {
        polygon[i] = ceilingLine[i];
      }
      for (int i = 0; i < floorLine.Length; i++)
      {
        polygon[ceilingLine.Length + i] = floorLine[floorLine.Length - 1 - i];
      }
      return polygon;
    }

    private Point GetPosition(long baseDataNo, double offsetTimeMS, Wave wave, double value)
    {
      Point position = new Point(0, 0);
      position.X = GetXPosition(baseDataNo, offsetTimeMS);
      position.Y = GetYPosition(wave, value);

      return position;
    }

    /// <summary>
    /// Converts a millisecond offset to whole data numbers as round(ms / 1000 / interval); for
    /// example, 150 ms at 0.01 s gives 15. Returns 0 when the interval is zero. The scroll origin X
    /// is added to the axis result.
    /// </summary>
    private int GetXPosition(long baseDataNo, double offsetTimeMS)
    {
      int result = 0;
      double interval = GetInterval();
      if (interval != 0)
      {
        long positionSpan = (long)Math.Round(offsetTimeMS / 1000 / interval);
        long positionDataNo = baseDataNo + positionSpan;
        DataStatus status = DataStatus.DIFF_GREATER;
        TrendGraph parent = this.GetParent(typeof(TrendGraph)) as TrendGraph;
        TrendScreen scroll = parent.scroll as TrendScreen;
        Point orgPoint = Point.Empty;
        scroll.GetOrigin(ref orgPoint);
        result = parent.XAxis.GetX(positionDataNo, ref status) + orgPoint.X;
      }
      return result;
    }

    /// <summary>
    /// The wave's Y for the value, shifted by the graph's top edge.
    /// </summary>
    private int GetYPosition(Wave wave, double value)
    {
      TrendGraph parent = this.GetParent(typeof(TrendGraph)) as TrendGraph;
      DataStatus status = DataStatus.Normal;
      int result = wave.GetY(value, ref status);
      Rectangle rect = Rectangle.Empty;
      parent.GetLocation(ref rect);

      return result + rect.Top;
    }

    /// <summary>
    /// Reverse of GetYPosition: removes the scroll transformation and the graph top, then asks the
    /// wave's Y axis for the value. Returns 0 when the wave is hidden or has no axis.
    /// </summary>
    private double GetYAxisValueAtPosition(Point point)
    {
      double value = 0;
      Wave wave = GetWave();
      if (wave.Visible)
      {
        YAxis yAxis = wave.GetYAxis();
        if (yAxis != null)
        {
          TrendGraph parent = this.GetParent(typeof(TrendGraph)) as TrendGraph;
          TrendScreen scroll = (parent.scroll as TrendScreen);

          int y = point.Y - scroll.Transformation().Y;
          Rectangle rect = Rectangle.Empty;
          parent.GetLocation(ref rect);
          y = y - rect.Top;
          yAxis.GetValue(y, ref value);
        }
      }
      return value;
    }

    /// <summary>
    /// An axis result of -1 becomes 0, and the result is capped at provider.NextNo - 1, so a
    /// dragged mark stays within the recorded data.
    /// </summary>
    private long GetDataNo(int x)
    {
      long dataNo;

      dataNo = (this.GetParent(typeof(TrendGraph)) as TrendGraph).XAxis.GetDataNo(x);
      if (dataNo == -1)
      {
        dataNo = 0;
      }

      if (provider != null && dataNo >= provider.NextNo)
      {
        dataNo = provider.NextNo - 1;
      }

      return dataNo;
    }

    /// <summary>
    /// The point is shifted by the scroll transformation before testing. An envelope hit takes
    /// priority over the label boxes.
    /// </summary>
    private MarkPartType IsCursorSelected(Point point)
    {
      MarkPartType selType = MarkPartType.None;

      if (this.GetWave()?.Visible == true)
      {
        Point scrollPoint = (this.GetParent(typeof(TrendGraph)) as TrendGraph).scroll.Transformation();
        Point pt = point;
        pt.Offset(-scrollPoint.X, -scrollPoint.Y);

        // The region is built from the current geometry on each test and disposed of right after
        // use.
        Region region = MakeRegion();
        if (region != null && region.IsVisible(pt))
          selType = MarkPartType.Region;
        region?.Dispose();

        if (selType == MarkPartType.None)
        {
          foreach (var rect in noteRectList)
          {
            if (rect.Contains(pt))
            {
              selType = MarkPartType.Note;
              break;
            }
          }
        }
      }

      return selType;
    }

    private Region MakeRegion()
    {
      Region regionHandle = null;
      Wave wave = GetWave();
      if (wave != null)
      {
        Point[] cLine = GetCeilingLine(wave);
        Point[] fLine = GetFloorLine(wave);
        Point[] region = MakeRegionPolygon(cLine, fLine);
        System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
        path.AddPolygon(region);
        regionHandle = new Region(path);
        path.Dispose();
      }
      return regionHandle;
    }

    /// <summary>
    /// Uses the same rounding as GetXPosition for the before-drop start and the after-recover end.
    /// Returns (0, 0) when the interval is zero.
    /// </summary>
    private Tuple<long, long> GetCoveredDataNoRange()
    {
      Tuple<long, long> coveredArea = new Tuple<long, long>(0, 0);

      double interval = GetInterval();
      if (interval != 0)
      {
        long positionSpan = (long)Math.Round(-this.LVRTParam.beforeDropDurationMS / 1000 / interval);
        long beginDataNo = this.dataNo + positionSpan;
        positionSpan = (long)Math.Round((this.LVRTParam.droppedDurationMS + this.LVRTParam.risingDurationMS + this.LVRTParam.afterRecoverDurationMS) / 1000 / interval);
        long endDataNo = this.dataNo + positionSpan;

        coveredArea = new Tuple<long, long>(beginDataNo, endDataNo);
      }

      return coveredArea;
    }

    /// <summary>
    /// Uses a font 4 points smaller than the mark font, and the box is 2 pixels wider than the
    /// text. Example: text 30 wide, Left, baseX 100 gives startX 63, so the box spans 63 to 95,
    /// ending 5 pixels left of the anchor.
    /// </summary>
    private void DrawLabel(object dc, int baseX, int baseY, string label, LabelPositionX XPos, LabelPositionY YPos, int offsetX = 5, int offsetY = 5)
    {
      int fontSize = this.FontSize - 4;
      Size textSize = DrawIF.MeasureString(dc, label, fontSize);

      int startX = 0;
      if (XPos == LabelPositionX.Left)
      {
        startX = baseX - textSize.Width - 2 - offsetX;
      }
      else if (XPos == LabelPositionX.Right)
      {
        startX = baseX + offsetX;
      }
      else if (XPos == LabelPositionX.Center)
      {
        startX = baseX - (textSize.Width + 2) / 2;
      }

      int startY = 0;
      if (YPos == LabelPositionY.Up)
      {
        startY = baseY - textSize.Height - offsetY;
      }
      else if (YPos == LabelPositionY.Down)
      {
        startY = baseY + offsetY;
      }
      else if (YPos == LabelPositionY.Center)
      {
        startY = baseY - textSize.Height / 2;
      }

      Rectangle rect = new Rectangle(startX, startY, textSize.Width + 2, textSize.Height);
      DrawIF.FillRectangle(dc, this.GetBackground(), rect);
      DrawIF.DrawRectangle(dc, MarkColor, rect);
      DrawIF.DrawText(dc, rect.X, rect.Y, fontSize, label, MarkColor);
      noteRectList.Add(rect);
    }

    /// <summary>
    /// Percentage mode prints the raw percent. Otherwise it prints ratedValue times percent over
    /// 100, with the channel's unit when a channel exists.
    /// </summary>
    private string FormatValueLabel(double percentage)
    {
      string valueLabel = "";
      if (IsPercentageMode)
      {
        valueLabel = string.Format("{0}%", percentage);
      }
      else
      {
        double scaledValue = this.ratedValue * percentage / 100;
        string unit = "";
        IChannel channel = GetChannel();
        if (channel != null)
        {
          unit = channel.GetUnit();
        }
        valueLabel = DataHelper.ConvertValueToString(scaledValue, DataStatus.Normal, 3, unit);
      }

      return valueLabel;
    }

    /// <summary>
    /// Times above 1000 ms are shown in seconds, so 1500 gives "1.5s", while exactly 1000 stays
    /// "1000ms".
    /// </summary>
    private string FormatTimeLabel(double timeMS)
    {
      string timeLabel = "";
      if (timeMS > 1000)
      {
        timeLabel = string.Format("{0}s", timeMS / 1000);
      }
      else
      {
        timeLabel = string.Format("{0}ms", timeMS);
      }

      return timeLabel;
    }

  }
}
