/*
 * Supplies the title and payment text for the delivery information page, and switches the title to
 * the characteristics variant when the page is opened with "is_description" set.
 */
using System;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Utils;

namespace TelnoZa.ViewModels
{
    public class DeliveryInfoPageViewModel : BaseViewModel
    {
        private bool _isThingDescription;
        private string _description;
        private string _paymentInfo;

        [AutoInitialize("is_description", false)]
        public bool IsThingDescription
        {
            get => _isThingDescription;
            set => SetProperty(ref _isThingDescription, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string PaymentInfo
        {
            get => _paymentInfo;
            set => SetProperty(ref _paymentInfo, value);
        }

        public DeliveryInfoPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
            Title = LocalizationResource.DeliveryInfo;
            // Any literal backslash-n sequence in the resource string becomes a real line break.
            PaymentInfo = LocalizationResource.DeliveryInfo_PaymentInfo.Replace("\\n", Environment.NewLine);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            
            // Checked only after base.Initialize, so the "is_description" value is already in
            // place; without it the property keeps its default of false.
            if(IsThingDescription)
                Title = LocalizationResource.DeliveryInfo_Characteristic;
        }
    }
}
