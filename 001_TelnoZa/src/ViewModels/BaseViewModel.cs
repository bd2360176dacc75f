using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism;
using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
  /// <summary>
  /// Base for all view models. It handles the busy flag, filling AutoInitialize properties from
  /// navigation parameters, navigation helpers with logging, and forwarding of IsAuthorized
  /// changes.
  /// </summary>
  public class BaseViewModel : BindableBase, IInitialize, INavigationAware, INavigatedAware, IPageLifecycleAware, IApplicationLifecycleAware, IActiveAware, IDisposable
  {
    #region -- Fields --

    private bool _isInitialized;
    private bool _isBusy;
    private string _title;
    private bool _isLoading;
    private bool _isActive;

    #endregion
    /// <summary>
    /// The profile service
    /// </summary>
    protected readonly IProfileService ProfileService;

    /// <summary>
    /// The page dialog service
    /// </summary>
    protected readonly IPageDialogService PageDialogService;

    /// <summary>
    /// Gets the navigation service.
    /// </summary>
    /// <value>
    /// The navigation service.
    /// </value>
    public readonly INavigationService Navigation;

    #region -- Public properties  --

    /// <summary>
    /// Gets or sets the value, which indicates
    /// that ViewModel is initialized
    /// </summary>
    /// <value>
    /// Value, which indicates that ViewModel is initialized
    /// </value>
    public bool IsInitialized
    {
      get => _isInitialized;
      protected set => SetProperty(ref _isInitialized, value);
    }

    /// <summary>
    /// Gets or sets the value, which indicates
    /// that ViewModel is busy.
    /// </summary>
    /// <value>
    /// Value, which indicates that ViewModel is busy.
    /// </value>
    public bool IsBusy
    {
      get => _isBusy;
      set => SetProperty(ref _isBusy, value);
    }

    /// <summary>
    /// Gets or sets the view title
    /// </summary>
    /// <value>
    /// The view title.
    /// </value>
    [AutoInitialize(name: "_title_key_")]
    public string Title
    {
      get => _title;
      protected set => SetProperty(ref _title, value);
    }

    /// <summary>
    /// Gets or sets the value
    /// Value, which indicates that
    /// ViewModel is loading
    /// </summary>
    /// <value>
    /// Value, which indicates that
    /// ViewModel is loading
    /// </value>
    public bool IsLoading
    {
      get => _isLoading;
      protected set => SetProperty(ref _isLoading, value);
    }

    public bool IsAuthorized => ProfileService.IsAuthorized;

    /// <summary>
    /// Gets or sets the value shows
    /// that contols are active
    /// </summary>
    /// <value>
    /// The is active.
    /// </value>
    public bool IsActive
    {
      get => _isActive;
      set => SetProperty(ref _isActive, value);
    }

    #endregion

    #region -- Public commands --

    public event EventHandler IsActiveChanged;
    public ILogService Logger { get; }
    public ICommand BackCommand { get; }
    public ICommand GoToCartCommand { get; }

    #endregion

    public BaseViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService)
    {
      Logger = logService;
      ProfileService = profileService;
      Navigation = navigationService;
      PageDialogService = pageDialogService;

      BackCommand = new Command(async () => await BackAsync(null));
      GoToCartCommand = GetBusyCommand(GoToCartAsync);
    }

    #region -- Public Methods --

    /// <summary>
    /// Method sets default values to properties
    /// that matches to NavigationParameters keys
    /// </summary>
    /// <param name="parameters">Page navigation parameters</param>
    public virtual void Initialize(INavigationParameters parameters)
    {
      Logger.Trace(this, $"Initialize(parameters: {string.Join(",", parameters?.Keys ?? new System.Collections.Generic.List<string>())})");

      // get navigation and processed properties
      var queryProps = GetType().GetProperties()
        .Select(propertyInfo =>
        {
          // get attribute or null
          if (!(propertyInfo.GetCustomAttributes(typeof(AutoInitializeAttribute), true).FirstOrDefault() is AutoInitializeAttribute initializeAttribute))
          {
            return (null, propertyInfo);
          }

          // set key (if null) equal to the property name
          initializeAttribute.Name ??= propertyInfo.Name;

          return (initializeAttribute, propertyInfo);
        })
        .Where(tuple => tuple.initializeAttribute != null && tuple.propertyInfo.CanWrite);

      if (queryProps is { } && queryProps.Any())
      {
        foreach (var item in queryProps)
        {
          // value key contains in collection
          var isContains = parameters.ContainsKey(item.initializeAttribute.Name);

          // if current binding require throw exeption because 
          // niether default nor navigation parameter is missed
          if (item.initializeAttribute.Require && !isContains)
          {
            var exception = new InitializeException(item.propertyInfo.Name, item.initializeAttribute, $"Require key {item.initializeAttribute.Name}");

            Logger.Warn(this, exception.ToString(), exception);

            throw exception;
          }

          if (isContains)
          {
            // obtain value
            var data = parameters[item.initializeAttribute.Name];

            // set default value
            item.propertyInfo.SetValue(this, data);
          }
        }
      }

      // Keeps IsAuthorized bindings current. Dispose removes this handler.
      ProfileService.PropertyChanged += OnProfileServicePropertyChanged;
    }

    public virtual void OnNavigatedFrom(INavigationParameters parameters)
    {
      Logger.Trace(this, $"OnNavigatedFrom(parameters: {string.Join(",", parameters?.Keys ?? new System.Collections.Generic.List<string>())})");
    }

    /// <summary>
    /// Handles all the transitions that are necessary when navigating
    /// to the current page from any other
    /// </summary>
    /// <param name="parameters">Navigation parameters</param>
    public virtual async void OnNavigatedTo(INavigationParameters parameters)
    {
      Logger.Trace(this, $"OnNvigatedTo(parameters: {string.Join(",", parameters?.Keys ?? new System.Collections.Generic.List<string>())})");

      // Only the presence of this key matters; it is forwarded to the sign-in or sign-up page as
      // true.
      bool isAuthBeforeCheckout = parameters.ContainsKey("authorization_before_checkout");

      // Only the first of "sign_in", "sign_up" and "show_popup" found is acted on.
      if (parameters.TryGetValue("sign_in", out bool _))
      {
        await SignInAsync(isAuthBeforeCheckout);
      }
      else if (parameters.TryGetValue("sign_up", out bool _))
      {
        await SignUpAsync(isAuthBeforeCheckout);
      }
      else if (parameters.TryGetValue("show_popup", out bool showPopup))
      {
        // Saved to device preferences, so the flag outlives the page.
        Xamarin.Essentials.Preferences.Set("IsNeedToShowPopup", showPopup);
      }
    }

    /// <summary>
    /// Navigation process 
    /// </summary>
    /// <param name="name">Target page name</param>
    /// <returns>Navigation result</returns>
    protected async Task<INavigationResult> NavigateAsync(string name)
    {
      Logger.Trace(this, $"NavigateAsync({name})");

      var result = await Navigation.NavigateAsync(name);

      CheckNavigationResult(result);

      return result;
    }

    /// <summary>
    /// Navigation process with parameters
    /// </summary>
    /// <param name="name">Target page name</param>
    /// <param name="parameters">Navigation parameters</param>
    /// <returns>Navigation result</returns>
    protected async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null)
    {
      Logger.Trace(this, $"NavigateAsync({name}, parameters: {string.Join(",", parameters?.Keys ?? new System.Collections.Generic.List<string>())})");

      var result = await Navigation.NavigateAsync(name, parameters);

      CheckNavigationResult(result);

      return result;
    }

    /// <summary>
    /// Navigation process with parameters and mode
    /// </summary>
    /// <param name="name">Target page name</param>
    /// <param name="parameters">Navigation parameters</param>
    /// <param name="useModalNavigation">Navigation mode</param>
    /// <param name="animated">Animated navigation</param>
    /// <returns>Navigation result</returns>
    protected async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
    {
      Logger.Trace(this, $"NavigateAsync({name}, parameters: {string.Join(",", parameters?.Keys ?? new System.Collections.Generic.List<string>())}, useModel: {useModalNavigation}, animated: {animated})");

      var result = await Navigation.NavigateAsync(name, parameters, useModalNavigation, animated);

      CheckNavigationResult(result);

      return result;
    }

    /// <summary>
    /// Navigation failures are not thrown. They are logged, and execution stops in an attached
    /// debugger.
    /// </summary>
    private void CheckNavigationResult(INavigationResult result)
    {
      if (!result.Success)
      {
        ProcessException(result.Exception);

        if (System.Diagnostics.Debugger.IsAttached)
        {
          System.Diagnostics.Debugger.Break();
        }
      }
    }

    /// <summary>
    /// Back navigation
    /// </summary>
    /// <param name="parameters">Navigation parameters</param>
    /// <returns>Nevigation result</returns>
    public virtual Task<INavigationResult> BackAsync(INavigationParameters parameters = null)
    {
      Logger.Trace(this, $"BackAsync(parameters: {string.Join(",", parameters?.Keys ?? new System.Collections.Generic.List<string>())})");

      // A null argument is replaced by an empty collection before going back.
      parameters ??= new NavigationParameters();

      return Navigation.GoBackAsync(parameters);
    }

    protected virtual Task<INavigationResult> GoToCartAsync()
    {
      Logger.Trace(this, $"GoToCartAsync");

      return Navigation.NavigateAsync("CartPage");
    }

    /// <summary>
    /// Method for exception processing
    /// </summary>
    /// <param name="ex">Exception</param>
    /// <param name="parameters">Debug parameters</param>
    protected virtual void ProcessException(Exception ex, System.Collections.Generic.Dictionary<string, string> parameters = null)
    {
      // Cancellation is not logged. InitializeException was already logged as a warning in
      // Initialize.
      if (ex is TaskCanceledException || ex is InitializeException)
      {
        return;
      }

      parameters ??= new System.Collections.Generic.Dictionary<string, string>();

      Logger.Debug(this, $"ProcessException({parameters})", ex);
    }

    /// <summary>
    /// Wrapper method to prevent double
    /// erros that can occure when you
    /// use busy method.
    /// You should always use this method
    /// where setting flag could lead to
    /// incorrect work
    /// </summary>
    /// <param name="action">Worker method</param>
    protected virtual void ReleaseWithBusy(Action action)
    {
      // Sets the flag without checking it. The finally block clears it even when the action
      // throws.
      IsBusy = true;

      try
      {
        action?.Invoke();
      }
      finally
      {
        IsBusy = false;
      }
    }

    /// <summary>
    /// Wrapper method to prevent double
    /// erros that can occure when you
    /// use busy method.
    /// You should always use this method
    /// where setting flag could lead to
    /// incorrect work
    /// </summary>
    /// <param name="task">Worker method</param>
    protected virtual async Task ReleaseWithBusyAsync(Func<Task> task)
    {
      // A null task leaves IsBusy untouched.
      if (task == null)
      {
        return;
      }

      IsBusy = true;

      try
      {
        await (task?.Invoke());
      }
      finally
      {
        IsBusy = false;
      }
    }

    /// <summary>
    /// Sets or clean busy flag
    /// </summary>
    /// <returns>True - if busy set</returns>
    protected bool SetBusy()
    {
      Logger.Trace(this, $"SetBusy() - current status: {IsBusy}");

      if (IsBusy)
      {
        return false;
      }

      IsBusy = true;

      return true;
    }

    protected async Task SignInAsync(bool isAuthBeforeCheckout)
    {
      var parameters = new NavigationParameters
      {
        { "authorization_before_checkout", isAuthBeforeCheckout }
      };

      await Navigation.NavigateAsync("SignInPage", parameters);
    }

    protected async Task SignUpAsync(bool isAuthBeforeCheckout)
    {
      var parameters = new NavigationParameters
      {
        { "authorization_before_checkout", isAuthBeforeCheckout }
      };

      await Navigation.NavigateAsync("SignUpPage", parameters);
    }

    public virtual void OnAppearing()
    {
      Logger.Trace(this, $"OnAppearing()");

      RaisePropertyChanged(nameof(IsAuthorized));
    }

    public virtual void OnDisappearing()
    {
      Logger.Trace(this, $"OnDisappearing()");
    }

    public virtual void OnResume()
    {
      Logger.Trace(this, $"OnResume()");
    }

    public virtual void OnSleep()
    {
      Logger.Trace(this, $"OnSleep()");
    }

    public virtual void Dispose()
    {
      Logger.Trace(this, $"Dispose()");

      ProfileService.PropertyChanged -= OnProfileServicePropertyChanged;
    }

    public async Task<bool> ShowAlert(string title, string message, string cancelButton = null, string okButton = null)
    {
      // Without an ok button a single-button alert is shown, labelled Ok unless a cancel text is
      // given. This branch always returns false.
      if (string.IsNullOrWhiteSpace(okButton))
      {
        await PageDialogService.DisplayAlertAsync(title: title, message: message, cancelButton: string.IsNullOrWhiteSpace(cancelButton) ? LocalizationResource.Ok : cancelButton);

        return false;
      }
      else
      {
        return await PageDialogService.DisplayAlertAsync(title, message, cancelButton, okButton);
      }
    }

    public Task ShowDefaultErrorAsync()
    {
      return PageDialogService.DisplayAlertAsync(LocalizationResource.Error, LocalizationResource.ErrorTryLater, LocalizationResource.Ok);
    }

    #endregion

    /// <summary>
    /// The command is disabled while IsBusy is true and re-queried whenever IsBusy changes.
    /// </summary>
    public DelegateCommand GetBusyCommand(Action action)
    {
      return new DelegateCommand(action, () => !IsBusy).ObservesProperty(() => IsBusy);
    }

    public DelegateCommand<T> GetBusyCommand<T>(Action<T> action)
    {
      return new DelegateCommand<T>(action, p => !IsBusy).ObservesProperty(() => IsBusy);
    }

    public DelegateCommand GetBusyCommand(Func<Task> task)
    {
      return new DelegateCommand(async () => await task?.Invoke(), () => !IsBusy).ObservesProperty(() => IsBusy);
    }

    public DelegateCommand<T> GetBusyCommand<T>(Func<T, Task> task)
    {
      return new DelegateCommand<T>(async p => await task?.Invoke(p), p => !IsBusy).ObservesProperty(() => IsBusy);
    }

    /// <summary>
    /// The caller's canExecute replaces the busy check, but it is still re-queried on every IsBusy
    /// change.
    /// </summary>
    public DelegateCommand GetBusyCommand(Func<Task> task, Func<bool> canExecute)
    {
      return new DelegateCommand(async () => await task?.Invoke(), canExecute).ObservesProperty(() => IsBusy);
    }

    public DelegateCommand GetBusyCommand(Action action, Func<bool> canExecute)
    {
      return new DelegateCommand(action, canExecute).ObservesProperty(() => IsBusy);
    }

    /// <summary>
    /// Re-queried when the given property changes, not on IsBusy.
    /// </summary>
    public DelegateCommand GetCanExecuteCommand<T>(Func<Task> task, Func<bool> canExecute, Expression<Func<T>> expression)
    {
      return new DelegateCommand(async () => await task?.Invoke(), canExecute).ObservesProperty(expression);
    }

    public DelegateCommand GetCanExecuteCommand<T>(Action action, Func<bool> canExecute, Expression<Func<T>> expression)
    {
      return new DelegateCommand(action, canExecute).ObservesProperty(expression);
    }

    #region -- Interface implementation --

    protected virtual void OnActiveChanged()
    {
      Logger.Trace(this, $"OnActiveChanged() - {IsAuthorized}");
    }

    /// <summary>
    /// SetProperty raises this only when the value actually changes. An IsActive change runs
    /// OnActiveChanged before IsActiveChanged listeners; the products pages start their first load
    /// from it.
    /// </summary>
    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
    {
      Logger.Trace(this, "OnPropertyChanged(" + args?.PropertyName + ")");

      base.OnPropertyChanged(args);

      if (args.PropertyName == nameof(IsActive))
      {
        OnActiveChanged();
        IsActiveChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Re-raises the profile service's IsAuthorized change so bindings on this view model update.
    /// </summary>
    private void OnProfileServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(IsAuthorized))
      {
        RaisePropertyChanged(nameof(IsAuthorized));
      }
    }

    #endregion
  }
}
