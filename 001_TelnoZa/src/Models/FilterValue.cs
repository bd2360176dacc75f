/*
 * One selectable value of a catalog filter read from JSON, with its count, selection and
 * availability. Each property raises change notifications through Prism's SetProperty. A copy
 * constructor builds a new instance from an existing one.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace TelnoZa.Models
{
    public class FilterValue: BindableBase
    {
        private string _name;
        private string _value;
        private int _quantity;
        private bool _selected;
        private bool _available;
        private Dictionary<string, object> _metadata;

        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        [JsonProperty("value")]
        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        [JsonProperty("quantity")]
        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        [JsonProperty("selected")]
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        [JsonProperty("available")]
        public bool Available
        {
            get => _available;
            set => SetProperty(ref _available, value);
        }

        [JsonProperty("metadata")]
        public Dictionary<string, object> Metadata
        {
            get => _metadata;
            set => SetProperty(ref _metadata, value);
        }

        /// <summary>
        /// Declared explicitly because adding the copy constructor removes the implicit
        /// parameterless one, which new FilterValue() needs.
        /// </summary>
        public FilterValue() { }

        /// <summary>
        /// Copies through the setters. Metadata ends up as the same dictionary instance, so
        /// changing entries on the copy changes them on the source too. A null source throws
        /// NullReferenceException.
        /// </summary>
        public FilterValue(FilterValue source)
        {
            Name = source.Name;
            Value = source.Value;
            Quantity = source.Quantity;
            Selected = source.Selected;
            Available = source.Available;
            Metadata = source.Metadata;
        }
    }
}
