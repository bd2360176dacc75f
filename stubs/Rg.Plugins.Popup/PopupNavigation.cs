// Stand-in for Rg.Plugins.Popup (Services, Contracts, Events, Extensions, Popup): the popup stack the device shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushing;

        event EventHandler<PopupNavigationEventArgs> Pushed;

        event EventHandler<PopupNavigationEventArgs> Popping;

        event EventHandler<PopupNavigationEventArgs> Popped;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static IPopupNavigation _instance;

        public static IPopupNavigation Instance => _instance ??= new PopupNavigationImpl();

        public static void SetInstance(IPopupNavigation instance) => _instance = instance;
    }

    // Popups sit above Application.Current.MainPage and its modals; each gets Appearing when shown, Disappearing when removed.
    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushing;

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popping;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (_stack.Contains(page)) throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            Pushing?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            _stack.Add(page);
            if (page.Parent == null) page.Parent = Application.Current;
            page.SendAppearing();
            page.SendAppearingAnimation();
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            // This stub completes at once: the page is only recorded and its hooks called, with no
            // platform view and no use of its Animation. The plugin awaits adding the page on the
            // platform and then its appearing animation.
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var page = _stack.LastOrDefault() ?? throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(page, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (_stack.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
            foreach (var page in _stack.AsEnumerable().Reverse().ToList()) await RemovePageAsync(page, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (!_stack.Contains(page)) throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            Popping?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            page.SendDisappearingAnimation();
            page.SendDisappearing();
            _stack.Remove(page);
            if (page.Parent == Application.Current) page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // Imported by the app, nothing of it is used (popups are opened through Prism's navigation).
    internal static class NamespaceMarker
    {
    }
}

namespace Rg.Plugins.Popup
{
    // The Android head's entry points: Init in OnCreate, SendBackPressed from OnBackPressed.
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// This stub only sets the flag, while the plugin's Android Init also sets up its platform
        /// services.
        /// </summary>
        public static void Init(object context = null) => IsInitialized = true;

        // The top popup gets the back button; unless it handles it, it is removed. Without popups, the handler runs.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed() && PopupNavigation.Instance.PopupStack.Contains(top))
            {
                // The removal happens at once and its task is not awaited, while the plugin posts
                // a PopAsync to the main thread.
                PopupNavigation.Instance.RemovePageAsync(top);
            }
            return true;
        }
    }
}
