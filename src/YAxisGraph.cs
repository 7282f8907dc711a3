/*
 * Scrollable, alpha-filled holder for the Y axes. It paints a shaded background only when not
 * printing. Wave location, scroll-to-axis and width queries are passed on to its YAxisScreen
 * child; ScrollToYAxis and the width queries assume that child exists. The minimum width is a
 * fixed 70.
 */
using System.Drawing;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Channel.Math;

namespace MelviRix.Graph.Trend
{
    public class YAxisGraph : ScrollManager
    {
        #region Constructor

        public YAxisGraph(GraphObj parent, int x = 0, int y = 0, int width = 0, int height = 0, int borderWidth = 1, int buttonSize = 16)
            : base(parent, x, y, width, height, borderWidth, buttonSize, FillMode.Alpha)
        {

        }
        #endregion

        #region Paint related

        public override void DrawPrivate(object dc)
        {
            Rectangle rect = Rectangle.Empty;

            GetLocation(ref rect);
            var color = GetBackground();
            PColor cbLeft, cbRight;

            GetShadeColor(color, out cbLeft, out cbRight);

            if (!isPrint)
            {
                //Fill graph background

                DrawIF.FillShadowedRect(dc, rect, borderWidth, color, cbLeft, cbRight);
            }
        }
        #endregion

        #region Y Axis Zone

        public void SetWaveLocation(int startY, int height)
        {
            YAxisScreen sc = GetChild(typeof(YAxisScreen)) as YAxisScreen;
            // Skipped quietly when no YAxisScreen child exists.
            if (sc != null)
                sc.SetWaveLocation(startY, height);
        }
        #endregion

        #region Scroll

        /// <summary>
        /// Scrolls so the chosen axis starts 5 pixels in from the left; an unknown number gives no
        /// axis and no scroll.
        /// </summary>
        public void ScrollToYAxis(int no)
        {
            var screen = GetChild(typeof(YAxisScreen)) as YAxisScreen;
            var axis = screen.GetYAxis(no);
            if (axis != null)
                SetVPosition(axis.X - 5, 0);
        }
        #endregion

        #region Calculation

        public int GetActiveAxisWidth()
        {
            var screen = GetChild(typeof(YAxisScreen)) as YAxisScreen;

            return screen.GetActiveAxisWidth();

        }

        public int GetMaxWidth()
        {
            var axisScreen = GetChild(typeof(YAxisScreen)) as YAxisScreen;

            // The child screen's virtual width, truncated to int.
            return (int)axisScreen.vsizeX;
        }

        public int GetMinWidth()
        {
            return 70;
        }
        #endregion
    }
}
