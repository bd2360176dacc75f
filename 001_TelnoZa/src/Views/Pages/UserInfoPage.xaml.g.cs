using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TelnoZa.Extentions;
using TelnoZa.Localization;
using TelnoZa.ViewModels;
using TelnoZa.Views.Behaviors;
using TelnoZa.Views.Controls;

namespace TelnoZa.Views.Pages
{
    public partial class UserInfoPage : ContentPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();

            var entryStyle = new Style(typeof(CustomEntry));
            entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = 16d });
            entryStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            entryStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = GetResource("PrimaryDarkColor") });
            Resources.Add("UserInfoEntryStyle", entryStyle);

            var entryContainerStyle = new Style(typeof(StackLayout));
            entryContainerStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(20, 0) });
            entryContainerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource("PrimaryColor") });
            entryContainerStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            entryContainerStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 44d });
            Resources.Add("UserInfoEntryContainerStyle", entryContainerStyle);

            BackgroundColor = (Color)GetResource("PrimaryColor");

            var rootGrid = new Grid { RowSpacing = 0 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Navigation bar
            var backImage = new Image { Source = "ic_navigate_before" };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            backImage.GestureRecognizers.Add(backTap);

            var saveButton = new Button
            {
                Text = Translate("UserInfo_Save"),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                FontSize = 13
            };
            saveButton.SetBinding(Button.CommandProperty, "SaveUserInfoCommand");
            saveButton.SetBinding(VisualElement.IsEnabledProperty, "IsChanged");

            var navigationBar = new NavigationBar
            {
                Title = Translate("Account_MyInfo"),
                TitleColor = (Color)GetResource("PrimaryDarkColor"),
                BackgroundColor = (Color)GetResource("PrimaryColor"),
                LeftView = backImage,
                RightView = saveButton
            };
            Grid.SetRow(navigationBar, 0);
            rootGrid.Children.Add(navigationBar);

            // Content
            var contentGrid = new Grid { RowSpacing = 0 };
            var rowHeights = new[]
            {
                new GridLength(1), new GridLength(25), new GridLength(30), new GridLength(1),
                GridLength.Auto, new GridLength(1), GridLength.Auto, new GridLength(1),
                GridLength.Auto, new GridLength(1), GridLength.Auto, new GridLength(1),
                new GridLength(44), new GridLength(1), new GridLength(44), new GridLength(1),
                new GridLength(44), new GridLength(1), new GridLength(44), new GridLength(1),
                new GridLength(44), new GridLength(1), new GridLength(30)
            };
            foreach (var height in rowHeights)
            {
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = height });
            }

            var personalDataLabel = new Label
            {
                Text = Translate("UserInfo_PersonalData"),
                Style = (Style)GetResource("PrimaryLabelStyle"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 0)
            };
            Grid.SetRow(personalDataLabel, 2);
            contentGrid.Children.Add(personalDataLabel);

            AddSeparator(contentGrid, 3);

            var firstNameEntry = new CustomEntry
            {
                Placeholder = Translate("SingUp_Name"),
                ReturnType = ReturnType.Next,
                Style = (Style)GetResource("UserInfoEntryStyle")
            };
            firstNameEntry.SetBinding(Entry.TextProperty, "User.FirstName");
            firstNameEntry.TextChanged += Entry_TextChanged;
            var firstNameContainer = new StackLayout { Style = (Style)GetResource("UserInfoEntryContainerStyle") };
            firstNameContainer.Children.Add(firstNameEntry);
            Grid.SetRow(firstNameContainer, 4);
            contentGrid.Children.Add(firstNameContainer);

            AddSeparator(contentGrid, 5);

            var lastNameEntry = new CustomEntry
            {
                Placeholder = Translate("SignUp_LastName"),
                ReturnType = ReturnType.Next,
                Style = (Style)GetResource("UserInfoEntryStyle")
            };
            lastNameEntry.SetBinding(Entry.TextProperty, "User.LastName");
            lastNameEntry.TextChanged += Entry_TextChanged;
            var lastNameContainer = new StackLayout { Style = (Style)GetResource("UserInfoEntryContainerStyle") };
            lastNameContainer.Children.Add(lastNameEntry);
            Grid.SetRow(lastNameContainer, 6);
            contentGrid.Children.Add(lastNameContainer);

            AddSeparator(contentGrid, 7);

            var phoneEntry = new CustomEntry
            {
                Keyboard = Keyboard.Telephone,
                Placeholder = Translate("UserInfo_MainPhone"),
                Style = (Style)GetResource("UserInfoEntryStyle")
            };
            phoneEntry.SetBinding(Entry.TextProperty, "User.PhoneNumber");
            phoneEntry.TextChanged += Entry_TextChanged;
            phoneEntry.Behaviors.Add(new MaskedBehavior { Mask = "+380 (XX) XXX-XX-XX" });
            var phoneContainer = new StackLayout { Style = (Style)GetResource("UserInfoEntryContainerStyle") };
            phoneContainer.Children.Add(phoneEntry);
            Grid.SetRow(phoneContainer, 8);
            contentGrid.Children.Add(phoneContainer);

            AddSeparator(contentGrid, 9);

            var emailLabel = new Label
            {
                BackgroundColor = (Color)GetResource("PrimaryColor"),
                Margin = new Thickness(20, 0),
                HeightRequest = 44,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetResource("PrimaryDarkColor")
            };
            emailLabel.SetBinding(Label.TextProperty, "User.Email");
            Grid.SetRow(emailLabel, 10);
            contentGrid.Children.Add(emailLabel);

            AddSeparator(contentGrid, 11);

            var passwordStack = new LabelStack
            {
                Title = Translate("UserInfo_Password"),
                SubTitle = Translate("UserInfo_Edit")
            };
            passwordStack.SetValue(LabelStack.ShowArrowProperty, true);
            passwordStack.SetBinding(LabelStack.TapCommandProperty, "ChangeUserInfoCommand");
            passwordStack.SetValue(LabelStack.TapCommandParameterProperty, "password");
            Grid.SetRow(passwordStack, 12);
            contentGrid.Children.Add(passwordStack);

            AddSeparator(contentGrid, 13);
            AddSeparator(contentGrid, 15);

            var logoutContainer = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = (Color)GetResource("PrimaryColor"),
                Padding = new Thickness(20, 0)
            };
            var logoutTap = new TapGestureRecognizer();
            logoutTap.SetBinding(TapGestureRecognizer.CommandProperty, "LogoutCommand");
            logoutContainer.GestureRecognizers.Add(logoutTap);
            var logoutLabel = new Label
            {
                Text = Translate("UserInfo_LogOut"),
                Style = (Style)GetResource("PrimaryLabelStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 16,
                TextColor = Color.Red
            };
            logoutContainer.Children.Add(logoutLabel);
            Grid.SetRow(logoutContainer, 16);
            contentGrid.Children.Add(logoutContainer);

            AddSeparator(contentGrid, 17);
            AddSeparator(contentGrid, 19);

            var deleteAccountContainer = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.Red,
                Padding = new Thickness(20, 0)
            };
            var deleteAccountTap = new TapGestureRecognizer();
            deleteAccountTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteAccountCommand");
            deleteAccountContainer.GestureRecognizers.Add(deleteAccountTap);
            var deleteAccountLabel = new Label
            {
                Text = LocalizationResource.UserInfo_DeleteAccount,
                Style = (Style)GetResource("PrimaryLabelStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 16,
                TextColor = Color.White
            };
            deleteAccountContainer.Children.Add(deleteAccountLabel);
            Grid.SetRow(deleteAccountContainer, 20);
            contentGrid.Children.Add(deleteAccountContainer);

            AddSeparator(contentGrid, 21);

            var scrollView = new ScrollView
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = contentGrid
            };
            Grid.SetRow(scrollView, 1);
            rootGrid.Children.Add(scrollView);

            var shadowImage = new Image { Style = (Style)GetResource("ShadowImage") };
            Grid.SetRow(shadowImage, 1);
            rootGrid.Children.Add(shadowImage);

            Content = rootGrid;
        }

        private static void AddSeparator(Grid grid, int row)
        {
            var separator = new BoxView { BackgroundColor = Color.LightGray };
            Grid.SetRow(separator, row);
            grid.Children.Add(separator);
        }

        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
