/*
 * Reads a Hydra collection reply whose hydra:member array holds Variant objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class VariantsResponse : BaseHydraModel
    {
        [JsonProperty("hydra:member")]
        public List<Variant> Variants { get; set; }
    }
}
