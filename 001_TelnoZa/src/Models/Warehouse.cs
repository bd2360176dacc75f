/*
 * Models a warehouse on top of BaseHydraModel with a name and an integer number. Both are read
 * from JSON and raise a change notification when set.
 */
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class Warehouse : BaseHydraModel
    {
        private string _name;
        private int _number;

        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            set
            {
                SetProperty(ref _name, value);
            }
            get
            {
                return _name;
            }
        }

        [JsonProperty(PropertyName = "number")]
        public int Number
        {
            set
            {
                SetProperty(ref _number, value);
            }
            get
            {
                return _number;
            }
        }
    }
}
