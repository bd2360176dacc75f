// Stand-in for Xamarin.Forms: View, the base of every control.
namespace Xamarin.Forms
{
    public class View
    {
    }
}
