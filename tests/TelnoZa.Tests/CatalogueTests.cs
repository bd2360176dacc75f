/*
 * Covers the catalogue in two ways. Most tests drive the device through the start popup,
 * categories, sorting, filters, search and the home tabs, closing the start popup with back first,
 * while WaitFor re-reads the screen up to a time limit. Two tests call the services of an
 * AppServices directly: one compares the colour counts of the filters with the products of a price
 * range, and one reads the sorting items. Another builds the category filters view model on a
 * MainThread with a handler that answers with server errors, and checks that clearing the filters
 * asks for them again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Prism.Navigation;
using TelnoZa.Device;
using TelnoZa.Models;
using TelnoZa.Services;
using TelnoZa.ViewModels;
using Xunit;

namespace TelnoZa.Tests
{
    /// <summary>Job 7: browsing the catalogue, filters, sorting and search, and the start (splash, start popup).</summary>
    public class CatalogueTests
    {
        /// <summary>
        /// Category IRI passed to the filter and product services by the service tests.
        /// </summary>
        private const string DressesIri = "/_product/categories/d5c72ba2-4217-5b2b-a9c5-cd37b8ab3c53";

        // Repeats "show" until the screen holds the text (timers and delays the device does not wait for).
        private static string WaitFor(Phone phone, string text, int seconds = 10)
        {
            // The limit is in wall-clock seconds with a re-read every 200 ms; the last screen is
            // returned without an assertion, so a caller that needs the text must check it.
            var watch = Stopwatch.StartNew();
            var screen = phone.Show();
            while (!screen.Contains(text) && watch.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(200);
                screen = phone.Do("show");
            }
            return screen;
        }

        [Fact]
        public void A_user_browses_a_category_sorts_filters_by_colour_and_price_clears_the_filters_and_searches()
        {
            using var phone = StartTests.StartPhone();
            // The start popup appears a moment after launch and is closed with back before
            // browsing.
            WaitFor(phone, "-- popup MainPopup --");
            phone.Do("back");

            phone.Do("tab SearchPage");
            Assert.Contains("1. Жінкам", phone.Show());
            // The first select opens the first top category and the second its first subcategory,
            // whose product list follows.
            Assert.Contains("1. Сукні", phone.Do("select 1"));
            var screen = phone.Do("select 1");
            Assert.Contains("== CategoryProductsPage ==", screen);
            Assert.Contains("Лляна сукня-сорочка", screen);

            Assert.Contains("Від дешевих до дорогих", phone.Do("tap Сортування"));
            // With the third sort option chosen, the three products must appear in this order.
            screen = phone.Do("select 3");
            var names = new[] { "Сукня максі в квітковий принт", "Лляна сукня-сорочка", "Маленька чорна сукня" };
            Assert.True(screen.IndexOf(names[0]) < screen.IndexOf(names[1]) && screen.IndexOf(names[1]) < screen.IndexOf(names[2]), screen);

            phone.Do("tap Фільтр");
            Assert.Contains("== FilterPage ==", phone.Do("select 2"));
            phone.Do("tap Чорний");
            Assert.Contains("Чорний", phone.Do("tap Застосувати"));
            // With black chosen and a range of 1800 to 1900, the midi dress with a belt stays and
            // the other two dresses drop out.
            screen = phone.Do("type RangeSlider 1800 1900");
            Assert.Contains("1800", screen);
            screen = phone.Do("tap Показати товари");
            Assert.Contains("Сукня міді з поясом", screen);
            Assert.DoesNotContain("Маленька чорна сукня", screen);
            Assert.DoesNotContain("Лляна сукня-сорочка", screen);

            phone.Do("tap Фільтр");
            // Resetting shows the colour as any again, and the full list returns.
            Assert.Contains("Будь-який", phone.Do("tap Скинути все"));
            screen = phone.Do("tap Показати товари");
            Assert.Contains("Маленька чорна сукня", screen);
            Assert.Contains("Лляна сукня-сорочка", screen);

            phone.Do("back");
            phone.Do("back");
            screen = phone.Do("type Пошук джинси");
            Assert.Contains("== SearchResultProductsPage ==", screen);
            Assert.Contains("Джинси мом", screen);
            Assert.DoesNotContain("Сукня", screen);
            phone.Do("back");
            screen = phone.Do("type Пошук немає-такого-товару");
            Assert.Contains("<image SoldOut.svg>", screen);
        }

        [Fact]
        public void Dragging_the_price_slider_lists_the_products_of_that_range_held_at_the_slider_end()
        {
            using var phone = StartTests.StartPhone();
            WaitFor(phone, "-- popup MainPopup --");
            phone.Do("back");
            phone.Do("tab SearchPage");
            phone.Do("select 1");
            phone.Do("select 1");
            phone.Do("tap Фільтр");

            // An upper end beyond the dearest product is held at the slider's end, shown as 1899,
            // so the range 1300 to 1899 keeps two of the dresses and drops the maxi dress.
            var screen = phone.Do("type RangeSlider 1300 99999");
            Assert.Matches(@"Від\s+1300\s+До\s+1899", screen);
            screen = phone.Do("tap Показати товари");
            Assert.Contains("Лляна сукня-сорочка", screen);
            Assert.Contains("Сукня міді з поясом", screen);
            Assert.DoesNotContain("Сукня максі в квітковий принт", screen);
        }

        [Fact]
        public void A_guests_filtered_novelties_show_the_chosen_category_under_the_sign_in_popup()
        {
            using var phone = StartTests.StartPhone();
            WaitFor(phone, "-- popup MainPopup --");
            phone.Do("back");
            phone.Do("tab Новинки");
            phone.Do("back");
            phone.Do("tap Фільтр");
            phone.Do("tap Категорія");
            phone.Do("select 1");

            // A guest sees the sign-in popup over the filtered novelties, which hold only the
            // chosen category.
            var screen = phone.Do("tap Показати товари");

            Assert.Contains("-- popup VerificationPopup --", screen);
            Assert.Contains("Сукня міді з поясом", screen);
            Assert.DoesNotContain("Джинси мом", screen);
        }

        [Fact]
        public void The_home_tabs_page_their_lists_share_their_links_and_the_banner_opens_its_label()
        {
            using var phone = StartTests.StartPhone();
            WaitFor(phone, "-- popup MainPopup --");
            phone.Do("back");

            var screen = phone.Do("tab Розпродаж");
            Assert.Contains("Tabs: Рекомендації | Новинки | [Розпродаж]", screen);
            Assert.Contains("Штани палаццо", screen);
            // Sharing sends the tab's title with its link.
            Assert.Contains("> Share: Розпродаж у TelnoZa https://store.example/sale", phone.Do("tap Поділитися"));

            phone.Do("tab Рекомендації");
            screen = phone.Do("tap summer.jpg");
            Assert.Contains("== CustomLabeledProductsPage ==", screen);
            Assert.Contains("Панама з бавовни", screen);
            Assert.DoesNotContain("Джинси мом", screen);

            // The labelled list's filters choose a category on SelectCategoryPage.
            phone.Do("tap Фільтр");
            screen = phone.Do("tap Категорія");
            Assert.Contains("Жінкам", screen);
            Assert.Contains("1. Сукні", screen);
            screen = phone.Do("select 1");
            Assert.Contains("Сукні", screen);
            Assert.Contains("Ціна", screen);
            screen = phone.Do("tap Показати товари");
            Assert.Contains("Лляна сукня-сорочка", screen);
            Assert.DoesNotContain("Панама з бавовни", screen);

            // A search that finds more than a page (20) gets the next page when the list is scrolled to its end.
            phone.Do("tab SearchPage");
            screen = phone.Do("type Пошук а");
            // A page holds 20 results; scrolling to the end loads the next page, up to the 25th
            // result.
            Assert.Contains("20. ", screen);
            Assert.DoesNotContain("21. ", screen);
            Assert.Contains("25. ", phone.Do("scroll"));
        }

        [Fact]
        public void After_the_splash_the_tabs_are_the_app_and_the_start_popup_button_goes_where_its_info_says()
        {
            var popup = BackEnd.State.Popup;
            var type = popup["type"];
            try
            {
                // A start popup of type New sends its button to the novelties tab, as asserted
                // below.
                popup["type"] = "New";
                // A fresh device, then a first start that is closed at once, so that the second
                // start shows the splash page.
                BackEnd.FreshDevice();
                using (Phone.Start()) { } // the first start keeps the splash banner for the next one
                using var phone = Phone.Start();

                Assert.Contains("== CustomSplashPage ==", phone.Show());
                var screen = WaitFor(phone, "-- popup MainPopup --");
                Assert.Contains("Tabs: SearchPage | BookmarksPage | [MainCarouselPage]", screen);
                screen = phone.Do("tap Подивитися");
                Assert.Contains("Tabs: Рекомендації | [Новинки] | Розпродаж", screen);
                Assert.DoesNotContain("-- popup MainPopup --", screen);
            }
            finally
            {
                // The shared popup type is put back even if an assertion fails.
                popup["type"] = type;
            }
        }

        /// <summary>
        /// Pairs of lower and upper prices, as doubles for the PriceFilter values they are assigned
        /// to.
        /// </summary>
        public static IEnumerable<object[]> PriceRanges => new[]
        {
            new object[] { 1299d, 1899d },
            new object[] { 1800d, 1900d },
            new object[] { 1300d, 1700d },
        };

        [Theory]
        [MemberData(nameof(PriceRanges))]
        public void The_filter_values_count_the_products_in_the_chosen_price_range(double lower, double upper)
        {
            var app = new AppServices();
            // Filters first come with nothing chosen; the price filter from that list is then
            // narrowed.
            var filters = app.Filters.GetFiltersAsync(DressesIri, null).Result.ToList();
            var price = (PriceFilter)filters.Single(f => f is PriceFilter);
            price.LowerValue = lower;
            price.UpperValue = upper;

            // Passing the narrowed list back asks for value counts within the range.
            var counted = app.Filters.GetFiltersAsync(DressesIri, filters).Result.Single(f => f.ParameterName == "color");
            var products = app.Products.GetProductsByCategoryAsync(DressesIri, 20, 1, new SortingItem { Id = "novelty" }, new[] { price }).Result.ToList();

            // The products are one page of 20, so this comparison covers ranges of up to 20
            // products.
            Assert.Equal(products.Count, counted.Values.Sum(v => v.Quantity));
        }

        [Fact]
        public void Clearing_filters_that_failed_to_load_asks_for_them_again_and_frees_the_page()
        {
            Exception crash = null;
            // The callback stores any exception the main thread reports, which must still be null
            // at the end.
            var main = new MainThread(e => crash = e);
            // Two server errors: one for the first load and one for the load that clearing asks
            // for.
            var handler = new FakeHandler().Answer(HttpStatusCode.InternalServerError, "{}").Answer(HttpStatusCode.InternalServerError, "{}");
            var services = new AppServices();
            var filters = new FiltersService(services.Log, new BaseAPI(new HttpClient(handler), services.Log));
            var vm = main.Invoke(() => new CategoryFiltersPageViewModel(services.Log, null, services.Profile, null, filters));
            // Waits up to about five seconds while the view model is busy or the main thread still
            // has work.
            void Wait() { for (var i = 0; i < 50 && (vm.IsBusy || !main.IsIdle); i++) Thread.Sleep(100); }

            // The category passed in needs only its IRI for the filters request.
            main.Invoke(() => vm.Initialize(new NavigationParameters { { "category", new Category { HydraId = DressesIri } } }));
            Wait();
            main.Invoke(() => vm.ClearCommand.Execute(null));
            Wait();

            Assert.Null(crash);
            Assert.False(vm.IsBusy);
            // Two requests show that clearing asked for the filters again after the first load
            // failed.
            Assert.Equal(2, handler.Requests.Count);
        }

        [Fact]
        public void The_sorting_items_come_from_the_back_end_with_the_novelties_chosen()
        {
            var items = new AppServices().Filters.GetSortingItemsAsync().Result.ToList();

            // The back end offers five sorting items, with novelty the one marked selected.
            Assert.Equal(5, items.Count);
            Assert.Equal("novelty", items.Single(x => x.IsSelected).Id);
        }
    }
}
