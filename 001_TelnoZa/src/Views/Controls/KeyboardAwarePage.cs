using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelnoZa.Views.Controls
{
    /// <summary>
    /// Passes keyboard height changes both to event subscribers and to an overridable hook.
    /// HideKeyboardOnTouch is only stored in this class.
    /// </summary>
    public class KeyboardAwarePage : ExtendedContentPage
    {
        public static readonly BindableProperty HideKeyboardOnTouchProperty = BindableProperty.Create(nameof(HideKeyboardOnTouch), typeof(bool), typeof(KeyboardAwarePage), null, BindingMode.OneWay);

        public bool HideKeyboardOnTouch
        {
            get { return (bool)GetValue(HideKeyboardOnTouchProperty); }
            set { SetValue(HideKeyboardOnTouchProperty, value); }
        }

        public event EventHandler<EventArg<double>> KeyboardHeightChanged;

        /// <summary>
        /// The event is raised first and the virtual hook runs second. Only the hook receives the
        /// length argument.
        /// </summary>
        public void SendKeyboardHeightChanged(double keyboardHeight, uint length)
        {
            KeyboardHeightChanged?.Invoke(this, new EventArg<double>(keyboardHeight));
            OnKeyboardHeightChanged(keyboardHeight, length);
        }

        public virtual void OnKeyboardHeightChanged(double keyboardHeight, uint length) { }
    }
}
