/*
 * Adds up element Bounds along the parent chain to give a view's position, either within its page
 * or on the whole screen.
 */
using TelnoZa.Contracts;
using Xamarin.Forms;

namespace TelnoZa.Services
{
    public class ViewHelper : IViewHelper
    {
        public Point GetCoordinatesOnView(View view) => GetCoordinates(view, false);

        public Point GetCoordinatesOnScreen(View view) => GetCoordinates(view, true);

        private static Point GetCoordinates(VisualElement view, bool toScreen)
        {
            double x = 0, y = 0;
            // Without toScreen the walk stops at the first Page, so the page's own offset is left
            // out. Each ancestor ScrollView subtracts its scroll offset; for example, a view at y
            // 300 inside a ScrollView scrolled by 100 ends near y 200.
            for (var element = view; element != null && (toScreen || !(element is Page)); element = element.Parent as VisualElement)
            {
                x += element.Bounds.X;
                y += element.Bounds.Y;
                if (element != view && element is ScrollView scrollView)
                {
                    x -= scrollView.ScrollX;
                    y -= scrollView.ScrollY;
                }
            }
            return new Point(x, y);
        }
    }
}
