/*
 * Shows a paged list of comments for the product given by the "product_id" navigation parameter,
 * with an empty id when none is passed. Users can like comments, reply, add a comment, expand
 * replies and open linked products or images. Comments are fetched PageSize at a time and appended
 * to Comments; the page number is derived from how many are already loaded, and _isAll stops
 * further requests once a short page arrives. A refresh clears the list and restarts from page
 * one. Actions needing a signed-in user open VerificationPopup instead, and the list reloads on
 * appearing if the sign-in state changed since the last load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SkiaSharp;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Services;
using Xamarin.Forms;
using INavigationService = Prism.Navigation.INavigationService;

namespace TelnoZa.ViewModels
{
    public class CommentsPageViewModel : BaseViewModel
    {
        private readonly ICommentsService _commentsService;
        private readonly IProductsService _productsService;
        /// <summary>
        /// Empty when no "product_id" parameter was passed; it is forwarded unchanged to the
        /// comments service and to CommentPopup.
        /// </summary>
        private string _productId;
        /// <summary>
        /// Set once a page comes back with fewer than PageSize items; only RefreshCommentsAsync
        /// clears it again.
        /// </summary>
        private bool _isAll;
        /// <summary>
        /// Sign-in state captured at the start of each load and compared in OnAppearing.
        /// </summary>
        private bool _lastAuthorizeStatus;
        private bool _isRefreshing;
        
        private int PageSize => 30;

        /// <summary>
        /// Next 1-based page to request: with 0 comments loaded it is 1, after one full page of 30
        /// it is 30 / 30 + 1 = 2, and after 60 it is 3.
        /// </summary>
        private int Page => (Comments.Any() ? Comments.Count / PageSize : 0) + 1;

        public ObservableRangeCollection<Comment> Comments { get; }

        public bool ShowBackButton => !string.IsNullOrWhiteSpace(_productId);

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// The image name follows the current UI culture; a culture with two-letter code "de" gives
        /// "no_replies_de".
        /// </summary>
        public string NoRepliesImage => $"no_replies_{LocalizationResource.Culture.TwoLetterISOLanguageName}";
        
        public ICommand RefreshCommand { get; }
        
        public ICommand LoadMoreCommand { get; }
        
        public ICommand ExpandReplaysCommand { get; }
        
        public ICommand AddCommentsCommand { get; }
        
        public ICommand ReplyCommand { get; }
        
        public ICommand LikeCommand { get; }
        
        public ICommand OpenProductCommand { get; }
        
        public ICommand OpenImageCommand { get; }

        public CommentsPageViewModel(ICommentsService commentsService, 
            IProductsService productsService, 
            ILogService logService, 
            INavigationService navigationService, 
            IProfileService profileService, 
            IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
            _commentsService = commentsService;
            _productsService = productsService;
            Comments = new ObservableRangeCollection<Comment>();
            RefreshCommand = GetCanExecuteCommand(() => RefreshCommentsAsync(), () => !IsRefreshing, () => IsRefreshing);
            LoadMoreCommand = GetBusyCommand(() => LoadMoreCommentsAsync());
            ExpandReplaysCommand = GetBusyCommand<Comment>(ExpandReplays);
            AddCommentsCommand = GetBusyCommand(() => AddCommentsAsync());
            ReplyCommand  = new DelegateCommand<Comment>(async comment => await ReplyToCommentAsync(comment));
            LikeCommand = GetBusyCommand<Comment>(LikeCommentAsync);
            OpenProductCommand = GetBusyCommand<Comment>(OpenProductAsync);
            OpenImageCommand = GetBusyCommand<string>(OpenImageAsync);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            _productId = parameters.GetParam("product_id", string.Empty);
            // ShowBackButton is computed from _productId and raises no notification of its own, so
            // it is raised here once the id is known.
            RaisePropertyChanged(nameof(ShowBackButton));
            // Not awaited, so Initialize returns while the first page is still loading.
            RefreshCommentsAsync();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads only when the sign-in state differs from the one recorded at the last load.
            if (_lastAuthorizeStatus != ProfileService.IsAuthorized)
            {
                IsRefreshing = true;
                RefreshCommentsAsync();
            }
        }

        private async Task RefreshCommentsAsync()
        {
            // Clearing makes Page fall back to 1, and resetting _isAll lets LoadCommentsAsync call
            // the service again.
            Comments.Clear();
            _isAll = false;
            await ReleaseWithBusyAsync(() => LoadCommentsAsync());
            IsRefreshing = false;
            await Task.Delay(200);
            IsInitialized = true;
        }

        private Task LoadMoreCommentsAsync() => ReleaseWithBusyAsync(() => LoadCommentsAsync());

        private async Task LoadCommentsAsync()
        {
            // Recorded even when _isAll makes this call return early.
            _lastAuthorizeStatus = ProfileService.IsAuthorized;
            try
            {
                if(_isAll)
                    return;
                
                var comments = await _commentsService.GetComments(_productId, Page, PageSize);

                // A short page, for example 12 of 30, marks the end of the list, so later LoadMore
                // calls return without a request.
                if (comments.Count < PageSize)
                    _isAll = true;

                if(comments != null && comments.Any())
                    Comments.AddRange(comments);
            }
            catch (Exception e)
            {
                // Loaded comments stay in place and _isAll keeps its value, so a later LoadMore
                // can retry the same page.
                Logger.Debug(this, "", e);
                await ShowDefaultErrorAsync();
            }
        }

        private void ExpandReplays(Comment comment) => comment.Expand = !comment.Expand;

        private async Task AddCommentsAsync()
        {
            if (!IsAuthorized)
            {
                await ShowAuthorizePopupAsync();
                return;
            }

            try
            {
                await NavigateAsync("CommentPopup", _productId.ToNavigationParameters("product_id"));
            }
            catch (Exception e)
            {
                Logger.Debug(this, "", e);
                await ShowDefaultErrorAsync();
            }
        }

        private async Task ReplyToCommentAsync(Comment comment)
        {
            if (!IsAuthorized)
            {
                await ShowAuthorizePopupAsync();
                return;
            }
            
            try
            {
                var parameters = _productId.ToNavigationParameters("product_id");
                // The replied comment's id is added under the "_paretn_id_" key next to
                // product_id.
                parameters.Add("_paretn_id_", comment.Id);
                await NavigateAsync("CommentPopup", parameters);
            }
            catch (Exception e)
            {
                Logger.Debug(this, "", e);
                await ShowDefaultErrorAsync();
            }
        }

        private async Task LikeCommentAsync(Comment comment)
        {
            if (comment == null)
                return;
            
            if (!IsAuthorized)
            {
                await ShowAuthorizePopupAsync();
                return;
            }
            
            if (!SetBusy())
                return;

            try
            {
                // The local flag and counter change only after the service call returns; with
                // Likes at 5, a successful like makes it 6, while a failed call leaves it at 5 and
                // IsLiked unchanged.
                if (!comment.IsLiked)
                {
                    await _commentsService.LikeCommentAsync(comment.Id);
                    comment.IsLiked = true;
                    comment.Likes++;
                }
                else
                {
                    await _commentsService.DeleteLikeAsync(comment.Id);
                    comment.IsLiked = false;
                    comment.Likes--;
                }
            }
            catch (Exception e)
            {
                Logger.Debug(this, "", e);
                await ShowDefaultErrorAsync();
            }
            
            // Reached after success and after a handled error alike, releasing the busy flag taken
            // by SetBusy.
            IsBusy = false;
        }

        private Task ShowAuthorizePopupAsync() => NavigateAsync("VerificationPopup");

        private async Task OpenProductAsync(Comment comment)
        {
            if(comment == null)
                return;
            
            // Only comments with IsProductReply lead anywhere; for other comments the busy flag is
            // set and cleared with nothing else done.
            IsBusy = true;
            
            if (comment.IsProductReply)
            {
                comment.Processing = true;
                
                try
                {
                    // The full product is fetched by comment.Product and handed to ProductPage
                    // under the "product" key; Processing marks the comment until this finishes or
                    // fails.
                    var product = await _productsService.GetProductAsync(comment.Product);
                    var parameters = new NavigationParameters { { "product", product } };
                    await NavigateAsync("ProductPage", parameters);
                }
                catch (Exception e)
                {
                    Logger.Debug(this, "", e);
                    await ShowDefaultErrorAsync();
                    
                }
                comment.Processing = false;
            }
            
            IsBusy = false;
        }

        private async Task OpenImageAsync(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;
            
            if (!SetBusy())
                return;

            // "image_url" is the key ImagePageViewModel reads its Source from.
            var parameters = new NavigationParameters {{"image_url", url}};
            await NavigateAsync("ImagePopUp", parameters);
            IsBusy = false;
        }
    }
}
