/*
 * Button that shows DisabledText while disabled and restores its last other text when re-enabled,
 * driven by property-change notifications.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class DisableableButton_test : Button
    {
        public static readonly BindableProperty DisabledTextProperty =
            BindableProperty.Create(nameof(DisabledText), typeof(string), typeof(Button), "",
                                    BindingMode.OneWay);

        public string DisabledText
        {
            get => (string) GetValue(DisabledTextProperty);
            set => SetValue(DisabledTextProperty, value);
        }

        /// <summary>
        /// Last text seen that differed from DisabledText; it is written back on enable.
        /// </summary>
        string _text = "";

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsEnabled))
            {
                OnStateChanged();
                return;
            }

            if (propertyName == nameof(Text))
            {
                OnTextChanged();
                return;
            }

            if (propertyName == nameof(DisabledText))
            {
                OnDisabledTextChanged();
            }
        }

        protected virtual void OnDisabledTextChanged()
        {
            UpdateText();
        }

        protected virtual void OnStateChanged()
        {
            UpdateText();
        }

        private void UpdateText()
        {
            // Setting Text here raises the Text change again, but OnTextChanged only caches values
            // other than DisabledText. Example: with Text "Buy" and DisabledText "Wait", disabling
            // shows "Wait" while _text stays "Buy", and enabling writes "Buy" back.
            if (IsEnabled)
            {
                Text = _text;
            }
            else
            {
                Text = DisabledText;
            }
        }

        protected virtual void OnTextChanged()
        {
            // A real text equal to DisabledText is never cached, so it is not restored after
            // re-enabling.
            if (Text != DisabledText)
            {
                _text = Text;
            }
        }
    }
}
