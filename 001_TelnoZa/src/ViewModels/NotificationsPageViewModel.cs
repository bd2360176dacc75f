/*
 * Shows the user's messages in pages of 30, with pull-to-refresh, loading more on demand, opening
 * order messages on tap and copying to the clipboard. Page is calculated from how many messages
 * are already held. _isAll stops further fetches once a short page arrives, and a refresh clears
 * the list and resets that flag. Tapping an order message that has an id and token fetches the
 * order and opens OrderPage with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FlexiMvvm.Collections;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class NotificationsPageViewModel : BaseViewModel
    {
        #region -- Private fields --
        private readonly INative _native;
        private readonly IOrderService _orderService;
        /// <summary>
        /// True once a fetch returns fewer than PageSize items. LoadMessagesAsync does nothing
        /// while it is set.
        /// </summary>
        private bool _isAll;
        private bool _isRefreshing;
        private string _hintMessage;
        #endregion

        #region -- Public properties --
        private int PageSize { get => 30; }
        /// <summary>
        /// The next page is 1-based and uses integer division. For example, 0 messages gives page
        /// 1, 30 gives 2, and 60 gives 3.
        /// </summary>
        private int Page => (Messages?.Any() != true ? 0 : Messages.Count / PageSize) + 1;

        public ObservableCollection<Message> Messages { get; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public string HintMessage
        {
            get => _hintMessage;
            set => SetProperty(ref _hintMessage, value);
        }

        /// <summary>
        /// Picks the image by the UI language. For example, an English culture gives
        /// "no_messages_en".
        /// </summary>
        public string NoMessagesImage => "no_messages_" + LocalizationResource.Culture.TwoLetterISOLanguageName;

        public ICommand RefreshCommand { get; }

        public ICommand LoadCommand { get; }

        public ICommand MessageTapCommand { get; }

        public ICommand CopyMessageCommand { get; }
        #endregion

        #region -- Ctor --
        public NotificationsPageViewModel(INative native, IOrderService orderService, ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
            _native = native;
            _orderService = orderService;
            Messages = new ObservableCollection<Message>();
            // Passes !IsRefreshing and IsRefreshing as the two delegates to GetCanExecuteCommand.
            RefreshCommand = GetCanExecuteCommand(RefreshMessagesAsync, () => !IsRefreshing,  () => IsRefreshing);
            LoadCommand = GetBusyCommand(LoadMoreMessagesAsync);
            MessageTapCommand = GetBusyCommand<Message>(OnTapMessageAsync);
            CopyMessageCommand = new DelegateCommand<Message>(async message => await CopyMessageAsync(message));
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Resets the notification badge first, then starts a refresh without awaiting it.
            _native.ResetNotificationBadge();
            RefreshMessagesAsync();
        }
        #endregion

        #region -- Private helpers --
        private async Task RefreshMessagesAsync()
        {
            // Clearing the list and resetting _isAll must happen before the load, so that Page
            // works out to 1 again.
            Messages.Clear();
            _isAll = false;
            await ReleaseWithBusyAsync(LoadMessagesAsync);
            IsRefreshing = false;
            // A 200 ms pause comes before IsInitialized is set.
            await Task.Delay(200);
            IsInitialized = true;
        }

        private Task LoadMoreMessagesAsync()
        {
            return ReleaseWithBusyAsync(LoadMessagesAsync);
        }

        private async Task LoadMessagesAsync()
        {
            try
            {
                if (_isAll)
                    return;

                var messages = await ProfileService.GetMessagesAsync(Page, PageSize);

                // A short page, including an empty one, marks the end. A full page of 30 lets the
                // next call fetch the next page.
                if (messages.Count < PageSize)
                    _isAll = true;

                if (messages != null && messages.Any())
                    Messages.AddRange(messages);
            }
            catch (Exception ex)
            {
                // A failed fetch is logged and shown as the default error. The list keeps what it
                // had.
                Logger.Debug(this, "", ex);
                await ShowDefaultErrorAsync();
            }
        }

        private async Task OnTapMessageAsync(Message message)
        {
            if (message == null)
                return;

            try
            {
                // The result of SetBusy is ignored here, and IsBusy is cleared after the try/catch
                // on every path.
                SetBusy();

                // Only order-type messages that have both an OrderId and an OrderToken open an
                // order. Any other message does nothing.
                if (message.Type == (int)MessageType.Order && !string.IsNullOrWhiteSpace(message.OrderId) && !string.IsNullOrWhiteSpace(message.OrderToken))
                {
                    message.Processing = true;
                    var order = await _orderService.GetOrderAsync(message.OrderId, message.OrderToken);
                    var param = order.ToNavigationParameters("order");
                    await NavigateAsync("OrderPage", param);
                    message.Processing = false;
                }
            }
            catch (Exception)
            {
                // Processing is reset on failure, because the success path resets it only after
                // navigation.
                message.Processing = false;

                await ShowDefaultErrorAsync();
            }
            IsBusy = false;
        }

        private async Task CopyMessageAsync(Message message)
        {
            if (message == null)
                return;

            // Copies the message text through the Xamarin.Essentials clipboard. The localized hint
            // is then set.
            await Clipboard.SetTextAsync(message.Content);

            HintMessage = LocalizationResource.Message_Copied;
        }
        #endregion
    }
}
