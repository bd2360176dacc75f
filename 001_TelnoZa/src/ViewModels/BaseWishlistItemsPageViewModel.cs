/*
 * Base view model for pages that show a wishlist: it loads the wishlist items whenever the view
 * becomes active and toggles a product's wishlist membership through the wishlist service. Adding
 * and removing both use the inherited busy flag, so only one such operation runs at a time, and
 * each success reloads the local list. Loads that overlap are merged by two private flags. After a
 * change, a hint panel is filled with the product, a title and a command that leads to the saved
 * items or to the cart.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
  public class BaseWishlistItemsPageViewModel : BaseViewModel
  {
    protected readonly IWishlistService WishlistService;

    private ObservableCollection<WishlistItem> _wishlistItems;
    private Product _hintProduct;
    protected ICommand _hintCommand;
    protected string _hintTitle;
    protected string _hintCommandText;
    private bool _isHintProductVisible;

    public ObservableCollection<WishlistItem> WishlistItems
    {
      get => _wishlistItems;
      protected set => SetProperty(ref _wishlistItems, value);
    }
    public Product HintProduct
    {
      get => _hintProduct;
      set => SetProperty(ref _hintProduct, value);
    }
    public ICommand HintCommand
    {
      get => _hintCommand;
      private set => SetProperty(ref _hintCommand, value);
    }
    public string HintTitle
    {
      get => _hintTitle;
      private set => SetProperty(ref _hintTitle, value);
    }
    public string HintCommandText
    {
      get => _hintCommandText;
      private set => SetProperty(ref _hintCommandText, value);
    }
    public bool IsHintProductVisible
    {
      get => _isHintProductVisible;
      set => SetProperty(ref _isHintProductVisible, value);
    }
    private bool IsWishlistItemsLoading { get; set; }
    private bool IsWishlistItemsReloadNeeded { get; set; }

    private ICommand _wishlistCommand;
    public ICommand WishlistCommand => _wishlistCommand ?? (_wishlistCommand = new Command<Product>(ChangeWishlistStatus));

    public BaseWishlistItemsPageViewModel(ILogService logService,
                                          INavigationService navigationService,
                                          IProfileService profileService,
                                          IPageDialogService pageDialogService,
                                          IWishlistService wishlistService)
        : base(logService, navigationService, profileService, pageDialogService)
    {
      WishlistService = wishlistService;
    }

    #region [Base]

    /// <summary>
    /// Called from the base OnPropertyChanged whenever IsActive changes, so the list is reloaded on
    /// activation but not on deactivation.
    /// </summary>
    protected override async void OnActiveChanged()
    {
      base.OnActiveChanged();

      if (IsActive)
      {
        await LoadWishlistItemsAsync();
      }
    }

    protected virtual async Task LoadWishlistItemsAsync()
    {
      // A call that arrives during a load does not start a second request; it only marks that one
      // more load is needed. For example, three calls during one load produce a single extra load.
      if (IsWishlistItemsLoading)
      {
        IsWishlistItemsReloadNeeded = true;
        return;
      }

      IsWishlistItemsLoading = true;

      try
      {
        var model = await WishlistService.GetWishlistItemsAsync();

        // A null result becomes an empty collection, so bindings never see null after a successful
        // load.
        WishlistItems = model?.ToObservableCollection() ?? new ObservableCollection<WishlistItem>();
      }
      catch (Exception ex)
      {
        // On failure the previous WishlistItems stay in place.
        ProcessException(ex);
      }
      finally
      {
        IsWishlistItemsLoading = false;
      }

      // Checked after the finally block, so a queued reload still runs even if this load failed.
      if (IsWishlistItemsReloadNeeded)
      {
        IsWishlistItemsReloadNeeded = false;
        await LoadWishlistItemsAsync();
      }
    }

    #endregion

    #region [Wishlist]

    /// <summary>
    /// The product's current IsInWishlist flag picks the action; product must not be null.
    /// </summary>
    protected void ChangeWishlistStatus(Product product)
    {
      if (!product.IsInWishlist)
      {
        AddToWishlist(product);
      }
      else
      {
        RemoveFromWishlist(product);
      }
    }

    protected async void AddToWishlist(Product product)
    {
      // SetBusy returns false while another busy operation runs, so repeated taps are dropped, not
      // queued.
      if (!SetBusy())
      {
        return;
      }

      try
      {
        await WishlistService.AddProductToWishlistAsync(product.Id);

        // The local flag changes only after the service call succeeds.
        product.IsInWishlist = true;
        SetWishlistHint(product, HintType.AddedToWishlist);

        await LoadWishlistItemsAsync();
      }
      catch (Exception ex)
      {
        ProcessException(ex);

        // Cancellations are already ignored by ProcessException and get no error dialog here
        // either.
        if (!(ex is TaskCanceledException))
        {
          await ShowDefaultErrorAsync();
        }
      }
      finally
      {
        IsBusy = false;
      }
    }

    protected async void RemoveFromWishlist(Product product)
    {
      // Removal uses the wishlist item's Id rather than the product Id, so the product must
      // already be in the loaded list. Otherwise nothing happens, and because this check runs
      // before SetBusy, IsBusy is left untouched.
      var wishlistItem = WishlistItems?.FirstOrDefault(x => x.ProductId == product.Id);
      if (wishlistItem == null)
      {
        return;
      }

      if (!SetBusy())
      {
        return;
      }

      try
      {
        await WishlistService.RemoveProductFromWishlistAsync(wishlistItem.Id);

        product.IsInWishlist = false;
        SetWishlistHint(product, HintType.RemovedFromWishlist);

        await LoadWishlistItemsAsync();
      }
      catch (Exception ex)
      {
        ProcessException(ex);

        if (!(ex is TaskCanceledException))
        {
          await ShowDefaultErrorAsync();
        }
      }
      finally
      {
        IsBusy = false;
      }
    }

    protected virtual async void GoToBookmarks()
    {
      if (!SetBusy())
      {
        return;
      }

      var parameters = new NavigationParameters
      {
        { "is_navigate", true }
      };

      await Navigation.NavigateAsync("BookmarksPage", parameters);

      IsBusy = false;
    }

    #endregion

    #region [Hint]

    protected void SetCartHint(Product product)
    {
      // The cart hint is always shown, and its command is disabled while the view model is busy.
      HintProduct = product;
      HintTitle = LocalizationResource.ThingDetail_AddedToCart;
      HintCommand = GetBusyCommand(GoToCartAsync);
      HintCommandText = LocalizationResource.ThingDetail_ViewCart;
      IsHintProductVisible = true;
    }

    protected void SetWishlistHint(Product product, HintType hintType)
    {
      HintProduct = product;
      HintCommand = new Command(GoToBookmarks);
      HintCommandText = LocalizationResource.ThingDetail_ViewSaved;
      HintTitle = hintType == HintType.AddedToWishlist
          ? LocalizationResource.ThingDetail_ItemSaved
          : LocalizationResource.ThingDetail_Removed;
      // Only additions show the hint panel; a removal still updates the hint's title and command.
      IsHintProductVisible = hintType == HintType.AddedToWishlist;
    }

    #endregion
  }
}
