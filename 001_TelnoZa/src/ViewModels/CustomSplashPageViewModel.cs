/*
 * Shows a splash image with a skip button and a countdown, then replaces the navigation stack with
 * a target page. The countdown restarts on each OnAppearing. A timer ticks once a second, updates
 * the skip label and closes the splash when the count reaches zero, while SkipCommand closes it
 * early. SetNavigateUri can change the target URI and parameters before the splash closes.
 */
using System;
using System.Threading;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using Xamarin.Essentials;

namespace TelnoZa.ViewModels
{
    public class CustomSplashPageViewModel : BaseViewModel
    {
        protected readonly ICommonService _commonService;
        private const int _default_seconds = 3;
        private Timer _timer;
        
        public int _secondsLeft;
        private string _splashPath;
        private string _skipLabel;
        private INavigationParameters _parameters;

        public string SplashPath
        {
            get => _splashPath;
            set => SetProperty(ref _splashPath, value);
        }

        public string SkipLabel
        {
            get => _skipLabel;
            set => SetProperty(ref _skipLabel, value);
        }
        
        public ICommand SkipCommand { get; }

        private string _navigateUri = "MainTabbedPage?selectedTab=MainCarouselPage";
        
        public CustomSplashPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, ICommonService commonService) : base(logService, navigationService, profileService, pageDialogService)
        {
            _commonService = commonService;
            // Created stopped; OnAppearing starts it.
            _timer = new Timer(UpdateTimer, null, Timeout.Infinite, Timeout.Infinite);
            SkipCommand = GetBusyCommand(CloseSplash);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            SplashPath = _commonService.GetSplashImagePath();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            _secondsLeft = _default_seconds;
            // The first tick fires at once, so starting from 3 the label shows 2, then 1, and the
            // splash closes on the tick that reaches 0, about two seconds after appearing.
            _timer.Change(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1));
        }

        private void UpdateTimer(object stateInfo)
        {
            _secondsLeft--;
            
            // Timer callbacks run on a thread-pool thread, so the close is posted to the main
            // thread.
            if(_secondsLeft <= 0)
                MainThread.BeginInvokeOnMainThread(CloseSplash);

            SkipLabel = $"{LocalizationResource.CustomSplash_Skip} ({_secondsLeft})";
        }

        public void SetNavigateUri(string uri, INavigationParameters parameters = null)
        {
            _navigateUri = uri;
            _parameters = parameters;
        }

        private async void CloseSplash()
        {
            // Stops a second close when the timer and the skip button both fire; stopping the
            // timer below prevents further ticks.
            if(IsBusy)
                return;
            
            IsBusy = true;
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            // The leading slash makes Prism navigate absolutely, replacing the navigation stack so
            // going back does not return to the splash.
            await NavigateAsync("/" + _navigateUri, _parameters);
            IsBusy = false;
        }
    }
}
