// Stand-in for the maker's framework (MelviRix.Graph.Core): a container object, written from
// the calls that src/ makes.
using System;
using System.Drawing;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Core
{
    /// <summary>How a group paints its own area before its children; None leaves it unpainted.</summary>
    public enum FillMode
    {
        Solid,
        ALTERNATING,
        None,
        MapRatio,
        Alpha,
    }

    public class GraphGroup : GraphObj
    {
        public int borderWidth;
        protected FillMode fillMode;

        public GraphGroup(GraphObj parent, int x, int y, int width, int height, int borderWidth = 1, FillMode fillMode = FillMode.Solid)
            : base(parent, x, y, width, height)
        {
            this.borderWidth = borderWidth;
            this.fillMode = fillMode;
        }

        public override void DrawPrivate(object dc)
        {
            if (fillMode != FillMode.None)
            {
                Rectangle rect = Rectangle.Empty;
                GetLocation(ref rect);
                DrawIF.FillRectangle(dc, BackColor, rect);
            }
        }

        public virtual void RemoveGraph(GraphObj child)
        {
            if (children.Remove(child))
            {
                child.parent = null;
                if (target == child) target = null;
            }
        }

        public void SetBorderWidth(int width)
        {
            borderWidth = width;
        }

        public int GetChildNum()
        {
            return children.Count;
        }

        public int GetChildNum(Type type)
        {
            return children.FindAll(type.IsInstanceOfType).Count;
        }

        public int GetVisbileChildNum(Type type)
        {
            return children.FindAll(c => c.Visible && type.IsInstanceOfType(c)).Count;
        }

        public void GetShadeColor(PColor color, out PColor inColor, out PColor outColor)
        {
            DrawHelper.GetShadeColor(color, out inColor, out outColor);
        }
    }
}
