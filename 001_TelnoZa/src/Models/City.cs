/*
 * Models a city on top of BaseHydraModel, carrying only a name that raises a change notification
 * when set.
 */
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class City : BaseHydraModel
    {
        private string _name;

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
    }
}
