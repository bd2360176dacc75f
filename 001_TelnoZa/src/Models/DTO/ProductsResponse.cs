/*
 * Shapes of back-end answers: a Hydra product list read from "hydra:member", a group of product
 * strings, and a size-table image link.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models.DTO
{
    public class ProductsResponse
    {
        [JsonProperty("hydra:member")]
        public List<Product> Products { get; set; }
    }

    public class ProductsGroup
    {
        public List<string> Products { get; set; }
    }

    public class SizeTableResponse
    {
        public string ImageUrl { get; set; }
    }
}
