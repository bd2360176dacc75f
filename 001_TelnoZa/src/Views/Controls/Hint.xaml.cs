/*
 * A hint overlay fades in whenever Message becomes non-blank and fades out after a delay. Setting
 * Message calls ShowMessage, which fades in over 200 ms and arms a one-shot timer for 200 ms plus
 * Duration. When the timer fires, Message is cleared on the main thread. That change runs the
 * property callback again, which calls HideMessage to fade out and disarm the timer.
 * HideHintCommand hides the hint straight away.
 */
using System.Threading;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hint : Grid
    {
        public static readonly BindableProperty DurationProperty = BindableProperty
            .Create(nameof(Duration), typeof(uint), typeof(Hint), 1000u, BindingMode.OneWay);
        /// <summary>
        /// TwoWay, so when the timer clears Message, the null is also written back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(Hint), default(string), BindingMode.TwoWay, propertyChanged: OnMessagePropertyChanged);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Hint), Color.White, BindingMode.OneWay);

        private readonly Timer _timer;
        public uint Duration
        {
            get { return (uint)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public string Message
        {
            get { return GetValue(MessageProperty)?.ToString(); }
            set { SetValue(MessageProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public ICommand HideHintCommand { get; }

        private uint _fadeDuration = 200;

        public Hint()
        {
            InitializeComponent();
            HideHintCommand = new Command(HideMessage);
            // Created with an infinite due time, so the timer stays inactive until ShowMessage
            // arms it.
            _timer = new Timer(HideCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void ShowMessage()
        {
            this.FadeTo(1, _fadeDuration);
            // With the default Duration of 1000, the hint hides 1200 ms after it starts to show.
            _timer.Change(_fadeDuration + Duration, Timeout.Infinite);
        }

        private void HideMessage()
        {
            this.FadeTo(0, _fadeDuration);
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private static void OnMessagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Hint hint)) return;
            if (string.IsNullOrWhiteSpace(newValue?.ToString()))
            {
                hint.HideMessage();
                return;
            }

            hint.ShowMessage();
        }

        private void HideCallback(object state)
        {
            // The timer callback runs off the UI thread, so setting the bindable property, which
            // starts the fade-out, is moved to the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Message = null;
            });
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }   
}
