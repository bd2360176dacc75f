/*
 * A content view that exposes an image source, a discount flag and discount text as two-way
 * bindable properties, and passes on the load success and error events of a cached image in its
 * markup as its own events. On iOS, a change to the requested height also moves the marker label
 * and resizes the root element.
 */
using System;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VariantImageView : ContentView
    {
        /// <summary>
        /// Two-way default binding lets values set inside the view flow back to the bound source.
        /// </summary>
        public static BindableProperty ImageSourceProperty =
             BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(VariantImageView), null, BindingMode.TwoWay);

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public static BindableProperty HasDiscountProperty =
             BindableProperty.Create(nameof(HasDiscount), typeof(bool), typeof(VariantImageView), false, BindingMode.TwoWay);

        public bool HasDiscount
        {
            get => (bool)GetValue(HasDiscountProperty);
            set => SetValue(HasDiscountProperty, value);
        }

        public static BindableProperty DiscountProperty =
            BindableProperty.Create(nameof(Discount), typeof(string), typeof(VariantImageView), "", BindingMode.TwoWay);

        public string Discount
        {
            get => (string)GetValue(DiscountProperty);
            set => SetValue(DiscountProperty, value);
        }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        private readonly string imageId = Guid.NewGuid().ToString();

        public VariantImageView()
        {
            InitializeComponent();
        }

        private void CachedImage_Success(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            // Re-raised with this view as sender; with no subscribers the call does nothing.
            Success?.Invoke(this, e);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(HeightRequest) && Device.RuntimePlatform == Device.iOS)
            {
                // Reads root's current height before resizing it, so the label shifts by half the
                // old gap: root 200 high, request 120, label moves down 40.
                markerLabel.TranslationY = (root.Height - HeightRequest) / 2;
                root.HeightRequest = HeightRequest;
            }
        }

        private void CachedImage_Error(object sender, CachedImageEvents.ErrorEventArgs e)
        {
            // Same pass-through as success, with this view as sender.
            Error?.Invoke(this, e);
        }
    }
}
