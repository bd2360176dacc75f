/*
 * Filter model, filled from JSON and bound to the UI through change notification, that groups a
 * set of FilterValue items under one parameter. IsEnabled and Description are computed from those
 * items on each read. Both are re-announced to bindings whenever the Values list itself is
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Newtonsoft.Json;
using TelnoZa.Converters.JsonConverters;
using TelnoZa.Localization;

namespace TelnoZa.Models
{
    public class BaseFilter : BindableBase
    {
        private string _parameterName;
        private string _name;
        private string _providerName;
        private List<FilterValue> _values;
        private string _attribute;
        private bool _selected;

        [JsonProperty(PropertyName = "parameterName")]
        public string ParameterName
        {
            get => _parameterName;
            set => SetProperty(ref _parameterName, value);
        }

        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        [JsonProperty(PropertyName = "providerName")]
        public string ProviderName
        {
            get => _providerName;
            set => SetProperty(ref _providerName, value);
        }

        /// <summary>
        /// The items key is read through ObjectToListConverter, so the property always receives a
        /// List of FilterValue.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        [JsonConverter(typeof(ObjectToListConverter<FilterValue>))]
        public List<FilterValue> Values
        {
            get => _values;
            set => SetProperty(ref _values, value);
        }

        [JsonProperty(PropertyName = "attribute")]
        public string Attribute
        {
            get => _attribute;
            set => SetProperty(ref _attribute, value);
        }


        [JsonProperty(PropertyName = "selected")]
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        /// <summary>
        /// True only when Values is non-null and at least one value is available. A null or empty
        /// list gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsEnabled => Values?.Any(x => x.Available) == true;

        [JsonIgnore]
        public string Description
        {
            get
            {
                // With a null list or nothing selected, it shows the localized Any text. Otherwise
                // the selected names are joined; for example, Red and Blue selected gives "Red,
                // Blue".
                if (Values?.Any(x => x.Selected) != true) return LocalizationResource.Filter_Any;

                return string.Join(", ", Values.Where(x => x.Selected).Select(x => x.Name));
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Only assigning a new Values list re-raises the two derived properties. Toggling
            // Selected or Available inside an existing item does not refresh them.
            if (args.PropertyName == nameof(Values))
            {
                RaisePropertyChanged(nameof(IsEnabled));
                RaisePropertyChanged(nameof(Description));
            }
        }
    }
}
