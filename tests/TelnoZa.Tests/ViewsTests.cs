/*
 * Checks views and view models in the running app. Every registered page and popup must resolve
 * with a view model, the value converters must give the expected results, an SVG image must paint
 * from an address or a stream, and navigation parameters must fill the AutoInitialize properties.
 * UI work runs on the app's main thread through phone.Main.Invoke. Nested subclasses expose what a
 * paint left on the canvas and a view model with one required and one optional parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TelnoZa.Converters;
using TelnoZa.Models;
using TelnoZa.Utils;
using TelnoZa.ViewModels;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>The views and view models the app is made of, loaded as navigation loads them.</summary>
    public class ViewsTests
    {
        [Fact]
        public void Every_page_and_popup_navigation_can_open_loads_with_its_view_model()
        {
            using var phone = StartTests.StartPhone();
            var failures = phone.Main.Invoke(() =>
            {
                // The variant popups open where the cart or wishlist item was tapped: the page puts that place in the resources first.
                foreach (var key in new[] { "ColorPopupTop", "SizePopupTop", "QuantityPopupTop" }) Application.Current.Resources[key] = 100d;
                var problems = new List<string>();
                foreach (var name in PageNavigationRegistry.Names.ToList())
                {
                    try
                    {
                        // Each page is resolved by its registered name. When a page comes without
                        // a view model, autowiring is tried, and only NavigationPage may stay
                        // without one. A failure records the innermost message, so every name is
                        // still tried.
                        var page = (Page)PrismApplicationBase.Current.Container.Resolve(typeof(object), name);
                        if (page.BindingContext == null) ViewModelLocator.SetAutowireViewModel(page, true);
                        if (page.BindingContext == null && name != nameof(NavigationPage))
                            problems.Add($"{name}: no view model");
                    }
                    catch (Exception e)
                    {
                        problems.Add($"{name}: {e.GetBaseException().Message}");
                    }
                }
                return problems;
            });

            // The count check keeps an empty registry from passing with no failures.
            Assert.True(PageNavigationRegistry.Names.Count() > 60);
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }

        [Theory]
        [InlineData(5.5, "0", true)]
        [InlineData(0, "0", false)]
        [InlineData(-1, null, false)]
        public void Greater_than_compares_with_the_parameter(double value, string parameter, bool expected)
        {
            // The value is passed as decimal: 5.5 is above 0, 0 is not, and -1 with a null
            // parameter gives false.
            Assert.Equal(expected, new GreaterThanConverter().Convert((decimal)value, typeof(bool), parameter, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Status_and_bool_converters_follow_the_list_state()
        {
            var equal = new EqualToConverter();
            // EqualTo compares the value with the parameter, while AnyTrue and AllTrue combine an
            // array of bools.
            Assert.Equal(true, equal.Convert(ProductsLoadStatus.Loading, typeof(bool), ProductsLoadStatus.Loading, CultureInfo.InvariantCulture));
            Assert.Equal(false, equal.Convert(ProductsLoadStatus.Failure, typeof(bool), ProductsLoadStatus.Loading, CultureInfo.InvariantCulture));
            Assert.Equal(true, new AnyTrueConverter().Convert(new object[] { false, true }, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, new AllTrueConverter().Convert(new object[] { true, false }, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, new InvertBoolConverter().Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        // What the image's paint left on the canvas when the paint returned.
        sealed class PaintedSvgImage : SkiaSvgImage
        {
            public SKBitmap Painted { get; private set; }

            protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
            {
                base.OnPaintSurface(e);
                // The snapshot is taken after the base paint returns, so it holds what that paint
                // drew.
                Painted = SKBitmap.FromImage(e.Surface.Snapshot());
            }
        }

        [Fact]
        public void An_svg_from_an_address_or_a_stream_is_drawn_within_its_paint()
        {
            using var phone = StartTests.StartPhone();
            // The SVG is fetched once from the TELNOZA_API_URL address to feed the stream source.
            // That source delivers it after a 100 ms delay, so drawing must wait for an
            // asynchronous load.
            var address = new Uri(Environment.GetEnvironmentVariable("TELNOZA_API_URL") + "/media/cashback/coins.svg");
            var svg = new HttpClient().GetByteArrayAsync(address).Result;
            var sources = new ImageSource[]
            {
                new UriImageSource { Uri = address },
                new StreamImageSource { Stream = async _ => { await Task.Delay(100); return new MemoryStream(svg); } }
            };

            foreach (var source in sources)
            {
                var image = phone.Main.Invoke(() => new PaintedSvgImage { WidthRequest = 48, HeightRequest = 48, Source = source });
                // Waits up to 50 times 100 ms, 5 seconds, for the first paint. If no paint
                // happens, Painted stays null and the next line fails.
                for (var i = 0; i < 50 && image.Painted == null; i++) Thread.Sleep(100);

                // The centre pixel must have the same expected colour for both sources.
                Assert.Equal(new SKColor(0xE3, 0x06, 0x13), image.Painted.GetPixel(image.Painted.Width / 2, image.Painted.Height / 2));
            }
        }

        sealed class ProbeViewModel : BaseViewModel
        {
            public ProbeViewModel(AppServices services)
                : base(services.Log, null, services.Profile, null)
            {
            }

            /// <summary>
            /// ProductId is required and bound to the key product_id. Comment takes the key equal
            /// to its own name.
            /// </summary>
            [AutoInitialize("product_id", true)]
            public string ProductId { get; set; }

            [AutoInitialize]
            public string Comment { get; set; }
        }

        [Fact]
        public void Initialize_sets_the_auto_initialize_properties_and_requires_the_required_keys()
        {
            var services = new AppServices();
            var vm = new ProbeViewModel(services);

            // The _title_key_ parameter sets Title. Without product_id, both Initialize and the
            // adapter throw InitializeException naming ProductId, and the adapter's task is read
            // through Result at the end.
            vm.Initialize(new NavigationParameters { { "product_id", "42" }, { "Comment", "hi" }, { "_title_key_", "Title" } });
            var missing = Assert.Throws<InitializeException>(() => new ProbeViewModel(services).Initialize(new NavigationParameters { { "Comment", "hi" } }));
            var adapterMissing = Assert.ThrowsAsync<InitializeException>(() => new AutoInitializeAdapter(services.Log).AutoInitialize(new ProbeViewModel(services), new NavigationParameters()));

            Assert.Equal(("42", "hi", "Title"), (vm.ProductId, vm.Comment, vm.Title));
            Assert.Equal(nameof(ProbeViewModel.ProductId), missing.PropertyName);
            Assert.Equal(nameof(ProbeViewModel.ProductId), adapterMissing.Result.PropertyName);
        }
    }
}
