#pragma warning disable 1591

using Xamarin.Forms;

namespace TelnoZa.Views.Pages {
    
    public partial class UserInfoPage : ContentPage {
        
        private void InitializeComponent() {
            var backButton = new Button { Text = "Back" };
            backButton.SetBinding(Button.CommandProperty, "BackCommand");
            
            var saveButton = new Button { Text = "Save" };
            saveButton.SetBinding(Button.CommandProperty, "SaveUserInfoCommand");
            saveButton.SetBinding(VisualElement.IsVisibleProperty, "IsChanged");
            
            var firstNameEntry = new Entry { Placeholder = "First name" };
            firstNameEntry.SetBinding(Entry.TextProperty, "User.FirstName", BindingMode.TwoWay);
            
            var lastNameEntry = new Entry { Placeholder = "Last name" };
            lastNameEntry.SetBinding(Entry.TextProperty, "User.LastName", BindingMode.TwoWay);
            
            var phoneNumberEntry = new Entry { Placeholder = "Phone number", Keyboard = Keyboard.Telephone };
            phoneNumberEntry.SetBinding(Entry.TextProperty, "User.PhoneNumber", BindingMode.TwoWay);
            
            var emailEntry = new Entry { Placeholder = "E-mail", Keyboard = Keyboard.Email };
            emailEntry.SetBinding(Entry.TextProperty, "User.Email", BindingMode.TwoWay);
            
            var changeButton = new Button { Text = "Change" };
            changeButton.SetBinding(Button.CommandProperty, "ChangeUserInfoCommand");
            
            var logoutButton = new Button { Text = "Log out" };
            logoutButton.SetBinding(Button.CommandProperty, "LogoutCommand");
            
            var deleteAccountButton = new Button { Text = "Delete account" };
            deleteAccountButton.SetBinding(Button.CommandProperty, "DeleteAccountCommand");
            
            Content = new ScrollView {
                Content = new StackLayout {
                    Children = {
                        new StackLayout {
                            Orientation = StackOrientation.Horizontal,
                            Children = {
                                backButton,
                                saveButton
                            }
                        },
                        firstNameEntry,
                        lastNameEntry,
                        phoneNumberEntry,
                        emailEntry,
                        changeButton,
                        logoutButton,
                        deleteAccountButton
                    }
                }
            };
        }
    }
}
#pragma warning restore 1591
