/*
 * Frame subclass that adds no members; its constructor is empty.
 */
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {

        }
    }
}
