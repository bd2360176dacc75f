/*
 * Lets the user pick one size variant and hands the choice back through a TaskCompletionSource
 * tagged with the TCS key, alongside the variant list tagged with SIZES. Choosing a variant
 * completes the task with it and goes back. Leaving the page by any path tries to cancel it, so a
 * caller awaiting the task resumes either with the variant or with cancellation.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using TelnoZa.Annotations;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelnoZa.ViewModels
{
    public class SizeVariantsPageViewModel : BaseViewModel
    {
        private List<Variant> _variants;

        [AutoInitialize(Constants.SIZES, true)]
        public List<Variant> Variants { get => _variants; private set => SetProperty(ref _variants, value); }

        [AutoInitialize(Constants.TCS, true)]
        public TaskCompletionSource<Variant> TCS { get; private set; }

        private ICommand _confirmVariantCommand;
        public ICommand ConfirmVariantCommand => _confirmVariantCommand ?? (_confirmVariantCommand = new Command<Variant>((variant) => ConfirmVariant(variant)));

        public SizeVariantsPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            
        }

        /// <summary>
        /// IsInitialized is set even when base initialization throws, so the page counts as ready
        /// whatever the parameters held.
        /// </summary>
        public async override void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
            }
            catch (InitializeException) { }
            catch (Exception e)
            {
                Logger.Error(nameof(SizeVariantsPageViewModel), "Initizlize exception", e);
            }

            IsInitialized = true;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // This also runs after ConfirmVariant, but TrySetCanceled does nothing on an already
            // completed task, so the chosen variant is kept. On any other exit the awaiting caller
            // sees cancellation.
            TCS?.TrySetCanceled();
        }

        [RunBusy]
        private async void ConfirmVariant(Variant variant)
        {
            // The result is set before navigating back, so it is in place before OnNavigatedFrom
            // tries to cancel.
            TCS?.TrySetResult(variant);
            await BackAsync();
        }
    }
}
