// Stand-in for Prism.Forms (Prism.Services): alerts and action sheets shown through the visible page's DisplayAlert/DisplayActionSheet.
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IActionSheetButton
    {
        string Text { get; set; }

        bool IsCancel { get; set; }

        bool IsDestroy { get; set; }

        void PressButton();
    }

    public class ActionSheetButton : IActionSheetButton
    {
        private Action _action;

        public string Text { get; set; }

        public bool IsCancel { get; set; }

        public bool IsDestroy { get; set; }

        public void PressButton() => _action?.Invoke();

        public static IActionSheetButton CreateButton(string text, Action action) => new ActionSheetButton { Text = text, _action = action };

        public static IActionSheetButton CreateButton<T>(string text, Action<T> action, T parameter) =>
            new ActionSheetButton { Text = text, _action = () => action?.Invoke(parameter) };

        public static IActionSheetButton CreateCancelButton(string text) => new ActionSheetButton { Text = text, IsCancel = true };

        public static IActionSheetButton CreateCancelButton(string text, Action action) =>
            new ActionSheetButton { Text = text, IsCancel = true, _action = action };

        public static IActionSheetButton CreateDestroyButton(string text, Action action = null) =>
            new ActionSheetButton { Text = text, IsDestroy = true, _action = action };
    }

    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);

        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);
    }

    public class PageDialogService : IPageDialogService
    {
        // The top popup, else the visible page under the modals, else the main page.
        protected virtual Page GetDialogPage()
        {
            // Prism.Forms shows these dialogs on the application's MainPage. This stub looks for
            // the top popup or the visible page first, and throws when it finds no page at all.
            var main = Application.Current?.MainPage;
            return (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? PageUtilities.GetCurrentPage(main) ?? main
                ?? throw new InvalidOperationException("No page to show the dialog on.");
        }

        public virtual Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            GetDialogPage().DisplayAlert(title, message, cancelButton);

        public virtual Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            GetDialogPage().DisplayAlert(title, message, acceptButton, cancelButton);

        public virtual Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons) =>
            GetDialogPage().DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);

        public virtual async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            // Null or all-null buttons give a sheet with no buttons here, where Prism.Forms throws
            // an ArgumentException.
            buttons = buttons?.Where(x => x != null).ToArray() ?? Array.Empty<IActionSheetButton>();
            var cancel = buttons.FirstOrDefault(x => x.IsCancel);
            var destroy = buttons.FirstOrDefault(x => x.IsDestroy);
            var others = buttons.Where(x => !x.IsCancel && !x.IsDestroy).Select(x => x.Text).ToArray();
            var pressed = await DisplayActionSheetAsync(title, cancel?.Text, destroy?.Text, others);
            buttons.FirstOrDefault(x => x.Text == pressed)?.PressButton();
        }
    }
}
