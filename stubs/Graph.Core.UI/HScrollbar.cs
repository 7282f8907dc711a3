// Stand-in for the maker's framework (MelviRix.Graph.Core.UI): the horizontal scrollbar of a
// ScrollManager, written from the calls that src/ makes. Dragging it scrolls its manager.
using System;
using System.Drawing;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Core.UI
{
    public class HScrollbar : GraphObj
    {
        public long value;
        public long min;
        public long max;
        /// <summary>The part of min..max that is in view.</summary>
        public long view;
        /// <summary>Width of the arrow buttons at each end; 0 leaves them out.</summary>
        protected int buttonSize;
        private int dragX;

        public HScrollbar(GraphObj parent, int x, int y, int width, int height, int buttonSize)
            : base(parent, x, y, width, height)
        {
            this.buttonSize = buttonSize;
            ForeColor = PColor.LightGray;
        }

        public void SetValue(long value)
        {
            this.value = Math.Max(min, Math.Min(value, max - view));
        }

        public void DisplayBar()
        {
            Draw(BackDC());
            Flush();
        }

        private Rectangle GetTrack()
        {
            Rectangle rect = Rectangle.Empty;
            GetLocation(ref rect);
            rect.Inflate(-buttonSize, 0);
            return rect;
        }

        private Rectangle GetThumb()
        {
            Rectangle track = GetTrack();
            long range = max - min;
            if (range <= view || range <= 0)
            {
                return track;
            }
            int width = Math.Max(Height, (int)(track.Width * view / range));
            int left = track.Left + (int)((track.Width - width) * (value - min) / (range - view));
            return new Rectangle(left, track.Top, width, track.Height);
        }

        public override void DrawPrivate(object dc)
        {
            Rectangle rect = Rectangle.Empty;
            GetLocation(ref rect);
            DrawIF.FillRectangle(dc, BackColor, rect);
            if (buttonSize > 0)
            {
                int mid = rect.Top + rect.Height / 2, half = rect.Height / 3;
                DrawIF.FillPolygon(dc, ForeColor, new[] { new Point(rect.Left + 2, mid), new Point(rect.Left + buttonSize - 2, mid - half), new Point(rect.Left + buttonSize - 2, mid + half) });
                DrawIF.FillPolygon(dc, ForeColor, new[] { new Point(rect.Right - 2, mid), new Point(rect.Right - buttonSize + 2, mid - half), new Point(rect.Right - buttonSize + 2, mid + half) });
            }
            Rectangle thumb = GetThumb();
            thumb.Inflate(0, -1);
            DrawIF.FillRectangle(dc, ForeColor, thumb);
        }

        public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            dragX = point.X;
        }

        /// <summary>The thumb follows the pointer; its manager scrolls to the new value.</summary>
        public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            Rectangle track = GetTrack(), thumb = GetThumb();
            long range = max - min - view;
            if (track.Width <= thumb.Width || range <= 0)
            {
                return;
            }
            long newValue = value + (point.X - dragX) * range / (track.Width - thumb.Width);
            newValue = Math.Max(min, Math.Min(newValue, max - view));
            if (newValue != value)
            {
                dragX = point.X;
                parent.ScrollX(newValue);
                value = newValue;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class SimpleHScrollbar : HScrollbar
    {
        public SimpleHScrollbar(GraphObj parent, int x, int y, int width, int height, int buttonSize)
            : base(parent, x, y, width, height, buttonSize)
        {
        }

        /// <summary>Mode 1 draws the thumb alone, without arrow buttons.</summary>
        public void Create(int mode)
        {
            if (mode == 1)
            {
                buttonSize = 0;
            }
        }
    }
}
