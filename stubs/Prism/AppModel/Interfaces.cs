// Stand-in for Prism.Core / Prism.Forms: the lifecycle interfaces pages and view models implement.
using System;
using System.Threading.Tasks;
using Prism.Navigation;

namespace Prism
{
    // Set on the pages of a TabbedPage (and their view models) as the selected tab changes.
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }

    // Passed to the PrismApplication constructor; the Android head registers its services through it.
    public interface IPlatformInitializer
    {
        void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry);
    }
}

namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();

        void OnDisappearing();
    }

    public interface IApplicationLifecycleAware
    {
        void OnResume();

        void OnSleep();
    }
}

namespace Prism.Navigation
{
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IConfirmNavigation
    {
        bool CanNavigate(INavigationParameters parameters);
    }

    public interface IConfirmNavigationAsync
    {
        Task<bool> CanNavigateAsync(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }
}

namespace Prism.Common
{
    // The page a navigation service is bound to (the page whose view model received it).
    public interface IPageAware
    {
        Xamarin.Forms.Page Page { get; set; }
    }
}

namespace Prism.Events
{
    // Imported by the app, nothing of it is used.
    internal static class NamespaceMarker
    {
    }
}

namespace DryIoc
{
    // Imported by the app, nothing of it is used: Prism.DryIoc.PrismApplication brings its own container.
    internal static class NamespaceMarker
    {
    }
}
