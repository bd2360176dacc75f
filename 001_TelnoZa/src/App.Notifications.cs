/*
 * Routes a tapped push notification to the notifications screen, and builds the item templates for
 * product lists. When the main tabbed page is showing, it switches to the fourth tab and pops that
 * tab's stack to its root. If the user is signed in, it then pushes the notifications page. While
 * the splash page is still up, it instead stores a deep-link URI for the splash view model to
 * follow later. The template factories create product views whose tap and wishlist commands bind
 * to the view model of the nearest enclosing page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using FFImageLoading;
using FFImageLoading.Config;
using FFImageLoading.Svg.Forms;
using Plugin.FirebasePushNotification;
using Prism;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using TelnoZa.Contracts;
using TelnoZa.Views;
using TelnoZa.Views.Controls;
using TelnoZa.Views.Pages;
using TelnoZa.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.DryIoc;

namespace TelnoZa
{
    public partial class App : PrismApplication
    {
        private async Task ProcessOpenNotificationAsync(System.Collections.Generic.IDictionary<string, object> data)
        {
            LogService?.Trace(this);

            try
            {
                // If the container is null the service stays null, and the `!= true` checks below
                // then treat the user as not signed in.
                var profileService = Container?.Resolve<IProfileService>();

                if (MainPage is MainTabbedPage mainTabbedPage)
                {
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await Task.Delay(250);
                    }

                    // The account tab is found by fixed position 3, so with fewer than four tabs
                    // this throws and the catch below logs it.
                    var accountTab = mainTabbedPage.Children[3];

                    if (accountTab is NavigationPage navigationPage
                        && navigationPage.RootPage is AccountPage accountPage
                        && accountPage.BindingContext is BaseViewModel viewModel)
                    {
                        await Task.Delay(50);

                        // Both the index and the page are set to the same tab.
                        mainTabbedPage.CurrentIndex = 3;
                        mainTabbedPage.CurrentPage = accountTab;

                        var page = (viewModel.Navigation as IPageAware).Page;
                        if (page != null)
                        {
                            // The stack is popped before the sign-in check, so a signed-out user
                            // still lands on the account root page.
                            await page.Navigation.PopToRootAsync();

                            if (profileService?.IsAuthorized != true)
                            {
                                return;
                            }

                            await Task.Delay(50);
                            // The relative URI pushes the notifications page on top of the account
                            // tab's own stack.
                            await viewModel.Navigation.NavigateAsync("NotificationsPage");
                        }
                    }
                }
                else if (MainPage is CustomSplashPage splashPage
                         && splashPage.BindingContext is CustomSplashPageViewModel splashViewModel)
                {
                    if (profileService?.IsAuthorized != true)
                    {
                        // A signed-out user's deep link stops at the account tab; a signed-in
                        // user's link continues to the notifications page.
                        splashViewModel.SetNavigateUri("MainTabbedPage?selectedTab=AccountPage", null);
                    }
                    else
                    {
                        splashViewModel.SetNavigateUri("MainTabbedPage?selectedTab=AccountPage/NotificationsPage", null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged as a warning and not rethrown, so opening a
                // notification cannot crash the app.
                LogService?.Warn(this, "Show notification alert issue", ex);
            }
        }

        /// <summary>
        /// Each product cell gets 8 units of horizontal padding and none vertically.
        /// </summary>
        private static DataTemplate CreateProductTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new ProductView
                {
                    Padding = new Thickness(8, 0)
                };

                // FindAncestor makes the command come from the enclosing products content's
                // binding context, not from the product item bound to the cell.
                view.SetBinding(BaseProductView.CommandProperty,
                    new Binding("BindingContext.GoToProductCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ProductsPageContent))));
                view.SetBinding(BaseProductView.WishlistCommandProperty,
                    new Binding("BindingContext.WishlistCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ProductsPageContent))));

                return view;
            });
        }

        /// <summary>
        /// Matches the plain product template except for the view type, so changes to one usually
        /// apply to both.
        /// </summary>
        private static DataTemplate CreateDiscountedProductTemplate()
        {
            return new DataTemplate(() =>
            {
                var view = new DiscountedProductView
                {
                    Padding = new Thickness(8, 0)
                };

                view.SetBinding(BaseProductView.CommandProperty,
                    new Binding("BindingContext.GoToProductCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ProductsPageContent))));
                view.SetBinding(BaseProductView.WishlistCommandProperty,
                    new Binding("BindingContext.WishlistCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ProductsPageContent))));

                return view;
            });
        }

        private static DataTemplate CreateRecommendationTemplate()
        {
            return new DataTemplate(() =>
            {
                // Recommendation cards get a fixed width instead of padding: 300 on tablets and
                // 150 on other devices.
                var view = new ProductView
                {
                    WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 300 : 150
                };

                // These cards resolve their commands against the enclosing product page, and a tap
                // runs its recommendation command.
                view.SetValue(BaseProductView.IsRecommendationProperty, true);
                view.SetBinding(BaseProductView.WishlistCommandProperty,
                    new Binding("BindingContext.WishlistCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ProductPage))));
                view.SetBinding(BaseProductView.CommandProperty,
                    new Binding("BindingContext.GoToRecommendationCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ProductPage))));

                return view;
            });
        }
    }
}
