/*
 * Bindable user profile read from and written to JSON, with change notification on most of its
 * fields. FullName is derived from the first and last names unless it is set outright.
 * OnPropertyChanged keeps bindings to FullName current by re-raising its change whenever either
 * name changes. PhoneNumber and Email are plain auto-properties and raise no notifications.
 */
using MvvmHelpers;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace TelnoZa.Models
{
    public class User : BindableBase
    {
        private string _firstName;
        private string _lastName;
        private string _fullName;
        private string _imagePath;
        private string _id;
        private string _accountNumber;

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        [JsonIgnore]
        public string FullName
        {
            // A set value wins over the names. Otherwise the names are joined with a space, and
            // Trim drops that space when one name is missing: FirstName "Ann" with LastName null
            // gives "Ann ", which is trimmed to "Ann".
            get => _fullName ?? $"{FirstName} {LastName}".Trim();
            set => SetProperty(ref _fullName, value);
        }

        [JsonProperty(PropertyName = "phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// ImagePath has no JsonProperty, so Newtonsoft maps it under its own property name.
        /// </summary>
        public string ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        [JsonProperty("id_user")]
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        [JsonProperty("accountNumber")]
        public string AccountNumber
        {
            get => _accountNumber;
            set => SetProperty(ref _accountNumber, value);
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            switch (args.PropertyName)
            {
                case nameof(FirstName):
                case nameof(LastName):
                    RaisePropertyChanged(nameof(FullName));
                    break;

                default:
                    break;
            }
        }
    }
}
