/*
 * Runs the main tab bar. After initialisation it shows a one-time "MainPopup" when the fetched
 * popup info has content. It watches tab changes through OnPropertyChanged. Switching to tab 3
 * while that tab is at its root and the user is not authorised opens "VerificationPopup". The
 * first tab change after a language switch is skipped instead.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;

namespace TelnoZa.ViewModels
{
    public class MainTabbedPageViewModel : BaseViewModel
    {
        #region -- Public properties --
        private readonly ICommonService _commonService;

        /// <summary>
        /// Makes the popup check run at most once per view-model instance.
        /// </summary>
        bool _popupwaschecked = false;

        private int _currentIndex;
        public int CurrentIndex
        {
            get => _currentIndex;
            set => SetProperty(ref _currentIndex, value);
        }

        private bool _isCurrentTabRoot;
        public bool IsCurrentTabRoot
        {
            get => _isCurrentTabRoot;
            set => SetProperty(ref _isCurrentTabRoot, value);
        }
        #endregion

        #region -- Private properties --
        private bool _isLangChanged;
        /// <summary>
        /// Set through the "tab_language" key. OnCurrentIndexChanged clears it the first time it
        /// acts on it.
        /// </summary>
        [AutoInitialize("tab_language", false)]
        public bool IsLangChanged
        {
            get => _isLangChanged;
            private set => SetProperty(ref _isLangChanged, value);
        }
        #endregion

        #region -- Ctor --
        public MainTabbedPageViewModel(ICommonService commonService, ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
            _commonService = commonService;
        }
        #endregion

        #region -- Overrides --
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Starts the check without awaiting it, so Initialize returns before the popup info
            // arrives.
            CheckPopupAsync();
        }
        #endregion

        #region -- Private helpers --
        private async Task CheckPopupAsync()
        {
            try
            {
                if (_popupwaschecked == true)
                    return;

                _popupwaschecked = true;
                Logger.Trace(this);
                var info = await _commonService.GetMainPopupAsync();
                // Waits half a second after fetching and before navigating to the popup.
                await Task.Delay(500);

                // The popup is skipped only when Text, Button and IconUrl are all blank. A null
                // info counts as all blank.
                if (string.IsNullOrWhiteSpace(info?.Text) && string.IsNullOrWhiteSpace(info?.Button) && string.IsNullOrWhiteSpace(info?.IconUrl))
                    return;

                NavigationParameters parameters = new NavigationParameters { { "_popup_info_", info } };
                await NavigateAsync("MainPopup", parameters);
            }
            catch (Exception ex)
            {
                Logger.Debug(this, "", ex);
            }
        }
        #endregion

        #region -- Overrides --
        /// <summary>
        /// Every property change passes through here. Only a CurrentIndex change triggers the tab
        /// check.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.PropertyName == nameof(CurrentIndex))
                OnCurrentIndexChanged();
        }
        #endregion

        #region -- Private helpers --
        private async void OnCurrentIndexChanged()
        {
            // A pending language-change flag takes up exactly one index change and then resets.
            if (IsLangChanged)
            {
                IsLangChanged = false;
                return;
            }

            // Only one case opens the popup. For example, index 3 at root with no authorisation
            // opens it. Index 2, or the same tab with a signed-in user, returns here.
            if (CurrentIndex != 3 || !IsCurrentTabRoot || ProfileService.IsAuthorized)
                return;

            await Navigation.NavigateAsync("VerificationPopup");
        }
        #endregion
    }
}
