// Stand-in for the maker's framework (MelviRix.Graph.Core): the base of every drawn object,
// written from the calls that src/ makes. Positions are in the parent's content coordinates;
// GetLocation gives the rectangle on the pane's images.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using MelviRix.Data.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Core
{
    public class GraphObj
    {
        public GraphObj parent;
        public List<GraphObj> children = new List<GraphObj>();
        /// <summary>The child that took the last press; moves and the release go to it.</summary>
        public GraphObj target;
        internal GraphPane pane;

        public bool isPrint;
        public double xScale = 1.0;
        public double yScale = 1.0;

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Rectangle Rect { get { return new Rectangle(X, Y, Width, Height); } }
        public bool Visible { get; set; } = true;
        public bool Enable { get; set; } = true;
        public PColor ForeColor { get; set; } = PColor.White;
        public PColor BackColor { get; set; } = PColor.Black;
        public int FontSize { get; set; } = 12;

        // Plain delegate fields: subclasses raise them and owners assign them.
        public EventHandler Activated;
        public EventHandler ContextActivated;
        public EventHandler ValueChanged;

        public GraphObj(GraphObj parent, int x, int y, int width, int height)
        {
            this.parent = parent;
            X = x; Y = y; Width = width; Height = height;
            if (parent != null)
            {
                parent.children.Add(this);
                isPrint = parent.isPrint;
                xScale = parent.xScale;
                yScale = parent.yScale;
            }
        }

        #region Tree

        public GraphObj GetParent(Type type)
        {
            for (GraphObj p = parent; p != null; p = p.parent)
            {
                if (type.IsInstanceOfType(p)) return p;
            }
            return null;
        }

        public GraphObj GetChild(Type type)
        {
            return GetChild(0, type);
        }

        /// <summary>The no-th child of the type, counting only children of that type.</summary>
        public GraphObj GetChild(int no, Type type)
        {
            foreach (GraphObj child in children)
            {
                if (type.IsInstanceOfType(child) && no-- == 0) return child;
            }
            return null;
        }

        /// <summary>This object's index among its parent's children of the type.</summary>
        public int GetChildNo(Type type)
        {
            int no = 0;
            foreach (GraphObj child in parent.children)
            {
                if (child == this) return no;
                if (type.IsInstanceOfType(child)) no++;
            }
            return -1;
        }

        public GraphPane GetPane()
        {
            GraphObj root = this;
            while (root.parent != null) root = root.parent;
            return root.pane;
        }

        #endregion

        #region Coordinates

        /// <summary>Offset that turns a point in this object's coordinates into its children's.</summary>
        public virtual Point Transformation()
        {
            return new Point(-X, -Y);
        }

        /// <summary>Where this object's coordinate origin (its parent's content origin) lies on the pane.</summary>
        public void GetOrigin(ref Point pt)
        {
            pt = Point.Empty;
            for (GraphObj p = parent; p != null; p = p.parent)
            {
                Point t = p.Transformation();
                pt.Offset(-t.X, -t.Y);
            }
        }

        public void GetLocation(ref Rectangle rect)
        {
            Point origin = Point.Empty;
            GetOrigin(ref origin);
            rect = new Rectangle(origin.X + X, origin.Y + Y, Width, Height);
        }

        public virtual void GetClipRect(out Rectangle rect)
        {
            rect = Rectangle.Empty;
            GetLocation(ref rect);
            if (parent != null)
            {
                parent.GetClipRect(out Rectangle parentRect);
                rect.Intersect(parentRect);
            }
        }

        public virtual void SetSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public virtual void SetScale(bool print, double xScale, double yScale)
        {
            isPrint = print;
            this.xScale = xScale;
            this.yScale = yScale;
            foreach (GraphObj child in children) child.SetScale(print, xScale, yScale);
        }

        public int XS(int v) { return (int)Math.Round(v * xScale); }
        public int YS(int v) { return (int)Math.Round(v * yScale); }

        public bool CheckMode(bool visible, bool enable)
        {
            return (!visible || Visible) && (!enable || Enable);
        }

        #endregion

        #region Layout and drawing

        /// <summary>Lays out this object first, then its children.</summary>
        public virtual void Arrange()
        {
            if (!Enable) return;
            ArrangePrivate();
            foreach (GraphObj child in children.ToArray()) child.Arrange();
        }

        public virtual void ArrangePrivate() { }

        public virtual void Draw(object dc)
        {
            if (!Visible) return;
            GetClipRect(out Rectangle clip);
            if (!clip.IsEmpty)
            {
                DrawIF.SaveState(dc);
                DrawIF.Clip(dc, clip);
                DrawPrivate(dc);
                // Children draw inside this object's clip, as in a window's child area.
                foreach (GraphObj child in children.ToArray()) child.Draw(dc);
                DrawIF.RestoreState(dc);
            }
        }

        public void Draw() { Draw(BackDC()); }

        public virtual void DrawPrivate(object dc) { }

        public virtual void DrawLabel(object dc) { }

        /// <summary>Paints the object's area with its background.</summary>
        public virtual void Erase(object dc)
        {
            Rectangle rect = Rectangle.Empty;
            GetLocation(ref rect);
            DrawIF.FillRectangle(dc, GetBackground(), rect);
        }

        public virtual PColor GetBackground() { return BackColor; }

        public object DC() { return GetPane()?.front; }
        public object BackDC() { return GetPane()?.back; }

        /// <summary>Copies the object's clip area from the back image to the front image.</summary>
        public virtual void Flush(object dc, object backDC)
        {
            GetClipRect(out Rectangle rect);
            Flush(rect);
        }

        public void Flush() { Flush(DC(), BackDC()); }

        public void Flush(Rectangle rect) { GetPane()?.Flush(rect); }

        public void Clip(object dc)
        {
            GetClipRect(out Rectangle rect);
            DrawIF.Clip(dc, rect);
        }

        public void Clip(object dc, Rectangle rect) { DrawIF.Clip(dc, rect); }

        #endregion

        #region Input

        public virtual bool IsSelected(Point point, bool visible, bool enable)
        {
            return CheckMode(visible, enable) && Rect.Contains(point);
        }

        /// <summary>The topmost child under the point, which is given in this object's coordinates.</summary>
        public virtual GraphObj GetSelectedChild(Point point, bool visible, bool enable)
        {
            point.Offset(Transformation());
            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i].IsSelected(point, visible, enable)) return children[i];
            }
            return null;
        }

        private Point ToChild(Point point)
        {
            point.Offset(Transformation());
            return point;
        }

        public virtual void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
        {
            target = GetSelectedChild(point, true, true);
            target?.MouseDown(button, ToChild(point), gesture);
        }

        public virtual void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
        {
            target?.MouseMove(button, ToChild(point), gesture);
        }

        /// <summary>A move with no button pressed goes to the child under the point.</summary>
        public virtual void MouseMove(Point point, Gesture gesture = null)
        {
            GetSelectedChild(point, true, true)?.MouseMove(ToChild(point), gesture);
        }

        public virtual void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
        {
            GraphObj last = target;
            target = null;
            last?.MouseUp(button, ToChild(point), gesture);
        }

        public virtual void MouseDoubleClick(MouseButtons button, Point point)
        {
            GetSelectedChild(point, true, true)?.MouseDoubleClick(button, ToChild(point));
        }

        public void SetTimer(TimerType type, int interval) { GetPane()?.SetTimer(this, type, interval); }

        public void KillTimer(TimerType type) { GetPane()?.KillTimer(this, type); }

        public virtual void OnTimer(TimerType type) { }

        #endregion

        #region Values and labels (overridden by axes, trips and marks)

        public virtual void ScrollX(long vx) { }
        public virtual void SetValue(double value) { }
        public virtual void SetFormat(DigitFormat format) { }
        public virtual void SetFormat(string format) { }
        public virtual void SetLabel(string label) { }
        public virtual void SetUnit(string unit) { }
        public virtual string GetLabel() { return ""; }
        public virtual string GetDisplayLabel() { return ""; }

        public static void ChangeDecimalPoint(ref string s) { DrawHelper.ChangeDecimalPoint(ref s); }

        /// <summary>Drops the leading zeros of an exponent: "1.50E+003" becomes "1.50E+3".</summary>
        public static void ShortenExponentString(ref string s) { s = Regex.Replace(s, @"E([+-])0+(?=\d)", "E$1"); }

        public static string MakeFFormatStr(int deciPos) { return "F" + Math.Max(0, deciPos); }

        public static string MakeEFormatStr(int deciPos) { return "E" + Math.Max(0, deciPos); }

        #endregion
    }
}
