using Xamarin.Forms;

namespace TelnoZa.Effects
{
    public enum TouchActionType { Entered, Pressed, Moved, Released, Exited, Cancelled }
}
