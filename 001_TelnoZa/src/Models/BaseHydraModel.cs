/*
 * Change-notifying base for API models that carries both the plain id key and the Hydra @id key,
 * each raising PropertyChanged when it changes.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace TelnoZa.Models
{
    public class BaseHydraModel : BindableBase
    {
        private string _id;
        private string _hydraId;

        [JsonProperty("id")]
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        [JsonProperty("@id")]
        public string HydraId
        {
            get => _hydraId;
            set => SetProperty(ref _hydraId, value);
        }
    }
}
