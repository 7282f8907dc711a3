// Stand-in for the maker's framework (MelviRix.Graph.Core.UI): a group that shows one Scroll with
// a horizontal scrollbar under it, written from the calls that src/ makes.
using MelviRix.Graph.Core;

namespace MelviRix.Graph.Core.UI
{
    public class ScrollManager : GraphGroup
    {
        /// <summary>The height the scrollbar gets in the layout.</summary>
        protected int buttonSize;

        public Scroll scroll { get { return GetChild(typeof(Scroll)) as Scroll; } }
        public HScrollbar hScrollbar { get { return GetChild(typeof(HScrollbar)) as HScrollbar; } }

        public ScrollManager(GraphObj parent, int x, int y, int width, int height, int borderWidth, int buttonSize, FillMode fillMode = FillMode.Solid)
            : base(parent, x, y, width, height, borderWidth, fillMode)
        {
            this.buttonSize = buttonSize;
            new HScrollbar(this, 0, 0, 0, 0, buttonSize);
        }

        /// <summary>The scrollbar runs along the bottom and the scroll fills the rest.</summary>
        public override void ArrangePrivate()
        {
            int barHeight = 0;
            if (hScrollbar != null)
            {
                barHeight = buttonSize;
                hScrollbar.X = 0;
                hScrollbar.Y = Height - barHeight;
                hScrollbar.Width = Width;
                hScrollbar.Height = barHeight;
            }
            if (scroll != null)
            {
                scroll.X = 0;
                scroll.Y = 0;
                scroll.SetSize(Width, Height - barHeight);
            }
        }

        /// <summary>Lays out the group and its children, then sets the scrollbar from the scroll's new content size.</summary>
        public override void Arrange()
        {
            base.Arrange();
            SetupScroll();
        }

        /// <summary>Gives the scrollbar the scroll's content width, view width and position.</summary>
        public void SetupScroll()
        {
            if (scroll != null && hScrollbar != null)
            {
                hScrollbar.min = 0;
                hScrollbar.max = scroll.vsizeX;
                hScrollbar.view = scroll.Width;
                hScrollbar.SetValue(scroll.viewPointX);
            }
        }

        public void GetRSize(out long width, out long height)
        {
            width = scroll.Width;
            height = scroll.Height;
        }

        public void GetVPosition(out long x, out long y)
        {
            x = scroll.viewPointX;
            y = scroll.viewPointY;
        }

        public void SetVPosition(int x, int y)
        {
            scroll.SetVPosition(x, y);
            SetupScroll();
        }

        public bool IsValid(Scroll s)
        {
            return s != null && s.Visible;
        }

        /// <summary>Draws the whole group again and shows it.</summary>
        public void Display()
        {
            Draw(BackDC());
            Flush();
        }

        public void SetButtonSize(int size)
        {
            buttonSize = size;
        }

        public override void ScrollX(long vx)
        {
            scroll.ScrollX(vx);
            SetupScroll();
            Display();
        }
    }
}
