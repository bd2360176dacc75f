/*
 * Lets the user pick one category from groups of top-level categories and their children, then
 * returns the pick to the previous page. Initialize loads the categories, wraps each top-level
 * entry in a TopCategory that holds its children, and flags the child matching any Category passed
 * in under "category". SelectCategoryCommand clears every flag, flags the tapped child and
 * navigates back with it under the same "category" key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using TelnoZa.Contracts;
using TelnoZa.Localization;
using TelnoZa.Models;
using TelnoZa.Utils;
using Xamarin.Forms;

namespace TelnoZa.ViewModels
{
    public class SelectCategoryPageViewModel : BaseViewModel
    {
        List<TopCategory> _categories;
        public List<TopCategory> Categories { get => _categories; private set => SetProperty(ref _categories, value); }

        Category _category;
        [AutoInitialize("category")]
        public Category Category { get => _category; private set => SetProperty(ref _category, value); }

        readonly ICategoriesService CategoriesService;
        public SelectCategoryPageViewModel(
            ILogService logService,
            INavigationService navigationService,
            IProfileService profileService,
            IPageDialogService pageDialogService,
            ICategoriesService categoriesService
            ) : base(logService, navigationService, profileService, pageDialogService)
        {
            CategoriesService = categoriesService;
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                base.Initialize(parameters);
                var categories = await CategoriesService.GetCategoriesAsync();
                // Only the children become selectable items. The top-level entries supply just the
                // group Name.
                Categories = categories.Select(x => new TopCategory
                {
                    Name = x.Name,
                    Categories = x.Children,
                }).ToList();

                // Children are matched by Id rather than by reference, so a passed Category
                // instance that differs from the freshly loaded objects still matches. The search
                // stops at the first match, and no flag is set when the category is missing or
                // none was passed.
                if (Category != null)
                {
                    foreach (var category in Categories)
                    {
                        var cat = category.Categories.FirstOrDefault(x => x.Id == Category.Id);
                        if (cat != null)
                        {
                            cat.IsSelected = true;
                            break;
                        }
                    }
                }
                // IsInitialized is set only after loading and preselection succeed. Any failure
                // shows the default error and navigates back instead.
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                await ShowDefaultErrorAsync();
                await BackAsync();
            }
        }

        ICommand _selectCategoryCommand;
        public ICommand SelectCategoryCommand => _selectCategoryCommand ?? (_selectCategoryCommand = new Command<Category>(SelectCategory));
        async void SelectCategory(Category category)
        {
            // A tap is ignored when SetBusy returns false. IsBusy is cleared only after the back
            // navigation has been awaited.
            if (!SetBusy()) { return; }
            // Clears the flag in every group before flagging the tapped child, so at most one
            // child ends up selected across all groups.
            Categories.ForEach(x =>
            {
                x.Categories.ForEach(y => { y.IsSelected = false; });
            });
            category.IsSelected = true;
            var parameters = new NavigationParameters
            {
                { "category", category},
            };
            await BackAsync(parameters);
            IsBusy = false;
        }

        
    }
}
