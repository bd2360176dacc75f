/*
 * Gives views a bindable object property and a hook that runs when it changes. The static callback
 * registered with the property checks that the owner is a BaseContentView and passes the old and
 * new values to a virtual method. That method is empty until a subclass overrides it.
 */
using Xamarin.Forms;

namespace TelnoZa.Views
{
    public class BaseContentView : View
    {
        /// <summary>
        /// Defaults to null and binds one-way; a change to the stored value runs
        /// OnParrentBindingContextChanged.
        /// </summary>
        public static readonly BindableProperty ParrentBindingContextProperty = BindableProperty.Create(nameof(ParrentBindingContext), typeof(object), typeof(BaseContentView), null, BindingMode.OneWay, propertyChanged: OnParrentBindingContextChanged);
        public object ParrentBindingContext
        {
            get
            {
                return GetValue(ParrentBindingContextProperty);
            }
            set
            {
                SetValue(ParrentBindingContextProperty, value);
            }
        }

        /// <summary>
        /// No-op by default; subclasses override it to react to the new value.
        /// </summary>
        protected virtual void OnParrentChanged(object oldValue, object newValue)
        {

        }

        static void OnParrentBindingContextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback is static, so this cast reaches the instance whose value changed.
            if(bindable is BaseContentView view)
            {
                view.OnParrentChanged(oldValue, newValue);
            }
        }
    }
}
