/*
 * Backs a popup that writes a product comment, or a reply when a parent id is passed, with up to
 * five attached photos. Photos come from the camera or the gallery. Each is resized and saved
 * under the cache directory, and its path is added to Images. Changes to Images raise
 * notifications for the two derived flags, so the view updates. SendAsync posts the text, ids and
 * photo paths, closes the popup and then tells the user the comment awaits moderation.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Models.Views;
using TelnoZa.Utils;
using Xamarin.Essentials;

namespace TelnoZa.ViewModels
{
    public class CommentPopupViewModel : BaseViewModel
    {
		readonly ICommentsService _commentsService;

		string _productId;
        string _parentId;
        bool _isSending;
        string _text;

        public bool IsSending { get => _isSending; set => SetProperty(ref _isSending, value); }
        public string Text { get => _text; set => SetProperty(ref _text, value); }
        public ObservableCollection<FileImage> Images { get; }
        public bool ShowImages => Images?.Count > 0;
        /// <summary>
        /// Replies cannot carry photos: a non-blank parent id disables adding images whatever the
        /// count.
        /// </summary>
        public bool CanAddImage => Images?.Count < 5 && string.IsNullOrWhiteSpace(_parentId);

        public ICommand SendCommand { get; }
        public ICommand TakePhotoCommand { get; }
        public ICommand ChosePhotoCommand { get; }
        public ICommand DeletePhotoCommand { get; }

        public CommentPopupViewModel(
            ICommentsService commentsService,
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService)
            : base(logService, navigationService, profileService, pageDialogService)
        {
            _commentsService = commentsService;

            Images = new ObservableCollection<FileImage>();
            Images.CollectionChanged += OnImagesCollectionChanged;

            // SendCommand is enabled only with non-empty text while nothing is in progress.
            // ObservesProperty re-evaluates that condition when IsSending or Text changes.
            SendCommand = GetBusyCommand(SendAsync, () => !IsBusy && !IsSending && !string.IsNullOrEmpty(Text))
                .ObservesProperty(() => IsSending)
                .ObservesProperty(() => Text);
            TakePhotoCommand = GetBusyCommand(TakePhotoAsync);
            ChosePhotoCommand = GetBusyCommand(SelectPhotoAsync);
			DeletePhotoCommand = GetBusyCommand<FileImage>(DeletePhotoAsync);
        }

        public override void Initialize(INavigationParameters parameters)
        {
			// Both ids default to empty strings when absent, so a top-level comment has an empty
			// parent id.
			_productId = parameters.GetParam("product_id", "");
            _parentId = parameters.GetParam("_paretn_id_", "");
            // _parentId is a plain field with no notification of its own, so CanAddImage is raised
            // here by hand after it changes.
            RaisePropertyChanged(nameof(CanAddImage));
            base.Initialize(parameters);
        }

        async Task SendAsync()
        {
            if (!SetBusy())
                return;
            IsSending = true;

            try
            {
                // Only file paths are sent; an empty collection gives an empty list.
                var photos = Images?.Select(x => x.Path)?.ToList();
                await _commentsService.SendCommentAsync(Text, _productId, _parentId, photos, default);
                // The popup closes before the moderation alert is shown.
                await BackAsync();
                await ShowAlert("", LocalizationResource.Comment_YourCommentWillModerate);
            }
            catch (System.Exception ex)
            {
                Logger.Debug(this, "", ex);
                await ShowDefaultErrorAsync();
            }
            // These resets follow the catch block, which handles every exception, so they run on
            // both success and failure.
            IsSending = false;
            IsBusy = false;
        }

		async void DeletePhotoAsync(FileImage image)
        {
            if (image == null)
                return;
            try
            {
                // The image is removed from the list before its file is deleted, so a failed
                // delete still leaves it off the comment.
                Images.Remove(image);
                if (File.Exists(image.Path))
                    File.Delete(image.Path);
            }
            catch(System.Exception ex)
            {
                Logger.Debug(this, "", ex);
                await ShowDefaultErrorAsync();
            }
        }

        private async Task TakePhotoAsync()
        {
            try
            {
                FileResult photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions { Title = "Вибрати фото" });
                await ProcessPhotoAsync(photo);
            }
            catch (Exception ex)
            {
                Logger.Debug(this, "", ex);
                await ShowDefaultErrorAsync();
            }
        }

        private async Task SelectPhotoAsync()
        {
            try
            {
                FileResult photo = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = "Вибрати фото" });
                await ProcessPhotoAsync(photo);
            }
            catch (Exception ex)
            {
                Logger.Debug(this, "", ex);
                await ShowDefaultErrorAsync();
            }
        }

        private async Task ProcessPhotoAsync(FileResult photo)
        {
            // A null result is ignored, so canceling the picker adds nothing.
            if (photo == null) return;
            // The picked file name is reused in the cache directory, and File.Create overwrites an
            // earlier file with the same name.
            string newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

            // The stored copy is the resized stream, not the original, and all three streams are
            // disposed after copying.
            using (var stream = await photo.OpenReadAsync())
            using (var resized = stream.ResizeImage(1500))
            using (var fileStream = File.Create(newFile))
                await resized.CopyToAsync(fileStream);

            var image = new FileImage(newFile);
            await Task.Delay(200);
            // Adding to Images raises CollectionChanged, which refreshes ShowImages and
            // CanAddImage.
            Images.Add(image);
        }

        /// <summary>
        /// ShowImages and CanAddImage are computed from Images and have no notifications of their
        /// own, so both are raised on every add or remove.
        /// </summary>
        void OnImagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ShowImages));
            RaisePropertyChanged(nameof(CanAddImage));
        }
    }
}
