/*
 * Models for sorting and filtering the catalog: sort choices read from a Hydra list, the price
 * range filter, category groups, language choices and attribute options. SortingItem and
 * PriceFilter keep the user's current pick in properties set through SetProperty. IsSelected is
 * JsonIgnore, so every sort choice read from JSON starts unselected.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace TelnoZa.Models
{
    public class SortingItem : BindableBase
    {
        private bool _isSelected;

        public string Id { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    public class SortingResponse
    {
        [JsonProperty("hydra:member")]
        public List<SortingItem> Items { get; set; }
    }

    public class PriceFilter : BaseFilter
    {
        private double _lowerValue;
        private double _upperValue;

        public double Min { get; set; }

        public double Max { get; set; }

        /// <summary>
        /// The picked price range. FilterParametersConverter sets it to Min and Max when the answer
        /// leaves UpperValue at 0.
        /// </summary>
        public double LowerValue
        {
            get => _lowerValue;
            set => SetProperty(ref _lowerValue, value);
        }

        public double UpperValue
        {
            get => _upperValue;
            set => SetProperty(ref _upperValue, value);
        }
    }

    // A group of SelectCategoryPage's grouped list: the list shows its categories as the group's items.
    public class TopCategory : IEnumerable<Category>
    {
        public string Name { get; set; }

        public List<Category> Categories { get; set; }

        /// <summary>
        /// A null Categories list enumerates as empty instead of throwing, so a group with no
        /// categories shows no items.
        /// </summary>
        public IEnumerator<Category> GetEnumerator() => (Categories ?? new List<Category>()).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LanguageValue
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }
    }

    public class Option
    {
        public Dictionary<string, string> Attribute { get; set; }

        public string Value { get; set; }
    }
}
