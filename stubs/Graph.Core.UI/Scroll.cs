// Stand-in for the maker's framework (MelviRix.Graph.Core.UI): a group whose content is larger
// than its area and is shown from a view point, written from the calls that src/ makes.
using System;
using System.Drawing;
using MelviRix.Graph.Core;

namespace MelviRix.Graph.Core.UI
{
    public class Scroll : GraphGroup
    {
        /// <summary>The content position shown at the area's top left.</summary>
        public long viewPointX;
        public long viewPointY;
        /// <summary>The size of the whole content.</summary>
        public long vsizeX;
        public long vsizeY;

        public Scroll(GraphObj parent)
            : base(parent, 0, 0, 0, 0)
        {
        }

        /// <summary>Children sit in content coordinates, shifted by the view point.</summary>
        public override Point Transformation()
        {
            return new Point((int)(viewPointX - X), (int)(viewPointY - Y));
        }

        public virtual void SetVSize()
        {
        }

        public void SetVSize(int width, int height)
        {
            vsizeX = width;
            vsizeY = height;
        }

        /// <summary>Moves the view, kept inside the content.</summary>
        public void SetVPosition(long x, long y)
        {
            viewPointX = Math.Max(0, Math.Min(x, vsizeX - Width));
            viewPointY = Math.Max(0, Math.Min(y, vsizeY - Height));
        }

        public override void ScrollX(long vx)
        {
            SetVPosition(vx, viewPointY);
        }

        /// <summary>Turns a position in the area into a content position.</summary>
        public void RtoV(int rx, int ry, out long vx, out long vy)
        {
            vx = rx + viewPointX;
            vy = ry + viewPointY;
        }

        public void CopyBackDC(int x, int y, Rectangle src)
        {
            GetPane()?.CopyBack(x, y, src);
        }
    }
}
