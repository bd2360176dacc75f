/*
 * Contract giving a Xamarin.Forms view's coordinates, on a view or on the screen.
 */
using Xamarin.Forms;

namespace TelnoZa.Contracts
{
    public interface IViewHelper
    {
        Point GetCoordinatesOnView(View view);
        Point GetCoordinatesOnScreen(View view);
    }
}
