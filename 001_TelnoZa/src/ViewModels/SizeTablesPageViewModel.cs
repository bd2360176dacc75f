/*
 * Shows a size-table image named by SizeTable, whose AutoInitialize attribute carries the
 * IMAGE_URL key. When the value is still empty after base initialization, a placeholder name for
 * the current UI language is used instead.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using TelnoZa.Annotations;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;

namespace TelnoZa.ViewModels
{
    public class SizeTablesPageViewModel : BaseViewModel
    {
        private string _sizeTable;

        [AutoInitialize(Constants.IMAGE_URL, true)]
        public string SizeTable { get => _sizeTable; private set => SetProperty(ref _sizeTable, value); }

        public SizeTablesPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);

                // The culture name is lowercased and searched for substrings, with "ua" tested
                // before "ru". For example, "uk-UA" gives ua, "ru-RU" gives ru, and anything else,
                // such as "en-US", gives en.
                string lang = LocalizationResource.Culture.Name.ToLower();
                string locale = "";
                if (lang.Contains("ua"))
                {
                    locale = "ua";
                }
                else if (lang.Contains("ru"))
                {
                    locale = "ru";
                }
                else
                {
                    locale = "en";
                }
                // The placeholder applies only when the value is still null or empty after
                // base.Initialize. The name is sizetable_placeholder_ plus the locale, for example
                // sizetable_placeholder_ru.
                if (SizeTable.IsNullOrEmpty())
                    SizeTable = "sizetable_placeholder_" + locale;
                // IsInitialized is set only on success. An InitializeException is swallowed
                // silently and other exceptions are logged; both leave it unset.
                IsInitialized = true;
            }
            catch (InitializeException) { }
            catch (Exception e)
            {
                Logger.Error(nameof(SizeTablesPageViewModel), "Initizlize exception", e);
            }
        }
    }
}
