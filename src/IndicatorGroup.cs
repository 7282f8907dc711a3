/*
 * Holds Indicator children addressed by index, passes per-index settings on to them, and paints
 * them over a solid background. Draw fills the background inside the clip rectangle, then draws
 * the visible children in order, except the one at activeNo, which is drawn last so it lands on
 * top. Show redraws into the back buffer and flushes it to the screen. ArrangePrivate gives every
 * child the same box at the group's origin.
 */
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using System.Drawing;

namespace MelviRix.Graph.Trend
{
    public class IndicatorGroup : GraphGroup
    {
        /// <summary>
        /// Index of the child drawn last; the constructor's -1 matches no index, so the children
        /// draw in plain order.
        /// </summary>
        private int activeNo;

        public IndicatorGroup(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0)
            : base(parent, x, y, width, height, 0, FillMode.Solid)
        {
            activeNo = -1;
        }

        public void SetActiveNo(int no)
        {
            activeNo = no;
        }

        /// <summary>
        /// This and the other per-index setters do nothing when there is no Indicator child at that
        /// index.
        /// </summary>
        public void SetChannel(int no, Data.Core.IChannel channel)
        {
            (GetChild(no, typeof(Indicator)) as Indicator)?.SetChannel(channel);
        }

        public void SetColor(int no, PColor color)
        {
            Indicator indicator = GetChild(no, typeof(Indicator)) as Indicator;
            if (indicator != null)
                indicator.ForeColor = color;
        }

        public void SetVisible(int no, bool visible)
        {
            Indicator indicator = GetChild(no, typeof(Indicator)) as Indicator;
            if (indicator != null)
                indicator.Visible = visible;
        }

        public void SetYAxis(int no, YAxis axis)
        {
            (GetChild(no, typeof(Indicator)) as Indicator)?.SetYAxis(axis);
        }

        public void Show(bool visible)
        {
            Visible = visible;

            var dc = DC();
            var bdc = BackDC();

            // The back buffer is erased first because Draw returns at once when the group is
            // hidden; without the erase, old pixels would remain.
            Erase(bdc);
            Draw(bdc);
            Flush(dc, bdc);
        }

        public override void Draw(object dc)
        {
            if (Visible == false) return;

            GetClipRect(out Rectangle rect);
            if (rect.IsEmpty) return;

            // The clip is saved and restored around the background fill only, so it is undone
            // before the children are drawn.
            DrawIF.SaveState(dc);
            DrawIF.Clip(dc, rect);
            DrawPrivate(dc);
            DrawIF.RestoreState(dc);

            if (children != null)
            {
                GraphObj activeChild = null;

                for (int i = 0; i < children.Count; i++)
                {
                    GraphObj child = children[i];
                    if (child.Visible)
                    {
                        // Holding the active child back until after the loop makes it paint over
                        // any overlapping sibling; a hidden active child is not drawn at all.
                        if (i != activeNo)
                        {
                            child.Draw(dc);
                        }
                        else
                        {
                            activeChild = child;
                        }
                    }
                }

                activeChild?.Draw(dc);
            }
        }

        public override void DrawPrivate(object dc)
        {
            Rectangle rect = new Rectangle();
            GetLocation(ref rect);
            DrawIF.FillRectangle(dc, BackColor, rect);
        }

        public override void ArrangePrivate()
        {
            if (children.Count > 0)
            {
                // Every child gets width Width-2 and a height one greater, all placed at 0,0 so
                // they overlap; e.g. a group 12 wide gives children sized 10x11.
                int width = Width - 2;
                int height = width + 1;

                foreach (var child in children)
                {
                    child.X = 0;
                    child.Y = 0;

                    child.Width = width;
                    child.Height = height;
                }
            }

            return;
        }
    }
}
