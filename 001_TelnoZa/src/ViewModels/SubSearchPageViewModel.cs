/*
 * Presents one nested level of categories, passed in under the CATALOGS key. A category with no
 * children opens its product list in search mode instead of going a level deeper.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TelnoZa.Annotations;
using TelnoZa.Contracts;
using TelnoZa.CoreResources;
using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;

namespace TelnoZa.ViewModels
{
    public class SubSearchPageViewModel : SearchPageViewModel
    {
        public SubSearchPageViewModel(ILogService logService, INavigationService navigationService, IProfileService profileService, IPageDialogService pageDialogService, ICategoriesService categoriesService)
            : base(logService, navigationService, profileService, pageDialogService, categoriesService)
        {
            
        }
        public override void Initialize(INavigationParameters parameters)
        {
            // base.Initialize is not called here. Without a CATALOGS list, Categories is left as
            // it was and IsInitialized is not set.
            if (parameters.TryGetValue(Constants.CATALOGS, out List<Category> catalogs))
            {
                Categories = catalogs.ToObservableRangeCollection();
                IsInitialized = true;
            }
        }

        /// <summary>
        /// Navigates to the next caugoryif exists or otherwise navigate to products page
        /// </summary>
        protected async override void GoToItems(Category category)
        {
            // A category with at least one child is handed to the base GoToItems. A null or empty
            // Children list counts as a leaf.
            if(category.Children?.Any() == true)
            {
                base.GoToItems(category);
                return;
            }

            // When SetBusy returns false the tap is ignored. Otherwise IsBusy is cleared again
            // after the navigation call returns.
            if (!SetBusy())
                return;
            
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add(Constants.CATEGORY, category);
            // The leaf category is sent together with IS_SEARCH set to true.
            parameters.Add(Constants.IS_SEARCH, true);
            await NavigateAsync(PageNames.CategoryProductsPage, parameters);
            IsBusy = false;
        }
    }
}
