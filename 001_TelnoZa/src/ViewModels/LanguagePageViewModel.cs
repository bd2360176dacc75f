/*
 * Offers two cultures, Ukrainian (uk-UA) and neutral English, as capitalised native-language
 * labels and sends the picked culture back to the previous page. Initialize builds Languages from
 * Cultures in the same order, and SelectLanguage depends on that order. It uses a tapped item's
 * position in Languages to find its culture and returns that culture's Name under the "language"
 * key, the same key CurrentCulture is tagged with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class LanguagePageViewModel : BaseViewModel
    {
        #region -- Public properties --
        /// <summary>
        /// Languages is built from this list, and SelectLanguage maps between the two by index, so
        /// they must keep the same length and order.
        /// </summary>
        private List<CultureInfo> _cultures = null;
        public List<CultureInfo> Cultures
        {
            get => _cultures;
            set => SetProperty(ref _cultures, value);
        }

        private List<LanguageValue> _languages;
        public List<LanguageValue> Languages
        {
            get => _languages;
            private set => SetProperty(ref _languages, value);
        }

        private string _currentCulture;
        [AutoInitialize("language", true)]
        public string CurrentCulture
        {
            get => _currentCulture;
            set => SetProperty(ref _currentCulture, value);
        }

        private ICommand _selectLanguageCommand;
        public ICommand SelectLanguageCommand => _selectLanguageCommand ?? (_selectLanguageCommand = new Command<LanguageValue>(SelectLanguage));
        #endregion

        public LanguagePageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);

                Cultures = new List<CultureInfo>
                {
                    new CultureInfo("uk-UA"),
                    new CultureInfo("en")
                };

                // Each culture becomes one LanguageValue. It is marked selected only when its
                // display name exactly equals CurrentCulture.
                Languages = Cultures
                    .Select(x =>
                    {
                        // A neutral culture such as "en" shows its own native name. A specific one
                        // such as "uk-UA" shows its parent's name, so the region is left out of
                        // the label.
                        string name = x.IsNeutralCulture
                            ? x.NativeName
                            : x.Parent?.NativeName;
                        // Only a lowercase first character is changed, so a name like "english"
                        // becomes "English". A null or empty name is left as it is.
                        if (!String.IsNullOrEmpty(name) && Char.IsLower(name[0]))
                            name = name.First().ToString().ToUpper() + name.Substring(1);

                        return new LanguageValue
                        {
                            Name = name,
                            IsSelected = name == CurrentCulture
                        };
                    })
                    .ToList();
            }
            catch (InitializeException)
            {
                // An InitializeException raised above shows the default error and then leaves the
                // page.
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
            catch (Exception ex)
            {
                Logger.Error(nameof(LanguagePageViewModel), "Initizlize exception", ex);
            }
        }

        #region -- Private helpers --
        private async void SelectLanguage(LanguageValue lang)
        {
            // Nothing happens unless SetBusy reports true. The finally block clears IsBusy whether
            // navigation succeeds or throws.
            if (!SetBusy())
                return;

            try
            {
                // The index of the tapped item in Languages selects its culture. For example,
                // position 0 sends back "uk-UA".
                int index = Languages.IndexOf(lang);
                await Navigation.GoBackAsync(new NavigationParameters { { "language", Cultures[index].Name } } );
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
