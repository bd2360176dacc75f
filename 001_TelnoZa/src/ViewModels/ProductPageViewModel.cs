/*
 * Drives a product detail page. Initialize takes the product passed in under "product" and loads
 * five things at once: its variants, recommendations, color group, the wishlist and, when a
 * category path is set, its category. It then fills the bindable properties and marks the page
 * initialized. Popups opened by the commands report the user's color or size back through
 * OnNavigatedTo, which changes Product or Variant. OnPropertyChanged then re-raises the computed
 * properties that depend on them. Buying needs a chosen, available variant. Without one, the size
 * popup opens first, and its reply comes back with "buy" to show the order action sheet.
 */
using FFImageLoading.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using TelnoZa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    /// <summary>
    /// Most interactive handlers share the busy flag: they return early when SetBusy fails and
    /// clear IsBusy when they finish.
    /// </summary>
    public class ProductPageViewModel : BaseWishlistItemsPageViewModel
    {
        #region Fields

        private readonly IProductsService ProductsService;

        private readonly IOrderService OrderService;

        private readonly ICategoriesService _categoriesService;

        /// <summary>
        /// Selected size of the current product; null until one is chosen or the product has
        /// exactly one variant, and reset by color changes and refreshes.
        /// </summary>
        private Variant _variant;

        private Product _product;

        private List<Product> _recommendedProducts;

        /// <summary>
        /// Products of the same group as the current one, as loaded by GetProductsGroupAsync; the
        /// color picker and NotSingleColor are based on it.
        /// </summary>
        private List<Product> _colors;

        private Category _category;

        private ICommand _buyCommand;

        private ICommand _availabilityCommand;

        private ICommand _deliveryInfoCommand;

        private ICommand _sizeGuideCommand;

        private ICommand _imageCommand;

        private ICommand _goToRecommendationCommand;

        private ICommand _goToVideoCommand;

        private ICommand _sizeCommand;

        private ICommand _colorCommand;

        private ICommand _cashbackCommand;

        #endregion

        #region Properties

        public Variant Variant
        {
            get { return _variant; }
            private set { SetProperty(ref _variant, value); }
        }

        /// <summary>
        /// Read through Product.Id right after base.Initialize in Initialize, so it has to be
        /// populated by then.
        /// </summary>
        [AutoInitialize("product", true)]
        public Product Product
        {
            get { return _product; }
            private set { SetProperty(ref _product, value); }
        }

        /// <summary>
        /// Follows Variant rather than Product, so it stays null until a size is selected; the
        /// Variant case in OnPropertyChanged re-raises it.
        /// </summary>
        public string Description => Variant?.Product?.Description;

        public List<Product> RecommendedProducts
        {
            get { return _recommendedProducts; }
            private set { SetProperty(ref _recommendedProducts, value); }
        }

        public List<Product> Colors
        {
            get { return _colors; }
            set { SetProperty(ref _colors, value); }
        }

        public Category Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }
        }

        /// <summary>
        /// Excludes the currently shown product, so the color popup lists only the other colors;
        /// for a group of three it offers two.
        /// </summary>
        public List<Product> FilteredColors => Colors.Where(x => x.Id != Product?.Id).ToList();

        /// <summary>
        /// Reads Product.Variants directly, so filling that list in place changes nothing on screen
        /// until Sizes is raised by hand.
        /// </summary>
        public List<Variant> Sizes => Product?.Variants;

        public bool NotSingleColor => Colors?.Count > 1;

        public bool NotSingleSize => Sizes?.Count > 1;

        #endregion

        #region Commands

        /// <summary>
        /// Each command below is created on its first read and cached in its backing field, so
        /// bindings always receive the same instance.
        /// </summary>
        public ICommand BuyCommand => _buyCommand ?? (_buyCommand = new Command(BuyVariant));

        public ICommand AvailabilityCommand => _availabilityCommand ?? (_availabilityCommand = new Command(GoToAvailability));

        public ICommand DeliveryInfoCommand => _deliveryInfoCommand ?? (_deliveryInfoCommand = new Command(DeliveryInfo));

        public ICommand SizeGuideCommand => _sizeGuideCommand ?? (_sizeGuideCommand = new Command(GoToSizeGuide));

        public ICommand ImageCommand => _imageCommand ?? (_imageCommand = new Command<string>(GoToImage));

        public ICommand GoToRecommendationCommand => _goToRecommendationCommand ??
                                                                        (_goToRecommendationCommand = new Command<Product>(GoToRecommendation));

        public ICommand GoToVideoCommand => _goToVideoCommand ?? (_goToVideoCommand = new Command(GoToVideo));

        public ICommand SizeCommand => _sizeCommand ?? (_sizeCommand = new Command(SelectSize));

        public ICommand ColorCommand => _colorCommand ?? (_colorCommand = new Command(SelectColor));

        public ICommand CopyToClipboardCommand { get; }

        public ICommand GoToCommentsCommand { get; }

        public ICommand CashbackCommand => _cashbackCommand ?? (_cashbackCommand = new Command(GoToCashback));

        public ICommand ShareCommand { get; }

        public ICommand GoToCategoryCommand { get; }

        #endregion

        #region Construction

        public ProductPageViewModel(ILogService logService,
                                        INavigationService navigationService,
                                        IProfileService profileService,
                                        IPageDialogService pageDialogService,
                                        IProductsService productsService,
                                        IOrderService orderService,
                                        ICategoriesService categoriesService,
                                        IWishlistService wishlistService,
                                        IAuthService auth)
                   : base(logService, navigationService, profileService, pageDialogService, wishlistService)
        {
            ProductsService = productsService;
            OrderService = orderService;
            _categoriesService = categoriesService;

            // The bound text is copied to the system clipboard through Xamarin.Essentials.
            CopyToClipboardCommand = new DelegateCommand<string>(async text =>
            {
                await Clipboard.SetTextAsync(text);
            });

            // These three commands are built through GetBusyCommand, unlike the lazily created
            // Command instances above.
            GoToCommentsCommand = GetBusyCommand(GoToCommentsAsync);

            ShareCommand = GetBusyCommand(ShareAsync);
            GoToCategoryCommand = GetBusyCommand(GoToCategoryAsync);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The outer try/finally clears IsBusy and IsLoading even if the error handling in the
        /// inner catch throws.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                try
                {
                    base.Initialize(parameters);
                    // The five requests are started without awaiting so that they run
                    // concurrently; each depends only on the product passed in.
                    var variantsTask = ProductsService.GetProductVariantsAsync(Product.Id, Product.AvailabilityOptions.Keys.ToList());
                    var recommendationsTask = ProductsService.GetRecommendedProductsAsync(Product.Id);
                    var groupTask = ProductsService.GetProductsGroupAsync(Product.Id, true);
                    var wishlistTask = WishlistService.GetWishlistItemsAsync();
                    // An already completed null task keeps the WhenAll below uniform when the
                    // product has no category path, and leaves Category null so that
                    // GoToCategoryAsync does nothing.
                    var categoryTask = Task.FromResult<Category>(null);

                    if (!string.IsNullOrWhiteSpace(Product.CategoryPath))
                    {
                        categoryTask = _categoriesService.GetCategoryByIdAsync(Product.CategoryPath);
                    }

                    // If any request faults, this await rethrows one of the failures and none of
                    // the assignments below happen.
                    await Task.WhenAll(recommendationsTask, variantsTask, groupTask, wishlistTask, categoryTask);

                    WishlistItems = wishlistTask.Result.ToObservableCollection();
                    Product.IsInWishlist = WishlistItems.Any(x => x.ProductId == Product.Id);
                    // Variants are stored on the Product object itself, which is why Sizes has to
                    // be raised explicitly afterwards.
                    Product.Variants = variantsTask.Result.ToList();
                    Product.Color = Product.Variants.FirstOrDefault()?.Color;
                    // Setting Colors through its setter lets OnPropertyChanged raise
                    // NotSingleColor and FilteredColors.
                    Colors = groupTask.Result.ToList();
                    Category = categoryTask.Result;
                    RecommendedProducts = recommendationsTask.Result.ToList();

                    // A single variant is preselected so that Buy goes straight to the order
                    // sheet; with two or more, the user must pick a size first.
                    if (Product.Variants.Count == 1)
                    {
                        Variant = Product.Variants.FirstOrDefault();
                    }

                    // Product was mutated, not replaced, so its setter never ran. This raise
                    // refreshes the size list and, through OnPropertyChanged, NotSingleSize.
                    RaisePropertyChanged(nameof(Sizes));
                    IsInitialized = true;
                }
                catch (Exception ex)
                {
                    //product is not available
                    await ShowDefaultErrorAsync();
                    // The page is left before the error is classified, so the user never stays on
                    // a half-loaded product.
                    await BackAsync();

                    // An Unauthorized API response switches the root tabbed page to the tab at
                    // index 3 and is not passed to ProcessException; every other failure is
                    // reported with the product's ids.
                    if (ex is APIResponseException responseException && responseException.Response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        if(Prism.PrismApplicationBase.Current.MainPage is TabbedPage tabbedPage)
                        {
                            tabbedPage.SelectedItem = tabbedPage.Children[3];
                        }
                    }
                    else
                    {
                        var properties = new Dictionary<string, string>
                        {
                            { "ProductId", Product?.Id },
                            { "ProductHydraId", Product?.HydraProductId }
                        };
                        ProcessException(ex, properties);
                    }
                }
            }
            finally
            {
                IsBusy = false;
                IsLoading = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Parameters coming back from popups are ignored until Initialize has finished,
            // because color and size selection rely on the loaded variants.
            if (!IsInitialized)
            {
                return;
            }

            // Reply from ProductColorsPopup: the chosen product of the same group.
            if (parameters.TryGetValue("color", out Product color))
            {
                OnColorSelected(color);
            }

            if (parameters.TryGetValue("size", out Variant size))
            {
                // Reply from ProductSizesPopup; "buy" is true only when BuyVariant opened the
                // popup, and it goes on to show the order sheet.
                OnSizeSelected(size, parameters.TryGetValue("buy", out bool buy) && buy);
            }

            if (parameters.TryGetValue("size_table_needed", out bool isNeeded) && isNeeded)
            {
                GoToSizeGuide();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The authorization state may have changed while another page was shown, so bindings
            // on IsAuthorized are refreshed each time the page appears.
            RaisePropertyChanged(nameof(IsAuthorized));
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Maps each changed property to the computed properties that depend on it. Prism's
        /// RaisePropertyChanged calls back into this method, so changes cascade: Product raises
        /// Sizes, which in turn raises NotSingleSize.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                case nameof(Variant):
                    RaisePropertyChanged(nameof(Description));
                    break;

                case nameof(Product):
                    RaisePropertyChanged(nameof(Sizes));
                    RaisePropertyChanged(nameof(FilteredColors));
                    break;

                case nameof(Colors):
                    RaisePropertyChanged(nameof(NotSingleColor));
                    RaisePropertyChanged(nameof(FilteredColors));
                    break;

                case nameof(Sizes):
                    RaisePropertyChanged(nameof(NotSingleSize));
                    break;
            }

        }

        /// <summary>
        /// After the wishlist reloads, the heart state of the current product is recomputed; a null
        /// list counts as not in the wishlist.
        /// </summary>
        protected override async Task LoadWishlistItemsAsync()
        {
            await base.LoadWishlistItemsAsync();
            Product.IsInWishlist = WishlistItems?.Any(x => x.ProductId == Product.Id) ?? false;
        }

        #endregion

        #region Privates

        private async void BuyVariant()
        {
            // Buying requires a loaded, available product and either no chosen variant or an
            // available one; the busy flag is taken only after these checks pass.
            if (!(IsInitialized && Product?.Available == true && (Variant == null || Variant.Available)) || !SetBusy())
            {
                return;
            }

            try
            {
                // With no size chosen, the size popup is opened with "buy" set, and the purchase
                // continues in OnNavigatedTo once a size comes back.
                if (Variant == null)
                {
                    var parameters = new NavigationParameters
                    {
                        { "sizes", Sizes },
                        { "buy", true }
                    };

                    await Navigation.NavigateAsync("ProductSizesPopup", parameters);
                    return;
                }

                await ShowBuyDialogAsync();
            }
            catch (Exception exception)
            {
                ProcessException(exception);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Offers two ways to order the current Variant, adding to cart or a one-click order, plus
        /// a cancel button.
        /// </summary>
        private Task ShowBuyDialogAsync()
        {
            var cartButton = ActionSheetButton.CreateButton(LocalizationResource.ThingDetail_AddToCart, AddToCart);
            var oneClickButton = ActionSheetButton.CreateButton(LocalizationResource.ThingDetail_OneClick, BuyOneClick);
            var cancel = ActionSheetButton.CreateCancelButton(LocalizationResource.Cancel);

            return PageDialogService.DisplayActionSheetAsync(
                            LocalizationResource.ThingDetail_OrderForm,
                            cartButton, oneClickButton, cancel);
        }

        /// <summary>
        /// Adds exactly one unit of the selected variant.
        /// </summary>
        private async void AddToCart()
        {
            IsBusy = true;

            try
            {

                await OrderService.AddToCartAsync(Variant.Id, 1, false, "AddToCart");
                SetCartHint(Variant.Product);
            }
            catch (Exception ex)
            {
                // On failure the product is reloaded without waiting, so sizes and availability
                // can update while the error dialog is shown.
                TryRefreshProduct();

                ProcessException(ex, new Dictionary<string, string>
                {
                    { "ProductId", Product?.Id },
                    { "VariantId", Variant?.Id },
                });

                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void BuyOneClick()
        {
            IsBusy = true;

            try
            {
                User user = null;
                // Failure to load the profile is ignored; the phone field then starts from the
                // "+380" prefix instead of the user's number.
                try
                {
                    user = await ProfileService.GetCurrentUserAsync();
                }
                catch (Exception){}

                // The popup receives this source and completes it with the entered number; the
                // method waits here until it does.
                var phoneNumber = new TaskCompletionSource<string>();

                var parameters = new NavigationParameters
                {
                    { "phone_number", user?.PhoneNumber ?? "+380" },
                    { "tcs",  phoneNumber },
                };

                await Navigation.NavigateAsync(nameof(BuyOneClickPopUp), parameters);
                var phone = await phoneNumber.Task;

                // Only numbers of exactly 12 characters are sent: a 12-character entry is ordered,
                // while an 11- or 13-character one gets the incorrect-number alert.
                if(string.IsNullOrWhiteSpace(phone) || phone.Length != 12)
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.SupportPage_IncorrectPhoneNumber, LocalizationResource.Ok);
                    return;
                }

                await OrderService.OneClickOrderAsync(Variant.Id, phone);
            }
            catch (Exception ex)
            {
                ProcessException(ex, new Dictionary<string, string>
                {
                    { "ProductId", Product?.Id },
                    { "VariantId", Variant?.Id },
                });

                // A cancelled task is still reported to ProcessException but shows no error dialog
                // and does not reload the product.
                if (!(ex is TaskCanceledException))
                {
                        await ShowDefaultErrorAsync();
                        TryRefreshProduct();
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }

        private async void GoToAvailability()
        {
            if (!IsInitialized || !SetBusy())
            {
                return;
            }

            // The whole product is passed, not just its id.
            var parameters = new NavigationParameters
            {
                { "product", Product }
            };

            await Navigation.NavigateAsync("AvailabilityPage", parameters);
            IsBusy = false;
        }

        private async void DeliveryInfo()
        {
            if (!IsInitialized || !SetBusy())
            {
                return;
            }

            await Navigation.NavigateAsync("DeliveryInfoPage");
            IsBusy = false;
        }

        private async void GoToSizeGuide()
        {
            if (!IsInitialized || !SetBusy())
                return;

            try
            {
                var url = await ProductsService.GetSizeTableAsync(Product.Id);

                var parameters = new NavigationParameters
                {
                    { "image_url", url }
                };

                // The URL fetched for the size table is shown through the same "image_url"
                // parameter used by the image popup.
                await Navigation.NavigateAsync("SizeTablesPage", parameters);
            }
            catch (Exception exception)
            {
                ProcessException(exception);

                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void GoToImage(string url)
        {
            if (!SetBusy())
            {
                return;
            }

            // Swaps the tapped image for its ZoomX2 version when a media item with that exact
            // source exists; otherwise the tapped URL is used unchanged.
            var zoomed = Product.Media.FirstOrDefault(x => x.ImageSource == url)?.ZoomX2 ?? url;

            var parameters = new NavigationParameters
            {
                { "image_url", zoomed }
            };

            await Navigation.NavigateAsync("ImagePopUp", parameters);
            IsBusy = false;
        }

        private async void GoToRecommendation(Product product)
        {
            if (!SetBusy())
            {
                return;
            }

            // Opens a new product page for the recommended product, which reads it from the
            // "product" parameter just like this page did.
            var parameters = new NavigationParameters
            {
                { "product", product }
            };

            await Navigation.NavigateAsync("ProductPage", parameters);
            IsBusy = false;
        }

        private async void GoToVideo()
        {
            if (!SetBusy())
            {
                return;
            }

            try
            {
                // Uses the first video media item and its first video source. If there is none,
                // dereferencing the null result throws, and the catch below shows the error
                // dialog.
                var parameters = new NavigationParameters
                {
                    { "video_url", Product.Media.FirstOrDefault(x => x.IsVideo).Sources.FirstOrDefault(x => x.IsVideo).Uri }
                };
                await Navigation.NavigateAsync("VideoPage", parameters);
            }
            catch (Exception exception)
            {
                var properties = new Dictionary<string, string>
                        {
                            { "ProductId", Product?.Id },
                        };
                ProcessException(exception, properties);
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task GoToCommentsAsync()
        {
            if (!SetBusy())
            {
                return;
            }

            try
            {
                var parameters = new NavigationParameters
                {
                    { "product_id", Product.Id }
                };

                await NavigateAsync("CommentsPage", parameters);
            }
            catch (Exception)
            {
                // Only the product id is logged, serialized to JSON at debug level; the exception
                // itself is not passed on.
                var contextProperties = new Dictionary<string, object>
                {
                    { "ProductId", Product?.Id },
                }.ToJson();
                Logger.Debug(this, contextProperties);
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void SelectColor()
        {
            if (!IsInitialized || !SetBusy())
            {
                return;
            }

            var parameters = new NavigationParameters
            {
                { "colors", FilteredColors }
            };

            await Navigation.NavigateAsync("ProductColorsPopup", parameters);
            IsBusy = false;
        }

        /// <summary>
        /// The chosen size comes back through OnNavigatedTo under "size", without "buy".
        /// </summary>
        private async void SelectSize()
        {
            if (!IsInitialized || !SetBusy())
            {
                return;
            }

            var parameters = new NavigationParameters
            {
                { "sizes", Sizes }
            };

            await Navigation.NavigateAsync("ProductSizesPopup", parameters);
            IsBusy = false;
        }

        /// <summary>
        /// Replaces the whole product with the chosen color; the Product setter then refreshes
        /// Sizes and FilteredColors.
        /// </summary>
        private async void OnColorSelected(Product color)
        {
            try
            {
                Product = color;
                // The right side reads the previous Variant's size before the assignment. If the
                // user had size M and the new color has an available M, that variant is kept;
                // otherwise Variant becomes null and Buy asks for a size again.
                Variant = Product?.Variants?.FirstOrDefault(x => x.Size == Variant?.Size && x.Available);
                // The wishlist is reloaded so that IsInWishlist reflects the newly shown product.
                await LoadWishlistItemsAsync();
            }
            catch(Exception ex)
            {
                ProcessException(ex);
            }
        }

        private async void OnSizeSelected(Variant size, bool buy)
        {
            try
            {
                Variant = size;

                if (buy)
                {
                    await ShowBuyDialogAsync();
                }
            }
            catch (Exception exception)
            {
                ProcessException(exception);
            }
        }

        private async void TryRefreshProduct()
        {
            try
            {
                if (Product is null)
                    return;
                // Replaces Product with freshly loaded data, which raises Sizes and FilteredColors
                // through the setter.
                Product = await ProductsService.GetProductWithVariantsAsync(Product.Id);
                Product.Color = Product.Variants.FirstOrDefault()?.Color;
                // The selected variant is looked up again by id in the new list, so it becomes
                // null if that variant is no longer returned.
                Variant = Sizes.FirstOrDefault(x => x.Id == Variant?.Id);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        private async void GoToCashback()
        {
            if (!SetBusy())
                return;

            await Navigation.NavigateAsync("CashbackPage");
            IsBusy = false;
        }

        private Task ShareAsync()
        {
            // Without a public URL there is nothing to share, and the command completes
            // immediately.
            if (string.IsNullOrWhiteSpace(Product?.PublicUrl))
            {
                return Task.CompletedTask;
            }

            var title = string.Format(LocalizationResource.Product_ShareFormat, Product.Name);

            return Share.RequestAsync(new ShareTextRequest
            {
                Uri = Product.PublicUrl,
                Title = title,
            });
        }

        private async Task GoToCategoryAsync()
        {
            // The category check comes before SetBusy, so a product without a category never takes
            // the busy flag.
            if(Category is null)
            {
                return;
            }

            if (!SetBusy())
            {
                return;
            }

            var parameters = new NavigationParameters
            {
                { "category", Category },
                { "is_search", true }
            };

            await NavigateAsync("CategoryProductsPage", parameters);
            IsBusy = false;
        }
        #endregion
    }
}
