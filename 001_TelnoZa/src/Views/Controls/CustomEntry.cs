/*
 * Entry that runs a bound command with its text on completion and mirrors a two-way IsFocus
 * property onto the control's focus.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty CompletedCommandProperty = BindableProperty.Create("CompletedCommand", typeof(ICommand), typeof(CustomEntry));
        public ICommand CompletedCommand { get { return (ICommand)GetValue(CompletedCommandProperty); } set { SetValue(CompletedCommandProperty, value); } }

        public static readonly BindableProperty IsFocusProperty = BindableProperty.Create("IsFocus", typeof(bool), typeof(CustomEntry), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnFocusChanged);
        public bool IsFocus { get { return (bool)GetValue(IsFocusProperty); } set { SetValue(IsFocusProperty, value); } }

        public CustomEntry()
        {
            Completed += OnCompletedCommand;
        }

        /// <summary>
        /// The command receives the text before it is cleared; after a one-second wait the entry is
        /// emptied. With no command bound, nothing happens and the text stays.
        /// </summary>
        private async void OnCompletedCommand(object sender, EventArgs e)
        {
            if (CompletedCommand == null)
            {
                return;
            }

            CompletedCommand.Execute(Text);

            await Task.Delay(1000);
            Text = "";
        }

        /// <summary>
        /// Setting IsFocus to true calls Focus and setting it to false calls Unfocus; the handler
        /// runs only when the value changes.
        /// </summary>
        private static void OnFocusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is CustomEntry view))
            {
                return;
            }

            if (view.IsFocus)
            {
                view.Focus();
            }
            else
            {
                view.Unfocus();
            }
        }
    }
}
