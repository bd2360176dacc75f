// Stand-in for Xamarin.CommunityToolkit: TouchEffect's attached commands; the device taps a view through TouchEffect.SendTapped.
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public class TouchCompletedEventArgs : EventArgs
    {
        public TouchCompletedEventArgs(object parameter) => Parameter = parameter;

        public object Parameter { get; }
    }

    public class TouchEffect : RoutingEffect
    {
        public TouchEffect() : base("Xamarin.CommunityToolkit.TouchEffect") { }

        /// <summary>
        /// Only IsAvailable, Command and CommandParameter are defined here; the toolkit's other
        /// attached properties for touch, such as long-press commands, visual states and
        /// animations, do not exist in this stub.
        /// </summary>
        public static readonly BindableProperty IsAvailableProperty = Attached("IsAvailable", typeof(bool), true);
        public static readonly BindableProperty CommandProperty = Attached("Command", typeof(ICommand), null);
        public static readonly BindableProperty CommandParameterProperty = Attached("CommandParameter", typeof(object), null);

        static BindableProperty Attached(string name, Type type, object defaultValue) =>
            BindableProperty.CreateAttached(name, type, typeof(TouchEffect), defaultValue, propertyChanged: (b, o, n) => Attach(b));

        public static bool GetIsAvailable(BindableObject bindable) => (bool)bindable.GetValue(IsAvailableProperty);
        public static void SetIsAvailable(BindableObject bindable, bool value) => bindable.SetValue(IsAvailableProperty, value);
        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);
        public static void SetCommand(BindableObject bindable, ICommand value) => bindable.SetValue(CommandProperty, value);
        public static object GetCommandParameter(BindableObject bindable) => bindable.GetValue(CommandParameterProperty);
        public static void SetCommandParameter(BindableObject bindable, object value) => bindable.SetValue(CommandParameterProperty, value);

        public event EventHandler<TouchCompletedEventArgs> Completed;

        // As in the toolkit, setting one of the attached properties puts a TouchEffect on the element.
        static void Attach(BindableObject bindable)
        {
            if (bindable is Element element && !element.Effects.OfType<TouchEffect>().Any())
                element.Effects.Add(new TouchEffect());
        }

        static TouchEffect Of(BindableObject bindable) => (bindable as Element)?.Effects.OfType<TouchEffect>().FirstOrDefault();

        // Whether the device can tap this element through the effect.
        public static bool IsTouchable(BindableObject bindable) => Of(bindable) != null && GetCommand(bindable) != null;

        // The device's tap: runs Command with CommandParameter (when it can execute) and raises Completed; false when nothing ran.
        public static bool SendTapped(BindableObject bindable)
        {
            var effect = Of(bindable);
            if (effect == null || !GetIsAvailable(bindable) || (bindable is VisualElement visual && !visual.IsEnabled)) return false;
            var command = GetCommand(bindable);
            var parameter = GetCommandParameter(bindable);
            var ran = command?.CanExecute(parameter) == true;
            if (ran) command.Execute(parameter);
            effect.Completed?.Invoke(bindable, new TouchCompletedEventArgs(parameter));
            return ran;
        }
    }
}
