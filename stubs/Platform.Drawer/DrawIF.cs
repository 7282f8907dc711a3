// Stand-in for the maker's framework (MelviRix.Platform.Drawer): the drawing calls that src/
// makes, done with System.Drawing on the Graphics it is handed. A null dc draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using MelviRix.Platform;
using DashStyle = MelviRix.Platform.DashStyle;
using FontStyle = MelviRix.Platform.FontStyle;

namespace MelviRix.Platform.Drawer
{
    public static class DrawIF
    {
        private static readonly ConditionalWeakTable<Graphics, Stack<GraphicsState>> states = new ConditionalWeakTable<Graphics, Stack<GraphicsState>>();
        private static readonly Dictionary<int, Font> fonts = new Dictionary<int, Font>();
        private static readonly Graphics measurer = Graphics.FromImage(new Bitmap(1, 1));

        private static Color ToColor(PColor c)
        {
            Func<int, int> clamp = v => Math.Max(0, Math.Min(255, v));
            return Color.FromArgb(clamp(c.A), clamp(c.R), clamp(c.G), clamp(c.B));
        }

        /// <summary>Font sizes are in points.</summary>
        private static Font GetFont(int fontSize)
        {
            fontSize = Math.Max(1, fontSize);
            if (!fonts.TryGetValue(fontSize, out Font font))
            {
                font = new Font(FontFamily.GenericSansSerif, fontSize, System.Drawing.FontStyle.Regular, GraphicsUnit.Point);
                fonts[fontSize] = font;
            }
            return font;
        }

        private static Pen MakePen(PColor c, int width = 1, DashStyle style = DashStyle.Solid)
        {
            Pen pen = new Pen(ToColor(c), Math.Max(1, width));
            if (style == DashStyle.Dash) pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            return pen;
        }

        private static StringFormat MakeFormat(Alignment a, bool middle)
        {
            StringFormat format = new StringFormat();
            format.Alignment = a == Alignment.Center || a == Alignment.MiddleCenter ? StringAlignment.Center
                : a == Alignment.Right ? StringAlignment.Far : StringAlignment.Near;
            format.LineAlignment = middle ? StringAlignment.Center : StringAlignment.Near;
            return format;
        }

        #region State

        public static void SaveState(object dc)
        {
            if (!(dc is Graphics g)) return;
            states.GetOrCreateValue(g).Push(g.Save());
        }

        public static void RestoreState(object dc)
        {
            if (!(dc is Graphics g)) return;
            Stack<GraphicsState> stack = states.GetOrCreateValue(g);
            if (stack.Count > 0) g.Restore(stack.Pop());
        }

        /// <summary>Narrows the drawing area to the rectangle.</summary>
        public static void Clip(object dc, Rectangle rect)
        {
            if (!(dc is Graphics g)) return;
            g.SetClip(rect, CombineMode.Intersect);
        }

        #endregion

        #region Lines

        public static void DrawLine(object dc, Point p0, Point p1, PColor c)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c)) g.DrawLine(pen, p0, p1);
        }

        public static void DrawDotLine(object dc, Point p0, Point p1, PColor c)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c))
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                g.DrawLine(pen, p0, p1);
            }
        }

        /// <summary>A line with an arrow head at p1.</summary>
        public static void DrawSingleArrowLine(object dc, Point p0, Point p1, PColor c)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c))
            {
                pen.CustomEndCap = new AdjustableArrowCap(4, 4);
                g.DrawLine(pen, p0, p1);
            }
        }

        public static void DrawArrowLine(object dc, Point p0, Point p1, PColor c, LineTypes type, LineArrow arrow)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c))
            {
                pen.CustomStartCap = new AdjustableArrowCap(4, 4);
                pen.CustomEndCap = new AdjustableArrowCap(4, 4);
                g.DrawLine(pen, p0, p1);
            }
        }

        public static void DrawLines(object dc, Point[] points, DashStyle style, PColor c)
        {
            if (!(dc is Graphics g) || points.Length < 2) return;
            using (Pen pen = MakePen(c, 1, style)) g.DrawLines(pen, points);
        }

        public static void DrawLines(object dc, Point[] points, PColor c)
        {
            DrawLines(dc, points, DashStyle.Solid, c);
        }

        /// <summary>Horizontal lines across x0..x1 at each multiple of grid between min (at y1) and max (at y0).</summary>
        public static void DrawHorizontalLines(object dc, int x0, int y0, int x1, int y1, double min, double max, double grid, DashStyle style, PColor c)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c, 1, style))
            {
                foreach (double value in GridValues(min, max, grid))
                {
                    int y = y0 + (int)DrawHelper.GetPositionFromMax(y1 - y0, min, max, value);
                    g.DrawLine(pen, x0, y, x1, y);
                }
            }
        }

        public static void DrawHorizontalLines(object dc, Rectangle r, double min, double max, double grid, DashStyle style, PColor c)
        {
            DrawHorizontalLines(dc, r.Left, r.Top, r.Right - 1, r.Bottom - 1, min, max, grid, style, c);
        }

        /// <summary>Vertical lines down y0..y1 at each multiple of grid between min (at x0) and max (at x1).</summary>
        public static void DrawVerticalLines(object dc, int x0, int y0, int x1, int y1, double min, double max, double grid, DashStyle style, PColor c)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c, 1, style))
            {
                foreach (double value in GridValues(min, max, grid))
                {
                    int x = x0 + (int)Math.Round(DrawHelper.GetPositionFromMin(x1 - x0, min, max, value));
                    g.DrawLine(pen, x, y0, x, y1);
                }
            }
        }

        public static void DrawVerticalLines(object dc, Rectangle r, double min, double max, double grid, DashStyle style, PColor c)
        {
            DrawVerticalLines(dc, r.Left, r.Top, r.Right - 1, r.Bottom - 1, min, max, grid, style, c);
        }

        /// <summary>The multiples of grid that lie between min and max, in either order.</summary>
        private static IEnumerable<double> GridValues(double min, double max, double grid)
        {
            grid = Math.Abs(grid);
            double low = Math.Min(min, max), high = Math.Max(min, max);
            if (grid == 0 || double.IsNaN(grid) || double.IsNaN(low) || double.IsNaN(high) || high == low) yield break;
            for (double k = Math.Ceiling(low / grid); k * grid <= high; k++)
            {
                yield return k * grid;
            }
        }

        #endregion

        #region Shapes

        public static void DrawRectangle(object dc, PColor c, Rectangle r, int width = 1)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c, width)) g.DrawRectangle(pen, r);
        }

        public static void FillRectangle(object dc, PColor c, Rectangle r)
        {
            if (!(dc is Graphics g)) return;
            using (Brush brush = new SolidBrush(ToColor(c))) g.FillRectangle(brush, r);
        }

        /// <summary>Fills with a checker of the two colours; reverse swaps them.</summary>
        public static void FillHalftoneRectangle(object dc, Rectangle r, PColor fore, PColor back, bool reverse)
        {
            if (!(dc is Graphics g)) return;
            using (Brush brush = new HatchBrush(HatchStyle.Percent50, ToColor(reverse ? back : fore), ToColor(reverse ? fore : back)))
            {
                g.FillRectangle(brush, r);
            }
        }

        public static void DrawEllipse(object dc, Rectangle r, PColor c, int width)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen = MakePen(c, width)) g.DrawEllipse(pen, r);
        }

        public static void FillEllipse(object dc, Rectangle r, PColor c)
        {
            if (!(dc is Graphics g)) return;
            using (Brush brush = new SolidBrush(ToColor(c))) g.FillEllipse(brush, r);
        }

        public static void DrawPolygon(object dc, PColor c, Point[] points, int width)
        {
            if (!(dc is Graphics g) || points.Length < 2) return;
            using (Pen pen = MakePen(c, width)) g.DrawPolygon(pen, points);
        }

        public static void FillPolygon(object dc, PColor c, Point[] points)
        {
            if (!(dc is Graphics g) || points.Length < 3) return;
            using (Brush brush = new SolidBrush(ToColor(c))) g.FillPolygon(brush, points);
        }

        /// <summary>A frame width pixels thick: top and left in c1, bottom and right in c2.</summary>
        public static void DrawShadowedRect(object dc, Rectangle r, int width, PColor c1, PColor c2)
        {
            if (!(dc is Graphics g)) return;
            using (Pen pen1 = MakePen(c1), pen2 = MakePen(c2))
            {
                for (int i = 0; i < width; i++, r.Inflate(-1, -1))
                {
                    g.DrawLine(pen1, r.Left, r.Top, r.Right - 1, r.Top);
                    g.DrawLine(pen1, r.Left, r.Top, r.Left, r.Bottom - 1);
                    g.DrawLine(pen2, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                    g.DrawLine(pen2, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
                }
            }
        }

        public static void FillShadowedRect(object dc, Rectangle r, int width, PColor fill, PColor c1, PColor c2)
        {
            FillRectangle(dc, fill, r);
            DrawShadowedRect(dc, r, width, c1, c2);
        }

        #endregion

        #region Text

        public static Size MeasureString(object dc, string text, int fontSize, FontStyle style = FontStyle.Regular, object extra = null)
        {
            Graphics g = dc as Graphics ?? measurer;
            return Size.Ceiling(g.MeasureString(text ?? "", GetFont(fontSize)));
        }

        /// <summary>Text whose top is at y; the alignment says whether x is its left, centre or right.</summary>
        public static void DrawText(object dc, int x, int y, int fontSize, string text, PColor c, Alignment a = Alignment.Default, object extra = null)
        {
            if (!(dc is Graphics g)) return;
            using (Brush brush = new SolidBrush(ToColor(c)))
            using (StringFormat format = MakeFormat(a, false))
            {
                g.DrawString(text, GetFont(fontSize), brush, x, y, format);
            }
        }

        /// <summary>Text whose top is at the rectangle's top, aligned across its width.</summary>
        public static void DrawText(object dc, Rectangle r, int fontSize, string text, PColor c, Alignment a, object extra = null)
        {
            if (!(dc is Graphics g)) return;
            using (Brush brush = new SolidBrush(ToColor(c)))
            using (StringFormat format = MakeFormat(a, false))
            {
                g.DrawString(text, GetFont(fontSize), brush, r, format);
            }
        }

        /// <summary>The largest size not above fontSize at which the text is no longer than length.</summary>
        private static int FitSize(object dc, string text, int fontSize, int length)
        {
            while (fontSize > 1 && MeasureString(dc, text, fontSize).Width > length) fontSize--;
            return fontSize;
        }

        /// <summary>Text fitted to the rectangle: as tall as the rectangle allows, narrowed to its width.</summary>
        public static void DrawSuitableText(object dc, Rectangle r, string text, PColor c, Alignment a, FontStyle style, object extra)
        {
            DrawMinSuitableText(dc, r, r.Height * 72 / 96, text, c, a);
        }

        /// <summary>Text at fontSize, or smaller where it would not fit the rectangle's width.</summary>
        public static void DrawMinSuitableText(object dc, Rectangle r, int fontSize, string text, PColor c, Alignment a)
        {
            if (!(dc is Graphics g)) return;
            using (Brush brush = new SolidBrush(ToColor(c)))
            using (StringFormat format = MakeFormat(a, true))
            {
                g.DrawString(text, GetFont(FitSize(dc, text, fontSize, r.Width)), brush, r, format);
            }
        }

        /// <summary>Text turned to run upwards, fitted to the rectangle's height.</summary>
        public static void DrawMinSuitableVText(object dc, Rectangle r, int fontSize, string text, PColor c, Alignment a)
        {
            if (!(dc is Graphics g)) return;
            GraphicsState state = g.Save();
            g.TranslateTransform(r.Left + r.Width / 2f, r.Top + r.Height / 2f);
            g.RotateTransform(-90);
            using (Brush brush = new SolidBrush(ToColor(c)))
            using (StringFormat format = MakeFormat(a, true))
            {
                g.DrawString(text, GetFont(FitSize(dc, text, fontSize, r.Height)), brush, new RectangleF(-r.Height / 2f, -r.Width / 2f, r.Height, r.Width), format);
            }
            g.Restore(state);
        }

        #endregion
    }
}
