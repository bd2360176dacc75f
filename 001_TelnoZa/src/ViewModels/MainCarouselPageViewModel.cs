/*
 * Drives the main carousel by loading the user's cashback once at initialisation and choosing the
 * visible page from a navigation parameter. Each navigation to the page can switch PageIndex using
 * the "_selected_carousel_page_" value.
 */
using System;
using TelnoZa.Contracts;
using TelnoZa.Extentions;
using TelnoZa.Models;
using TelnoZa.Utils;
using Prism.Navigation;
using Prism.Services;

namespace TelnoZa.ViewModels
{
    public class MainCarouselPageViewModel : BaseViewModel
    {
        #region -- Private fields --
        private readonly ICashbackService _cashbackService;
        #endregion

        #region -- Public properties --
        private int _pageIndex;
        public int PageIndex
        {
            get => _pageIndex;
            set => SetProperty(ref _pageIndex, value);
        }

        private Cashback _cashback;
        public Cashback Cashback
        {
            get => _cashback;
            set => SetProperty(ref _cashback, value);
        }
        #endregion

        #region -- Ctor --
        public MainCarouselPageViewModel(ICashbackService cashbackService, ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService) : base(logService, navigationService, profileService, pageDialogService)
        {
            _cashbackService = cashbackService;
        }
        #endregion

        #region -- Overrides --
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            try
            {
                // On failure, the exception goes to ProcessException and Cashback keeps its
                // previous value.
                Cashback = await _cashbackService.GetCashbackAsync();
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A blank value, or any name other than the three below, leaves PageIndex unchanged.
            string page = parameters.GetParam("_selected_carousel_page_", "");
            if (!String.IsNullOrWhiteSpace(page))
            {
                // Maps page names to carousel positions: "SalePage" goes to 2, "NoveltiesPage" to
                // 1 and "RecommendationPage" to 0.
                if (page == "SalePage")
                    PageIndex = 2;
                else if (page == "NoveltiesPage")
                    PageIndex = 1;
                else if (page == "RecommendationPage")
                    PageIndex = 0;
            }
        }
        #endregion
    }
}
