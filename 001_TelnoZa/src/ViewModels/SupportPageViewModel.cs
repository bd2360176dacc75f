/*
 * Backs the support page: it loads the contact phone numbers and the current user, and offers
 * commands to call a number, request a callback, or open the shop's Instagram, Telegram or
 * Messenger. Initialize fills NumberList from the configuration with one CommunicationNumbers per
 * phone, so each list row can pass its own item to MakeCallCommand. The callback flow opens a
 * popup and waits on a TaskCompletionSource that the popup receives as a navigation parameter.
 * Each social command tries the app URI first and falls back to the web address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;

using Xamarin.Essentials;

using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Localization;

using System.Windows.Input;
using Xamarin.Forms;
using TelnoZa.Views;

namespace TelnoZa.ViewModels
{
    public class SupportPageViewModel : BaseViewModel
    {
        readonly IConfigService _configService;

        /// <summary>
        /// Each app URI pairs with the web URI that follows it; the web one opens when no installed
        /// app accepts the app scheme.
        /// </summary>
        private const string InstagramAppUri = "instagram://user?username=sampleshop";
        private const string InstagramWebUri = "https://www.instagram.com/sampleshop/";
        private const string MessengerAppUri = "fb-messenger://user-thread/sampleshop";
        private const string MessengerWebUri = "https://m.facebook.com/sampleshop/";
        private const string TelegramAppUri = "tg://resolve?domain=sampleshop";
        private const string TelegramWebUri = "https://www.t.me/sampleshop";

        
		#region [  Fields  ]

		List<CommunicationNumbers> _numberList;

		#endregion

		#region [  Properties  ]

		public List<CommunicationNumbers> NumberList
		{
			get => _numberList;
			set => SetProperty(ref _numberList, value);
		}

        User _user;
        public User User
        {
            get => _user;
            private set => SetProperty(ref _user, value);
        }

        Configuration _configuration;
        public Configuration Configuration
        {
            get => _configuration;
            set => SetProperty(ref _configuration, value);
        }

        #endregion

        #region [  Commands  ]

        ICommand _makeCallCommand;
		public ICommand MakeCallCommand =>
            _makeCallCommand ??= new Command<CommunicationNumbers>(
                (CommunicationNumbers number) => ExecuteMakeCallCommand(number));
        
        ICommand _makeCallBackCommand;
        public ICommand MakeCallBackCommand =>
            _makeCallBackCommand ??= new Command(async () => await ExecuteMakeCallBackCommand());

        ICommand _telegramCommand;
        public ICommand TelegramCommand =>
            _telegramCommand ??= new Command(OpenTelegram);

        ICommand _instagramCommand;
        public ICommand InstagramCommand =>
            _instagramCommand ??= new Command(OpenInstagram);

        ICommand _messengerCommand;
        public ICommand MessengerCommand =>
            _messengerCommand ??= new Command(OpenMessenger);

        #endregion

        public SupportPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            IConfigService configService
        ) : base (logService, navigationService, profileService, pageDialogService)
        {
            _configService = configService;
            
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            try
            {
                Configuration = await _configService.GetConfigurationAsync();
                // Wraps each configured phone string in a bindable item; a null ContactPhones
                // throws here and takes the error path.
                NumberList = Configuration.ContactPhones.Select(x => new CommunicationNumbers() { Tel = x }).ToList();

                User = await ProfileService.GetCurrentUserAsync();

                // Set only after both loads succeed; any failure shows the default error and
                // navigates back instead.
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                await ShowDefaultErrorAsync();
                await BackAsync();
                return;
            }
        }
		
        #region [  Methods  ]

        /// <summary>
        /// async void because a Command invokes it; exceptions are caught inside so they never
        /// escape to the caller.
        /// </summary>
        async void ExecuteMakeCallCommand(CommunicationNumbers number)
        {
            if (!SetBusy())
                return;

            try
            {
                // The call starts only when the user confirms; declining just ends the busy state.
                var answer = await PageDialogService.DisplayAlertAsync(LocalizationResource.Support_ConfirmCall, LocalizationResource.Support_Confirmation, LocalizationResource.Support_Yes, LocalizationResource.Support_No);
                if (answer)
                    await Launcher.OpenAsync( new Uri("tel://" + number.Tel));
             }
            catch (Exception e)
            {
                ProcessException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteMakeCallBackCommand()
        {
            if (!SetBusy())
                return;

            try
            {
                TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
                // The popup gets the completion source and a prefilled number: the user's own
                // phone, or "+380" when that is unknown.
                NavigationParameters parameters = new NavigationParameters() { { "tcs", tcs }, { "phone_number", User?.PhoneNumber ?? "+380" } };
                await NavigateAsync(nameof(CallBackPopUp), parameters);
                // Suspends until the popup completes or cancels the task; a cancellation arrives
                // as TaskCanceledException in the catch below.
                var number = await tcs.Task;
                // Only strings of exactly 12 characters are sent; blank input, or 11 or 13
                // characters, shows the incorrect-number alert instead.
                if (string.IsNullOrWhiteSpace(number) || number.Length != 12)
                {
                    await PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.SupportPage_IncorrectPhoneNumber, LocalizationResource.Ok);
                    IsBusy = false;
                    return;
                }

                IsBusy = true;
                await ProfileService.SendCallbackRequestAsync(number);
                await PageDialogService.DisplayAlertAsync(LocalizationResource.Support_Thanks, LocalizationResource.Support_CallBackSended, LocalizationResource.Ok);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Cancelling the popup shows the user no error, but the exception still goes to
                // ProcessException.
                if(!(ex is TaskCanceledException))
                    await ShowDefaultErrorAsync();
                ProcessException(ex);
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void OpenInstagram()
        {
            // TryOpenAsync returns false when no app can handle the URI, and only then does the
            // browser link open.
            if (!await Launcher.TryOpenAsync(InstagramAppUri))
            {
                await Launcher.OpenAsync(new Uri(InstagramWebUri));
            }
        }

        async void OpenTelegram()
        {
            if (!await Launcher.TryOpenAsync(TelegramAppUri))
            {
                await Launcher.OpenAsync(new Uri(TelegramWebUri));
            }
        }

        async void OpenMessenger()
        {
            if (!await Launcher.TryOpenAsync(MessengerAppUri))
            {
                await Launcher.OpenAsync(new Uri(MessengerWebUri));
            }
        }
		
		#endregion
	}

	/// <summary>
	/// Bindable wrapper for one phone string, so list items can notify on change and be passed as
	/// command parameters.
	/// </summary>
	public class CommunicationNumbers : Prism.Mvvm.BindableBase
	{
		#region [  Fields  ]

		string _tel;

		#endregion

		#region [  Properties  ]

		public string Tel
		{
			get => _tel;
			set => SetProperty(ref _tel, value);
		}

		#endregion
    }
}
