/*
 * Sets a cached image's height so the loaded picture keeps its aspect ratio at the view's current
 * width.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SizeTablesPage
    {
        /// <summary>
        /// -1 means no height computed yet; only the first successful load resizes.
        /// </summary>
        double imageHeight = -1;

        public SizeTablesPage()
        {
            InitializeComponent();
        }

        private void CachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            var imageView = sender as FFImageLoading.Forms.CachedImage;
            // Detaches itself so this view handles at most one success event.
            imageView.Success -= CachedImage_Success;

            if (imageHeight == -1)
            {
                var imageInformation = e.ImageInformation;
                // The double cast avoids integer division; an 800x400 image gives ratio 2, so a
                // 300-wide view gets height 150.
                var ratio = (double)imageInformation.CurrentWidth / imageInformation.CurrentHeight;
                imageHeight = imageView.Width / ratio;

                // Applies the height on the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    imageView.HeightRequest = imageHeight;
                });
            }
        }
    }
}
