/*
 * Drives a checkout screen. It loads the current user, the shipping methods and a server-side
 * checkout. The user picks a shipping method, a city, and a post office, shop or street address,
 * plus a payment method, and can apply a promo code or cashback. It then validates the form and
 * creates an order. Initialize awaits the user first and then loads shipping and the checkout
 * concurrently. The city and warehouse choices come back through OnNavigatedTo from a shared list
 * page, which fetches its items through a delegate passed in the navigation parameters. The
 * payment method popup and the registration popup return their results through a
 * TaskCompletionSource passed along with them. A promo and cashback are kept mutually exclusive:
 * applying a promo turns UseCashback off and resets cashback to zero on the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using FlexiMvvm.Collections;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Exceptions;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated")]
    public class CheckOutPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Services held for the life of the view model; the logging, navigation, profile and
        /// dialog services go to the base class instead.
        /// </summary>
        private readonly IAuthService _authService;
        private readonly IOrderService _orderService;
        private readonly IConfigService _configService;
        private readonly IProductsService _productsService;

        #region -- Public properties --

        /// <summary>
        /// Starts as an empty User created in the constructor and is replaced only when the profile
        /// service returns a non-null current user; validation and registration read and write its
        /// fields in place.
        /// </summary>
        private User _user;
        public User User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        /// <summary>
        /// Set from the city list page through OnNavigatedTo and cleared by SelectShippingMethod;
        /// its HydraId feeds the shipping cost and the shipping address, and its Id feeds the
        /// warehouse and shop lookups.
        /// </summary>
        private City _city;

        public City City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }

        /// <summary>
        /// Holds either a post office or a shop pickup point, depending on the shipping method. It
        /// is cleared whenever the city or the shipping method changes, and ConfirmAsync requires
        /// it for every non-courier method.
        /// </summary>
        private Warehouse _warehouse;
        public Warehouse Warehouse
        {
            get => _warehouse;
            set => SetProperty(ref _warehouse, value);
        }

        /// <summary>
        /// Street, House and Apartment are only validated for courier delivery, where Street must
        /// be at least five characters and House must be non-blank.
        /// </summary>
        private string _street;
        public string Street
        {
            get => _street;
            set => SetProperty(ref _street, value);
        }

        private string _house;
        public string House
        {
            get => _house;
            set => SetProperty(ref _house, value);
        }

        private string _apartment;
        public string Apartment
        {
            get => _apartment;
            set => SetProperty(ref _apartment, value);
        }

        private double _shippingCost;
        public double ShippingCost
        {
            get => _shippingCost;
            // ShippingCostLabel is computed from this value, so its change is raised here too.
            set => SetProperty(ref _shippingCost, value, () => RaisePropertyChanged(nameof(ShippingCostLabel)));
        }

        private List<ShippingMethod> _shippingMethods;
        public List<ShippingMethod> ShippingMethods
        {
            get => _shippingMethods;
            set => SetProperty(ref _shippingMethods, value);
        }

        /// <summary>
        /// Reads the IsSelected flags written by SelectShippingMethod and returns null when no
        /// method is flagged; it needs ShippingMethods to be loaded first.
        /// </summary>
        private ShippingMethod SelectedShippingMethod => _shippingMethods.FirstOrDefault(m => m.IsSelected);

        private bool _isShipNP;
        /// <summary>
        /// IsShipNP, IsShipShop and IsShipCourier are derived in SelectShippingMethod by comparing
        /// the selected method's Id with the configured ids. IsShipCourier also switches
        /// ConfirmAsync between address validation and warehouse validation.
        /// </summary>
        public bool IsShipNP
        {
            get => _isShipNP;
            set => SetProperty(ref _isShipNP, value);
        }

        private bool _isShipShop;
        public bool IsShipShop
        {
            get => _isShipShop;
            set => SetProperty(ref _isShipShop, value);
        }

        private bool _isShipCourier;
        public bool IsShipCourier
        {
            get => _isShipCourier;
            set => SetProperty(ref _isShipCourier, value);
        }

        /// <summary>
        /// Formats with two decimals and appends the localized currency text, so a cost of 45.5
        /// shows as 45.50 followed by that text; the decimal separator follows the current culture.
        /// </summary>
        public string ShippingCostLabel => $"{ShippingCost:F2} {LocalizationResource.CheckOut_UAH}";

        private bool _isFocus;
        public bool IsFocus
        {
            get => _isFocus;
            set => SetProperty(ref _isFocus, value);
        }

        private bool _isNewUser;
        public bool IsNewUser
        {
            get => _isNewUser;
            set => SetProperty(ref _isNewUser, value);
        }

        /// <summary>
        /// Toggled by RegisterMeCommand; when true, ConfirmAsync opens the registration popup
        /// before it creates the order.
        /// </summary>
        private bool _isRegisterMe;
        public bool IsRegisterMe
        {
            get => _isRegisterMe;
            set => SetProperty(ref _isRegisterMe, value);
        }

        private bool _isChanged;
        /// <summary>
        /// Only read by BackAsync here, which passes "is_changed" back to the previous page when
        /// this is true.
        /// </summary>
        public bool IsChanged
        {
            get => _isChanged;
            set => SetProperty(ref _isChanged, value);
        }

        private bool _isFirstNameFocus;
        /// <summary>
        /// The four focus flags below are all cleared in OnDisappearing.
        /// </summary>
        public bool IsFirstNameFocus
        {
            get => _isFirstNameFocus;
            set => SetProperty(ref _isFirstNameFocus, value);
        }

        private bool _isLastNameFocus;
        public bool IsLastNameFocus
        {
            get => _isLastNameFocus;
            set => SetProperty(ref _isLastNameFocus, value);
        }

        private bool _isPhoneNumberFocus;
        public bool IsPhoneNumberFocus
        {
            get => _isPhoneNumberFocus;
            set => SetProperty(ref _isPhoneNumberFocus, value);
        }

        private bool _isCommentFocus;
        public bool IsCommentFocus
        {
            get => _isCommentFocus;
            set => SetProperty(ref _isCommentFocus, value);
        }

        private string _password;
        /// <summary>
        /// Receives the password returned by the registration popup and is then checked against the
        /// length rule.
        /// </summary>
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private string _promoCode;
        /// <summary>
        /// The typed code. ApplyPromoCommand can run while this is non-blank, or while a promo is
        /// already applied so that it can be reset.
        /// </summary>
        public string PromoCode
        {
            get => _promoCode;
            set => SetProperty(ref _promoCode, value);
        }

        private Promo _appliedPromo;
        public Promo AppliedPromo
        {
            get => _appliedPromo;
            // UseCashbackEnabled depends on the applied promo, so its change is raised here to
            // re-enable or disable the cashback toggle.
            set => SetProperty(ref _appliedPromo, value, () => RaisePropertyChanged(nameof(UseCashbackEnabled)));
        }

        private string _comment;
        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        /// <summary>
        /// The server checkout. Its Version is sent with every UpdateCashbackAsync call, and the
        /// result replaces it.
        /// </summary>
        private Checkout _checkout;

        public Checkout Checkout
        {
            get => _checkout;
            set => SetProperty(ref _checkout, value);
        }

        /// <summary>
        /// The payment methods of the currently selected shipping method; they are handed to the
        /// payment popup when none is preselected.
        /// </summary>
        private List<PaymentMethod> PaymentMethods { get; set; }

        private PaymentMethod _selectedPaymentMethod;

        public PaymentMethod SelectedPaymentMethod
        {
            get => _selectedPaymentMethod;
            // ConfirmButtonLabel reads the selected method's translation key, so both dependent
            // properties are raised on change.
            set => SetProperty(ref _selectedPaymentMethod, value, () =>
            {
                RaisePropertyChanged(nameof(IsSelectedPaymentMethod));
                RaisePropertyChanged(nameof(ConfirmButtonLabel));
            });
        }

        public bool IsSelectedPaymentMethod => SelectedPaymentMethod != null;

        private bool _useCashback;
        public bool UseCashback
        {
            get => _useCashback;
            set => SetProperty(ref _useCashback, value);
        }

        /// <summary>
        /// True when no promo is applied or the applied promo has a blank PromoId; this disables
        /// the cashback toggle while a real promo is active.
        /// </summary>
        public bool UseCashbackEnabled => string.IsNullOrWhiteSpace(AppliedPromo?.PromoId);

        private bool _isAccrualFundsVisible;
        /// <summary>
        /// Set to true only when InitUserAsync loads a non-null current user.
        /// </summary>
        public bool IsAccrualFundsVisible
        {
            get => _isAccrualFundsVisible;
            private set => SetProperty(ref _isAccrualFundsVisible, value);
        }

        public string ConfirmButtonLabel
        {
            // Uses CheckOut_Pay both as the label when the method has no key and as the fallback
            // passed to the key lookup.
            get
            {
                var label = LocalizationResource.CheckOut_Pay;
                if (!string.IsNullOrWhiteSpace(SelectedPaymentMethod?.ConfirmButtonTranslationKey))
                {
                    label = SelectedPaymentMethod.ConfirmButtonTranslationKey.GetLocalizationByKey(LocalizationResource.CheckOut_Pay);
                }

                return label;
            }
        }

        #endregion

        #region -- Commands --

        public ICommand ConfirmCommand { get; }
        public ICommand ChangeNPCityCommand { get; }
        public ICommand ChangeNPWarehouseCommand { get; }
        public ICommand ChangeShopCityCommand { get; }
        public ICommand ChangeShopWarehouseCommand { get; }
        public ICommand ChangeCourierCityCommand { get; }
        public ICommand RegisterMeCommand { get; }
        public ICommand AgreementCommand { get; }
        public ICommand UseCashbackCommand { get; }
        public ICommand OnCashbackValueSelectedCommand { get; }
        public ICommand ApplyPromoCommand { get; }

        public ICommand SelectShippingMethodCommand { get; }

        #endregion

        public CheckOutPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IAuthService authService,
            IOrderService orderService,
            IConfigService configService,
            IProductsService productsService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            _authService = authService;
            _orderService = orderService;
            _configService = configService;
            _productsService = productsService;
            User = new User();
            // A single command both applies and resets. It can run when not busy, with cashback
            // off, and with either a promo already applied (reset) or a non-blank code (apply).
            // ObservesProperty re-evaluates CanExecute whenever those properties change.
            ApplyPromoCommand = GetBusyCommand(
                    ApplyPromoAsync,
                    () => !IsBusy && !UseCashback && (AppliedPromo != null || !string.IsNullOrWhiteSpace(PromoCode)))
                .ObservesProperty(() => UseCashback)
                .ObservesProperty(() => PromoCode)
                .ObservesProperty(() => AppliedPromo);

            ConfirmCommand = GetBusyCommand(ConfirmAsync);
            ChangeNPCityCommand = GetBusyCommand(ChangeNPCity);
            ChangeNPWarehouseCommand = GetBusyCommand(ChangeNPWarehouse);
            ChangeShopCityCommand = GetBusyCommand(ChangeShopCity);
            ChangeShopWarehouseCommand = GetBusyCommand(ChangeShopWarehouse);
            ChangeCourierCityCommand = GetBusyCommand(ChangeCourierCityAsync);
            RegisterMeCommand = GetBusyCommand(ExecuteRegisterMeCommand);
            AgreementCommand = GetBusyCommand(GoToAgreement);
            // Toggles UseCashback and is only enabled while UseCashbackEnabled holds, that is,
            // while no promo is applied.
            UseCashbackCommand = GetBusyCommand(
                    () => UseCashback = !UseCashback,
                    () => !IsBusy && UseCashbackEnabled)
                .ObservesProperty(() => UseCashbackEnabled);
            // A plain Xamarin.Forms Command that receives the chosen cashback amount; unlike the
            // others, it is not built through GetBusyCommand.
            OnCashbackValueSelectedCommand = new Command<decimal>(OnCashbackAmountChanged);
            // The tapped ShippingMethod arrives as the command parameter; the async lambda awaits
            // the selection but the command itself does not wait for it.
            SelectShippingMethodCommand = new Prism.Commands.DelegateCommand<ShippingMethod>(async method => await SelectShippingMethod(method));
        }

        /// <summary>
        /// Runs as async void, so every failure is caught here. On an exception it logs, shows the
        /// default error and navigates back. The user is awaited before shipping and the checkout
        /// load concurrently, and IsBusy covers the whole load.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
                await InitUserAsync();
                var initShippingTask = InitShippingAsync();
                var initCheckout = InitCheckoutAsync();
                await Task.WhenAll(initShippingTask, initCheckout);
            }
            catch (Exception exception)
            {
                Logger.Debug(this, exception: exception);
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The list page returns its pick under the return key supplied by the Change* methods,
        /// either "city" or "warehouse". A new city recalculates the shipping cost for the selected
        /// method and clears the warehouse, because the old one belongs to another city. If that
        /// fails, both the city and the cost are cleared. Picking the same city again changes
        /// nothing.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("city", out City city))
            {
                try
                {
                    IsBusy = true;
                    if (City != city)
                    {
                        City = city;
                        ShippingCost = await _orderService.CalculateShippingCostAsync(SelectedShippingMethod.HydraId, city.HydraId);
                        Warehouse = null;
                    }
                }
                catch (Exception)
                {
                    City = null;
                    ShippingCost = 0;
                    await ShowDefaultErrorAsync();
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else if (parameters.TryGetValue("warehouse", out Warehouse warehouse))
            {
                Warehouse = warehouse;
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            IsFirstNameFocus = false;
            IsLastNameFocus = false;
            IsPhoneNumberFocus = false;
            IsCommentFocus = false;
        }

        /// <summary>
        /// Creates the parameters when none are given so that the "is_changed" flag can always be
        /// attached.
        /// </summary>
        public override Task<INavigationResult> BackAsync(INavigationParameters parameters = null)
        {
            parameters = parameters ?? new NavigationParameters();

            if (IsChanged)
            {
                parameters.Add("is_changed", true);
            }

            return base.BackAsync(parameters);
        }

        /// <summary>
        /// Resets when the field is blank or a promo is already applied. Otherwise it looks the
        /// code up, and a result with a blank PromoId counts as not found. A success turns cashback
        /// off. In every branch the checkout is reloaded while the alert is shown.
        /// </summary>
        private async Task ApplyPromoAsync()
        {
            IsBusy = true;

            try
            {
                var alertMessageTask = Task.CompletedTask;

                if (string.IsNullOrWhiteSpace(PromoCode) || AppliedPromo != null)
                {
                    // Reset applied promo on empty field or Reset button pressed
                    AppliedPromo = null;
                    PromoCode = null;
                }
                else
                {
                    AppliedPromo = await _productsService.GetPromoByCode(PromoCode);

                    if (string.IsNullOrWhiteSpace(AppliedPromo?.PromoId))
                    {
                        AppliedPromo = null;
                        alertMessageTask = ShowAlert(string.Empty, Localization.LocalizationResource.CheckOut_PromoCodeError);
                    }
                    else
                    {
                        alertMessageTask = ShowAlert(string.Empty, Localization.LocalizationResource.CheckOur_PromoCodeSuccess);
                        // Cashback and a promo are mutually exclusive, so the toggle is turned off
                        // once the promo is accepted.
                        UseCashback = false;
                    }
                }

                // Reloading the checkout makes the totals reflect the promo that was just applied,
                // rejected or reset.
                await Task.WhenAll(alertMessageTask, InitCheckoutAsync());
            }
            catch (Exception exception)
            {
                Logger.Warn(nameof(CheckOutPageViewModel), "ApplyPromoAsync exception", exception);
                await ShowDefaultErrorAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Without a promo, it fetches the plain checkout and, for authorized users, resets
        /// cashback to zero using that checkout's version, keeping the returned copy. With a promo,
        /// it first resets cashback on the existing checkout, discards that result, and then
        /// fetches the checkout for the promo code. Errors propagate to the caller.
        /// </summary>
        private async Task InitCheckoutAsync()
        {
            try
            {
                if (User != null)
                {
                    if (string.IsNullOrWhiteSpace(AppliedPromo?.PromoId))
                    {
                        var checkout = await _orderService.GetCheckoutAsync();

                        if (ProfileService.IsAuthorized)
                        {
                            checkout = await _orderService.UpdateCashbackAsync(0, checkout.Version);
                        }

                        Checkout = checkout;
                    }
                    else
                    {
                        if (Checkout != null && ProfileService.IsAuthorized)
                        {
                            // Reset applied cashback
                            await _orderService.UpdateCashbackAsync(0, Checkout.Version);
                        }

                        Checkout = await _orderService.GetCheckoutAsync(AppliedPromo.PromoCode);
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// A null user leaves the empty User from the constructor in place. A failure swaps in a
        /// fresh empty User and is swallowed, so Initialize continues as a guest checkout.
        /// </summary>
        private async Task InitUserAsync()
        {
            try
            {
                var user = await ProfileService.GetCurrentUserAsync();

                if (user != null)
                {
                    User = user;
                    IsAccrualFundsVisible = true;
                }
            }
            catch (Exception)
            {
                User = new User();
            }
        }

        /// <summary>
        /// Selects the first method by default; an empty list leaves nothing selected, because
        /// SelectShippingMethod ignores null.
        /// </summary>
        private async Task InitShippingAsync()
        {
            ShippingMethods = await _orderService.GetShippingMethodsAsync();
            await SelectShippingMethod(ShippingMethods.FirstOrDefault());
        }

        /// <summary>
        /// Runs as async void behind ConfirmCommand and returns at once when SetBusy reports false.
        /// Checks run in this order: names, required delivery fields, phone, optional registration,
        /// payment method, promo recheck, then order creation. Each failed check shows one alert
        /// and stops.
        /// </summary>
        private async void ConfirmAsync()
        {
            if (!SetBusy())
            {
                return;
            }

            try
            {
                // A missing name counts as length 0, so both null and "Al" fail the
                // three-character minimum.
                if ((User?.FirstName?.Length ?? 0) < 3)
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.FirstName_TooShort, LocalizationResource.Ok);
                    return;
                }

                if ((User?.LastName?.Length ?? 0) < 3)
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.LastName_TooShort, LocalizationResource.Ok);
                    return;
                }

                // Because && binds tighter than ||, this reads as (courier and the address is
                // incomplete) or the phone is empty or (not courier and no warehouse). Courier
                // orders need a city, a street of five or more characters and a house; all other
                // methods need a warehouse.
                if (IsShipCourier &&
                    (string.IsNullOrWhiteSpace(Street) || Street.Length < 5 ||
                    string.IsNullOrWhiteSpace(House) ||
                    City == null) ||
                    string.IsNullOrEmpty(User?.PhoneNumber) ||
                    (!IsShipCourier && Warehouse == null))
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.Ckeckout_ErrorText, LocalizationResource.Ok);
                    return;
                }

                // The pattern is not anchored, so it passes when any part of the number matches
                // three digits, optionally in parentheses, then two and two digits with optional
                // dashes or spaces. For example, "(067) 12-34" matches as "(067)", " 12", "-34",
                // and so does "0671234".
                if (!Regex.Match(User?.PhoneNumber, @"\(?\d{3}\)?-? *\d{2}-? *-?\d{2}").Success)
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.SupportPage_IncorrectPhoneNumber, LocalizationResource.Ok);
                    return;
                }

                // Registration runs before payment so that a cancelled or invalid sign-up stops
                // the order.
                if (!await RegisterIfNeededAsync())
                {
                    return;
                }

                // SelectShippingMethod preselects a payment method only when exactly one exists;
                // otherwise the popup asks for one.
                var paymentId = SelectedPaymentMethod?.HydraId;

                if (string.IsNullOrWhiteSpace(paymentId))
                {
                    paymentId = await GetPaymentMethodIdAsync();
                }

                // A blank id from the popup ends the confirm without any message.
                if (string.IsNullOrWhiteSpace(paymentId))
                {
                    return;
                }

                IsBusy = true;

                // The promo is fetched again and evaluated by the server. An Active value of 0
                // raises PromoException, which the handler below turns into the promo failure
                // alert without creating an order. For authorized users, cashback is zeroed first
                // because it cannot be combined with the promo.
                if (!string.IsNullOrWhiteSpace(AppliedPromo?.PromoId))
                {
                    // Check if promo will be active on confirm
                    var promo = await _productsService.GetPromoByCode(AppliedPromo.PromoCode);

                    if (ProfileService.IsAuthorized)
                    {
                        await _orderService.UpdateCashbackAsync(0, Checkout.Version);
                    }

                    var promoCondition = await _orderService.CalculatePromo(promo);

                    if (promoCondition.Active == 0)
                    {
                        throw new PromoException($"Cannot apply promo ({promo?.PromoId}) to checkout ({Checkout?.Id})", promo);
                    }
                }

                // Warehouse is null-conditional because courier delivery has none; for the other
                // methods, the street fields are whatever the form holds.
                var shippingAddress = new ShippingAddress
                {
                    City = City.HydraId,
                    Warehouse = Warehouse?.HydraId,
                    Type = SelectedShippingMethod.Type,
                    Street = Street,
                    House = House,
                    Apartment = Apartment
                };
                var order = await _orderService.CreateOrderAsync(User, paymentId, shippingAddress, SelectedShippingMethod.HydraId, Comment);

                await OnOrderCreatedAsync(order);
            }
            catch (PromoException pException)
            {
                // Logs the promo id and the server's Active value carried by the exception.
                Logger.Info(nameof(CheckOutPageViewModel), $"ConfirmAsync - PromoException Id:{pException.Promo?.PromoId}; active: {pException.ActiveResponse?.ResponseObject?.Active}", pException);
                await ShowAlert(LocalizationResource.Error, LocalizationResource.CheckOut_PromoCodeUnsuccess);
            }
            catch (Exception exception)
            {
                // A TaskCanceledException is still processed, but no error dialog is shown for it.
                ProcessException(exception);
                if (!(exception is TaskCanceledException))
                {
                    await ShowDefaultErrorAsync();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The popup completes the TaskCompletionSource with the chosen method. NavigateAsync
        /// returns once the popup is shown, and the await on tcs.Task waits until the user picks.
        /// </summary>
        private async Task<string> GetPaymentMethodIdAsync()
        {
            var tcs = new TaskCompletionSource<PaymentMethod>();

            var parameters = new NavigationParameters
            {
                { "tcs", tcs },
                { "payment_methods", PaymentMethods }
            };

            await Navigation.NavigateAsync("PaymentMethodsPopUp", parameters);

            return (await tcs.Task).HydraId;
        }

        /// <summary>
        /// Offline gateways flag the order to show card info and open the processed-order page.
        /// Other gateways capture the payment, require a payment URL in the captured details,
        /// replace the current page through the "../" relative route, and then create a new cart.
        /// The ArgumentException thrown when the URL is missing reaches ConfirmAsync's general
        /// handler.
        /// </summary>
        private async Task OnOrderCreatedAsync(Order order)
        {
            var parameters = new NavigationParameters
            {
                { "order_id", order.Id },
                { "order", order }
            };
            if (order.Payment.Gateway == Gateway.offline)
            {
                order.ShowCardInfo = true;
                await NavigateAsync("ProcessedOrderPage", parameters);
            }
            else
            {
                order.Payment = await _orderService.CapturePaymentAsync(order.Payment.Id);

                if (string.IsNullOrWhiteSpace(order.Payment?.CapturedDetails?.Url))
                {
                    throw new ArgumentException("Cannot find paynent url for selected payment mehtod: " + order.Payment.Id);
                }

                await Navigation.NavigateAsync("../LiqPayPage", parameters);
                await _orderService.CreateCartAsync();
            }
        }

        private Task<bool> RegisterIfNeededAsync()
        {
            // Resolves to true at once when registration was not requested.
            return IsRegisterMe ? RegisterNewUser() : Task.FromResult(true);
        }

        private void ExecuteRegisterMeCommand()
        {
            IsRegisterMe = !IsRegisterMe;
        }

        /// <summary>
        /// The popup edits the same User instance and returns the password through the
        /// TaskCompletionSource; a null result means it was cancelled. The email must match
        /// Constants.EMAIL_REGEX, and the password must be non-blank and at least
        /// Res.MinimumPasswordLength characters long. On success, User.Id takes the new account id,
        /// so the order is created for that account.
        /// </summary>
        private async Task<bool> RegisterNewUser()
        {
            var tcs = new TaskCompletionSource<string>();

            var parameters = new NavigationParameters
            {
                { "user", User },
                { "tcs", tcs }
            };

            await Navigation.NavigateAsync("RegisterNewUserPopup", parameters);

            if ((Password = await tcs.Task) != null)
            {
                if (string.IsNullOrWhiteSpace(User.Email) || !Regex.IsMatch(User.Email, Constants.EMAIL_REGEX))
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.SignUp_IncorrectEmail, LocalizationResource.Ok);
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Password))
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.SignIn_EnterPassword, LocalizationResource.Ok);
                    return false;
                }

                if (Password.Length < Res.MinimumPasswordLength)
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.Password_TooShort, LocalizationResource.Ok);
                    return false;
                }

                var response = await _authService.RegisterNew(User, Password);
                if (response.Succeed)
                {
                    User.Id = response.ResponseObject;
                    return true;
                }

                await ShowDefaultErrorAsync();
                return false;
            }

            return false;
        }

        /// <summary>
        /// Clears IsBusy only after NavigateAsync returns; there is no try block, so a navigation
        /// failure leaves it set.
        /// </summary>
        private async void GoToAgreement()
        {
            if (!SetBusy())
            {
                return;
            }

            await Navigation.NavigateAsync("ContractPage");

            IsBusy = false;
        }

        /// <summary>
        /// Sends the chosen amount together with the current checkout version and keeps the
        /// previous checkout's Cashback value on the returned checkout before replacing it. The
        /// alert shows the API message for an APIResponseException and the generic Error text
        /// otherwise.
        /// </summary>
        private async void OnCashbackAmountChanged(decimal val)
        {
            try
            {
                var checkout = await _orderService.UpdateCashbackAsync(val, Checkout.Version);
                checkout.Cashback = Checkout.Cashback;
                Checkout = checkout;
            }
            catch (Exception exception)
            {
                ProcessException(exception);
                var errorMessage = LocalizationResource.Error;
                if (exception is APIResponseException apiResponseException)
                {
                    errorMessage = apiResponseException.Message;
                }

                await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, errorMessage, LocalizationResource.Ok);
            }
        }

        /// <summary>
        /// Marks only the given method as selected, then derives the three delivery flags from the
        /// configured ids. It clears the city, warehouse and address, because they belonged to the
        /// previous method. The payment method is auto-selected only when the list has exactly one
        /// entry: with two methods, SelectedPaymentMethod becomes null and Confirm opens the popup.
        /// </summary>
        private async Task SelectShippingMethod(ShippingMethod method)
        {
            if (method == null)
            {
                return;
            }

            ShippingMethods.ForEach(m => m.IsSelected = m == method);
            var selected = ShippingMethods.FirstOrDefault(m => m.IsSelected);
            var config = await _configService.GetConfigurationAsync();
            IsShipNP = selected?.Id == config.ShipNewPostId;
            IsShipShop = selected?.Id == config.ShipShopId;
            IsShipCourier = selected?.Id == config.ShipCourierId;
            City = null;
            Warehouse = null;
            Street = null;
            House = null;
            Apartment = null;
            PaymentMethods = selected?.PaymentMethods;
            SelectedPaymentMethod = PaymentMethods?.Count == 1 ? PaymentMethods[0] : null;
        }

        /// <summary>
        /// Called lazily by the list page through the delegate passed in ChangeNPCity. It throws
        /// when no method matches the configured id or the method has no delivery service. Each
        /// item carries the city name, starts unselected, and holds the City as its payload for
        /// OnNavigatedTo.
        /// </summary>
        private async Task<List<SelectedItem>> GetNPCities()
        {
            var config = await _configService.GetConfigurationAsync();
            var npMethod = ShippingMethods.FirstOrDefault(method => method.Id == config.ShipNewPostId);

            if (npMethod?.DeliveryService == null)
            {
                throw new Exception("Cannot find new post shipping method");
            }

            var cities = await _orderService.GetCitiesAsync(npMethod.DeliveryService.Id);
            return cities.Select(city => new SelectedItem(city.Name, false, city)).ToList();
        }

        /// <summary>
        /// Same lookup as GetNPCities, keyed by the courier id; the courier method's delivery
        /// service decides which cities are offered.
        /// </summary>
        private async Task<List<SelectedItem>> GetCourierCities()
        {
            var config = await _configService.GetConfigurationAsync();
            var courierMethod = ShippingMethods.FirstOrDefault(method => method.Id == config.ShipCourierId);

            if (courierMethod?.DeliveryService == null)
            {
                throw new Exception("Cannot find new post shipping method");
            }

            var cities = await _orderService.GetCitiesAsync(courierMethod.DeliveryService.Id);
            return cities.Select(city => new SelectedItem(city.Name, false, city)).ToList();
        }

        /// <summary>
        /// Relies on City being set, which ChangeNPWarehouse checks before it opens the list page.
        /// </summary>
        private async Task<List<SelectedItem>> GetNPWarehouses()
        {
            var warehouses = await _orderService.GetWarehousesAsync(City.Id);
            return warehouses.Select(warhouse => new SelectedItem(warhouse.Name, false, warhouse)).ToList();
        }

        private async Task<List<SelectedItem>> GetShopCities()
        {
            var config = await _configService.GetConfigurationAsync();
            var shopMethod = ShippingMethods.FirstOrDefault(method => method.Id == config.ShipShopId);

            if (shopMethod?.DeliveryService == null)
            {
                throw new Exception("Cannot find shop shipping method");
            }

            var cities = await _orderService.GetShopCitiesAsync(shopMethod.DeliveryService.Id);
            return cities.Select(city => new SelectedItem(city.Name, false, city)).ToList();
        }

        /// <summary>
        /// Uses the shop endpoint for the chosen city; ChangeShopWarehouse ensures City is non-null
        /// first.
        /// </summary>
        private async Task<List<SelectedItem>> GetShops()
        {
            var warehouses = await _orderService.GetShopsInCityAsync(City.Id);
            return warehouses.Select(warhouse => new SelectedItem(warhouse.Name, false, warhouse)).ToList();
        }

        /// <summary>
        /// Opens the shared list page with a title, placeholder, empty-result text, the loader
        /// delegate and the return key "city" that OnNavigatedTo reads. IsBusy is cleared when
        /// navigation returns, not when a city is picked.
        /// </summary>
        private async Task ChangeNPCity()
        {
            if (!SetBusy())
            {
                return;
            }

            Func<Task<List<SelectedItem>>> getSelectItems = GetNPCities;
            var parameters = new NavigationParameters
            {
                {"_title_key_", LocalizationResource.CheckOut_City},
                {"_return_key_", "city"},
                {"_query_placeholder_", LocalizationResource.NP_SelectCity},
                {"_empty_result_message_", LocalizationResource.NP_NoCity},
                {"_get_select_items_task_", getSelectItems}
            };
            await Navigation.NavigateAsync("SelectedListPage", parameters);
            IsBusy = false;
        }

        /// <summary>
        /// A city must be chosen first because warehouses are loaded by City.Id; without one, it
        /// alerts and releases busy before returning.
        /// </summary>
        private async Task ChangeNPWarehouse()
        {
            if (!SetBusy())
            {
                return;
            }

            if (City == null)
            {
                await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.CheckOut_ChooseCity, LocalizationResource.Ok);
                IsBusy = false;
                return;
            }

            Func<Task<List<SelectedItem>>> getSelectItems = GetNPWarehouses;
            var parameters = new NavigationParameters
            {
                {"_title_key_", LocalizationResource.NP_Warehouse},
                {"_return_key_", "warehouse"},
                {"_query_placeholder_", LocalizationResource.NP_SelectWarehouse},
                {"_empty_result_message_", LocalizationResource.NP_NoWarehouse},
                {"_get_select_items_task_", getSelectItems}
            };
            await Navigation.NavigateAsync("SelectedListPage", parameters);
            IsBusy = false;
        }

        /// <summary>
        /// Same flow as ChangeNPCity, but with shop texts and the shop city loader.
        /// </summary>
        private async Task ChangeShopCity()
        {
            if (!SetBusy())
            {
                return;
            }

            Func<Task<List<SelectedItem>>> getSelectItems = GetShopCities;
            var parameters = new NavigationParameters
            {
                {"_title_key_", LocalizationResource.CheckOut_City},
                {"_return_key_", "city"},
                {"_query_placeholder_", LocalizationResource.Shop_SelectCity},
                {"_empty_result_message_", LocalizationResource.Shop_NoCity},
                {"_get_select_items_task_", getSelectItems}
            };
            await Navigation.NavigateAsync("SelectedListPage", parameters);
            IsBusy = false;
        }

        /// <summary>
        /// Returns a shop under the "warehouse" key, so shop pickup points are stored in Warehouse
        /// just like post offices.
        /// </summary>
        private async Task ChangeShopWarehouse()
        {
            if (!SetBusy())
            {
                return;
            }

            if (City == null)
            {
                await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.CheckOut_ChooseCity, LocalizationResource.Ok);
                IsBusy = false;
                return;
            }

            Func<Task<List<SelectedItem>>> getSelectItems = GetShops;
            var parameters = new NavigationParameters
            {
                {"_title_key_", LocalizationResource.Shop_DeliveryPoint},
                {"_return_key_", "warehouse"},
                {"_query_placeholder_", LocalizationResource.Shop_EnterDeliveryPoint},
                {"_empty_result_message_", LocalizationResource.Shop_NoDeliveryPoint},
                {"_get_select_items_task_", getSelectItems}
            };
            await Navigation.NavigateAsync("SelectedListPage", parameters);
            IsBusy = false;
        }

        /// <summary>
        /// Reuses the shop placeholder and empty-result texts with the courier city loader; the
        /// result arrives under "city".
        /// </summary>
        private async Task ChangeCourierCityAsync()
        {
            if (!SetBusy())
            {
                return;
            }

            Func<Task<List<SelectedItem>>> getSelectItems = GetCourierCities;
            var parameters = new NavigationParameters
            {
                {"_title_key_", LocalizationResource.CheckOut_City},
                {"_return_key_", "city"},
                {"_query_placeholder_", LocalizationResource.Shop_SelectCity},
                {"_empty_result_message_", LocalizationResource.Shop_NoCity},
                {"_get_select_items_task_", getSelectItems}
            };
            await Navigation.NavigateAsync("SelectedListPage", parameters);
            IsBusy = false;
        }
    }
}
