// Stand-in for the host window of the maker's framework (MelviRix.Graph.Core): it owns the front
// and back images, holds the root object, passes input and timer ticks on to it and saves the
// front image as PNG. Written from the calls that src/ makes plus the host's part.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using MelviRix.Platform;

namespace MelviRix.Graph.Core
{
    public class GraphPane
    {
        private class Timer
        {
            public GraphObj owner;
            public TimerType type;
            public int interval;
            public int elapsed;
        }

        private readonly Bitmap frontImage;
        private readonly Bitmap backImage;
        internal readonly Graphics front;
        internal readonly Graphics back;
        private readonly List<Timer> timers = new List<Timer>();

        public GraphObj Root { get; private set; }

        /// <summary>The last cursor shape an object asked for.</summary>
        public CursorType Cursor { get; private set; }

        public GraphPane(int width, int height, GraphObj root)
        {
            frontImage = new Bitmap(width, height);
            backImage = new Bitmap(width, height);
            front = Graphics.FromImage(frontImage);
            back = Graphics.FromImage(backImage);
            Root = root;
            root.pane = this;
            root.X = 0;
            root.Y = 0;
            root.Width = width;
            root.Height = height;
        }

        /// <summary>Lays the root out, draws it on the back image and shows it on the front.</summary>
        public void Display()
        {
            Root.Arrange();
            Root.Draw(back);
            Flush(new Rectangle(0, 0, frontImage.Width, frontImage.Height));
        }

        public void SaveImage(string path)
        {
            frontImage.Save(path, ImageFormat.Png);
        }

        public Color GetPixel(int x, int y)
        {
            return frontImage.GetPixel(x, y);
        }

        public void SetCursor(CursorType type)
        {
            Cursor = type;
        }

        internal void Flush(Rectangle rect)
        {
            front.CompositingMode = CompositingMode.SourceCopy;
            front.DrawImage(backImage, rect, rect, GraphicsUnit.Pixel);
            front.CompositingMode = CompositingMode.SourceOver;
        }

        /// <summary>Copies a part of the back image to another place on it.</summary>
        internal void CopyBack(int x, int y, Rectangle src)
        {
            src.Intersect(new Rectangle(Point.Empty, backImage.Size));
            if (src.Width <= 0 || src.Height <= 0) return;
            using (Bitmap part = backImage.Clone(src, backImage.PixelFormat))
            {
                back.CompositingMode = CompositingMode.SourceCopy;
                back.DrawImage(part, x, y, src.Width, src.Height);
                back.CompositingMode = CompositingMode.SourceOver;
            }
        }

        #region Input, as the host delivers it (points in pane pixels)

        public void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            Root.MouseDown(button, point, gesture);
        }

        public void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            Root.MouseMove(button, point, gesture);
        }

        /// <summary>A move with no button pressed, such as a hover or a wheel-like pinch.</summary>
        public void MouseMove(Point point, Gesture gesture = null)
        {
            Root.MouseMove(point, gesture);
        }

        public void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
        {
            Root.MouseUp(button, point, gesture);
        }

        public void MouseDoubleClick(MouseButtons button, Point point)
        {
            Root.MouseDoubleClick(button, point);
        }

        #endregion

        #region Timers

        internal void SetTimer(GraphObj owner, TimerType type, int interval)
        {
            Timer timer = timers.Find(t => t.owner == owner && t.type == type);
            if (timer == null)
            {
                timer = new Timer { owner = owner, type = type };
                timers.Add(timer);
            }
            timer.interval = interval;
        }

        internal void KillTimer(GraphObj owner, TimerType type)
        {
            timers.RemoveAll(t => t.owner == owner && t.type == type);
        }

        /// <summary>Lets the given time pass: each timer calls its owner's OnTimer once per interval elapsed.</summary>
        public void Tick(int milliseconds)
        {
            foreach (Timer timer in timers.ToArray())
            {
                timer.elapsed += milliseconds;
                while (timer.elapsed >= timer.interval && timers.Contains(timer))
                {
                    timer.elapsed -= timer.interval;
                    timer.owner.OnTimer(timer.type);
                }
            }
        }

        #endregion
    }
}
