/*
 * Draws a label tag on a trend graph at the X position of a data number and lets the user drag it
 * along the data. GetPosition maps dataNo through the owning TrendGraph's X axis and pins the
 * tag's tip to the bottom of the parent; drawing, hit tests and dragging all start from that
 * point. A left press on the mark's hit strip starts a move. MouseMove turns the pointer's X into
 * a data number and redraws the whole graph when it changes, and MouseUp commits the result
 * through SetMark. ParseParam splits the label parameter into text, a flag for an elapsed-time
 * line, and a lock flag.
 */
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System.Drawing;
using System.Linq;

namespace MelviRix.Graph.Trend
{
    public class Mark : MarkBase
    {
        private string showText;
        private bool showTime;
        public Mark(GraphObj parent, int markNo, long group, long dataNo, string label, IDataProvider provider)
            : base(parent, markNo, group, dataNo, label, provider)
        { }

        /// <summary>
        /// The status from GetX is replaced by a range check against the axis rectangle, made
        /// before the parent's origin is added so both use the same local coordinates.
        /// </summary>
        public void GetPosition(out Point point, out DataStatus status)
        {
            point = Point.Empty;
            status = DataStatus.Normal;

            XAxis axis = (GetParent(typeof(TrendGraph)) as TrendGraph).XAxis;

            point.X = axis.GetX(dataNo, ref status);

            Point origin = Point.Empty;
            GetOrigin(ref origin);
            // The tip sits on the parent's last row, e.g. origin Y 20 and parent height 100 give Y
            // 119.
            point.Y = (origin.Y + parent.Height) - 1;

            if (point.X >= axis.Rect.Left && point.X < axis.Rect.Right)
            {
                status = DataStatus.Normal;
            }
            else
            {
                status = DataStatus.OutOfRange;
            }

            parent.GetOrigin(ref origin);
            point.X += origin.X;
        }

        public override void ParseParam(string param)
        {
            if (DataMarkHelper.TryParseMarkParam(param, out string text, out bool showTime, out bool lockMark)) 
            {
                this.showText = text;
                this.showTime = showTime;
                this.lockMark = lockMark;
            }
            else
            {
                // When the parameter does not parse, the whole string is shown as it is, with no
                // time line and the mark unlocked.
                this.showText = param;
                this.showTime = false;
                this.lockMark = false;
            }
        }

        public override void DrawPrivate(object dc)
        {
            GetPosition(out Point point, out DataStatus status);

            if (status == DataStatus.Normal)
            {
                string label = GetLabel();
                int fontSize = FontSize - 4;
                Size size = DrawIF.MeasureString(dc, label, fontSize);

                // Width and Height are recomputed from the measured label on every draw;
                // IsSelected places the tag box using these sizes.
                Width = size.Width + 4;
                Height = size.Height + 2 + 2;

                int leftPosX = point.X - Width / 2;
                int leftPosX2 = point.X - 2;
                int centerPosX = point.X;
                int rightPosX2 = point.X + 2;
                int rightPosX = point.X + Width / 2;

                int topPosY = point.Y - Height + 1;
                int centerPosY2 = point.Y - 2;
                int centerPosY = point.Y;

                // The seven points outline a box above the tip with a notch 4 px wide, whose sides
                // end 2 px above the tip and point down to it. E.g. a tip at (50,200) with Width
                // 30 puts the box sides at x 35 and 65 and the notch corners at (48,198) and
                // (52,198).
                Point[] points = new Point[7];
                points[0].X = leftPosX; points[0].Y = topPosY;
                points[1].X = leftPosX; points[1].Y = centerPosY2;
                points[2].X = leftPosX2; points[2].Y = centerPosY2;

                points[3].X = centerPosX; points[3].Y = centerPosY;

                points[4].X = rightPosX2; points[4].Y = centerPosY2;
                points[5].X = rightPosX; points[5].Y = centerPosY2;
                points[6].X = rightPosX; points[6].Y = topPosY;

                DrawIF.FillPolygon(dc, GetBackground(), points);
                DrawIF.DrawPolygon(dc, MarkColor, points, 1);

                // With the time line the label has two rows, so the text is raised by one more row
                // of fontSize+2, scaled through YS.
                if (showTime)
                {
                    DrawIF.DrawText(dc, point.X, point.Y - YS((fontSize + 2) * 2 + 6), fontSize, label, MarkColor, Alignment.Center);
                }
                else
                {
                    DrawIF.DrawText(dc, point.X, point.Y - YS(fontSize + 6), fontSize, label, MarkColor, Alignment.Center);
                }
            }
        }

        public override string GetLabel()
        {
            string text = "";
            if (showTime)
            {
                text = $"{showText}\n{MakeTimeString()}";
            }
            else
            {
                text = showText;
            }
            return text;
        }

        public override bool IsSelected(Point point, bool visible, bool enable)
        {
            // The narrow drag strip is tested first; otherwise X and Y are moved to the tag box
            // above the tip, in local coordinates, and the base hit test decides.
            bool isSelected = IsCursorSelected(point);
            if (!isSelected)
            {
                GetPosition(out Point acPoint, out DataStatus status);
                if (status == DataStatus.Normal)
                {
                    var dataPoint = new Point(acPoint.X, acPoint.Y);

                    Point origin = new Point(0, 0);
                    GetOrigin(ref origin);

                    dataPoint.X -= origin.X;
                    dataPoint.Y -= origin.Y;

                    X = dataPoint.X - Width / 2;
                    Y = dataPoint.Y - Height;

                    isSelected = base.IsSelected(point, visible, enable);
                }
            }

            return isSelected;
        }

        /// <summary>
        /// Static, so one value is shared by every Mark instance.
        /// </summary>
        private static Point preMousePos = new Point();
        private bool positionChanged;
        private bool isMoving;
        private bool lockMark;
        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (button == MouseButtons.Left)
            {
                // Only a press inside the hit strip of an unlocked, in-range mark starts a move;
                // every left press clears positionChanged.
                isMoving = IsCursorSelected(point);
                if (isMoving)
                {
                    preMousePos = point;
                }

                positionChanged = false;
            }

            return;
        }

        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            if (button == MouseButtons.Left)
            {
                bool redraw = false;

                long dataNo = GetDataNo(point.X);

                // The graph is redrawn only when the pointer reaches a different data number, not
                // on every pixel of movement.
                if (isMoving && dataNo != this.dataNo)
                {
                    this.dataNo = dataNo;
                    redraw = true;
                }

                if (redraw)
                {
                    GraphObj graph = GetParent(typeof(TrendGraph)) as TrendGraph;
                    graph.Draw();
                    graph.Flush();
                    positionChanged = true;
                }
            }

            return;
        }

        public override void MouseMove(Point point, Gesture gesture = null)
        {
            bool mouseOver = IsCursorSelected(point);
            var graphPane = GetPane();
            if (graphPane != null)
            {
                if (mouseOver)
                {
                    graphPane.SetCursor(CursorType.UD);
                }
                else
                {
                    graphPane.SetCursor(CursorType.Normal);
                }
            }

            return;
        }

        public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
        {
            // Committing through SetMark on release raises ValueChanged once per drag rather than
            // on each move; a right release without a drag raises ContextActivated instead.
            if (positionChanged)
            {
                positionChanged = false;
                SetMark(dataNo, label);
                isMoving = false;
                GraphObj graph = GetParent(typeof(TrendGraph)) as TrendGraph;
                graph.Draw();
                graph.Flush();
            }
            else if (button == MouseButtons.Right)
            {
                ContextActivated?.Invoke(this, null);
            }
        }

        private long GetDataNo(int x)
        {
            TrendGraph trendGraph = GetParent(typeof(TrendGraph)) as TrendGraph;
            TrendScreen screen = trendGraph.scroll as TrendScreen;
            TrendAxis axis = trendGraph.XAxis;

            // The pointer's X is local to the view, so the screen's viewPointX scroll offset is
            // added first. A result of -1 becomes 0, and numbers at or past NextNo are clamped,
            // e.g. NextNo 500 gives at most 499.
            long realX = x + screen.viewPointX;
            long no = axis.GetDataNo(realX);
            if (no == -1) no = 0;

            if (provider != null && no >= provider.NextNo)
            {
                no = provider.NextNo - 1;
            }

            return no;
        }

        public bool IsCursorSelected(Point point)
        {
            bool isSelected = false;
            GetPosition(out Point acPoint, out DataStatus status);
            if (status == DataStatus.Normal && !lockMark)
            {
                var dataPoint = new Point(acPoint.X, acPoint.Y);
                var screen = (GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen;

                Point origin = new Point(0, 0);
                GetOrigin(ref origin);
                dataPoint.X -= origin.X;
                dataPoint.Y -= origin.Y;

                // The hit strip is 5 px wide, centred on the tip, and as tall as the screen from
                // the tip's Y; locked or out-of-range marks are never hit.
                var selectRect = new Rectangle(dataPoint.X - 2, dataPoint.Y, 5, screen.Height);
                isSelected = selectRect.Contains(point);
            }

            return isSelected;
        }
    }
}
