// Stand-in for ZXing.Net.Mobile.Forms: ZXingBarcodeImageView encodes its value with ZXing.Net into a BitMatrix (nothing is drawn).
using System;
using ZXing.Common;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = Create(nameof(BarcodeFormat), typeof(BarcodeFormat), BarcodeFormat.QR_CODE);
        public static readonly BindableProperty BarcodeValueProperty = Create(nameof(BarcodeValue), typeof(string), string.Empty);
        public static readonly BindableProperty BarcodeOptionsProperty = Create(nameof(BarcodeOptions), typeof(EncodingOptions), null);

        static BindableProperty Create(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(ZXingBarcodeImageView), defaultValue, propertyChanged: (b, o, n) => ((ZXingBarcodeImageView)b).Regenerate());

        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }
        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        // The code made from BarcodeValue in BarcodeFormat (null while there is no value or it cannot be encoded).
        public BitMatrix BarcodeMatrix { get; private set; }

        // Why the value could not be encoded (null when it was).
        public Exception EncodingError { get; private set; }

        /// <summary>
        /// Encodes in the view itself, each time any of the three properties changes, so
        /// BarcodeMatrix always follows the latest values; in ZXing.Net.Mobile.Forms the view holds
        /// no encoding of its own and its platform renderer encodes the value and draws the image.
        /// </summary>
        void Regenerate()
        {
            BarcodeMatrix = null;
            EncodingError = null;
            if (!string.IsNullOrEmpty(BarcodeValue))
            {
                var options = BarcodeOptions ?? new EncodingOptions();
                try
                {
                    BarcodeMatrix = new MultiFormatWriter().encode(BarcodeValue, BarcodeFormat, Math.Max(options.Width, 0), Math.Max(options.Height, 0), options.Hints);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is WriterException || ex is InvalidOperationException)
                {
                    EncodingError = ex;
                }
            }
            OnPropertyChanged(nameof(BarcodeMatrix));
        }
    }
}
