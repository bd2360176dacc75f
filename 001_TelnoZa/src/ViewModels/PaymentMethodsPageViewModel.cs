/*
 * Lets the user pick a payment method for a caller that is waiting on a TaskCompletionSource. The
 * caller passes the completion source and the list of methods through navigation. Choosing a
 * method completes the task with that method and goes back. Leaving the page in any way then tries
 * to cancel the task, so a caller is never left waiting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class PaymentMethodsPageViewModel : BaseViewModel
    {
        TaskCompletionSource<PaymentMethod> _tcs;
        List<PaymentMethod> _paymentMethods;
        string _imageUrl;

        ICommand _selectMethodCommand;

        /// <summary>
        /// The caller keeps the other end of this source and awaits its Task to learn the outcome.
        /// </summary>
        [AutoInitialize("tcs", true)]
        public TaskCompletionSource<PaymentMethod> TCS
        {
            get => _tcs;
            private set => SetProperty(ref _tcs, value);
        }

        [AutoInitialize("payment_methods", true)]
        public List<PaymentMethod> PaymentMethods
        {
            get => _paymentMethods;
            private set => SetProperty(ref _paymentMethods, value);
        }

        /// <summary>
        /// Optional, so navigation without an image still initializes.
        /// </summary>
        [AutoInitialize("image_url", false)]
        public string ImageUrl
        {
            get => _imageUrl;
            private set => SetProperty(ref _imageUrl, value);
        }

        public ICommand SelectMethodCommand => _selectMethodCommand
            ?? (_selectMethodCommand = new Command<PaymentMethod>((method) => SelectMethod(method)));

        public PaymentMethodsPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {

        }

        /// <summary>
        /// An InitializeException from the base is swallowed without logging, and the page still
        /// opens. Other exceptions are logged as errors.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
            }
            catch (InitializeException)
            {
            }
            catch (System.Exception ex)
            {
                Logger.Error("PaymentMethods", "Initizlize exception", ex);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // This runs after a selection too, but TrySetCanceled does nothing once TrySetResult
            // has completed the task. Leaving without choosing therefore cancels the caller's
            // await.
            TCS?.TrySetCanceled();
        }

        async void SelectMethod(PaymentMethod method)
        {
            if (!SetBusy())
                return;
            try
            {
                // The result is set before BackAsync, so the caller resumes with the chosen method
                // before OnNavigatedFrom tries to cancel.
                TCS.TrySetResult(method);
                await BackAsync();
            }
            catch(System.Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
