// Stand-in for Prism.Forms (PrismApplicationBase) and Prism.DryIoc.Forms (PrismApplication): the start sequence of the app.
using System;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    // Construction runs: view-model locator set-up, container created, RegisterRequiredTypes, the platform initializer's
    // RegisterTypes, RegisterTypes, NavigationService resolved, then OnInitialized (where the app navigates to its first page).
    public abstract class PrismApplicationBase : Application
    {
        private readonly IPlatformInitializer _platformInitializer;
        private IContainerExtension _containerExtension;

        protected PrismApplicationBase() : this(null)
        {
        }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            ViewModelLocationProvider.SetDefaultViewModelFactory(ResolveViewModel);
            ConfigureViewModelLocator();
            Initialize();
            OnInitialized();
        }

        public static new PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container => _containerExtension;

        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected virtual void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();
            NavigationService = _containerExtension.Resolve<INavigationService>();
        }

        // A view model for a page gets an INavigationService bound to that page (IPageAware.Page).
        private object ResolveViewModel(object view, Type viewModelType)
        {
            if (view is Page page)
            {
                var navigationService = CreateNavigationService(page);
                return Container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
            }
            return Container.Resolve(viewModelType);
        }

        protected INavigationService CreateNavigationService(Page page)
        {
            var navigationService = Container.Resolve<INavigationService>();
            if (navigationService is IPageAware pageAware) pageAware.Page = page;
            PageNavigationService.Attach(page);
            return navigationService;
        }

        /// <summary>
        /// Empty in this stub, since the default view-model factory is set in the constructor, so
        /// an override that skips base still keeps it. In Prism.Forms this method is where that
        /// factory is set, and an override that skips base drops it.
        /// </summary>
        protected virtual void ConfigureViewModelLocator()
        {
        }

        /// <summary>
        /// Only the navigation and page dialog services are registered here. Prism.Forms also
        /// registers others in this method, such as IEventAggregator and IDialogService.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<INavigationService, PageNavigationService>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
        }

        protected virtual void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected virtual void OnInitialized()
        {
        }

        // A modal page the device closed (back button): OnNavigatedFrom/To and Destroy, as after GoBackAsync.
        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            if (child is Page page && page != MainPage) PageNavigationService.OnDeviceRemoved(page);
        }

        protected override void OnResume() =>
            PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(MainPage), x => x.OnResume());

        protected override void OnSleep() =>
            PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(MainPage), x => x.OnSleep());
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication() : this(null)
        {
        }

        protected PrismApplication(IPlatformInitializer platformInitializer) : base(platformInitializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();
    }
}
