/*
 * Settings screen that shows the current app language, app version and configuration version. It
 * opens the system notification and GPS settings through ISettingsHelper and drives a language
 * change. ChangeLanguage opens LanguagePopup with the current language name. When this page is
 * navigated to with a "language" parameter, OnNavigatedTo applies that culture, stores it in
 * Preferences under "appLang" and resets navigation to MainTabbedPage.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class SettingsPageViewModel : BaseViewModel
    {
        public List<string> Sex { get; set; }

        private List<string> _languages;

        /// <summary>
        /// Uses the stored "appLang" preference unless it is missing or equals "ru", and otherwise
        /// uses LocalizationResource.Culture. A neutral culture shows its own native name, and a
        /// specific culture shows its parent's. The first letter is upper-cased when lowercase, so
        /// a native name such as "español" becomes "Español".
        /// </summary>
        public string AppLang
        {
            get
            {
                CultureInfo culture;
                // The "uk" default in this Get is only reached after ContainsKey succeeds, so it
                // merely reads the stored value. A stored "ru" falls through to the resource
                // culture.
                if (Preferences.ContainsKey("appLang") && Preferences.Get("appLang", "uk") != "ru")
                {
                    culture = new CultureInfo(Preferences.Get("appLang", LocalizationResource.Culture.Name));
                }
                else
                {
                    culture = LocalizationResource.Culture;
                }
                var name = culture.IsNeutralCulture ? culture?.NativeName : culture?.Parent?.NativeName;
                if (char.IsLower(name[0]))
                {
                    name = name.First().ToString().ToUpper() + name.Substring(1);
                }
                return name;
            }
        }
        public List<string> Languages { get => _languages; set => SetProperty(ref _languages, value); }

        /// <summary>
        /// Concatenates the localized label, a space, the version, then the build in parentheses
        /// with no space before it.
        /// </summary>
        public string AppVersion => LocalizationResource.AppVersion + " " + VersionTracking.CurrentVersion + "(" + VersionTracking.CurrentBuild + ")";

        string _configVersion;
        public string ConfigVersion { get => _configVersion; set => SetProperty(ref _configVersion, value); }

        public ICommand GoToPNCommand { get; }
        public ICommand GoToGPSCommand { get; }
        public ICommand LanguageCommand { get; }

        private readonly ISettingsHelper _settingsHelper;
        private readonly IConfigService _configService;

        public SettingsPageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, ISettingsHelper settingsHelper) : base(logService, navigationService, profileService, pageDialogService)
        {
            _configService = configService;
            _settingsHelper = settingsHelper;
            GoToPNCommand = new Command(ExecuteGoToPNCommand);
            GoToGPSCommand = new Command(ExecuteGoToGPSCommand);
            LanguageCommand = new Command(ChangeLanguage);
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            try
            {
                // A failure here is only logged at debug level. ConfigVersion then stays unset and
                // nothing is shown to the user.
                var config = await _configService.GetConfigurationAsync();
                ConfigVersion = LocalizationResource.Settings_ConfigVersion + ": " + config.Version;

            }
            catch(System.Exception ex)
            {
                Logger.Debug(this, "", ex);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // AppLang is computed on each read and raises no change itself, so a change of User is
            // used to make the view read it again.
            if (args.PropertyName == nameof(User)) RaisePropertyChanged(nameof(AppLang));
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.TryGetValue("language", out string language))
            {
                Extending.TrySetCulture(language);
                Preferences.Set("appLang", language);
                await Navigation.NavigateAsync(new System.Uri("app:///MainTabbedPage", System.UriKind.Absolute), new NavigationParameters { { "tab_language", true } });
            }
        }
        void ExecuteGoToPNCommand()
        {
            // Each settings shortcut is guarded by the busy flag, which is released as soon as the
            // helper call returns.
            if (!SetBusy()) { return; }
            _settingsHelper.OpenNotificationSettings();
            IsBusy = false;
        }
        void ExecuteGoToGPSCommand()
        {
            if (!SetBusy()) { return; }
            _settingsHelper.OpenGPSSettings();
            IsBusy = false;
        }

        async void ChangeLanguage()
        {
            if (!SetBusy()) { return; }
            // The value sent as "language" is AppLang's display name, such as "Español", not a
            // culture code.
            await Navigation.NavigateAsync("LanguagePopup", new NavigationParameters { { "language", AppLang } });
            IsBusy = false;
        }
    }
}
